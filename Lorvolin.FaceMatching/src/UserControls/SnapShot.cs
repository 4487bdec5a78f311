/*
 * Lets the user save a bitmap as a BMP file, proposing a name built from the given time. The
 * bitmap is disposed in every case, so callers must not use it afterwards.
 */
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// Class to SnapShot.
    /// </summary>
    public class SnapShot
    {
        /// <summary>
        /// Format of snapshot.
        /// </summary>
        private string FILE_FORMAT_TYPE = "yyyy-MM-dd_hh'h'mm'min'ss's'fff'ms'";

        /// <summary>
        /// in this function will save snap shot
        /// </summary>
        /// <param name="bmp">Bmp.</param>
        /// <param name="time">Time.</param>
        public void SnapShotSave(string mCameraName, Bitmap bmp, DateTime time)
        {
            try
            {
                // A null bitmap returns silently without showing a dialog.
                if (bmp == null)
                {
                    return;
                }

                SaveFileDialog useSaveFileDialog = null;
                try
                {
                    useSaveFileDialog = new SaveFileDialog();
                    useSaveFileDialog.Filter = "bmp files (*.bmp)|*.bmp";
                    useSaveFileDialog.Title = Resources.STR_08_023;

                    // `hh` is the 12-hour clock with no AM/PM marker, so morning and evening times
                    // give names of the same form.
                    useSaveFileDialog.FileName = time.ToString(FILE_FORMAT_TYPE);
                    if (useSaveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        // The bitmap is disposed here after saving, and again in `finally` whether
                        // or not the user saved.
                        using (bmp)
                        {
                            bmp.Save(useSaveFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
                        }
                    }
                }
                finally
                {
                    if (bmp != null)
                    {
                        bmp.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                //Throw the exception to parent layers
                throw new FaceMatchingException(ex);
            }
        }
    }
}
