// Stand-in for the native face-detection library (Lib_CFaceDetect), which cannot be had: it finds one face
// rectangle computed from the image's size (a centred square). Only the members the project calls.
using System;
using System.Drawing;

namespace Lib_CFaceDetect
{
    /// <summary>
    /// One detected face: rect holds x, y, width, height in image pixels.
    /// </summary>
    public class DetectResult_ex
    {
        public int[] rect = new int[4];
    }

    /// <summary>
    /// Face detector: init sets the largest face size, ExecDetect fills the caller's result array.
    /// </summary>
    public class CFaceDetect : IDisposable
    {
        private int maxWidth;
        private int maxHeight;

        public bool init(int maxW, int maxH)
        {
            maxWidth = maxW;
            maxHeight = maxH;
            return maxW > 0 && maxH > 0;
        }

        /// <summary>
        /// Detects faces in the image file. count receives how many entries of results were filled.
        /// mode and detectWidth are accepted as the callers pass them; the stand-in does not use them.
        /// </summary>
        /// <returns>0: done, -1: the image could not be read</returns>
        public int ExecDetect(string file, ref int count, DetectResult_ex[] results, int mode, int detectWidth)
        {
            count = 0;
            Size size;
            try
            {
                using (Image image = Image.FromFile(file))
                {
                    size = image.Size;
                }
            }
            catch (Exception)
            {
                return -1;
            }

            int side = Math.Min(size.Width, size.Height) / 2;
            if (maxWidth > 0) side = Math.Min(side, maxWidth);
            if (maxHeight > 0) side = Math.Min(side, maxHeight);
            if (side > 0 && results.Length > 0)
            {
                results[0].rect = new int[] { (size.Width - side) / 2, (size.Height - side) / 2, side, side };
                count = 1;
            }
            return 0;
        }

        public void Dispose()
        {
        }
    }
}
