// Stand-in for the native multi-camera face-tracking library (Lib_FaceTracking), which cannot be had: it finds
// one face rectangle computed from the frame's size (a centred square). Only the members the project calls.
using System;
using System.Drawing;

namespace Lib_FaceTracking
{
    /// <summary>
    /// One detected face: dispRect holds x, y, width, height in frame pixels.
    /// </summary>
    public class DetectResult_ex
    {
        public int[] dispRect = new int[4];
    }

    /// <summary>
    /// Time stamp of the frame handed to ExecDetect; the stand-in does not use it.
    /// </summary>
    public class CMCTTime_ex : IDisposable
    {
        public void GetTime()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Frame given to the tracker, from an image in memory or a file.
    /// </summary>
    public class CMCTImageContainer_ex
    {
        internal int Width;
        internal int Height;

        /// <returns>0: done, -1: no image</returns>
        public int SetRGBRawData(Image image, int width, int height)
        {
            if (image == null || width <= 0 || height <= 0) return -1;
            Width = width;
            Height = height;
            return 0;
        }

        /// <returns>0: done, -1: the file could not be read</returns>
        public int Load(string file)
        {
            try
            {
                using (Image image = Image.FromFile(file))
                {
                    return SetRGBRawData(image, image.Width, image.Height);
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }

    /// <summary>
    /// Face tracker: Init with the settings file (the stand-in needs no settings), ExecDetect per frame,
    /// Exit at the end.
    /// </summary>
    public class CMultiCameraTracking_ex
    {
        public int Init(string iniPath)
        {
            return 0;
        }

        /// <summary>
        /// facenum receives how many entries of results were filled. camNo, mode and time are accepted as
        /// the callers pass them; the stand-in does not use them.
        /// </summary>
        /// <returns>0: done, -1: the container holds no frame</returns>
        public int ExecDetect(int camNo, int mode, CMCTTime_ex time, CMCTImageContainer_ex image, DetectResult_ex[] results, ref int facenum)
        {
            facenum = 0;
            if (image.Width <= 0 || image.Height <= 0) return -1;
            int side = Math.Min(image.Width, image.Height) / 2;
            if (side > 0 && results.Length > 0)
            {
                results[0].dispRect = new int[] { (image.Width - side) / 2, (image.Height - side) / 2, side, side };
                facenum = 1;
            }
            return 0;
        }

        public void Exit()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
