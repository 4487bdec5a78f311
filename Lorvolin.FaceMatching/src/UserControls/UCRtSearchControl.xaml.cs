/*
 * Holds one face-image slot: an image, name, gender, age and remarks, plus userId and imagePath.
 * It can be filled from a modal UCRegisterFaceSelectWindow opened by button1 or its context menu,
 * and cleared by the delete menu, Backspace, the clear button or an alarm-check change. f_flg
 * marks whether an image is set; each assignment raises AlarmCondImageUpdateEvent, and GetImgURI
 * reads imagePath through it. MenuDelete1 is enabled only while an image is set. Initialize must
 * supply the SDK engine that the dialog receives, and it may reveal the registered/unregistered
 * checkboxes. Drops on button1 go out through ImageDropEvent, except drags carrying a DropInfo
 * marked unregistered.
 */
using Genetec.Sdk;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Lorvolin.FaceMatching.UserControls
{
    public partial class UCRtSearchControl : ucDateTimeContain
    {

        #region イベント作成
        /// <summary>
        /// Raised from the f_flg setter on every assignment, even when the value does not change.
        /// </summary>
        public event EventHandler AlarmCondImageUpdateEvent;
        #endregion

        #region メンバ変数
        /// <summary>
        /// 画像指定フラグ
        /// </summary>
        private bool _f_flg;

        /// <summary>
        /// SDK
        /// </summary>
        private IEngine _sdk = null;
        #endregion


        #region プロパティ
        #region f_flg
        /// <summary>
        /// 画像が指定されているかどうか
        /// </summary>
        public bool f_flg
        {
            get { return this._f_flg; }
            set
            {
                this._f_flg = value;
                // The event fires after the field is updated, so handlers read the new value. It
                // fires synchronously, before the caller's following statements run.
                OnAlarmCondImageUpdateEvent();
            }
        }
        #endregion

        #region userId
        public string userId { get; set; }
        #endregion
        #region fUri
        public string fUri { get; set; }
        #endregion
        #region imagePath
        public string imagePath { get; set; }
        #endregion
        #endregion

        #region use関数

        #region UCSearchControl
        ContextMenu deleteMenu1 = new ContextMenu();
        public MenuItem MenuDelete1 = new MenuItem();
        public MenuItem MenuSelRegList1 = new MenuItem();
        /// <summary>
        /// UCPersonSearchのメインコンテキスト
        /// </summary>
        public UCRtSearchControl()
        {
            try
            {
                InitializeComponent();
                // Establishes the no-image state. Subscribers attach only after construction, so
                // at this point the event has no handlers.
                f_flg = false;
                MenuDelete1.Header = Properties.Resources.STR_01_073;
                MenuSelRegList1.Header = Properties.Resources.STR_01_071;
                deleteMenu1.Items.Add(MenuSelRegList1);
                deleteMenu1.Items.Add(MenuDelete1);
                // The select item is added before the delete item. Both share one ContextMenu on
                // button1.
                button1.ContextMenu = deleteMenu1;
                // Each time the menu opens, the handler re-enables the select item. Whether delete
                // is enabled is left to SetImg, DeleteImg and the clear paths.
                this.button1.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(this.button_n_ContextMenuOpening);


                this.MenuDelete1.Click += new System.Windows.RoutedEventHandler(Context1_Delete_Click);
                this.MenuSelRegList1.Click += new System.Windows.RoutedEventHandler(Context1_SelRegList_Click);
                // Delete starts disabled because no image is set yet.
                MenuDelete1.IsEnabled = false;
                //ツールチップ
                button1.ToolTip = Properties.Resources.STR_05_008;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        public void button_n_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                Button btnSender = sender as Button;
                if (btnSender != null)
                {
                    ContextMenu cm = btnSender.ContextMenu;
                    if (cm != null)
                    {

                        foreach (object obj in cm.Items)
                        {
                            if (obj is MenuItem)
                            {
                                MenuItem mnuTarget = obj as MenuItem;
                                // Items are matched by their header text against resource strings.
                                // MenuSelRegList1 matches STR_01_071, while MenuDelete1 uses
                                // STR_01_073, which is not matched, so its enabled state is not
                                // changed here.
                                if ((string)mnuTarget.Header == Properties.Resources.STR_01_071)
                                {
                                    mnuTarget.IsEnabled = true;
                                } else if ((string)mnuTarget.Header == Properties.Resources.STR_01_072)
                                {
                                    mnuTarget.IsEnabled = true;
                                }
                            }
                        }
                    }
                }
            }
            catch ( Exception) { 
            }
        }
        #endregion
        #region Initialize
        public void Initialize(IEngine sdk)
        {
            // The engine is stored for button1_Click. Until Initialize is called, the dialog is
            // constructed with null.
            _sdk = sdk;
            // Without this condition the checkboxes keep their XAML visibility, and
            // GetDetectStatus in the view returns null while they are hidden.
            if (CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK())){
                chkRegist.Visibility = Visibility.Visible;
                chkUnRegist.Visibility = Visibility.Visible;
            }
        }
        #endregion


        #region DeleteImg
        /// <summary>
        /// 画像とメタ情報を削除して、決定権限をfalseに変更する
        /// </summary>
        public void DeleteImg()
        {
            try
            {
                // With no image set, this is a no-op, so Backspace or the delete menu on an empty
                // slot changes nothing.
                if (f_flg)
                {
                    string tmpStr;
                    // The empty slot is shown with the placeholder image from the assembly's
                    // resources.
                    _img1.Source = new BitmapImage(new Uri(tmpStr = "/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png".ToString(), UriKind.Relative));
                    nameText.Text = tmpStr = null;
                    genderText.Text = tmpStr = null;
                    ageText.Text = tmpStr = null;
                    explain.Text = tmpStr = null;
                    nameText.ToolTip = tmpStr = null;
                    explain.ToolTip = tmpStr = null;
                    // imagePath is kept, but GetImgURI hides it once f_flg is false.
                    userId = tmpStr = null;

                    // Setting f_flg here raises AlarmCondImageUpdateEvent after the fields are
                    // already cleared.
                    f_flg = false;
                    MenuDelete1.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
        #endregion
        #region SetImg
        /// <summary>
        /// SetImg 
        /// </summary>
        /// <param name="img">ビットマップ</param>
        /// <param name="name"></param>
        /// <param name="sex"></param>
        /// <param name="age"></param>
        /// <param name="remarks"></param>

        public void SetImg(System.Windows.Media.Imaging.BitmapImage img, string name, string sex, string age, string remarks, string userId, string imgPath)
        {
            try
            {
                // A null img resets the slot instead of filling it. That path keeps userId and
                // imagePath and puts the passed name and remarks into the tooltips.
                if (img != null)
                {
                    _img1.Source = img;
                    // A whitespace-only name is shown as "-", and any other name is shown
                    // untrimmed. name must not be null, since Trim is called on it.
                    nameText.Text = string.IsNullOrEmpty(name.Trim()) ? "-" : name;
                    nameText.ToolTip = string.IsNullOrEmpty(name.Trim()) ? "-" : name;
                    genderText.Text = string.IsNullOrEmpty(sex) ? "-" : sex;
                    // 年齢が未入力時「歳」に対し「-」を返却するため対応
                    ageText.Text = string.Format(Properties.Resources.STR_05_012, string.Empty).Equals(age) ? "-" :age;
                    explain.Text = string.IsNullOrEmpty(remarks) ? "-" : remarks;
                    explain.ToolTip = string.IsNullOrEmpty(remarks) ? "-" : remarks;
                    this.userId = userId;
                    // f_flg is assigned before imagePath, so a handler of
                    // AlarmCondImageUpdateEvent that calls GetImgURI during this call still gets
                    // the previous path.
                    f_flg = true;
                    this.imagePath = imgPath;
                    MenuDelete1.IsEnabled = true;// メニュー削除を表示する。
                    // Resets the detection filter to registered-only, so the view's
                    // GetDetectStatus returns "1" after an image is chosen while the boxes are
                    // visible.
                    chkRegist.IsChecked = true;
                    chkUnRegist.IsChecked = false;
                }
                else
                {
                    string tmpStr;
                    _img1.Source = new BitmapImage(new Uri(tmpStr = "/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png".ToString(), UriKind.Relative));
                    nameText.Text = tmpStr = null;  
                    nameText.ToolTip = name;
                    genderText.Text = tmpStr = null;
                    ageText.Text = tmpStr = null;
                    explain.Text = tmpStr = null;
                    explain.ToolTip = remarks;
                    f_flg = false;
                    MenuDelete1.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
        #endregion
        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string tmpStr;
                // The clear button empties the text and userId but keeps imagePath and the
                // tooltips.
                nameText.Text = tmpStr = null;
                genderText.Text = tmpStr = null;
                ageText.Text = tmpStr = null;
                explain.Text = tmpStr = null;
                userId = tmpStr = null;

                // The image is reset, and f_flg cleared, only when a source is present.
                if (_img1.Source != null)
                {
                    _img1.Source = new BitmapImage(new Uri(tmpStr = "/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png".ToString(), UriKind.Relative));
                    f_flg = false;
                    MenuDelete1.IsEnabled = false;
                }

                // Both boxes are checked, which the view's GetDetectStatus reports as null,
                // meaning no filter.
                chkRegist.IsChecked = true;
                chkUnRegist.IsChecked = true;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
            
        }

        #region GetImg
        /// <summary>
        /// 画像パスを取得します。
        /// </summary>
        /// <returns>画像が指定されていない場合はnull</returns>
        public string GetImgURI()
        {
            // imagePath is returned only while an image is set, because the clear and delete paths
            // leave the stored path in place.
            if (f_flg)
            {
                return imagePath;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #endregion
        #region メニュー
        private void Context1_Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteImg();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each click opens a new modal dialog with the stored SDK engine. The snapshot
                // button is hidden and the dialog is owned by the containing window.
                UCRegisterFaceSelectWindow window = new UCRegisterFaceSelectWindow(_sdk);
                window.ShowSelectFaceFromSnapBtn = false;
                window.Owner = Window.GetWindow(this);
                window.ShowDialog();
                // Only a true result copies the dialog's saveData into the slot through SetImg.
                if ((bool)window.DialogResult)
                {
                    SetImg(window.saveData.s_faceImage, window.saveData.s_name,window.saveData.s_gender, window.saveData.s_age, window.saveData.s_remarks, window.saveData.s_user_id, window.saveData.s_imagePath);
                }
                // Focus returns to button1 so that a following Backspace reaches button1_KeyDown.
                button1.Focus();
                window.DataContext = null;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void button1_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Backspace deletes the image when button1 has keyboard focus.
                if (e.Key == Key.Back)
                {
                    DeleteImg();
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #region ImageDropEvent
        public event DragEventHandler ImageDropEvent;
        #endregion
        #region button1_Drop
        private void button1_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // Drops on button1 are only forwarded. With no subscriber, nothing happens.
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
        #region button1_PreviewDragOver

        private void button1_PreviewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                // A DropInfo whose P_info.unregist is true is refused with None. Any other data,
                // and any exception while reading it, ends in Copy below.
                var tmp_drop_info = ((DropInfo)e.Data.GetData(typeof(DropInfo)));
                if (tmp_drop_info != null && tmp_drop_info.P_info != null && tmp_drop_info.P_info.unregist == true)
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                // After reporting, execution falls through and accepts the drag as Copy.
                ExceptionAfterProc.AfterProc(ex);
            }
                e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }
        #endregion
        private void Context1_SelRegList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The select menu item reuses the button's click path, so both open the same
                // dialog.
                button1_Click(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        #region イベント
        #region clearImage_alarmCheckChange
        private void clearImage_alarmCheckChange(object sender, RoutedEventArgs e)
        {
            try
            {
                // On an alarm check change, only the image and f_flg are reset. The name, gender,
                // age, remarks and userId stay on screen.
                if (_img1.Source != null)
                {
                    string tmpStr;
                    _img1.Source = new BitmapImage(new Uri(tmpStr = "/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png".ToString(), UriKind.Relative));
                    f_flg = false;
                    this.MenuDelete1.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        #region イベント関数
        /// <summary>
        /// 指定フラグ変更イベントを発生させます
        /// </summary>
        protected virtual void OnAlarmCondImageUpdateEvent()
        {
            try
            {
                // Handler exceptions are wrapped here, then pass through the f_flg setter to
                // callers such as SetImg, which wraps them again.
                if (AlarmCondImageUpdateEvent != null)
                {
                    AlarmCondImageUpdateEvent(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
        #endregion
        #endregion

        #endregion

        public string GetSelectCategory()
        {
            // Returns null on every call.
            return null;
        }
    }
}
