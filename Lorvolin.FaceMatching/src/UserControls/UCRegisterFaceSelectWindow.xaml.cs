/*
 * Lets the user pick a face from a paged, filterable list of registered people, or take one from a
 * snapshot dialog, and reports the pick through saveData and DialogResult. The list control and
 * the narrowing-down control are linked when the list loads, when people are downloaded and when a
 * search runs. Selection changes fill the preview border, text boxes and gender radio buttons. The
 * m_blnSelectImageFromSnap flag marks a preview that came from the snapshot dialog: such a preview
 * is kept when the list has no selection, and OK then succeeds without a list item. When
 * CommonUtil.IsOverFMVer5_00() is true, searches and page changes reload one page at a time, and
 * UpdatePage resizes the navigator after each load.
 */
using Genetec.Sdk;

using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// One chosen registered person as the dialog returns it, with the face image and the source
    /// row's string fields, and the category held as an integer key instead of its text.
    /// </summary>
    public class SaveData
    {
        public String s_user_id { get; set; }
        public BitmapImage s_faceImage { get; set; }
        public String s_name { get; set; }
        public String s_age { get; set; }
        public String s_gender { get; set; }
        public String s_remarks { get; set; }
        public int category { get; set; }
        public String s_area { get; set; }
        public String s_imagePath { get; set; }
        public String s_face_x { get; set; }
        public String s_face_y { get; set; }
        public String s_face_w { get; set; }
        public String s_face_h { get; set; }

        public SaveData()
        { }

        /// <summary>
        /// Every string is stored as passed except s_category, which is turned into a key by
        /// searching CommonUtil.CategoryList for an equal value.
        /// </summary>
        public SaveData(String s_user_id, BitmapImage s_faceImage, String s_name, String s_age, String s_gender, String s_remarks, String s_category, String s_area, String s_imagePath, String s_face_x, String s_face_y, String s_face_w, String s_face_h)
        {
            this.s_user_id = s_user_id;
            this.s_faceImage = s_faceImage;
            this.s_name = s_name;
            this.s_age = s_age;
            this.s_gender = s_gender;
            this.s_remarks = s_remarks;
            this.s_imagePath = s_imagePath;
            this.s_face_x = s_face_x;
            this.s_face_y = s_face_y;
            this.s_face_w = s_face_w;
            this.s_face_h = s_face_h;

            // A SortedList enumerates in ascending key order, so when two keys share the same text
            // the lowest key wins. If s_category matches no value, category keeps its default of
            // 0. For example, text stored under key 3 gives category 3.
            System.Collections.Generic.SortedList<int, string> List = CommonUtil.CategoryList;
            foreach (System.Collections.Generic.KeyValuePair<int, String> cat in List)
            {
                if (cat.Value == s_category)
                {
                    this.category = cat.Key;
                    break;
                }
            }
            
            this.s_area = s_area;
        }
    }

    /// <summary>
    /// UCRegisterFaceSelectWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRegisterFaceSelectWindow : ucDateTimeContainWindow
    {
        /// <summary>
        /// Set only by the IEngine constructor, which also passes it to both child controls.
        /// </summary>
        private IEngine _sdk;

        /// <summary>
        /// Assigned only by okButton_Click when a list row is selected. A snapshot pick leaves it
        /// unchanged.
        /// </summary>
        public SaveData saveData
        {
            set;
            get;
        }

        /// <summary>
        /// True after a confirmed snapshot pick, and false again once a list row is selected. While
        /// true, losing the list selection or starting a search leaves the preview in place.
        /// </summary>
        private bool m_blnSelectImageFromSnap = false;

        public UCRegisterFaceSelectWindow()
        {
            // The wait cursor covers the XAML loading and is reset right after.
            Mouse.OverrideCursor = Cursors.Wait;
            InitializeComponent();

            Mouse.OverrideCursor = null;

        }

        /// <summary>
        /// This overload does not chain to the parameterless constructor, does not set _sdk and
        /// does not initialize the child controls. It only hides the list's context element when
        /// visible is false.
        /// </summary>
        public UCRegisterFaceSelectWindow(bool visible)
        {
            InitializeComponent();
            if (!visible)
            {
                uCRegistFaceSelectList1.context.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The parameterless constructor runs first, so the named child controls exist before
        /// Initialize is called on them.
        /// </summary>
        public UCRegisterFaceSelectWindow(IEngine sdk)
            : this()
        {
            this._sdk = sdk;
            uc_ListNarrowingDown.Initialize(this._sdk);
            uCRegistFaceSelectList1.Initialize(this._sdk);
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // In WPF, setting DialogResult on a window shown with ShowDialog closes it. On a
                // window not shown that way it throws InvalidOperationException, which the catch
                // passes to ExceptionAfterProc.
                this.DialogResult = false;
                Close();
            }
            catch (Exception case01)
            {
                ExceptionAfterProc.AfterProc(case01);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Also reached from a double-click and from the filter menu on the list, so it can run
        /// while the OK button is disabled.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RefferPersonData Item = (RefferPersonData)uCRegistFaceSelectList1.registerListview.SelectedItem;

                if (Item != null)
                {
                    JsonUtil jsonUtil = new JsonUtil();
                    // The image is loaded again from faceImageUri rather than taken from
                    // selectImage. The URI itself is also kept as s_imagePath.
                    BitmapImage faceImage = jsonUtil.ConvUriToImage(Item.faceImageUri);
                    SaveData sD = new SaveData(Item.user_id, faceImage, Item.name, Item.age, Item.gender, Item.remarks, Item.category,
                        Item.area, Item.faceImageUri, Item.face_x, Item.face_y, Item.face_w, Item.face_h);

                    saveData = sD;
                    this.DialogResult = true;
                }
                else
                {
                    // With no row selected, the result is true only after a snapshot pick.
                    // Otherwise it is false, which still closes the dialog.
                    if (m_blnSelectImageFromSnap)
                    {
                        this.DialogResult = true;
                    }
                    else
                    {
                        this.DialogResult = false;
                    }
                }

            }
            catch (Exception case01)
            {
                ExceptionAfterProc.AfterProc(case01);
                e.Handled = true;
            }
        }

        private void uCRegistFaceSelectList1_SelectionChangeEvent(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                RefferPersonData Item = (RefferPersonData)uCRegistFaceSelectList1.registerListview.SelectedItem;
                // With no row selected, for example after a page change reloads the list, the
                // details of a face taken from the list are cleared, as on a new search.
                if (Item == null)
                {
                    if (!m_blnSelectImageFromSnap)
                    {
                        selectBorder.Visibility = Visibility.Hidden;
                        selectImage.Source = null;
                        textBox1.Text = string.Empty;
                        textBox2.Text = string.Empty;
                        textBox3.Text = string.Empty;
                        manRaddioButton.IsChecked = false;
                        womanRaddioButton.IsChecked = false;
                        unknownRaddioButton.IsChecked = false;
                        okButton.IsEnabled = false;
                        uCRegistFaceSelectList1.mnu_FaceToSearchTarget.IsEnabled = false;
                    }
                    return;
                }

                // The rest of the handler runs only for a real row, and it replaces any snapshot
                // preview.
                selectBorder.Visibility = Visibility.Visible;
                selectBorder.BorderBrush = Brushes.Lime;

                JsonUtil jsonUtil = new JsonUtil();
                BitmapImage faceImage = jsonUtil.ConvUriToImage(Item.faceImageUri);

                jsonUtil = null;
                if (faceImage != null)
                {
                    // A frozen image can no longer change, so WPF skips change tracking for it and
                    // it can be shared across threads. CanFreeze is checked because Freeze throws
                    // on images that cannot be frozen.
                    if (faceImage.CanFreeze) faceImage.Freeze();
                }
                selectImage.Source = faceImage;
                textBox1.Text = Item.name;
                textBox2.Text = Item._age;
                textBox3.Text = Item.remarks;
                // Gender is compared against the three constants in order. Any other value,
                // including null, leaves all three buttons unchecked.
                if (Item._gender == FaceMatchingConst.MAN)
                {
                    manRaddioButton.IsChecked = true;
                    womanRaddioButton.IsChecked = false;
                    unknownRaddioButton.IsChecked = false;
                }
                else if (Item._gender == FaceMatchingConst.WOMAN)
                {
                    manRaddioButton.IsChecked = false;
                    womanRaddioButton.IsChecked = true;
                    unknownRaddioButton.IsChecked = false;
                }
                else if (Item._gender == FaceMatchingConst.UNKNOWN)
                {
                    manRaddioButton.IsChecked = false;
                    womanRaddioButton.IsChecked = false;
                    unknownRaddioButton.IsChecked = true;
                }
                else
                {
                    manRaddioButton.IsChecked = false;
                    womanRaddioButton.IsChecked = false;
                    unknownRaddioButton.IsChecked = false;
                }

                okButton.IsEnabled = true;
                uCRegistFaceSelectList1.mnu_FaceToSearchTarget.IsEnabled = true;

                // Cleared so that OK now returns this row through saveData instead of the snapshot
                // image.
                m_blnSelectImageFromSnap = false;
            }
            catch (Exception case01)
            {
                ExceptionAfterProc.AfterProc(case01);
                e.Handled = true;
            }
        }

        private void uCRegistFaceSelectList1_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Detaches both data contexts when the list is unloaded.
                this.DataContext = null;
                uCRegistFaceSelectList1.DataContext = null;
            }
            catch (Exception case01)
            {
                ExceptionAfterProc.AfterProc(case01);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Called after people are downloaded. It gives the narrowing-down control the list's
        /// current items as the source it filters, then reformats their date fields.
        /// </summary>
        private void PersonDownLoaded(object sender, EventArgs e)
        {
            try
            {
                uc_ListNarrowingDown.OrgListRTPersonItems = uCRegistFaceSelectList1.ListItems;
                uc_ListNarrowingDown.SetListDateTimeFormat_RTPerson();
            }
            catch (Exception case01)
            {
                ExceptionAfterProc.AfterProc(case01);

            }
        }

        private void uCRegistFaceSelectList1_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Skips list and version work while the XAML designer hosts the control.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                // The page navigator is shown only in server-paged mode. Otherwise it is
                // collapsed, and the page-change handler, which needs a visible navigator, never
                // loads anything.
                if (CommonUtil.IsOverFMVer5_00())
                {
                    this.ucPageNavigator1.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.ucPageNavigator1.Visibility = System.Windows.Visibility.Collapsed;
                }

                uc_ListNarrowingDown.OrgListRTPersonItems = uCRegistFaceSelectList1.ListItems;
                uc_ListNarrowingDown.SetListDateTimeFormat_RTPerson();

                this.UpdatePage();
            }
            catch (Exception case01)
            {
                ExceptionAfterProc.AfterProc(case01);
                e.Handled = true;
            }
        }

        private void uc_ListNarrowingDown_SearchClick(object sender, EventArgs e)
        {
            try
            {
                // A list-based preview is cleared because the search replaces the rows. A snapshot
                // preview survives the search.
                if (!m_blnSelectImageFromSnap)
                {
                    selectBorder.Visibility = Visibility.Hidden;
                    selectImage.Source = null;
                    textBox1.Text = string.Empty;
                    textBox2.Text = string.Empty;
                    textBox3.Text = string.Empty;
                    manRaddioButton.IsChecked = false;
                    womanRaddioButton.IsChecked = false;
                    unknownRaddioButton.IsChecked = false;
                    okButton.IsEnabled = false;
                    uCRegistFaceSelectList1.mnu_FaceToSearchTarget.IsEnabled = false;
                }

                // In paged mode the server is queried again from the first page. In the other mode
                // the already loaded items are filtered in place.
                if (CommonUtil.IsOverFMVer5_00())
                {
                    // 1ページ目から表示
                    this.ucPageNavigator1.SetCurrentPage(0);

                    // narrow down 
                    RegisteredImgCond cond = uc_ListNarrowingDown.GetNarrowDownCond();

                    // Age bounds are checked only when both are set. For example, min 40 and max
                    // 30 shows the error dialog and leaves the list as it was, while min 40 with
                    // no max loads normally.
                    if( cond.age_min == null || cond.age_max == null || cond.age_min <= cond.age_max )
                    {
                        // retrieve
                        this.uCRegistFaceSelectList1.LoadPerson(cond, 0);

                        // ページ情報の更新
                        this.UpdatePage();
                    }
                    else
                    {
                        // validation error
                        UCDialog dlg = new UCDialog();
                        // The dialog is owned by this window, so it stays above it while it is
                        // open.
                        dlg.AddMessage(Properties.Resources.STR_04_031, false);
                        dlg.SetBtnName(Properties.Resources.STR_01_045);
                        dlg.Owner = this;
                        dlg.ShowDialog();
                    }
                }
                else
                {
                    // 絞り込み
                    uCRegistFaceSelectList1.ListItems = uc_ListNarrowingDown.NarrowingDown_RTPerson();
                }
            }
            catch (Exception case01)
            {
                ExceptionAfterProc.AfterProc(case01);
            }
        }
        /// <summary>
        /// 人物画像から選ぶボタンの表示、非表示の制御を行う。
        /// </summary>
        public bool ShowSelectFaceFromSnapBtn
        {
            get
            {
                return btn_FaceSelectFrmSnap.Visibility == Visibility.Visible;
            }
            set
            {
                // Hidden, not Collapsed, so the button keeps its layout space. The getter reports
                // true only for Visible.
                btn_FaceSelectFrmSnap.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }


        /// <summary>
        /// [人物画像から選ぶ]ボタン クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_FaceSelectFrmSnap_Click(object sender, RoutedEventArgs e)
        {
            try            
            {
                UCSelectFaceImage dlg = new UCSelectFaceImage();
                // The snapshot dialog is owned by this window's owner, not by this window.
                dlg.Owner = this.Owner;
                dlg.ShowDialog();
                // Only a resOpe of 1 counts as a confirmed pick. Any other value leaves the
                // current preview and flag unchanged.
                if (dlg.resOpe == 1)
                {
                    selectBorder.Visibility = Visibility.Visible;
                    selectBorder.BorderBrush = Brushes.Lime;
                    selectImage.Source = dlg.reSource;
                    // A snapshot image carries no person data, so name, age, remarks and gender
                    // are cleared.
                    textBox1.Text = string.Empty;
                    textBox2.Text = string.Empty;
                    textBox3.Text = string.Empty;
                    manRaddioButton.IsChecked = false;
                    womanRaddioButton.IsChecked = false;
                    unknownRaddioButton.IsChecked = false;
                    okButton.IsEnabled = true;
                    uCRegistFaceSelectList1.mnu_FaceToSearchTarget.IsEnabled = true;

                    m_blnSelectImageFromSnap = true;
                }
            }
            catch (Exception case01)
            {
                ExceptionAfterProc.AfterProc(case01);
                e.Handled = true;
            }

        }

        private void uCRegistFaceSelectList1_MouseDoubleClickOnListEvent(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Exceptions inside okButton_Click are caught there, so this catch handles only
                // failures around the call.
                okButton_Click(sender, e);
            }
            catch (Exception case01)
            {
                ExceptionAfterProc.AfterProc(case01);
                e.Handled = true;
            }
        }

        private void uCRegistFaceSelectList1_SelAsFilterMenuOnList(object sender, RoutedEventArgs e)
        {
            try
            {
                okButton_Click(sender, e);
            }
            catch (Exception case01)
            {
                ExceptionAfterProc.AfterProc(case01);
                e.Handled = true;
            }
        }
        private void ucPageNavigator1_CurrentPageChanged(object sender, PageNavigatorChangePageEventArgs e)
        {
            UCPageNavigator navigator = sender as UCPageNavigator;

            // Pages are loaded here only in paged mode, where the navigator is visible. Page
            // numbers below 1 are ignored.
            if (navigator != null && navigator.IsVisible)
            {
                if (e.NewCurrentPage > 0)
                {
                    // 切り替えたページのデータをロードする。
                    RegisteredImgCond cond = uc_ListNarrowingDown.GetNarrowDownCond(); 

                    // The navigator counts pages from 1 and LoadPerson from 0. For example, page 3
                    // loads index 2 using the current narrowing-down conditions.
                    this.uCRegistFaceSelectList1.LoadPerson(cond, e.NewCurrentPage - 1 );
                    this.UpdatePage();
                }
            }
        }

        // ページ情報の更新
        private void UpdatePage()
        {
            int totalItemCount = this.uCRegistFaceSelectList1.TotalItemCount;
            // Ceiling division: 45 items at 20 per page gives 2 with a remainder of 5, so 3 pages.
            // 40 items gives exactly 2 pages, and 0 items gives 0 pages. An ItemCountPerPage of 0
            // throws DivideByZeroException.
            int totalPageCount = totalItemCount / this.uCRegistFaceSelectList1.ItemCountPerPage;

            if (totalItemCount % this.uCRegistFaceSelectList1.ItemCountPerPage > 0)
                totalPageCount++;

            // The total is updated while the navigator's current page is kept, which the search
            // path has already set back to the first page.
            this.ucPageNavigator1.SetTotalPage(totalPageCount, this.ucPageNavigator1.CurrentPage);
        }
    }
}
