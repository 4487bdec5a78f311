/*
 * Shows face-match search results as a grid of thumbnail icons, with a similarity slider, an
 * ethnicity filter and a page controller. A caller passes one page of records to DispPanel or
 * DispTab. That builds one UCTimeLineIcon per record and keeps the full set in the parts control's
 * DisplayItems. Only the subset returned by SimilarityChange is shown, and the slider handler
 * later re-filters from that same full set. The page count assumes 256 records per page.
 * Context-menu clicks on icons are relayed outward through this panel's own events, and a change
 * to the global thumbnail-size setting resizes the icons in place.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lorvolin.FaceMatching.UserControls
{
	/// <summary>
	/// 類似画像パネル
	/// </summary>
	public partial class UCSimilarityPanel : ucDateTimeContain
	{
        /// <summary>
        /// Passed to GetCurPicHeight both when icons are built and when they are resized, so both
        /// paths compute the same icon height.
        /// </summary>
        private const int HTEXT_ROWS_HEIGHT = 37;

        #region Constructor & Initialize

        /// <summary>
        /// Wires the page controller and the shared settings notifier first, so page changes and
        /// thumbnail-size changes reach this panel from the start, then sets the navigation labels
        /// and tooltips from resources. Failures go to ExceptionAfterProc instead of escaping, so
        /// construction still completes.
        /// </summary>
        public UCSimilarityPanel()
        {
            try
            {
                InitializeComponent();
                this.uCPageControler1.CurrentPageValueChanged += new EventHandler<EventArgs>(uCPageControler1_CurrentPageValueChanged);
                Utilitys.CommonUtil.SettingNotifyItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SettingNotifyItem_PropertyChanged);
                this.searchedFlg = false;
                this.uCPageControlerV61.labelNext.Content = Properties.Resources.STR_PAGENAVI_BTN_NEXT_LIST;
                this.uCPageControlerV61.labelPrev.Content = Properties.Resources.STR_PAGENAVI_BTN_PREV_LIST;
                this.uCPageControlerV61.btnPagePrev.ToolTip = Properties.Resources.STR_01_023;
                this.uCPageControlerV61.btnPageNext.ToolTip = Properties.Resources.STR_01_024;
            }
            catch (System.Exception exc)
            {
                Utilitys.ExceptionAfterProc.AfterProc(exc);
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="isAlarmSearch"></param>
        public void Initialize(bool isAlarmSearch)
        {
            // Only alarm searches read this setting. The comparison is with false.ToString(),
            // which is "False", so the slider is hidden only when the stored text matches that
            // exactly. When hidden, its text and value are both reset to 0, so the filter input
            // DispTab later reads is "0.00".
            if (isAlarmSearch)
            {
                if (Utilitys.XmlConfig.GetConstantXmlInfo(Utilitys.XmlConfig.ConstantsXmlConst.SETTING_SIMILARITYVISIBLE) == false.ToString())
                {
                    this.uCSliderbar1.Visibility = Visibility.Hidden;
                    this.uCSliderbar1.SliderSimilarity = "0.00";
                    this.uCSliderbar1.SimilaritySlider.Value = 0d;
                }
            }
            // toData is cleared on every call, alarm search or not.
            this.toData = null;
        }

        /// <summary>
        /// Rewrites the date and time text of every icon in DisplayItems, including any filtered
        /// out of view, from its stored d_shotDate using the current formats. Errors are rethrown
        /// wrapped in FaceMatchingException.
        /// </summary>
        private void SetListDateTimeFormat()
        {
            try
            {
                if (this.uCSimilarityParts1.DisplayItems != null)
                {
                    foreach (UCTimeLineIcon icon in this.uCSimilarityParts1.DisplayItems)
                    {
                        icon.GetDate = icon.d_shotDate.ToString(GetDateFormat());
                        icon.GetTime = icon.d_shotDate.ToString(GetTimeFormat());
                    }
                }
            }
            catch (System.Exception exc)
            {
                throw new Utilitys.FaceMatchingException(exc);
            }
        }

        /// <summary>
        /// パネルクリア
        /// </summary>
        public void ClearPanel()
        {
            // Empties both the full set and the visible list, resets the pager and disables HTML
            // output. toData and searchedFlg are left as they are, and any error is ignored.
            try
            {
                this.uCSimilarityParts1.DisplayItems = null;
                this.uCSimilarityParts1.ThumbnailList.ItemsSource = null;
                this.uCPageControler1.ClearPanel();
                this.uCFaceHTMLCreate1.btnHTMLOutput.IsEnabled = false;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// パネル表示
        /// </summary>
        public void DispPanel(ThumbnailObjectClass[] ItemDataList, SimilarityCameraListObj[] CameraList, bool sortBySimilarity)
        {
            try
            {
                // Shows the records with tab index 0 and then enables the filter and paging
                // controls. DispTab catches its own errors, so an exception here comes from
                // IsActive. It is stored in BetweenThreadVariable instead of being thrown.
                DispTab(ItemDataList, 0, sortBySimilarity);
                IsActive(true);
                this.searchedFlg = true;
            }
            catch (System.Exception exc)
            {
                Utilitys.BetweenThreadVariable.IsException = true;
                Utilitys.BetweenThreadVariable.Exception = new Utilitys.FaceMatchingException(exc);
            }
        }

        /// <summary>
        /// サムネイル表示
        /// </summary>
        public void DispTab(ThumbnailObjectClass[] ItemDataList, int tabIdx, bool sortBySimilarity)
        {
            try
            {
                // Builds one icon per record and then publishes in this order: the full set into
                // DisplayItems, the filtered set into ItemsSource, then the pager values. A null
                // list takes the else branch. An empty array runs the loop zero times and goes
                // through the data path with a zero pager.
                UCSimilarityParts p = this.uCSimilarityParts1;
                // Becomes true only if at least one record was seen; it decides at the end whether
                // toData keeps a copy.
                bool hasData = false;
                if (ItemDataList != null)
                {
                    ArrayList iconList = new ArrayList();
                    // These defaults apply when the array is empty: "0" records and page "0" give
                    // a maximum page of 0. Otherwise the loop overwrites both on every record, so
                    // the last record's values win.
                    string dataCount = "0";
                    string pageNum = "0";
                    // Computed once per call and applied to every icon and to the list cells.
                    double picHeight = Utilitys.CommonUtil.GetCurPicHeight(HTEXT_ROWS_HEIGHT);
                    double picWidth = Utilitys.CommonUtil.GetCurPicWidth();

                    foreach (ThumbnailObjectClass item in ItemDataList)
                    {
                        hasData = true;
                        UCTimeLineIcon icon = new UCTimeLineIcon(null);
                        icon.Thumbnail = item.ThumbnailImage;
                        icon.thumbnailUri = item.s_thumbnail_img_binary;
                        icon.GetThumbnail();
                        // Without a drop image, the icon reuses the main thumbnail as its drop
                        // picture, and further down the thumbnail URI as its drop URI.
                        if (item.s_drop_img_binary == null)
                        {
                            icon.DropThumbnail = icon.Thumbnail;
                        }
                        else
                        {
                            icon.DropThumbnail = item.DropImage;
                            icon.dropUri = item.s_drop_img_binary;
                            icon.GetDropThumbnail();
                        }
                        // s_sex "0" and "1" map to their own resource strings; any other value,
                        // null included, falls to STR_01_048. Ethnicity below works the same way,
                        // with "0" to "2" mapped and a default of STR_05_066, while the raw code
                        // is kept in EthnicityCode.
                        icon.Gender = item.s_sex == "0" ? Properties.Resources.STR_01_046
                            : item.s_sex == "1" ? Properties.Resources.STR_01_047
                            : Properties.Resources.STR_01_048;
                        icon.Age = string.Format(Properties.Resources.STR_01_049, item.s_age);
                        icon.Ethnicity = item.s_ethnicity == "0" ? Properties.Resources.STR_05_067
                            : item.s_ethnicity == "1" ? Properties.Resources.STR_05_068
                            : item.s_ethnicity == "2" ? Properties.Resources.STR_05_069
                            : Properties.Resources.STR_05_066;
                        icon.EthnicityCode = item.s_ethnicity;
                        icon.Similarity = item.s_degree_of_similarity;
                        // The text is formatted now, while d_shotDate keeps the raw value so
                        // SetListDateTimeFormat can reformat it later.
                        icon.GetDate = item.d_shot_date.ToString(GetDateFormat());
                        icon.GetTime = item.d_shot_date.ToString(GetTimeFormat());
                        icon.d_shotDate = item.d_shot_date;
                        // The cast assumes keyGUID resolves to a camera. If the lookup returns
                        // null, the icon gets no tooltip.
                        Genetec.Sdk.Entities.Camera camera = (Genetec.Sdk.Entities.Camera)Utilitys.GenetecSdkUtil.GetCameraEntity(this.Sdk, item.keyGUID);
                        icon.ToolTip = camera != null ? camera.Name : null;
                        // Records flagged summertime get an asterisk before the time text; for
                        // example, a time text of 10:15 becomes *10:15.
                        if (item.summertime)
                        {
                            icon.GetTime = "*" + icon.GetTime;
                        }
                        icon.guid = item.s_guid;
                        icon.shotDate = item.s_shot_date;
                        icon.thumbnailUri = item.s_thumbnail_img_binary;
                        if (item.s_drop_img_binary == null)
                        {
                            icon.dropUri = item.s_thumbnail_img_binary;
                        }
                        else
                        {
                            icon.dropUri = item.s_drop_img_binary;
                        }
                        // MouseDown goes straight to the parts control, while the context-menu
                        // events go to this panel's relay methods, which re-raise them to outside
                        // subscribers.
                        icon.MouseDown += p.Thumbnail_MouseDown;
                        icon.ThisFaceClickEvent += ThisFaceClick;
                        icon.ThisFaceTo1ClickEvent += ThisFaceTo1Click;
                        icon.ThisFaceTo2ClickEvent += ThisFaceTo2Click;
                        icon.ThisTimePlayClickEvent += ThisTimePlayClick;
                        // This panel hides the Menu6_FaceToAlm entry on every icon it builds.
                        icon.Menu6_FaceToAlm.Visibility = Visibility.Collapsed;
                        icon.OnFaceRegistWindowClosed += FaceRegistWindowClosed;
                        icon.Owner = this.Owner;
                        icon.Width = picWidth;
                        icon.Height = picHeight;
                        // Feature-point and face-box coordinates are copied unchanged from the
                        // record.
                        icon.right_x = item.right_x;
                        icon.right_y = item.right_y;
                        icon.left_x = item.left_x;
                        icon.left_y = item.left_y;
                        icon.upper_lip_x = item.upper_lip_x;
                        icon.upper_lip_y = item.upper_lip_y;
                        icon.face_x = item.face_x;
                        icon.face_y = item.face_y;
                        icon.face_w = item.face_w;
                        icon.face_h = item.face_h;

                        // The three people-search entries are visible only when
                        // IsKnowWhoServerEnabled is true at build time, but their handlers are
                        // wired either way.
                        Visibility peopleSearchVisibility = Utilitys.CommonUtil.IsKnowWhoServerEnabled ? Visibility.Visible : Visibility.Collapsed;
                        icon.mnu_ExecPeopleSearch.Visibility = peopleSearchVisibility;
                        icon.mnu_SetToPeopleSearch1.Visibility = peopleSearchVisibility;
                        icon.mnu_SetToPeopleSearch2.Visibility = peopleSearchVisibility;
                        icon.PeopleSearchByThisFaceEvent += Icon_PeopleSearchByThisFaceEvent;
                        icon.ThisFaceToPeople1Event += Icon_ThisFaceToPeople1Event;
                        icon.ThisFaceToPeople2Event += Icon_ThisFaceToPeople2Event;

                        iconList.Add(icon);
                        dataCount = item.s_data_count;
                        pageNum = item.PageNum;
                    }

                    // ArrayList.ToArray with a type returns a typed array behind an Array
                    // reference, hence the cast.
                    UCTimeLineIcon[] icons = (UCTimeLineIcon[])iconList.ToArray(typeof(UCTimeLineIcon));
                    // DisplayItems keeps the whole page unfiltered. SimilarityChange receives it
                    // together with the slider text and ethnicity selection, and only its result
                    // is bound. Because the slider handler re-filters from DisplayItems, icons
                    // hidden by a high threshold come back when it is lowered.
                    p.DisplayItems = icons;
                    icons = p.SimilarityChange(icons, this.uCSliderbar1.SliderSimilarity, this.uCEthnicity.EthnicityCombo);
                    // Replaces the items panel with a WrapPanel whose cells are one unit larger
                    // than the icon in each direction; a 120 x 157 icon gets 121 x 158 cells.
                    ChangeListBoxStyle(p.ThumbnailList, picWidth + 1d, picHeight + 1d);
                    p.ThumbnailList.ItemsSource = icons;
                    p.searchedFlg = true;

                    // The record total is divided by 256 and rounded up: "300" gives 300/256 =
                    // 1.17, so 2 pages, and "256" gives exactly 1. decimal.Parse throws on text
                    // that is not a number, and that lands in the catch below.
                    decimal maxPage = Math.Ceiling(decimal.Parse(dataCount) / 256m);
                    decimal currentPage = decimal.Parse(pageNum);
                    this.uCPageControler1.MaxPageValue = maxPage;
                    this.uCPageControler1.textDataCount.Content = dataCount;
                    // IsEvent is set false before CurrentPageValue is assigned, so the flag is
                    // already in effect for this assignment.
                    this.uCPageControler1.IsEvent = false;
                    this.uCPageControler1.CurrentPageValue = currentPage;
                    this.searchedFlg = true;
                }
                else
                {
                    // The previous search's thumbnails are dropped, so they are not shown as
                    // results of this one.
                    p.DisplayItems = null;
                    p.ThumbnailList.ItemsSource = null;
                    p.searchedFlg = true;
                    this.uCPageControler1.MaxPageValue = 0m;
                    this.uCPageControler1.textDataCount.Content = "0";
                    this.uCPageControler1.IsEvent = false;
                    this.uCPageControler1.CurrentPageValue = 0m;
                    this.searchedFlg = true;
                }
                // A shallow copy of the input array is kept only when at least one record was
                // shown. A null or empty list leaves toData null.
                this.toData = hasData ? (ThumbnailObjectClass[])ItemDataList.Clone() : null;
            }
            catch (System.Exception exc)
            {
                // Errors are stored in BetweenThreadVariable as a FaceMatchingException rather
                // than shown. Steps done before the failure stay applied, so the panel can be left
                // partly updated.
                Utilitys.BetweenThreadVariable.IsException = true;
                Utilitys.BetweenThreadVariable.Exception = new Utilitys.FaceMatchingException(exc);
            }
        }
        #endregion

        #region Delegate & Event

        public delegate void TabChange(object sender, System.Windows.Controls.SelectionChangedEventArgs e);
        public event TabChange TabChangeEvent;

        /// <summary>
        /// 類似度変化通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void uCSliderbar1_SimilarityChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                string curPage = this.uCPageControler1.CurrentPage;
                // Reads the current slider text and ethnicity selection and re-filters the full
                // DisplayItems rather than what is on screen, so every change starts from the
                // whole page.
                string simixInput = this.uCSliderbar1.SliderSimilarity;
                string ethsCmbInput = this.uCEthnicity.EthnicityCombo;

                UCSimilarityParts p = this.uCSimilarityParts1;
                UCTimeLineIcon[] current = (UCTimeLineIcon[])p.ThumbnailList.ItemsSource;
                // Before any search and after ClearPanel there are no items to filter, and the list
                // stays empty.
                UCTimeLineIcon[] next = p.DisplayItems == null ? null : p.SimilarityChange(p.DisplayItems, simixInput, ethsCmbInput);
                // The list is rebound only when either side is null or the filtered sequence
                // differs element by element from the bound one. This avoids resetting the list
                // when the filter keeps the same icons in the same order.
                if (current == null || next == null || !System.Linq.Enumerable.SequenceEqual(current, next))
                {
                    p.ThumbnailList.ItemsSource = next;
                }
            }
            catch (System.Exception exc)
            {
                Utilitys.ExceptionAfterProc.AfterProc(exc);
                // Marking the event handled stops it routing further once the error has been
                // reported.
                e.Handled = true;
            }
        }

        public delegate void PageChangeClick(object sender, System.EventArgs e);
        /// <summary>
        /// ページクリック
        /// </summary>
        public event PageChangeClick PageChangeClickEvent;
        private void uCPageControler1_CurrentPageValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Page changes are relayed outward only while tabChanging is false and something
                // has subscribed; otherwise they stay inside this control.
                if (this.tabChanging == false && this.PageChangeClickEvent != null)
                {
                    this.PageChangeClickEvent(sender, e);
                }
            }
            catch (System.Exception exc)
            {
                Utilitys.ExceptionAfterProc.AfterProc(exc);
            }
        }

        public delegate void CautionFaceSearchDelegate();

        /// <summary>
        /// A plain delegate field rather than an event, called after an icon's face-register window
        /// closes. Outside code can assign or replace it directly.
        /// </summary>
        public CautionFaceSearchDelegate CautionFaceSearch;
        #region ContextMenu

        public delegate void ContextMenuSelection(object sender, TimelineIconContextMenuEventArgs e);
        /// <summary>
        /// 類似度
        /// </summary>
        public event ContextMenuSelection ThisFaceClickEvent;
        /// <summary>
        /// セット1に設定
        /// </summary>
        public event ContextMenuSelection ThisFaceTo1ClickEvent;
        /// <summary>
        /// セット2に設定
        /// </summary>
        public event ContextMenuSelection ThisFaceTo2ClickEvent;
        /// <summary>
        /// この時間から検索
        /// </summary>
        public event ContextMenuSelection ThisTimePlayClickEvent;

        /// <summary>
        /// ウィンドウオブジェクト
        /// </summary>
        public Window Owner { get; set; }

        /// <summary>
        /// Each relay method re-raises an icon's context-menu event through this panel's matching
        /// event, with the original sender and arguments, so subscribers need not attach to every
        /// icon. A subscriber's exception is reported and the arguments are marked handled.
        /// </summary>
        private void ThisFaceClick(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (this.ThisFaceClickEvent != null)
                {
                    this.ThisFaceClickEvent(sender, e);
                }
            }
            catch (System.Exception exc)
            {
                Utilitys.ExceptionAfterProc.AfterProc(exc);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Same relay pattern as ThisFaceClick, for ThisFaceTo1ClickEvent.
        /// </summary>
        private void ThisFaceTo1Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (this.ThisFaceTo1ClickEvent != null)
                {
                    this.ThisFaceTo1ClickEvent(sender, e);
                }
            }
            catch (System.Exception exc)
            {
                Utilitys.ExceptionAfterProc.AfterProc(exc);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Same relay pattern, for ThisFaceTo2ClickEvent.
        /// </summary>
        private void ThisFaceTo2Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (this.ThisFaceTo2ClickEvent != null)
                {
                    this.ThisFaceTo2ClickEvent(sender, e);
                }
            }
            catch (System.Exception exc)
            {
                Utilitys.ExceptionAfterProc.AfterProc(exc);
                e.Handled = true;
            }

        }
        /// <summary>
        /// Same relay pattern, for ThisTimePlayClickEvent.
        /// </summary>
        private void ThisTimePlayClick(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (this.ThisTimePlayClickEvent != null)
                {
                    this.ThisTimePlayClickEvent(sender, e);
                }
            }
            catch (System.Exception exc)
            {
                Utilitys.ExceptionAfterProc.AfterProc(exc);
                e.Handled = true;
            }
        }
        #endregion

        #region ContextMenu( 照会判定)
        /// <summary>
        /// [照会判定]この顔で照会判定
        /// </summary>
        public event ContextMenuSelection PeopleSearchByThisFaceEvent;

        /// <summary>
        /// [照会判定]人物照会1に設定
        /// </summary>
        public event ContextMenuSelection ThisFaceToPeople1Event;

        /// <summary>
        /// [照会判定]人物照会2に設定
        /// </summary>
        public event ContextMenuSelection ThisFaceToPeople2Event;

        /// <summary>
        /// The people-search relays follow the same pattern. Icons wire them even when the matching
        /// menu entries are collapsed.
        /// </summary>
        private void Icon_PeopleSearchByThisFaceEvent(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (this.PeopleSearchByThisFaceEvent != null)
                {
                    this.PeopleSearchByThisFaceEvent(sender, e);
                }
            }
            catch (System.Exception exc)
            {
                Utilitys.ExceptionAfterProc.AfterProc(exc);
                e.Handled = true;
            }
        }

        private void Icon_ThisFaceToPeople1Event(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (this.ThisFaceToPeople1Event != null)
                {
                    this.ThisFaceToPeople1Event(sender, e);
                }
            }
            catch (System.Exception exc)
            {
                Utilitys.ExceptionAfterProc.AfterProc(exc);
                e.Handled = true;
            }
        }

        private void Icon_ThisFaceToPeople2Event(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (this.ThisFaceToPeople2Event != null)
                {
                    this.ThisFaceToPeople2Event(sender, e);
                }
            }
            catch (System.Exception exc)
            {
                Utilitys.ExceptionAfterProc.AfterProc(exc);
                e.Handled = true;
            }
        }
        #endregion
        #endregion

        #region Public member
        /// <summary>
        /// Set true by DispPanel and by both branches of DispTab, and false in the constructor;
        /// ClearPanel leaves it unchanged.
        /// </summary>
        public bool searchedFlg { get; set; }
        /// <summary>
        /// SDKエンジン
        /// </summary>
        public Genetec.Sdk.IEngine Sdk { get; set; }
        /// <summary>
        /// 表示中のサムネイル情報
        /// </summary>
        public ThumbnailObjectClass[] toData { get; set; }
        #endregion

        #region Private member
        /// <summary>
        /// Guards the page-change relay: while true, page changes are not passed to
        /// PageChangeClickEvent.
        /// </summary>
        private bool tabChanging = false;

        /// <summary>
        /// Enables or disables the slider, pager and ethnicity controls together. textMaxPage is
        /// made read-only whatever the argument. Errors are rethrown wrapped in
        /// FaceMatchingException.
        /// </summary>
        private void IsActive(bool active)
        {
            try
            {
                this.uCSliderbar1.SimularityText.IsEnabled = active;
                this.uCSliderbar1.SimilaritySlider.IsEnabled = active;
                this.uCSliderbar1.LowButton.IsEnabled = active;
                this.uCSliderbar1.HighButton.IsEnabled = active;
                this.uCPageControler1.btnPageNext.IsEnabled
                    = this.uCPageControler1.btnPagePrev.IsEnabled
                    = active;

                this.uCPageControler1.textCurrentPage.IsEnabled = active;
                this.uCPageControler1.textMaxPage.IsEnabled = active;
                this.uCPageControler1.pageBoder.IsEnabled = active;

                this.uCPageControler1.textMaxPage.IsReadOnly = true;

                this.uCPageControler1.textDataCount.IsEnabled = active;

                this.uCEthnicity.EthnicityComboBox.IsEnabled = active;
            }
            catch (System.Exception exc)
            {
                throw new Utilitys.FaceMatchingException(exc);
            }
        }

        private void FaceRegistWindowClosed()
        {
            // Calls CautionFaceSearch only when something has been assigned to it.
            if(this.CautionFaceSearch != null)
            {
                this.CautionFaceSearch();
            }
        }

        private void SettingNotifyItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the ThumbSlideValue setting triggers a resize; other setting changes are
            // ignored.
            if (e.PropertyName.Equals("ThumbSlideValue"))
            {
                SetPicSize();
            }
        }
        #endregion

        #region Picture size
        /// <summary>
        /// サムネイルサイズ変更
        /// </summary>
        public void SetPicSize()
        {
            try
            {
                // Resizes in two places: the live WrapPanel already hosting the list, found in the
                // visual tree, and every icon in DisplayItems. Icons currently filtered out are
                // resized too, so they already fit if the filter shows them again. Errors here are
                // only traced.
                UCSimilarityParts p = this.uCSimilarityParts1;
                double picHeight = Utilitys.CommonUtil.GetCurPicHeight(HTEXT_ROWS_HEIGHT);
                double picWidth = Utilitys.CommonUtil.GetCurPicWidth();
                ChangeWrapPanelItemSize(p, picWidth + 1d, picHeight + 1d);
                if (p.DisplayItems != null)
                {
                    foreach (UCTimeLineIcon icon in p.DisplayItems)
                    {
                        icon.Width = picWidth;
                        icon.Height = picHeight;
                    }
                }
            }
            catch (System.Exception exc)
            {
                System.Diagnostics.Trace.WriteLine("UCSimilarityPanel::SetPicSize Exception=" + exc.ToString());
            }
        }

        private void ChangeWrapPanelItemSize(UCSimilarityParts parts, double ww, double hh)
        {
            try
            {
                // Changes the cell size on the WrapPanel already generated from the template. If
                // none is found in the list's visual tree, nothing changes.
                WrapPanel panel = (WrapPanel)FindControl(parts.ThumbnailList, typeof(WrapPanel));
                if (panel != null)
                {
                    panel.ItemWidth = ww;
                    panel.ItemHeight = hh;
                }
            }
            catch
            {
            }
        }

        private DependencyObject FindControl(DependencyObject obj, Type controlType)
        {
            try
            {
                // Depth-first search that checks a node before its children and returns the first
                // element whose runtime type equals controlType exactly, so a derived type does
                // not match. Null input, no match or any error returns null.
                if (obj == null)
                {
                    return null;
                }
                if (obj.GetType() == controlType)
                {
                    return obj;
                }
                int count = VisualTreeHelper.GetChildrenCount(obj);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    DependencyObject found = FindControl(child, controlType);
                    if (found != null && found.GetType() == controlType)
                    {
                        return found;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        private void ChangeListBoxStyle(ListBox lb, double ww, double hh)
        {
            try
            {
                // Builds a new ItemsPanelTemplate in code with a WrapPanel of the given cell size
                // and assigns it to the list box, replacing its current panel. Errors are ignored,
                // and the old panel stays if one occurs before the assignment.
                ItemsPanelTemplate template = new ItemsPanelTemplate();
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(WrapPanel));
                factory.SetValue(WrapPanel.ItemWidthProperty, ww);
                factory.SetValue(WrapPanel.ItemHeightProperty, hh);
                template.VisualTree = factory;
                lb.ItemsPanel = template;
            }
            catch
            {
            }
        }
        #endregion
    }

    /// <summary>
    /// カメラタブリスト用オブジェクト
    /// </summary>
    public class SimilarityCameraListObj
    {
        /// <summary>
        /// カメラ名
        /// </summary>
        public string CameraName { get; set; }
        /// <summary>
        /// GUID
        /// </summary>
        public string GUID { get; set; }
        /// <summary>
        /// 整列表示順
        /// </summary>
        public int OrderNum { get; set; }
        /// <summary>
        /// 所属エリア名
        /// </summary>
        public string AreaName { get; set; }
    }
}
