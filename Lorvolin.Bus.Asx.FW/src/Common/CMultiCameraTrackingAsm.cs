/*
 * Wraps a face-tracking base class so that Init, detection and Dispose run one at a time on an
 * instance under one lock. Init builds the settings file path and passes it to the base Init. Each
 * ExecDetectWrap overload fills the caller's image container, from an Image or from a file, and
 * then calls ExecDetectCommon. ExecDetectCommon takes a time object, calls the base ExecDetect and
 * leaves the results in detResults and facenum. Nonzero return codes and caught exceptions are
 * logged at Debug level and reported as false. The two empty subclasses at the end are the
 * container and result types the public methods take.
 */
using System;
using System.Diagnostics;
using Lorvolin.Bus.Asx.FW.APLogLib;
using Lib_FaceTracking;

namespace Lorvolin.Bus.Asx.FW.Common
{
    public class CMultiCameraTrackingAsm : CMultiCameraTracking_ex
    {
        /// <summary>
        /// Shared by Init, both ExecDetectWrap overloads and Dispose. ExecDetectCommon takes no
        /// lock of its own and relies on its callers already holding this one.
        /// </summary>
        private object _syncObject = new object();

        public System.Boolean Init()
        {
            System.Boolean retcode = false;
            lock (_syncObject)
            {
                try
                {
                    // The file is looked up in the process's current working directory, not the
                    // assembly folder. For example, a working directory of C:\App gives
                    // C:\App\MultiCameraTracking.ini.
                    string strCurrentPath = System.IO.Directory.GetCurrentDirectory();
                    string strFileName = strCurrentPath + "\\MultiCameraTracking.ini";
                    // Calls the base class's string overload. Only a return of 0 reaches the true
                    // result below; any other value, or an exception, yields false.
                    int ret = Init(strFileName);
                    if (0 != ret)
                    {
                        APLog.Print("CMultiCameraTrackingAsm", APLog.LogLevel.Debug, "Init() Init ERROR");
                        return retcode;
                    }
                }
                catch (Exception ex)
                {
                    string debug_message = "Init() Init Exception ERROR " + ex.Message;
                    APLog.Print("CMultiCameraTrackingAsm", APLog.LogLevel.Debug, debug_message);
                    return retcode;
                }
            }
            retcode = true;
            return retcode;
        }

        public System.Boolean ExecDetectWrap(System.Drawing.Image videoImage, int camNo, ref CMCTImageContainerAsm image, ref DetectResultAsm[] detResults, ref int facenum)
        {
            System.Boolean retcode = false;
            lock (_syncObject)
            {
                // A null image is rejected before its Width and Height are read.
                if (videoImage == null)
                {
                    APLog.Print("CMultiCameraTrackingAsm", APLog.LogLevel.Debug, "ExecDetectWrap() VideoImage ERROR");
                    return retcode;
                }

                // Copies the frame into the caller's container at the frame's own size. A nonzero
                // result returns false before detection runs.
                int ret = image.SetRGBRawData(videoImage, videoImage.Width, videoImage.Height);
                if (0 != ret)
                {
                    APLog.Print("CMultiCameraTrackingAsm", APLog.LogLevel.Debug, "ExecDetectWrap() SetRGBRawData ERROR");
                    return retcode;
                }


                retcode = ExecDetectCommon(camNo, ref image, ref detResults, ref facenum);
                if (retcode == false)
                {
                    APLog.Print("CMultiCameraTrackingAsm", APLog.LogLevel.Debug, "ExecDetectWrap() ExecDetectCommon ERROR");
                }
            }
            return retcode;
        }

        public System.Boolean ExecDetectWrap(System.String filename, int camNo, ref CMCTImageContainerAsm image, ref DetectResultAsm[] detResults, ref int facenum)
        {
            System.Boolean retcode = false;
            lock (_syncObject)
            {
                // Loads the file into the caller's container. A nonzero result returns false
                // before detection runs.
                int ret = image.Load(filename);
                if (0 != ret)
                {
                    APLog.Print("CMultiCameraTrackingAsm", APLog.LogLevel.Debug, "ExecDetectWrap() SetRGBRawData ERROR");
                    return retcode;
                }

                retcode = ExecDetectCommon(camNo, ref image, ref detResults, ref facenum);
                if (retcode == false)
                {
                    APLog.Print("CMultiCameraTrackingAsm", APLog.LogLevel.Debug, "ExecDetectWrap() ExecDetectCommon ERROR");
                }
            }
            return retcode;
        }

        /// <summary>
        /// Both wrapper overloads end here after filling the container. Returns true only when
        /// ExecDetect returns 0 and throws nothing.
        /// </summary>
        private System.Boolean ExecDetectCommon(int camNo, ref CMCTImageContainerAsm image, ref DetectResultAsm[] detResults, ref int facenum)
        {
            System.Boolean retcode = false;

            CMCTTime_ex time = new CMCTTime_ex();
            time.GetTime();
            try
            {
                // The container and the result array are passed as their base types. detResults is
                // passed by value, so ExecDetect can fill the array it is given but cannot replace
                // it. facenum is updated by reference.
                int ret = ExecDetect(camNo, 1, time, (CMCTImageContainer_ex)image, (DetectResult_ex[])detResults, ref facenum);

                if (0 != ret)
                {
                    APLog.Print("CMultiCameraTrackingAsm", APLog.LogLevel.Debug, "ExecDetectCommon() ExecDetect ERROR");
                    return retcode;
                }
            }
            catch (Exception ex)
            {
                // An exception is logged but not rethrown; the time object is released and
                // false is returned.
                APLog.Print("CMultiCameraTrackingAsm", APLog.LogLevel.Debug, "ExecDetectCommon() Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
                time.Dispose();
                return retcode;
            }
            // The time object is disposed here on success; the catch above disposes it when
            // ExecDetect threw.
            time.Dispose();

            retcode = true;
            return retcode;
        }

        /// <summary>
        /// Holding the lock means disposal cannot overlap a running Init or detection. Exit is
        /// called before Dispose(true).
        /// </summary>
        public void Dispose()
        {
            lock (_syncObject)
            {
                Exit();
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

    }

    /// <summary>
    /// Adds no members. The wrapper's public methods accept this type and hand it on as
    /// CMCTImageContainer_ex.
    /// </summary>
    public class CMCTImageContainerAsm : CMCTImageContainer_ex
    {
    }

    /// <summary>
    /// Adds no members. Arrays of it are passed to the base ExecDetect as DetectResult_ex[].
    /// </summary>
    public class DetectResultAsm : DetectResult_ex
    {
    }

}
