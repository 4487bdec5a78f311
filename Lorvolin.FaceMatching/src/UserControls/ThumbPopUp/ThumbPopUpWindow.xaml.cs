/*
 * Shows a face thumbnail in a small pop-up window and, when the notify setting allows it, outlines
 * the matched face on it. Each constructor first loads the image, either from a URI through
 * JsonUtil or by cloning the bitmap the source item already holds, and assigns it to Thumbnail,
 * which sizes ImgFace. It then reads the face box from four string fields, trims it so it doesn't
 * run past the right or bottom edge, and places it on FaceRect. The window closes itself when it
 * is deactivated, and _fNowClosing keeps that from starting a second close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Utilitys;


namespace Lorvolin.FaceMatching.UserControls.ThumbPopUp
{
    /// <summary>
    /// ThumbPopUpWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ThumbPopUpWindow : System.Windows.Window
    {
        /// <summary>
        /// Setting a bitmap shows it in ImgFace and sizes the control to exactly PixelWidth by
        /// PixelHeight, so face coordinates map one to one onto image pixels. The value must not be
        /// null, because its size is read right away.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage Thumbnail
        {
            get
            {
                return _imgThumbnail;
            }
            set
            {
                _imgThumbnail = value;
                ImgFace.Source = _imgThumbnail;
                ImgFace.Width = _imgThumbnail.PixelWidth;
                ImgFace.Height = _imgThumbnail.PixelHeight;
            }
        }
        private System.Windows.Media.Imaging.BitmapImage _imgThumbnail = null;

        private bool _fNowClosing = false;

        public ThumbPopUpWindow(RTAlarmDataList item)
        {
            InitializeComponent();

            JsonUtil obj = new JsonUtil();
            if (!string.IsNullOrEmpty(item.matchingFaceUri))
            {
                Thumbnail = obj.ConvUriToImage2(item.matchingFaceUri);
            }
            else
            {
                // Clone gives the pop-up its own copy of the item's bitmap instead of sharing the
                // same object.
                Thumbnail = item.matchingFace.Clone();
            }
            obj = null;

            if (CommonUtil.SettingNotifyItem.IsDispFaceFrameOnAlarm)
            {
                // If any of the four values is null or empty, FaceRect is left untouched.
                if (!string.IsNullOrEmpty(item.matching_face_x) &&
                     !string.IsNullOrEmpty(item.matching_face_y) &&
                     !string.IsNullOrEmpty(item.matching_face_w) &&
                     !string.IsNullOrEmpty(item.matching_face_h))
                {
                    int iX = CommonUtil.GetInt(item.matching_face_x, 0);
                    int iY = CommonUtil.GetInt(item.matching_face_y, 0);
                    int iW = CommonUtil.GetInt(item.matching_face_w, 0);
                    int iH = CommonUtil.GetInt(item.matching_face_h, 0);

                    // This trims the box to the image. With a 320-pixel-wide image, iX 300 and iW
                    // 40 give 340 > 320, so iW becomes 20 and the frame ends at the right edge.
                    // Only the width and height are cut; the origin stays as given.
                    if (iX + iW > ImgFace.Width)
                    {
                        iW = (int)ImgFace.Width - iX;
                    }
                    if (iY + iH > ImgFace.Height)
                    {
                        iH = (int)ImgFace.Height - iY;
                    }

                    Canvas.SetLeft(FaceRect, iX);
                    Canvas.SetTop(FaceRect, iY);
                    FaceRect.Width = iW;
                    FaceRect.Height = iH;
                    FaceRect.Visibility = Visibility.Visible;
                }

            }
        }
        public ThumbPopUpWindow(UCTimeLineIcon item)
        {
            InitializeComponent();

            JsonUtil obj = new JsonUtil();
            if (!string.IsNullOrEmpty(item.thumbnailUri))
            {
                Thumbnail = obj.ConvUriToImage2(item.thumbnailUri);
            }
            else
            {
                Thumbnail = item.Thumbnail.Clone();
            }
            obj = null;

            // Besides the global setting, the frame is drawn only when item.IsCalledByAlarmSearch
            // is set.
            if (CommonUtil.SettingNotifyItem.IsDispFaceFrameOnAlarm && item.IsCalledByAlarmSearch)
            {
                if (!string.IsNullOrEmpty(item.face_x) &&
                    !string.IsNullOrEmpty(item.face_y) &&
                    !string.IsNullOrEmpty(item.face_w) &&
                    !string.IsNullOrEmpty(item.face_h))
                {
                    int iX = CommonUtil.GetInt(item.face_x, 0);
                    int iY = CommonUtil.GetInt(item.face_y, 0);
                    int iW = CommonUtil.GetInt(item.face_w, 0);
                    int iH = CommonUtil.GetInt(item.face_h, 0);

                    if (iX + iW > ImgFace.Width)
                    {
                        iW = (int)ImgFace.Width - iX;
                    }
                    if (iY + iH > ImgFace.Height)
                    {
                        iH = (int)ImgFace.Height - iY;
                    }

                    Canvas.SetLeft(FaceRect, iX);
                    Canvas.SetTop(FaceRect, iY);
                    FaceRect.Width = iW;
                    FaceRect.Height = iH;
                    FaceRect.Visibility = Visibility.Visible;
                }
            }
        }

        #region イベント

        //アクティブ解除時
        private void ThumbPopWindow_Deactivated(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("ThumbPopWindow_Deactivated");
            try
            {
                // The closing handler sets _fNowClosing first, so a deactivation that arrives
                // while the window is already closing doesn't call Close a second time.
                if (!_fNowClosing)
                {	//非表示
                    Close();
                }
            }
            catch (Exception exc)
            {
                // Failures are only written to the trace output and are not rethrown.
                System.Diagnostics.Trace.WriteLine("ThumbPopWindow_Deactivated:Exception:" + exc.Message);
            }
        }

        private void ThumbPopWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _fNowClosing = true;
        }

        #endregion
    }
}
