/*
 * Displays an image that falls back to a placeholder bundled with the plugin when loading fails.
 * Both SetSource overloads attach ImageLoadFailed to ImageFailed before assigning Source, so a
 * failed load swaps in the placeholder.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.AlarmPlugin.Utilitys;

namespace Lorvolin.FaceMatching.AlarmPlugin.UserControls
{
    public class FaceMatchingImage : Image
    {
        public void SetSource(ImageSource Source)
        {
            this.ImageFailed -= new System.EventHandler<System.Windows.ExceptionRoutedEventArgs>(ImageLoadFailed);
            // Removing the handler before adding it keeps repeated calls to this overload from
            // stacking extra subscriptions.
            this.ImageFailed += new System.EventHandler<System.Windows.ExceptionRoutedEventArgs>(ImageLoadFailed);
            this.Source = Source;
        }

        public void SetSource(string SourcePath)
        {
            this.ImageFailed += new System.EventHandler<System.Windows.ExceptionRoutedEventArgs>(ImageLoadFailed);

            //キャッシュさせないようにする
            var tag = "?thumb=" + DateTime.UtcNow.ToString("HHmmssfff");

            // A call at 13:05:07.123 UTC requests SourcePath + "?thumb=130507123", so the URI
            // differs each millisecond.
            this.Source = new BitmapImage(new Uri(SourcePath + tag));
        }

        /// <summary>
        /// 画像読み込みエラー処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageLoadFailed(object sender, ExceptionRoutedEventArgs e)
        {
            try
            {
                FaceMatchingImage faceMatchingImage = (FaceMatchingImage)sender;
                // Loads the placeholder packed in the plugin assembly. Any error here goes to
                // ExceptionAfterProc and does not propagate.
                faceMatchingImage.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching.AlarmPlugin;Component/Resources/gender_unknown_2.png", UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                Lorvolin.FaceMatching.Utilitys.ExceptionAfterProc.AfterProc(ex);
            }
        }
    }
}
