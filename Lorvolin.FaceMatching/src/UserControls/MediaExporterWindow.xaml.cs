/*
 * Exports one camera's video for a chosen time range through the Genetec SDK `MediaExporter` into
 * a folder the user picks. If ASF is selected, it then converts the exported G64 file with
 * `G64ToAsfConverter`. `FolderSelectClicked` sets the destination and `ExportClicked` starts the
 * export. SDK callbacks are handed to the Dispatcher, so `EndExport`, the progress handlers and
 * `OnConversionFinished` update controls on the UI thread. `EndExport` either starts the
 * conversion or shows a result and returns to idle. The `status` field, set through
 * `setStatisticsGroupBoxIsEnable`, tells `CancleClicked` whether to cancel the exporter or the
 * converter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Genetec.Sdk.Media.Export;
using Lorvolin.FaceMatching.Utilitys;
using System.Windows.Forms;
using Lorvolin.FaceMatching.Properties;
using Genetec.Sdk.Media;

namespace Lorvolin.FaceMatching.UserControls
{
    public partial class MediaExporterWindow : Window
    {
        /// <summary>
        /// Kept for the window's lifetime and passed to `MediaExporter.Initialize` on every export.
        /// </summary>
        private readonly Genetec.Sdk.IEngine m_sdkEngine;
        private readonly MediaExporter m_mediaExporter;
        /// <summary>
        /// Created once in the constructor, so its event handlers are attached once, unlike the
        /// exporter handlers, which are attached per export.
        /// </summary>
        private readonly G64ToAsfConverter m_converter;
        /// <summary>
        /// Measures conversion time only: it is started in `ChangeStatusToConverting`, and stopped
        /// and reset in `OnConversionFinished`.
        /// </summary>
        private readonly Stopwatch m_elaspedtimeStopwatch;
        /// <summary>
        /// Its `SelectedPath` is the export destination read by `ExportClicked`, so it keeps
        /// whatever the last folder dialog left there.
        /// </summary>
        private readonly FolderBrowserDialog fbd;
        /// <summary>
        /// Ticks once a second on the window's Dispatcher while a conversion runs.
        /// </summary>
        private readonly DispatcherTimer m_elapsedTimeTimer;
        private const string ConversionStatus = "Converter status: {0}";
        private const string ElapsedTime = "Elapsed time: {0}";

        /// <summary>
        /// Written by `StatisticsReceived`; `UpdateExport` later reads the progression value on the
        /// UI thread.
        /// </summary>
        private double m_bitrateValue;
        private double m_exportProgressionValue;
        private long m_exportSizeValue;
        private double m_framerateValue;

        public ObservableCollection<string> Cameras { get; private set; }

        //File format
        private string GENETEC_FORMAT = ".g64";
        /// <summary>
        /// Replaces `GENETEC_FORMAT` in the exported path to form the ASF output path.
        /// </summary>
        private string ASF_FORMAT = ".asf";
        /// <summary>
        /// Looked up by name in `FindGuidForProfileName`; if no installed profile has exactly this
        /// name, `Guid.Empty` is handed to the converter.
        /// </summary>
        private string ASF_FORMAT_TYPE = "Windows Media Video 8 for Dial-up Modems or LAN (28.8 to 100 Kbps)";

        //Status of Progressbar
        private int status;
        /// <summary>
        /// The three status values are 0 for idle, 1 for exporting and 2 for converting;
        /// `CancleClicked` routes the cancel by them.
        /// </summary>
        private int STATUS_IDOLE = 0;
        private int STATUS_EXPORT = 1;
        private int STATUS_CONVERT = 2;
        /// <summary>
        /// These two strings are the combo box items, and `EndExport` compares the selection with
        /// `EXPORT_FORMAT_ASF` to decide on conversion.
        /// </summary>
        private string EXPORT_FORMAT_G64 = "G64 (Genetic Original Format)";
        private string EXPORT_FORMAT_ASF = "ASF (Advanced Systems Format)";
        /// <summary>
        /// Stored as text and parsed with `new Guid` on each export, so a malformed value throws
        /// there and is wrapped by `ExportClicked`.
        /// </summary>
        private string guid ;
        private string cameraName ;


        public MediaExporterWindow(Genetec.Sdk.IEngine iEngine, string pGuid, string mCameraName)
        {
            InitializeComponent();

            //setting button initialize
            status = STATUS_IDOLE;

            m_sdkEngine = iEngine;
            guid = pGuid;
            cameraName = mCameraName;

            // Gives the time-stamp control the camera name for display.
            uCEventTimeStamp1.SetCameraName(mCameraName);

            m_mediaExporter = new MediaExporter();
            m_converter = new G64ToAsfConverter();
            // The converter raises these events during `BeginConversion`; both handlers
            // re-dispatch themselves to the UI thread.
            m_converter.ProgressChanged += OnProgressChanged;
            m_converter.ConversionFinished += OnConversionFinished;

            // Must run after the converter is created, because it queries the converter's ASF
            // profiles.
            LoadProfiles();

            //Folder save file
            fbd = new FolderBrowserDialog();

            m_elaspedtimeStopwatch = new Stopwatch();
            // This constructor overload starts the timer, so it is stopped at once;
            // `ChangeStatusToConverting` starts it when a conversion begins.
            m_elapsedTimeTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Normal, OnElapsedTimerTick, Dispatcher);
            m_elapsedTimeTimer.Stop();
        }

        /// <summary>
        /// Export(Clicked)
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void ExportClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                DateTime startDate;
                DateTime endDate;

                // Both date strings must parse; if either fails, the click does nothing and shows
                // no message.
                if (DateTime.TryParse(uCEventTimeStamp1.GetStartDate(), out startDate) && DateTime.TryParse(uCEventTimeStamp1.GetEndDate(), out endDate))
                {
                    //Check Start Date and End Date
                    if (startDate >= endDate)
                    {
                        // A range with equal start and end, such as 10:00 to 10:00, is rejected
                        // like a reversed one.
                        showCostomDialog(Properties.Resources.STR_08_016);
                        return;
                    }

                    DateTimeRange exportRange = new DateTimeRange
                    {
                        StartTime = startDate,
                        EndTime = endDate
                    };

                    //Change button status to Export
                    this.setStatisticsGroupBoxIsEnable(true, STATUS_EXPORT);

                    // Attached on every export and detached first thing in `EndExport`, so
                    // consecutive exports don't stack duplicate handlers.
                    m_mediaExporter.ExportEnded += ExportEnded;
                    m_mediaExporter.StatisticsReceived += StatisticsReceived;

                    //convert string -> Guid
                    m_mediaExporter.Initialize(m_sdkEngine, new Guid(this.guid));

                    // Writes into the folder held by the folder dialog.
                    m_mediaExporter.BeginExport(exportRange, fbd.SelectedPath, true);
                }
            }
            catch (Exception ex)
            {
                //Throw the exceptions to outer layers.
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// Cancle(Clicked)
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void CancleClicked(object sender, RoutedEventArgs e)
        {
            // If export is on going
            if (this.status == this.STATUS_EXPORT)
            {
                // Cancel does nothing when idle; during export or conversion it is sent to
                // whichever component the status names.
                m_mediaExporter.CancelExport(true);
            }
            else if (this.status == this.STATUS_CONVERT) // If convert is on going
            {
                m_converter.CancelConversion(true);
            }
        }

        private void ExportEnded(object sender, ExportEndedEventArgs e)
        {
            // The SDK may raise this off the UI thread, so `EndExport` is queued on the Dispatcher
            // at background priority.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<ExportEndedEventArgs>(EndExport), e);
        }

        private void EndExport(ExportEndedEventArgs e)
        {
            // Becomes true only when a conversion starts; in that case the reset to idle is left
            // to `OnConversionFinished`.
            bool isConvert = false; 
            m_mediaExporter.StatisticsReceived -= StatisticsReceived;
            m_mediaExporter.ExportEnded -= ExportEnded;

            // Only the first exported file is used, both as the conversion source and, later, as
            // the file to delete.
            List<string> exportPath = m_mediaExporter.ExportFileList;
            switch (e.Results)
            {
                case ExportResults.Success:
                    //Get Format of file
                    try
                    {
                        // The selection is one of the two fixed strings loaded by `LoadProfiles`.
                        string fileFormat = m_asfProfiles.SelectedValue.ToString();
                        //Convert G64->ASF
                        if (fileFormat == this.EXPORT_FORMAT_ASF)
                        {
                            if (exportPath[0] != null)
                            {
                                //Change button status to Convert
                                this.setStatisticsGroupBoxIsEnable(true, STATUS_CONVERT);
                                isConvert = true;

                                //G64 format => ASF format
                                string asfPath = exportPath[0].Replace(this.GENETEC_FORMAT, this.ASF_FORMAT);

                                ResetStatistics();
                                ChangeStatusToConverting();

                                // A null check-box state counts as unchecked, and the same holds
                                // for the audio box.
                                bool isDateTimeOverlayEnabled = displayDateAndTime.IsChecked.HasValue ? (bool)displayDateAndTime.IsChecked : false;
                                bool isAudioEnabled = exportAudio.IsChecked.HasValue ? (bool)exportAudio.IsChecked : false;
                                // Converts the first exported file using the named ASF profile;
                                // the output is written next to the source file.
                                m_converter.Initialize(exportPath[0], isAudioEnabled, true, isDateTimeOverlayEnabled, asfPath, FindGuidForProfileName(this.ASF_FORMAT_TYPE));
                                m_converter.BeginConversion();
                            }
                            else
                            {
                                showCostomDialog(Properties.Resources.STR_08_020);
                            }
                        }
                        else
                        {
                            // With G64 selected, the export file is already the final result, so
                            // the same completion message as a finished conversion is shown.
                            showCostomDialog(Properties.Resources.STR_08_020);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        //Throw the exceptions to outer layers.
                        throw new FaceMatchingException(ex);
                    }

                    break;
                // Each failure result shows its own message, and control then falls through to the
                // reset below.
                case ExportResults.NoFilesExported:
                    showCostomDialog(Properties.Resources.STR_08_015);
                    break;
                case ExportResults.InvalidRange:
                    showCostomDialog(Properties.Resources.STR_08_016);
                    break;
                case ExportResults.OutputFolderNotWritable:
                    showCostomDialog(Properties.Resources.STR_08_017);
                    break;
                case ExportResults.PartialExport:
                    showCostomDialog(Properties.Resources.STR_08_018);
                    break;
                case ExportResults.LoggedOff:
                    showCostomDialog(Properties.Resources.STR_08_019);
                    break;
                default:
                    showCostomDialog(Properties.Resources.STR_08_024);
                    break;
            }

            // Neu khong convert thi tra lai trang thai ban dau.
            if (!isConvert)
            {
                // Progress is cleared and the buttons go back to idle: export enabled, cancel
                // disabled.
                ResetStatistics();
                setStatisticsGroupBoxIsEnable(false, STATUS_IDOLE);
                this.UpdateLayout();
            }

            
        }

        /// <summary>
        /// Starts the elapsed-time tracking together with the one-second timer that refreshes it.
        /// </summary>
        private void ChangeStatusToConverting()
        {
            progressBar.IsEnabled = true;
            m_elapsedTimeTimer.Start();
            m_elaspedtimeStopwatch.Start();
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name over the converter's profile list.
        /// </summary>
        private Guid FindGuidForProfileName(string name)
        {
            foreach (AsfProfile item in m_converter.GetAsfProfilesInformation())
            {
                if (item.Name == name)
                {
                    return item.Profile;
                }
            }
            return Guid.Empty;
        }


        private void ResetStatistics()
        {
            progressBar.Value = 0;
        }

        private void StatisticsReceived(object sender, Genetec.Sdk.Media.Export.ExportStatisticsEventArgs e)
        {
            m_bitrateValue = e.BitRate;
            m_framerateValue = e.FrameRate;
            m_exportProgressionValue = e.ExportPercentComplete;
            m_exportSizeValue = e.TotalBytesTransfered;

            // Only the cached values cross threads; `UpdateExport` then applies the percentage on
            // the UI thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(UpdateExport));
        }

        private void UpdateExport()
        {
            progressBar.Value = m_exportProgressionValue;
        }

        /// <summary>
        /// FolderSelect(Clicked)
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void FolderSelectClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The preset start folder is replaced by the text box content whenever the text
                // box is not empty.
                fbd.RootFolder = Environment.SpecialFolder.Desktop;
                fbd.SelectedPath = @"C:\Program Files\";
                fbd.ShowNewFolderButton = true;

                if (dialogTB.Text != "")
                {
                    fbd.SelectedPath = dialogTB.Text;
                }

                // On OK, the text box shows the chosen folder and the window returns to idle; on
                // Cancel, nothing changes.
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Console.WriteLine(fbd.SelectedPath);
                    dialogTB.Clear();
                    dialogTB.Text = fbd.SelectedPath;
                    //button change Idle
                    this.setStatisticsGroupBoxIsEnable(false, STATUS_IDOLE);
                }
            }
            catch (System.Exception ex)
            {
                // Errors here are logged and passed to `ExceptionAfterProc` rather than rethrown,
                // unlike the export handlers.
                CommonUtil.Log(Categories.MainAp, CommonUtil.Level.Debug, "UCListRegisterdFaceWindow Exception : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// -------------------------- Exporter Case ASF --------------------------
        /// 
        /// Read from registry wich profiles are available ont thuis machine, fill combobox
        /// </summary>
        private void LoadProfiles()
        {
            List<AsfProfile> profiles = m_converter.GetAsfProfilesInformation();

            // Fixed entries; selecting index 0 makes G64 the default export format.
            ObservableCollection<string> c = new ObservableCollection<string>();
            c.Add(EXPORT_FORMAT_G64);
            c.Add(EXPORT_FORMAT_ASF);

            m_asfProfiles.ItemsSource = c;
            m_asfProfiles.SelectedIndex = 0;
        }

        /// <summary>
        /// OnProgressChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">ProgressChangedEventArgs</param>
        private void OnProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // When called from another thread, it queues itself on the Dispatcher and returns, so
            // the progress bar is only touched on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke((System.Action)(() => this.OnProgressChanged(sender, e)));
                return;
            }

            progressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// OnConversionFinished
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">ConversionFinishedEventArgs</param>
        private void OnConversionFinished(object sender, ConversionFinishedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke((System.Action)(() => this.OnConversionFinished(sender, e)));
                return;
            }

            // The stopwatch is stopped before the label update so the final time is shown, then
            // reset so the next conversion starts from zero.
            m_elaspedtimeStopwatch.Stop();
            UpdateElapsedTimeLabel();
            m_elapsedTimeTimer.Stop();
            m_elaspedtimeStopwatch.Reset();

            if (e.Result == ConversionResult.Success)
            {
                // Delete G64 file
                try
                {
                    //Check checkDeleteG64 and remove G64 file default
                    bool checkDelete = deleteG64File.IsChecked.HasValue ? (bool)deleteG64File.IsChecked : false;
                    // The exporter's file list still holds the G64 path the conversion started
                    // from.
                    List<string> exportPath = m_mediaExporter.ExportFileList;
                    //Check g64 file exist
                    if (checkDelete && exportPath[0] != null)
                    {
                        File.Delete(exportPath[0]);
                    }
                }
                catch (IOException ex)
                {
                    // Only an `IOException` is caught here; a failed delete is logged and the
                    // success message is still shown.
                    CommonUtil.Log(Categories.MainAp, CommonUtil.Level.Error, "Delete G64 file IOException : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace); 
                }

                showCostomDialog(Properties.Resources.STR_08_020);
            }
            else if (e.Result == ConversionResult.Canceled)
            {
                showCostomDialog(Properties.Resources.STR_08_021);
            }
            else
            {
                // Any result other than success or canceled shows the error dialog and turns the
                // progress bar red.
                ChangeStatusToError(e.Result, e.ErrorMessage);

                progressBar.Foreground = System.Windows.Media.Brushes.Red;
            }

            // Every conversion outcome ends with the window back in the idle state.
            ChangeStatusToIdle();
            ResetStatistics();
            setStatisticsGroupBoxIsEnable(false, STATUS_IDOLE);
            this.UpdateLayout();
        }

        private void OnElapsedTimerTick(object sender, EventArgs e)
        {
            UpdateElapsedTimeLabel();
        }

        private void UpdateElapsedTimeLabel()
        {
            TimeSpan time = m_elaspedtimeStopwatch.Elapsed;
            // Formats hours from `TotalHours`, so 1 h 5 min 3 s gives "01:05:03" and 26 hours
            // gives "26:00:00".
            string elapse = ((int)time.TotalHours).ToString().PadLeft(2, '0') + ":" + time.Minutes.ToString().PadLeft(2, '0') + ":" + time.Seconds.ToString().PadLeft(2, '0');
        }

        private void ChangeStatusToIdle()
        {
        }

        /// <summary>
        /// Shows the error dialog for any non-canceled result; the log line adds the details only
        /// when a message is present.
        /// </summary>
        private void ChangeStatusToError(ConversionResult result, string errorMessage)
        {
            if (errorMessage != null)
            {
                if (result != ConversionResult.Canceled)
                {
                    showCostomDialog(Properties.Resources.STR_08_022);

                    CommonUtil.Log(Categories.MainAp, CommonUtil.Level.Error, $"An error occured: {result}, Details: {errorMessage}");
                }                
            }
            else 
            {
                if (result != ConversionResult.Canceled)
                {
                    showCostomDialog(Properties.Resources.STR_08_022);

                    CommonUtil.Log(Categories.MainAp, CommonUtil.Level.Error, $"An error occured: {result}");
                }
            }
        }
        private void m_tmrUpdate_Tick(object sender, EventArgs e)
        {
            string t1 = this.uCEventTimeStamp1.GetStartDate();
            string t2 = this.uCEventTimeStamp1.GetEndDate();
            // The condition reduces to "either date string is non-empty"; in that case both end
            // fields are set to the current time.
            if ((t1 == "" && t2 != "") || t1 != "")
            {
                //initial end time: date now
                this.uCEventTimeStamp1.EndDate = System.DateTime.Now;
                this.uCEventTimeStamp1.EndTime = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Set status on Cancle and Progressbar
        /// </summary>
        /// <param name="isEnable">boolean</param>
        /// <param name="mStatus">status</param>
        private void setStatisticsGroupBoxIsEnable(bool isEnable, int mStatus)
        {
            // `isEnable` true means busy: cancel is enabled while export, the progress bar and the
            // info area are disabled, and false does the opposite.
            cancelButton.IsEnabled = isEnable;
            exportButton.IsEnabled = !isEnable;

            progressBar.IsEnabled = !isEnable;
            exportInfo.IsEnabled = !isEnable;

            //Update Status
            this.status = mStatus;
        }

        /// <summary>
        /// show Custom Dialog
        /// </summary>
        /// <param name="msg">msg</param>
        private void showCostomDialog(string msg)
        {
            // Shows a modal dialog with one button; `ShowDialog` blocks the caller until the user
            // closes it.
            UCDialog customDialog = new UCDialog();
            customDialog.AddMessage(msg);
            customDialog.SetBtnName(Properties.Resources.STR_01_045);
            customDialog.ShowDialog();
        }
    }
}
