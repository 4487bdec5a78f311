/*
 * Wraps a UCRtSearchControl (uCRtSearchControl1) behind an on/off switch that s_flag tracks. When
 * on, the inner control is enabled and both the overlay frame and the drop area are hidden. When
 * off, the overlay and drop area are shown and the inner control is disabled. The mouse handler
 * toggles through Switch and then raises CheckSwitchFlagEvent. SetImg loads an image into the
 * inner control and forces the switch on, and drops on the drop area go out through
 * ImageDropEvent. GetUserId and GetDetectStatus read the inner control's state; on failure they
 * record the exception in BetweenThreadVariable and return null instead of throwing.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCRtPersonSearchView.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRtPersonSearchView : ucDateTimeContain
    {
        #region メンバ変数
        /// <summary>
        /// スイッチフラグ
        /// </summary>
        private bool s_flag;
        #endregion

        #region イベントハンドラ
        #region CheckAgeErrFlag
        /// <summary>
        /// 年齢入力チェックのイベントを保持
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void CheckAgeErrFlag(object sender, SelectionChangedEventArgs e);
        #endregion
        #region CheckSwitchFlag
        /// <summary>
        /// スイッチ動作イベントを保持
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void CheckSwitchFlag(object sender, MouseButtonEventArgs e);
        #endregion
        #region CheckSwitchFlagEvent
        /// <summary>
        /// スイッチ動作イベント
        /// </summary>
        public event CheckSwitchFlag CheckSwitchFlagEvent;
        #endregion
        #endregion

        #region 定数
        /// <summary>
        /// 通常色
        /// </summary>
        private System.Windows.Media.Brush NormalColor =
            new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 58, 58, 58));

        /// <summary>
        /// フォーカスアウト時のエラー色
        /// </summary>
        private System.Windows.Media.Brush ErrorColor =
            new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 150, 0, 0));
        #endregion

        #region use関数

        #region UCPersonSearchWindow
        /// <summary>
        /// ノーマルコンストラクタ
        /// </summary>
        public UCRtPersonSearchView()
        {
            try
            {
                InitializeComponent();
                // The constructor starts in the on state, matching the on image and the hidden
                // overlay set below. Switch relies on s_flag matching what is displayed.
                s_flag = true;
                switchImg.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Lorvolin.FaceMatching;Component/Resources/onoff_switch_on.png", System.UriKind.Relative));
                enableFrame.Visibility = Visibility.Hidden;
                dropArea.Visibility = Visibility.Hidden;
                switchText.Text = Properties.Resources.STR_05_003;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        #endregion
        #region IsInvalid
        /// <summary>
        /// 入力値検査を行う
        /// </summary>
        /// <returns>条件を満たす場合:true, 満たさない場合:false</returns>
        public bool IsInvalid()
        {
            // Returns true (invalid) when the switch is off or the inner control has no image
            // (f_flg false). It returns false only when both conditions hold.
            if (!s_flag)
            {
                return true;
            }
            else if (!uCRtSearchControl1.f_flg)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region GetUserId
        /// <summary>
        /// ユーザーIDを取得する
        /// </summary>
        public string GetUserId()
        {
            try
            {
                // The user id is handed out only for a valid state; otherwise the method returns
                // null.
                if (!IsInvalid())
                    return uCRtSearchControl1.userId;
                else
                    return null;

            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so callers get null and have to check
                // BetweenThreadVariable.IsException to tell a failure from "no user".
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }

            return null;
        }
        #endregion

        #region GetDetectStatus
        /// <summary>
        /// 検知状態の取得
        /// </summary>
        /// <returns>0:未登録のみ 1:登録済のみ</returns>
        public string GetDetectStatus()
        {
            try
            {
                // While the checkboxes are not visible (the inner control's Initialize shows them
                // only when CommonUtil.IsEnableArea holds), the result is always null.
                if (uCRtSearchControl1.chkRegist.IsVisible)
                {
                    bool? chkResist = uCRtSearchControl1.chkRegist.IsChecked;
                    bool? chkUnResist = uCRtSearchControl1.chkUnRegist.IsChecked;
                    // "1" means only registered is checked and "0" means only unregistered. Both
                    // checked falls through to null, meaning no filter.
                    if (chkResist == true && chkUnResist != true)
                    {
                        return "1";
                    }
                    else if (chkResist != true && chkUnResist == true)
                    {
                        return "0";
                    }
                    else if (chkResist != true && chkUnResist != true)
                    {
                        // When neither box is checked, the method re-checks both on screen and
                        // returns null, the same as the both-checked case.
                        uCRtSearchControl1.chkRegist.IsChecked = true;
                        uCRtSearchControl1.chkUnRegist.IsChecked = true;
                    }
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return null;
        }
        #endregion
        #region Switch
        /// <summary>
        /// スイッチの押下状態によりオフオンする
        /// </summary>
        public void Switch()
        {
            try
            {
                string tmpStr;
                // The branch is chosen by the current state, so each call flips it: on becomes off
                // and off becomes on.
                if (s_flag)
                {
                    switchImg.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Lorvolin.FaceMatching;Component/Resources/onoff_switch_off.png", System.UriKind.Relative));
                    enableFrame.Visibility = Visibility.Visible;
                    dropArea.Visibility = Visibility.Visible;
                    // Turning off shows the overlay and drop area and disables the inner control,
                    // so its button and menus cannot be used until the switch is turned back on.
                    switchText.Text = switchText.Text = tmpStr = Properties.Resources.STR_05_004;

                    uCRtSearchControl1.IsEnabled = false;
                    s_flag = false;
                }
                else
                {
                    switchImg.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Lorvolin.FaceMatching;Component/Resources/onoff_switch_on.png", System.UriKind.Relative));
                    enableFrame.Visibility = Visibility.Hidden;
                    dropArea.Visibility = Visibility.Hidden;
                    switchText.Text = tmpStr = Properties.Resources.STR_05_003;

                    // Turning on restores the constructor's layout and re-enables the inner
                    // control.
                    uCRtSearchControl1.IsEnabled = true;
                    s_flag = true;
                }
            }
            catch (Exception ex)
            {
                // The exception is wrapped and rethrown. switch_MouseLeftButtonDown catches it,
                // while SetImg wraps it again.
                throw new FaceMatchingException(ex);
            }
        }
        #endregion
        #endregion

        #region イベント作成
        #region スイッチ押下イベント
        /// <summary>
        /// スイッチ押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void switch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Switch runs first, so CheckSwitchFlagEvent subscribers already see the new
                // s_flag through IsInvalid.
                Switch();
                if (CheckSwitchFlagEvent != null)
                    this.CheckSwitchFlagEvent(sender, e);
            }
            catch (Exception ex)
            {
                // A failure in Switch or in a subscriber is reported and the click is marked
                // handled.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        #region 人物検索 SetImg
        /// <summary>
        /// 人物検索 SetImg
        /// </summary>
        /// <param name="img"> ビットマップ画像</param>
        /// <param name="imgUri"> 画像リンクパス</param>
        /// <param name="userId"> 画像ユーザーID</param>
        public void SetImg(System.Windows.Media.Imaging.BitmapImage img, string imgUri , string userId, string imagePath)
        {
            try
            {
                // Name, sex, age and remarks are passed as empty strings, so the inner control
                // shows "-" for name and remarks. An image that is not null also sets its f_flg to
                // true.
                uCRtSearchControl1.SetImg(img,"","","","", userId, imagePath);
                // Forcing s_flag to false makes the next Switch always land in the on state,
                // enabling the inner control whatever the switch showed before.
                s_flag = false;

                Switch();
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
        #endregion
        #region ImageDropEvent
        public event DragEventHandler ImageDropEvent;
        #endregion
        #region dropArea_Drop
        private void dropArea_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // The drop is only forwarded. With no subscriber, nothing happens.
                if (ImageDropEvent != null)
                    this.ImageDropEvent(sender, e);

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion
        #region dropArea_PreviewDragOver

        private void dropArea_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Every drag over the drop area is offered as Copy. Marking it handled stops the
            // default drag-over effect from replacing it.
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }
        #endregion
        #endregion
    }
}
