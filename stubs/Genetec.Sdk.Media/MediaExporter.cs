// Stand-in for the host SDK's media assembly (Genetec.Sdk.Media), which cannot be had: exporting a
// camera's recorded video to files and converting them. There is no video archive here: an export
// checks its range and folder and then ends with no files; there are no conversion profiles, and a
// conversion ends in failure.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Genetec.Sdk;

namespace Genetec.Sdk.Media
{
    /// <summary>
    /// A span of time.
    /// </summary>
    public class DateTimeRange
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }
    }

    /// <summary>
    /// Converts exported video files to ASF.
    /// </summary>
    public class G64ToAsfConverter
    {
        private string m_sourceFile;

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public event EventHandler<ConversionFinishedEventArgs> ConversionFinished;

        /// <summary>
        /// Gets the ASF profiles installed: none here.
        /// </summary>
        public List<AsfProfile> GetAsfProfilesInformation()
        {
            return new List<AsfProfile>();
        }

        public void Initialize(string sourceFile, bool audio, bool overwrite, bool dateTimeOverlay, string destinationFile, Guid profile)
        {
            m_sourceFile = sourceFile;
        }

        /// <summary>
        /// Starts the conversion; no converter is installed, so it fails at once.
        /// </summary>
        public void BeginConversion()
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(0, null));
            ConversionFinished?.Invoke(this, new ConversionFinishedEventArgs(ConversionResult.Failed, "No converter for " + m_sourceFile));
        }

        public void CancelConversion(bool deleteFiles)
        {
            ConversionFinished?.Invoke(this, new ConversionFinishedEventArgs(ConversionResult.Canceled, null));
        }
    }

    public class AsfProfile
    {
        public string Name { get; set; }

        public Guid Profile { get; set; }
    }

    public enum ConversionResult
    {
        Success,
        Canceled,
        Failed,
    }

    public class ConversionFinishedEventArgs : EventArgs
    {
        public ConversionFinishedEventArgs(ConversionResult result, string errorMessage)
        {
            Result = result;
            ErrorMessage = errorMessage;
        }

        public ConversionResult Result { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}

namespace Genetec.Sdk.Media.Export
{
    /// <summary>
    /// Exports a camera's recorded video to files.
    /// </summary>
    public class MediaExporter
    {
        public event EventHandler<ExportEndedEventArgs> ExportEnded;

        public event EventHandler<ExportStatisticsEventArgs> StatisticsReceived;

        /// <summary>
        /// Files written by the last export.
        /// </summary>
        public List<string> ExportFileList { get; } = new List<string>();

        public void Initialize(IEngine sdk, Guid camera)
        {
        }

        /// <summary>
        /// Exports the range into the folder. There is no recorded video, so a valid request ends
        /// with no files.
        /// </summary>
        public void BeginExport(DateTimeRange range, string folder, bool overwrite)
        {
            ExportFileList.Clear();
            ExportResults results = ExportResults.NoFilesExported;
            if (range.StartTime >= range.EndTime)
            {
                results = ExportResults.InvalidRange;
            }
            else if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                results = ExportResults.OutputFolderNotWritable;
            }
            StatisticsReceived?.Invoke(this, new ExportStatisticsEventArgs());
            ExportEnded?.Invoke(this, new ExportEndedEventArgs(results));
        }

        /// <summary>
        /// An export ends within BeginExport, so there is nothing left to cancel.
        /// </summary>
        public void CancelExport(bool deleteFiles)
        {
        }
    }

    public enum ExportResults
    {
        Success,
        NoFilesExported,
        InvalidRange,
        OutputFolderNotWritable,
        PartialExport,
        LoggedOff,
    }

    public class ExportEndedEventArgs : EventArgs
    {
        public ExportEndedEventArgs(ExportResults results)
        {
            Results = results;
        }

        public ExportResults Results { get; private set; }
    }

    /// <summary>
    /// Progress of an export; nothing is transferred here, so all values stay 0.
    /// </summary>
    public class ExportStatisticsEventArgs : EventArgs
    {
        public double BitRate { get; private set; }

        public double FrameRate { get; private set; }

        public double ExportPercentComplete { get; private set; }

        public long TotalBytesTransfered { get; private set; }
    }
}
