/*
 * Hosts a person search panel that can be switched on and off, and hands out the search conditions
 * held in the embedded uCSearchControl1. The flag s_flag records whether the panel is on, and
 * Switch() flips it along with the switch image, caption, overlay frame, drop areas and the inner
 * control's enabled state. The SetImg methods store a face image and its box into one of two
 * slots, then force the panel on. Getters return a value only while the panel is on and the inner
 * control reports no error; otherwise they return null, and exceptions are recorded in
 * BetweenThreadVariable instead of thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCPersonSerchView.xaml の相互作用ロジック
    /// </summary>
    public partial class UCPersonSerchView : ucDateTimeContain
    {
        /// <summary>
        /// Starts in the on state, matching the turn-on branch of Switch(): s_flag is true, the on
        /// image and caption are shown, and the overlay frame and both drop areas are hidden.
        /// Exceptions go to ExceptionAfterProc.AfterProc rather than out of the constructor.
        /// </summary>
        public UCPersonSerchView()
        {
            try
            {
                InitializeComponent();
                s_flag = true;

                // デフォルト値　スイッチ=on
                switchImg.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/onoff_switch_on.png", UriKind.Relative));
                enableFrame.Visibility = Visibility.Collapsed;
                dropArea1.Visibility = Visibility.Collapsed;
                dropArea2.Visibility = Visibility.Collapsed;
                switchText.Text = FaceMatching.Properties.Resources.STR_01_003;

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }
        #region "メンバ変数"

        /// <summary>
        /// True while the panel is on and its conditions take part in the search. Switch() toggles
        /// it; the SetImg methods set it to false just before calling Switch() so that the call
        /// lands in the turn-on branch.
        /// </summary>
        private bool s_flag;
        /// <summary>
        /// Background for searchView and the inner view when no error is shown; Switch() restores
        /// it when the panel turns off.
        /// </summary>
        private Brush NormalColor = new SolidColorBrush(Color.FromArgb(0xff, 0x3a, 0x3a, 0x3a));
        /// <summary>
        /// Background put on searchView by the age-check handler while uCSearchControl1.err_flag is
        /// set.
        /// </summary>
        private Brush ErrorColor = new SolidColorBrush(Color.FromArgb(0xff, 0x96, 0x00, 0x00));
        /// <summary>
        /// 年齢比較エラーフラグ
        /// </summary>
        public bool SearchCndErrFlg { get; set; } = false;
        #endregion

        #region "イベント"

        /// <summary>
        /// Signature of CheckAgeErrFlagEvent, which receives the inner control's selection-change
        /// sender and arguments unchanged.
        /// </summary>
        public delegate void CheckAgeErrFlag(object sender, SelectionChangedEventArgs e);
        public delegate void CheckSwitchFlag(object sender, MouseButtonEventArgs e);
        public delegate void SearchCondErrChk(object sender, EventArgs e);

        /// <summary>
        /// 年齢比較エラーチェックイベント
        /// </summary>
        public event CheckAgeErrFlag CheckAgeErrFlagEvent;
        /// <summary>
        /// 個別の検索条件エラーチェックイベント
        /// </summary>
        public event SearchCondErrChk SearchCondErrChkEvent;

        #endregion

        #region "メソッド"

        /// <summary>
        /// 全体の検索条件が不正か判定
        /// </summary>
        /// <returns></returns>
        public bool IsInvalid()
        {
            // Invalid means the panel is on and the inner control reports an error; a panel that
            // is off is never invalid, whatever err_flag holds.
            if (uCSearchControl1.err_flag && s_flag)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 全体の検索条件を利用か判定
        /// </summary>
        /// <returns></returns>
        public bool IsSearch()
        {
            // Together with IsInvalid this gives three states: off (both false), on with error
            // (IsInvalid true), and on without error (IsSearch true).
            if (!uCSearchControl1.err_flag && s_flag)
            {
                return true;
            }
            return false;
        }

        // 画像1取得
        public System.Windows.Media.Imaging.BitmapImage GetImage1()
        {
            try
            {
                // Slot 1 counts only when f1_flg is set, which SetImg1 and SetImgInstance do. The
                // cast throws if Source is not a BitmapImage; the catch below turns that into a
                // null result.
                if (!IsInvalid() && IsSearch() && uCSearchControl1.f1_flg)
                {
                    return (BitmapImage)uCSearchControl1._img1.Source;
                }
            }
            catch (Exception ex)
            {
                // Errors are not rethrown but stored in BetweenThreadVariable, so a caller must
                // check IsException to tell a failure from an off or invalid panel, since both
                // return null. Every getter below follows this pattern.
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }

            return null;
        }
        public string GetImage1Uri()
        {
            try
            {
                if (!IsInvalid() && IsSearch() && uCSearchControl1.f1_flg)
                {
                    // f1Uri is the string passed with the image to SetImg1 or SetImgInstance,
                    // returned unchanged.
                    return uCSearchControl1.f1Uri;
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }

            return null;
        }


        // 画像2取得
        public System.Windows.Media.Imaging.BitmapImage GetImage2()
        {
            try
            {
                // Same gating as slot 1 but on f2_flg, which SetImgInstance clears and SetImg2
                // sets.
                if (!IsInvalid() && IsSearch() && uCSearchControl1.f2_flg)
                {
                    return (BitmapImage)uCSearchControl1._img2.Source;
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }

            return null;
        }
        public string GetImage2Uri()
        {
            try
            {
                if (!IsInvalid() && IsSearch() && uCSearchControl1.f2_flg)
                {
                    return uCSearchControl1.f2Uri;
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }

            return null;
        }

        // 性別
        public string GetGender()
        {
            try
            {
                if (!IsInvalid() && IsSearch())
                {
                    // The combobox's displayed text, not its index, is converted, so the result
                    // depends on matching the strings tested in ConvComboboxData; text that
                    // matches none gives null.
                    return ConvComboboxData(uCSearchControl1.sex.Text);
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return null;
        }

        // 年齢最小
        public string GetAgeMin()
        {
            try
            {
                if (!IsInvalid() && IsSearch())
                {
                    // Returns an age band code, e.g. "30" when the selected text equals the label
                    // stored under KEY2_3.
                    return ConvComboboxData(uCSearchControl1.ageMin.Text);
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return null;
        }

        // 年齢最大
        public string GetAgeMax()
        {
            try
            {
                if (!IsInvalid() && IsSearch())
                {
                    // Uses the same conversion as GetAgeMin, so both ends share the "10" to "60"
                    // codes.
                    return ConvComboboxData(uCSearchControl1.ageMax.Text);
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return null;
        }

        /// <summary>
        /// Loads one image as a fresh search. Slot 1 gets the image and URI. Slot 2 goes back to
        /// the placeholder resource, with f2_flg cleared and its delete menu disabled. The gender
        /// and both age combos return to index 0.
        /// </summary>
        public void SetImgInstance(BitmapImage img,string imgUri)
        {
            try
            {
                if (img != null)
                {
                    uCSearchControl1._img1.Source = img;
                    uCSearchControl1.f1Uri = imgUri;
                    uCSearchControl1._img2.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png".ToString(), UriKind.Relative));
                    uCSearchControl1.sex.SelectedIndex = 0;
                    uCSearchControl1.ageMin.SelectedIndex = 0;
                    uCSearchControl1.ageMax.SelectedIndex = 0;
                    // Clearing s_flag before Switch() makes Switch take its turn-on branch, so a
                    // non-null image leaves the panel on and the inner control enabled.
                    s_flag = false;
                    uCSearchControl1.f1_flg = true;
                    uCSearchControl1.f2_flg = false;
                    uCSearchControl1.MenuDelete1.IsEnabled = true;
                    uCSearchControl1.MenuDelete2.IsEnabled = false;
                }
                // With a null img nothing is stored, and this call simply toggles the current
                // on/off state.
                Switch();

            }
            catch (Exception ex)
            {
                // Unlike the getters, the setters wrap and rethrow, so callers see failures
                // directly.
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// Fills slot 1 only; slot 2 and the combos keep their values. The face box values are kept
        /// as the given strings and returned unchanged by GetFace1_X through GetFace1_H.
        /// </summary>
        public void SetImg1(BitmapImage img,string imgUri,string face_x,string face_y,string face_w,string face_h)
        {
            try
            {
                if (img != null)
                {
                    uCSearchControl1._img1.Source = img;
                    uCSearchControl1.f1Uri = imgUri;
                    // Cleared so that the following Switch() turns the panel on, as in
                    // SetImgInstance.
                    s_flag = false;
                    uCSearchControl1.f1_flg = true;
                    uCSearchControl1.MenuDelete1.IsEnabled = true;
                    uCSearchControl1.face1_x = face_x;
                    uCSearchControl1.face1_y = face_y;
                    uCSearchControl1.face1_w = face_w;
                    uCSearchControl1.face1_h = face_h;
                }
                Switch();
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }

        }

        /// <summary>
        /// Mirror of SetImg1 for slot 2, leaving slot 1 untouched.
        /// </summary>
        public void SetImg2(BitmapImage img,string imgUri, string face_x, string face_y, string face_w, string face_h)
        {
            try
            {
                if (img != null)
                {
                    uCSearchControl1._img2.Source = img;
                    uCSearchControl1.f2Uri = imgUri;
                    s_flag = false;
                    uCSearchControl1.f2_flg = true;
                    uCSearchControl1.MenuDelete2.IsEnabled = true;
                    uCSearchControl1.face2_x = face_x;
                    uCSearchControl1.face2_y = face_y;
                    uCSearchControl1.face2_w = face_w;
                    uCSearchControl1.face2_h = face_h;
                }
                Switch();
            }
            catch(Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// コンボボックスの値をコードに変換
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string ConvComboboxData(string param)
        {
            // Stays null when the text matches none of the known labels.
            string selectStr = null;
            try
            {
                // Gender labels from the resources are tested first and map to "0" and "1"; only
                // if neither matches are the age labels tried.
                if (FaceMatching.Properties.Resources.STR_01_046 == param)
                {
                    selectStr = "0";
                }
                else if (FaceMatching.Properties.Resources.STR_01_047 == param)
                {
                    selectStr = "1";
                }
                else
                {
                    // Age labels come from ParameterInfo under KEY1_AGE_CODE. Sub keys KEY2_1 to
                    // KEY2_6 map in order to "10" through "60", so a match on KEY2_6 gives "60".
                    // Each branch repeats the lookup, so a full miss performs six calls.
                    if (ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_AGE_CODE, ParameterInfo.KEY2_1) == param)
                    {
                        selectStr = "10";
                    }
                    else if (ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_AGE_CODE, ParameterInfo.KEY2_2) == param)
                    {
                        selectStr = "20";
                    }
                    else if (ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_AGE_CODE, ParameterInfo.KEY2_3) == param)
                    {
                        selectStr = "30";
                    }
                    else if (ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_AGE_CODE, ParameterInfo.KEY2_4) == param)
                    {
                        selectStr = "40";
                    }
                    else if (ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_AGE_CODE, ParameterInfo.KEY2_5) == param)
                    {
                        selectStr = "50";
                    }
                    else if (ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_AGE_CODE, ParameterInfo.KEY2_6) == param)
                    {
                        selectStr = "60";
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            return selectStr;
        }
        #endregion

        #region "プライベートメソッド"

        /// <summary>
        /// オン/オフ切り替え
        /// </summary>
        private void Switch()
        {
            try
            {
                // Turning off shows the overlay frame and both drop areas and disables the inner
                // control. It also clears the error colouring and alert icon, since an off panel
                // is never invalid.
                if (s_flag)
                {
                    //オフに変更
                    switchImg.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/onoff_switch_off.png", UriKind.Relative));
                    enableFrame.Visibility = Visibility.Visible;
                    switchText.Text = FaceMatching.Properties.Resources.STR_01_004;
                    uCSearchControl1.IsEnabled = false;
                    dropArea1.Visibility = Visibility.Visible;
                    dropArea2.Visibility = Visibility.Visible;
                    s_flag = false;
                    searchView.Background = NormalColor;
                    uCSearchControl1.view.Background = NormalColor;
                    alertImg.Visibility = Visibility.Collapsed;
                }
                else
                {
                    //オンに変更
                    switchImg.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/onoff_switch_on.png", UriKind.Relative));
                    // Turning on reverses the visibility and enabled state but leaves background
                    // and alert as they are; the age-check handler updates them next.
                    enableFrame.Visibility = Visibility.Collapsed;
                    switchText.Text = FaceMatching.Properties.Resources.STR_01_003;
                    uCSearchControl1.IsEnabled = true;
                    dropArea1.Visibility = Visibility.Collapsed;
                    dropArea2.Visibility = Visibility.Collapsed;
                    s_flag = true;
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
        /// <summary>
        /// On/Offボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void switch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Each click toggles the panel; the event is marked handled only when Switch
                // fails.
                Switch();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// コントロール更新時の年齢比較エラーイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uCSearchControl1_SearchControlAgeCheckEvent(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The error display follows the inner control's err_flag as it stands after its
                // selection change.
                if (uCSearchControl1.err_flag)
                {
                    this.searchView.Background = this.ErrorColor;
                    alertImg.Visibility = Visibility.Visible;
                }
                else
                {
                    this.searchView.Background = this.NormalColor;
                    alertImg.Visibility = Visibility.Collapsed;
                }
                // Subscribers are called after the colours are set, with the inner control's
                // sender and args, so they see the updated state through IsInvalid and IsSearch.
                if (this.CheckAgeErrFlagEvent != null)
                {
                    this.CheckAgeErrFlagEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 画像1ドラッグ&ドロップイベント
        /// </summary>
        public event DragEventHandler Image1DropEvent;
        /// <summary>
        /// 画像2ドラッグ&ドロップイベント
        /// </summary>
        public event DragEventHandler Image2DropEvent;
        /// <summary>
        /// 画像1ドロップ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dropArea1_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // Drop areas are visible only while the panel is off, so drops arrive only then.
                // This control forwards the drop and stores nothing itself.
                if (Image1DropEvent != null)
                {
                    Image1DropEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void dropArea1_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Accepts every drag as a copy without checking the data format, and marks the event
            // handled so a drop is allowed over the area.
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        /// <summary>
        /// 画像2ドロップ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dropArea2_Drop(object sender, DragEventArgs e)
        {
            try
            {
                if (Image2DropEvent != null)
                {
                    Image2DropEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void dropArea2_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Same acceptance as for drop area 1.
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        /// <summary>
        /// 類似度値取得
        /// </summary>
        /// <returns></returns>
        public string GetSim()
        {
            try
            {
                // The similarity value is offered only when CommonUtil.IsOverFMVer3_00() returns
                // true; otherwise the result is null even for a valid panel.
                if (CommonUtil.IsOverFMVer3_00())
                {
                    // Unlike the image getters, either filled slot is enough here.
                    if (!IsInvalid() && IsSearch() && (uCSearchControl1.f1_flg || uCSearchControl1.f2_flg))
                    {
                        return uCSearchControl1.sim.SliderSimilarity;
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

        /// <summary>
        /// 画像1：顔抽出座標x取得
        /// </summary>
        /// <returns></returns>
        public string GetFace1_X()
        {
            try
            {
                // Returns the string stored by SetImg1; it is not parsed or range-checked here.
                if (!IsInvalid() && IsSearch() && uCSearchControl1.f1_flg)
                {
                    return uCSearchControl1.face1_x;
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return null;
        }

        /// <summary>
        /// 画像1：顔抽出座標y取得
        /// </summary>
        /// <returns></returns>
        public string GetFace1_Y()
        {
            try
            {
                if (!IsInvalid() && IsSearch() && uCSearchControl1.f1_flg)
                {
                    return uCSearchControl1.face1_y;
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return null;
        }

        /// <summary>
        /// 画像1：顔抽出座標w取得
        /// </summary>
        /// <returns></returns>
        public string GetFace1_W()
        {
            try
            {
                if (!IsInvalid() && IsSearch() && uCSearchControl1.f1_flg)
                {
                    return uCSearchControl1.face1_w;
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return null;
        }

        /// <summary>
        /// 画像1：顔抽出座標h取得
        /// </summary>
        /// <returns></returns>
        public string GetFace1_H()
        {
            try
            {
                if (!IsInvalid() && IsSearch() && uCSearchControl1.f1_flg)
                {
                    return uCSearchControl1.face1_h;
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return null;
        }

        /// <summary>
        /// 画像2：顔抽出座標x取得
        /// </summary>
        /// <returns></returns>
        public string GetFace2_X()
        {
            try
            {
                // Slot 2 coordinates, stored by SetImg2 and gated on f2_flg instead of f1_flg.
                if (!IsInvalid() && IsSearch() && uCSearchControl1.f2_flg)
                {
                    return uCSearchControl1.face2_x;
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return null;
        }

        /// <summary>
        /// 画像2：顔抽出座標y取得
        /// </summary>
        /// <returns></returns>
        public string GetFace2_Y()
        {
            try
            {
                if (!IsInvalid() && IsSearch() && uCSearchControl1.f2_flg)
                {
                    return uCSearchControl1.face2_y;
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return null;
        }

        /// <summary>
        /// 画像2：顔抽出座標w取得
        /// </summary>
        /// <returns></returns>
        public string GetFace2_W()
        {
            try
            {
                if (!IsInvalid() && IsSearch() && uCSearchControl1.f2_flg)
                {
                    return uCSearchControl1.face2_w;
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return null;
        }

        /// <summary>
        /// 画像2：顔抽出座標h取得
        /// </summary>
        /// <returns></returns>
        public string GetFace2_H()
        {
            try
            {
                if (!IsInvalid() && IsSearch() && uCSearchControl1.f2_flg)
                {
                    return uCSearchControl1.face2_h;
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return null;
        }

        /// <summary>
        /// マスク装着のみ取得
        /// </summary>
        /// <returns></returns>
        public string GetMaskFace()
        {
            // Independent of the switch and the inner control: reads the FaceSearchOnlyWearingMask
            // setting as an integer and returns it as text, e.g. 1 gives "1".
            try
            {
                try
                {
                    // Any failure to read the setting is caught by the inner handler and yields
                    // "0".
                    int maskFaceFlg = CommonUtil.GetAsInt("FaceSearchOnlyWearingMask");
                    return maskFaceFlg.ToString();
                }
                catch (Exception)
                {
                    //FaceSearchOnlyWearingMask属性が無い場合
                    return "0";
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
    }
}
