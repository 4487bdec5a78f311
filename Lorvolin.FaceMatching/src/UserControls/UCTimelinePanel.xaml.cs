/*
 * Turns face search records into a scrollable timeline grid with one row per camera, one column
 * group per capture time key, a header row of date and time labels, a column of camera titles and
 * a page control. CreateThumbnail builds a UCTimeLineIcon for each record and caches the icons in
 * saveDataList. DispPanel filters that cache through GetSimilarityChangeData and lays the
 * survivors out, padding each row with blank labels so every camera's columns line up under the
 * same header. The similarity slider handler calls DispPanel again with the cached icons.
 * SetPicSize and SetListDateTimeFormat change the controls that are already built, and the context
 * menu handlers only pass icon events on to this panel's own events.
 */
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCTimelinePanel.xaml の相互作用ロジック
    /// </summary>
    public partial class UCTimelinePanel : ucDateTimeContain
    {
        /// <summary>
        /// Signature of the context menu events that each icon raises and this panel raises again
        /// to its subscribers.
        /// </summary>
        public delegate void ContextMenuSelection(object sender, TimelineIconContextMenuEventArgs e);
        public delegate void PageChangeClick(object sender, EventArgs e);
        public delegate void CautionFaceSearchDelegate();
        /// <summary>
        /// Extra height passed to CommonUtil.GetCurPicHeight each time this panel works out a
        /// thumbnail height.
        /// </summary>
        private const int HTEXT_ROWS_HEIGHT = 27;
        /// <summary>
        /// The array most recently given to CreateThumbnail, set even when it is null. DispPanel
        /// reads its first element for the record count and page number. The slider handler takes a
        /// non-null value to mean there is data to show again.
        /// </summary>
        private ThumbnailObjectClass[] orgItemDataList = null;
        /// <summary>
        /// Cameras in display order. DispPanel loops over this array twice, so titles and rows come
        /// out in the same order. It must be non-null whenever DispPanel has icons to lay out.
        /// </summary>
        private SimilarityCameraListObj[] orgCameraList = null;
        /// <summary>
        /// The filtered icons that DispPanel last used. The slider handler compares a new filter
        /// result with it and redraws only when they differ.
        /// </summary>
        private UCTimeLineIcon[] nowDispItemDataList = null;
        private const int BASE_LIST_HEIGHT = 100;
        /// <summary>
        /// Set to true at the end of a DispPanel run that does not fail; the constructor sets it to
        /// false.
        /// </summary>
        public bool searchedFlg { get; set; }

        /// <summary>
        /// These brushes and thicknesses are shared by every label, border and text box this panel
        /// creates. The two lblBackBrush values are the alternating column backgrounds that the
        /// onOff flag chooses between.
        /// </summary>
        private readonly SolidColorBrush brushWhite = new SolidColorBrush(Colors.White);
        private readonly Thickness thickness0 = new Thickness(0);
        private readonly Thickness thickness1 = new Thickness(1);
        private readonly SolidColorBrush brushBorder = new System.Windows.Media.BrushConverter().
                                                            ConvertFromString("#FF646264") as System.Windows.Media.SolidColorBrush;
        private readonly SolidColorBrush brushThumbBorder = new System.Windows.Media.BrushConverter().
                                                            ConvertFromString("#ff686868") as System.Windows.Media.SolidColorBrush;
        private readonly SolidColorBrush lblBackBrushTrue = new System.Windows.Media.BrushConverter().
                                                            ConvertFromString("#FF333133") as System.Windows.Media.SolidColorBrush;
        private readonly SolidColorBrush lblBackBrushFalse = new System.Windows.Media.BrushConverter().
                                                            ConvertFromString("#FF202020") as System.Windows.Media.SolidColorBrush;

        /// <summary>
        /// UCTimeLineIcon instances built by CreateThumbnail, sorted by keyYMDHMS. It is null when
        /// the last data list was null. DispPanel re-adds the same instances each time it runs, so
        /// state held on an icon, such as a border colour, lasts across redraws.
        /// </summary>
        private ArrayList saveDataList = null;
        /// <summary>
        /// The icon clicked last. Its border is put back when another icon is clicked.
        /// </summary>
        private UCTimeLineIcon selectedIcon { get; set; }

        /// <summary>
        /// Called when a face registration window opened from an icon closes. Callers assign it
        /// directly; it is not an event.
        /// </summary>
        public CautionFaceSearchDelegate CautionFaceSearch;

        /// <summary>
        /// Set by Initialize. It decides how thumbnails load, whether the alarm search menu is
        /// enabled, and whether the similarity label can be hidden.
        /// </summary>
        private bool m_useAlarmSearch = false;

        public UCTimelinePanel()
        {
            // The page control and the shared settings notifier are hooked here, so page changes
            // and thumbnail size changes reach this panel from the moment it is built.
            InitializeComponent();
            uCPageControler1.CurrentPageValueChanged += new EventHandler<EventArgs>(uCPageControler1_CurrentPageValueChanged);
            searchedFlg = false;

            CommonUtil.SettingNotifyItem.PropertyChanged += SettingNotifyItem_PropertyChanged;
        }
        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="fUseAlarmSearch">If use Alarm Search, true.</param>
        public void Initialize(bool fUseAlarmSearch)
        {
            try
            {
                // Initialize has to run before CreateThumbnail, because icons read this flag only
                // when they are built.
                this.m_useAlarmSearch = fUseAlarmSearch;

                if (this.m_useAlarmSearch)
                {
                    // In alarm mode the slider is hidden and pinned to "0.00", so
                    // GetSimilarityChangeData drops only numeric scores below zero.
                    this.uCSliderbar1.Visibility = Visibility.Hidden;
                    this.uCSliderbar1.SliderSimilarity = "0.00";
                    this.uCSliderbar1.SimilaritySlider.Value = 0.00;
                }
                else
                {
                    // do nothing
                }
            }
            catch (Exception ex)
            {
                // Any failure is wrapped in FaceMatchingException and rethrown to the caller.
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// 日付表示形式と時刻表示形式を元に一覧のヘッダ日付と時刻を生成
        /// </summary>
        private void SetListDateTimeFormat()
        {
            try
            {
                // Rewrites the text of header labels that already exist, using the DateTime and
                // flag that CreateHeadLabel stored in each label's Tag, so a new date or time
                // format shows without rebuilding the grid.
                if (uCTimelineParts1.HeaderList.ItemsSource != null)
                {
                    ArrayList items = (ArrayList)uCTimelineParts1.HeaderList.ItemsSource;

                    foreach (StackPanel dataRow in items)
                    {
                        for (int j = 0; j < dataRow.Children.Count; j++)
                        {
                            if (dataRow.Children[j] is Label)
                            {
                                Label element = (Label)dataRow.Children[j];
                                // Only labels named lbl_Header carry that Tag; the spacer labels
                                // in the same row are skipped.
                                if (element.Name == "lbl_Header")
                                {
                                    //ヘッダ日付、日付表示フラグ
                                    object[] ob = (object[])element.Tag;
                                    //日付
                                    DateTime DT = (DateTime)ob[0];
                                    //日付表示
                                    bool dFlg = (bool)ob[1];

                                    string dateTimeStr;
                                    // When the flag is false the date line is blank, and the label
                                    // shows only a line break followed by the time.
                                    if (dFlg)
                                    {
                                        dateTimeStr = DT.ToString(GetDateFormat());
                                    }
                                    else
                                    {
                                        dateTimeStr = "";
                                    }
                                    string timeStr = DT.ToString(GetTimeFormat());

                                    element.Content = dateTimeStr + "\n" + timeStr;
                                }
                            }
                        }
                    }
                    // The same list is assigned back to HeaderList.ItemsSource.
                    uCTimelineParts1.HeaderList.ItemsSource = items;
                }

                // --Fix.1678 DateTime Format--
                if (saveDataList != null)
                {
                    // Icon text is reformatted from the d_shotDate value saved at build time. Any
                    // exception in this loop is caught and ignored, so the header update above
                    // still stands.
                    try
                    {
                        ArrayList saveData = saveDataList;
                        foreach (UCTimeLineIcon data in saveData)
                        {
                            data.GetDate = data.d_shotDate.ToString(GetDateFormat());
                            data.GetTime = data.d_shotDate.ToString(GetTimeFormat());
                        }
                    }
                    catch
                    {
                    }
                }
                // --------------------
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// SimilarityVisibleSetting
        /// </summary>
        public void SimilarityVisibleSetting() 
        {
            // Does nothing outside alarm mode. In alarm mode the slider stays hidden at 0.00 in
            // both branches, and only the similarity label changes.
            if (this.m_useAlarmSearch)
            {
                // The setting is compared with false.ToString(), that is "False". On a match, each
                // cached icon shows lbl_SimDummy in place of its similarity label.
                if (XmlConfig.GetConstantXmlInfo(XmlConfig.ConstantsXmlConst.SETTING_SIMILARITYVISIBLE) == false.ToString())
                {
                    this.uCSliderbar1.Visibility = Visibility.Hidden;
                    this.uCSliderbar1.SliderSimilarity = "0.00";
                    this.uCSliderbar1.SimilaritySlider.Value = 0.00;
                    if (saveDataList != null)
                    {
                        try
                        {
                            // Any error while switching label visibility is ignored.
                            ArrayList saveData = saveDataList;
                            foreach (UCTimeLineIcon data in saveData)
                            {
                                data.SimilarityLabel.Visibility = Visibility.Collapsed;
                                data.lbl_SimDummy.Visibility = Visibility.Visible;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    // Any setting value other than "False" shows the real similarity label on each
                    // cached icon.
                    this.uCSliderbar1.Visibility = Visibility.Hidden;
                    this.uCSliderbar1.SliderSimilarity = "0.00";
                    this.uCSliderbar1.SimilaritySlider.Value = 0.00;
                    if (saveDataList != null)
                    {
                        try
                        {
                            ArrayList saveData = saveDataList;
                            foreach (UCTimeLineIcon data in saveData)
                            {
                                data.SimilarityLabel.Visibility = Visibility.Visible;
                                data.lbl_SimDummy.Visibility = Visibility.Collapsed;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CreateThumbnail
        /// </summary>
        /// <param name="ItemDataList">ItemDataList</param>
        /// <param name="CameraList">CameraList</param>
        public void CreateThumbnail(ThumbnailObjectClass[] ItemDataList, SimilarityCameraListObj[] CameraList)
        {
            try
            {
                this.orgItemDataList = ItemDataList;
                this.orgCameraList = CameraList;

                // The originals are stored before the null check, so a null list also clears
                // orgItemDataList. saveDataList is cleared as well.
                if (ItemDataList == null)
                {
                    saveDataList = null;
                    return;
                }

                ArrayList items = new ArrayList();
                // Icons are built in keyYMDHMS order, so saveDataList and later filtering keep
                // that order.
                ThumbnailObjectClass[] listItems = ItemDataList.OrderBy(data => data.keyYMDHMS).ToArray();

                // Sizes come from the current thumbnail size setting. SetPicSize changes them
                // later when that setting changes.
                double height = CommonUtil.GetCurPicHeight(HTEXT_ROWS_HEIGHT);
                double width = CommonUtil.GetCurPicWidth();

                foreach (ThumbnailObjectClass data in listItems)
                {
                    UCTimeLineIcon imageObject = new UCTimeLineIcon();
                    imageObject.Width = width;
                    imageObject.Height = height;
                    imageObject.thumbnailUri = data.s_thumbnail_img_binary;
                    // Alarm mode loads the thumbnail through GetThumbnailAlarm, other modes
                    // through GetThumbnail.
                    if (!this.m_useAlarmSearch)
                    {
                        imageObject.GetThumbnail();
                    }
                    else
                    {
                        imageObject.GetThumbnailAlarm();
                    }
                    // With no separate drop image, the thumbnail is used both for DropThumbnail
                    // and, further down, for dropUri.
                    if (data.s_drop_img_binary == null)
                    {
                        imageObject.DropThumbnail = imageObject.Thumbnail;
                    }
                    else
                    {
                        imageObject.dropUri = data.s_drop_img_binary;
                        imageObject.GetDropThumbnail();
                    }
                    // Sex codes "0" and "1" each pick their own resource string. Any other value,
                    // null included, gets the third string.
                    imageObject.Gender = data.s_sex == "0" ? Properties.Resources.STR_01_046 : data.s_sex == "1" ? Properties.Resources.STR_01_047 : Properties.Resources.STR_01_048;
                    imageObject.Age = string.Format(Properties.Resources.STR_01_049, data.s_age);
                    // Ethnicity codes "0", "1" and "2" pick their own strings, and anything else
                    // falls back to the fourth. The raw code is kept in EthnicityCode because the
                    // ethnicity filter reads it with int.Parse, so it must be numeric whenever
                    // that filter is active.
                    imageObject.Ethnicity = data.s_ethnicity == "0" ? Properties.Resources.STR_05_067 : data.s_ethnicity == "1" ? Properties.Resources.STR_05_068 : data.s_ethnicity == "2" ? Properties.Resources.STR_05_069 : Properties.Resources.STR_05_066;
                    imageObject.EthnicityCode = data.s_ethnicity;
                    imageObject.Similarity = data.s_degree_of_similarity;
                    // Date and time text is formatted once here. SetListDateTimeFormat reformats
                    // it later from d_shotDate.
                    imageObject.GetDate = data.d_shot_date.ToString(GetDateFormat());
                    imageObject.GetTime = data.d_shot_date.ToString(GetTimeFormat());
                    //---Fix.1678 DateTime Format---
                    imageObject.d_shotDate = data.d_shot_date;

                    // DST
                    if (data.summertime) imageObject.GetTime = "*" + imageObject.GetTime;

                    // guid ties the icon to a camera. DispPanel matches it against
                    // SimilarityCameraListObj.GUID to pick the row.
                    imageObject.guid = data.s_guid;
                    imageObject.shotDate = data.s_shot_date;
                    imageObject.thumbnailUri = data.s_thumbnail_img_binary;
                    if (data.s_drop_img_binary == null)
                    {
                        imageObject.dropUri = data.s_thumbnail_img_binary;
                    }
                    else
                    {
                        imageObject.dropUri = data.s_drop_img_binary;
                    }
                    imageObject.userID = data.s_user_id;
                    //イベント追加
                    imageObject.MouseDown += new MouseButtonEventHandler(Thumbnail_MouseDown);
                    imageObject.ThisFaceClickEvent += new UCTimeLineIcon.ContextMenuSelection(ThisFaceClick);
                    imageObject.ThisFaceTo1ClickEvent += new UCTimeLineIcon.ContextMenuSelection(ThisFaceTo1Click);
                    imageObject.ThisFaceTo2ClickEvent += new UCTimeLineIcon.ContextMenuSelection(ThisFaceTo2Click);
                    imageObject.ThisTimePlayClickEvent += new UCTimeLineIcon.ContextMenuSelection(ThisTimePlayClick);
                    imageObject.ThisFaceToAlarmSearchEvent += new UCTimeLineIcon.ContextMenuSelection(parts_ThisFaceToAlarmSearchEvent);
                    imageObject.OnFaceRegistWindowClosed += new UCTimeLineIcon.OnFaceRegistWindowClosedDelegate(OnFaceRegistWindowClosed);
                    // Owner is copied when the icon is built. Setting Owner later does not change
                    // icons that already exist.
                    imageObject.Owner = Owner;

                    // Enables or disables the icon's alarm search entry according to the mode.
                    imageObject.SetFaceToAlamEnable(this.m_useAlarmSearch);
                    if (this.m_useAlarmSearch)
                    {
                        // 表示＞額設定で類似度を非表示にしている場合
                        // --Fix.1678 Similarity--
                        if (XmlConfig.GetConstantXmlInfo(XmlConfig.ConstantsXmlConst.SETTING_SIMILARITYVISIBLE) == false.ToString())
                        {
                            // Alarm mode with the setting at "False": the dummy label takes the
                            // place of the similarity label.
                            imageObject.SimilarityLabel.Visibility = Visibility.Collapsed;
                            imageObject.lbl_SimDummy.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            imageObject.SimilarityLabel.Visibility = Visibility.Visible;
                            imageObject.lbl_SimDummy.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // Outside alarm mode the similarity label is always shown.
                        imageObject.SimilarityLabel.Visibility = Visibility.Visible;
                        imageObject.lbl_SimDummy.Visibility = Visibility.Collapsed;
                    }

                    // Category and the eye, lip and face coordinates are copied unchanged onto the
                    // icon.
                    imageObject.Category = data.Category;
                    imageObject.right_x = data.right_x;
                    imageObject.right_y = data.right_y;
                    imageObject.left_x = data.left_x;
                    imageObject.left_y = data.left_y;
                    imageObject.upper_lip_x = data.upper_lip_x;
                    imageObject.upper_lip_y = data.upper_lip_y;
                    imageObject.face_x = data.face_x;
                    imageObject.face_y = data.face_y;
                    imageObject.face_w = data.face_w;
                    imageObject.face_h = data.face_h;

                    //---Fix.1678 People Search---
                    var visib = CommonUtil.IsKnowWhoServerEnabled ? Visibility.Visible : Visibility.Collapsed;
                    // The three people search menu entries are shown only if
                    // CommonUtil.IsKnowWhoServerEnabled is true when the icon is built.
                    imageObject.mnu_ExecPeopleSearch.Visibility = visib;
                    imageObject.mnu_SetToPeopleSearch1.Visibility = visib;
                    imageObject.mnu_SetToPeopleSearch2.Visibility = visib;

                    imageObject.PeopleSearchByThisFaceEvent += new UCTimeLineIcon.ContextMenuSelection(Icon_PeopleSearchByThisFaceEvent);
                    imageObject.ThisFaceToPeople1Event += new UCTimeLineIcon.ContextMenuSelection(Icon_ThisFaceToPeople1Event);
                    imageObject.ThisFaceToPeople2Event += new UCTimeLineIcon.ContextMenuSelection(Icon_ThisFaceToPeople2Event);
                    //-----------------------------

                    imageObject.SetDeletedAlarmVisibility(data.notification_status);
                    // unregist is true only when detect_status is exactly "1".
                    imageObject.unregist = !string.IsNullOrEmpty(data.detect_status) && data.detect_status == "1";

                    items.Add(imageObject);
                }
                // The cache is replaced only after every record has been turned into an icon.
                saveDataList = items;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        public void DispPanel(ThumbnailObjectClass[] ItemDataList, SimilarityCameraListObj[] CameraList, bool flg)
        {
            try
            {
                // With flg true the icons are rebuilt from ItemDataList. With false the cached
                // icons are filtered again, which is the path the slider uses.
                if (flg)
                {
                    CreateThumbnail(ItemDataList, CameraList);
                }
                // Null comes back only when there is no cache, and then the panel is cleared. An
                // empty result is not cleared: it builds empty rows and a header row that holds
                // only the trailing filler.
                UCTimeLineIcon[] itemDataList = this.GetSimilarityChangeData();
                this.nowDispItemDataList = itemDataList;
                if (itemDataList == null)
                {
                    ClearPanel();
                    return;
                }

                double height = CommonUtil.GetCurPicHeight(HTEXT_ROWS_HEIGHT);
                double width = CommonUtil.GetCurPicWidth();

                ArrayList markList = new ArrayList();

                // One title cell is made for each camera that has at least one filtered icon,
                // using the same skip rule as the rows below so titles and rows line up.
                foreach (SimilarityCameraListObj cameraData in orgCameraList)
                {
                    string guid = cameraData.GUID;
                    UCTimeLineIcon[] guidItems = itemDataList.Where(data => data.guid == guid).ToArray();
                    if (guidItems.Count() == 0)
                    {
                        continue;
                    }

                    TextBox tb = new TextBox();
                    tb.Background = this.lblBackBrushTrue;
                    tb.Height = height + 5;//5はTimelinePanelのListサイズが異なる為の補正値
                    tb.Width = 99;
                    tb.Foreground = this.brushWhite;
                    tb.VerticalContentAlignment = VerticalAlignment.Center;
                    tb.TextWrapping = TextWrapping.Wrap;
                    tb.BorderThickness = this.thickness0;
                    tb.Padding = this.thickness0;
                    tb.IsReadOnly = true;
                    // A non-empty area name goes on its own line above the camera name.
                    tb.Text = (cameraData.AreaName == "" ? "" : cameraData.AreaName + System.Environment.NewLine) + cameraData.CameraName;
                    Border b = new Border();
                    b.BorderBrush = this.brushBorder;
                    b.BorderThickness = this.thickness1;
                    b.Height = height + 5;//5はTimelinePanelのListサイズが異なる為の補正値
                    b.Child = tb;
                    markList.Add(b);
                }
                this.uCTimelineParts1.Title.ItemsSource = markList;

                // ImageList クリア
                if (uCTimelineParts1.List.ItemsSource != null)
                {
                    ArrayList items = (ArrayList)uCTimelineParts1.List.ItemsSource;

                    foreach (Border bItems in items)
                    {
                        StackPanel stack = (StackPanel)bItems.Child;
                        stack.Children.Clear();
                    }
                    uCTimelineParts1.List.ItemsSource = null;
                    uCTimelineParts1.List.Items.Clear();
                }

                // 日付と索引数合算のディクショナリ生成
                var dictionary = itemDataList.Select(d => new { guid = d.guid, key = d.keyYMDHMS })
                                          .GroupBy(g => new { guid = g.guid, key = g.key })
                                          .Select(g => new { guid = g.Key.guid, Key = g.Key.key, Num = g.Count() })
                                          .GroupBy(h => h.Key)
                                          .Select(i => new { Key = i.Key, Count = i.Max(jj => jj.Num) })
                                          .OrderBy(k => k.Key)
                                          .ToDictionary(l => l.Key, l => l.Count);


                // The dictionary above maps each time key to the largest number of icons any
                // single camera has at that key, in key order. For example, if camera A has 2
                // icons at key K and camera B has 1, K maps to 2 and B's row gets one blank slot.
                // firstRow makes sure the header row is built only while the first camera with
                // data is processed.
                bool firstRow = false;
                // Holds the first eight characters of the previous key, so the date is printed
                // only when those characters change.
                string dateKeyP = string.Empty;
                // ヘッダリスト用のStackPanelインスタンス生成（各カメラ数と同じ、１つ余分（-_-））
                ArrayList headList = new ArrayList();
                ArrayList dataList = new ArrayList();
                // The single header row, filled during the first camera's pass.
                StackPanel pan = new StackPanel();
                pan.Orientation = Orientation.Horizontal;

                foreach (SimilarityCameraListObj cameraData in orgCameraList)
                {
                    string guid = cameraData.GUID;
                    // Filtered icons for this camera in key order.
                    UCTimeLineIcon[] guidItems = itemDataList.Where(data => data.guid == guid).OrderBy(data => data.keyYMDHMS).ToArray();
                    if (guidItems.Count() == 0)
                    {
                        continue;
                    }
                    StackPanel list0 = new StackPanel();
                    list0.Orientation = Orientation.Horizontal;

                    // Restarts at true for every camera and flips once per key. All rows walk the
                    // same keys, so each key's column has the same background from top to bottom.
                    bool onOff = true;
                    foreach (string key in dictionary.Keys)
                    {
                        // Every icon at this key gets a 2-wide spacer label on each side.
                        UCTimeLineIcon[] data = guidItems.Where(item => item.keyYMDHMS == key).ToArray();

                        foreach (UCTimeLineIcon d in data)
                        {
                            list0.Children.Add(CreateDummyLabel(height, 2, onOff));
                            d.Height = height;
                            d.Width = width;
                            list0.Children.Add(d);
                            list0.Children.Add(CreateDummyLabel(height, 2, onOff));
                        }

                        // Pads this camera up to the widest camera at this key. For example,
                        // maxRow 3 and 1 icon give addRow 2, and each blank slot is spacer,
                        // thumbnail-width label, spacer, the same width as an icon with its
                        // spacers.
                        var baseRow = data.Length;
                        var maxRow = dictionary[key];
                        var addRow = maxRow - baseRow;
                        for (int i = 0; i < addRow; i++)
                        {
                            list0.Children.Add(CreateDummyLabel(height, 2, onOff));
                            list0.Children.Add(CreateDummyLabel(height, width, onOff));
                            list0.Children.Add(CreateDummyLabel(height, 2, onOff));
                        }

                        // The header for this key is spacer, head label, spacer, followed by
                        // maxRow − 1 blank slots, so it is as wide as the column group beneath it.
                        if (!firstRow)
                        {
                            pan.Children.Add(CreateDummyLabel(40, 2, onOff));
                            bool dispDateFlg = true;
                            // Keys that share their first eight characters with the key before
                            // them get a header showing the time only.
                            if (dateKeyP == key.Substring(0, 8))
                            {
                                dispDateFlg = false;
                            }
                            pan.Children.Add(CreateHeadLabel(40, width, onOff, key, dispDateFlg));
                            pan.Children.Add(CreateDummyLabel(40, 2, onOff));
                            for (int i = 0; i < maxRow - 1; i++)
                            {
                                pan.Children.Add(CreateDummyLabel(40, 2, onOff));
                                pan.Children.Add(CreateDummyLabel(40, width, onOff));
                                pan.Children.Add(CreateDummyLabel(40, 2, onOff));
                            }
                            dateKeyP = key.Substring(0, 8);
                        }

                        onOff = onOff ? false : true;
                    }

                    Border b = new Border();
                    b.BorderBrush = this.brushBorder;
                    b.BorderThickness = this.thickness1;
                    // Each camera row sits in a bordered container 5 units taller than the
                    // thumbnails, the same height as its title cell.
                    b.Height = height + 5;//5はTimelinePanelのListサイズが異なる為の補正値
                    b.Child = list0;
                    dataList.Add(b);

                    if (!firstRow)
                    {
                        // pan is added to headList here once. After the loop it is added only
                        // when no row had data, so it appears once in HeaderList.ItemsSource.
                        headList.Add(pan);
                        firstRow = true;
                    }
                }
                // 最終行のダミー
                pan.Children.Add(CreateDummyLabel(40, 50, false));
                if (!firstRow)
                {
                    headList.Add(pan);
                }

                uCTimelineParts1.List.ItemsSource = dataList;
                uCTimelineParts1.HeaderList.ItemsSource = headList;

                // The total count and page number come from the first record of the unfiltered
                // array. With no records both stay "0".
                var dataCount = "0";
                var pageNum = "0";
                if (this.orgItemDataList != null && this.orgItemDataList.Length > 0)
                {
                    dataCount = this.orgItemDataList[0].s_data_count;
                    pageNum = this.orgItemDataList[0].PageNum;
                }
                // Pages hold 256 records, so the page count is rounded up. For example, "600"
                // gives 3, and "0" gives 0. A non-numeric count makes Parse throw, which the catch
                // below stores.
                decimal max = Math.Ceiling(decimal.Parse(dataCount) / 256);
                decimal current = decimal.Parse(pageNum);

                uCPageControler1.textDataCount.Content = dataCount;
                uCPageControler1.MaxPageValue = max;
                uCPageControler1.IsEvent = false;
                uCPageControler1.CurrentPageValue = current;
                // Runs again for each new layout, after the lists have been assigned.
                uCTimelineParts1.SetScrollEvent();
                this.searchedFlg = true;
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown. They are stored in BetweenThreadVariable, and the
                // caller has to check them, as the slider handler does with CheckException.
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
        }

        public void ClearPanel()
        {
            // ImageList クリア
            if (uCTimelineParts1.List.ItemsSource != null)
            {
                // Each cached icon is detached from its row panel, so a later DispPanel can add it
                // to a new row. saveDataList and orgItemDataList are left unchanged.
                ArrayList items = (ArrayList)uCTimelineParts1.List.ItemsSource;

                foreach (Border bItems in items)
                {
                    StackPanel stack = (StackPanel)bItems.Child;
                    stack.Children.Clear();
                }
                uCTimelineParts1.List.ItemsSource = null;
                uCTimelineParts1.List.Items.Clear();
            }
            uCTimelineParts1.HeaderList.ItemsSource = null;
            uCTimelineParts1.Title.ItemsSource = null;
            uCPageControler1.ClearPanel();
        }

        /// <summary>
        /// 左端のダミーラベルを作成
        /// </summary>
        private Label CreateDummyLabel(double height, double width, bool color)
        {
            // Plain filler label. Width 2 makes a spacer, thumbnail width makes a blank slot, and
            // 40 high makes header filler. The color flag picks between the two alternating
            // backgrounds.
            Label ret = new Label();
            try
            {
                ret.Height = height;
                ret.Width = width;
                if (color)
                {
                    ret.Background = this.lblBackBrushTrue;
                }
                else
                {
                    ret.Background = this.lblBackBrushFalse;
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            return ret;
        }

        /// <summary>
        /// ヘッダラベルを作成
        /// </summary>
        private Label CreateHeadLabel(double height, double width, bool color, string datetime, bool dateFlg)
        {
            Label ret = new Label();
            try
            {
                // The name lets SetListDateTimeFormat find header labels among the fillers.
                ret.Name = "lbl_Header";
                ret.Height = height;
                ret.Width = width;
                if (color)
                {
                    ret.Background = this.lblBackBrushTrue;
                }
                else
                {
                    ret.Background = this.lblBackBrushFalse;
                }
                ret.Foreground = Brushes.White;
                ret.FontSize = 10;
                // The key is read by position as year(4) month(2) day(2) hour(2) minute(2)
                // second(2). Anything shorter than 14 characters, non-numeric, or not a valid date
                // throws and is wrapped below.
                DateTime cjkCulture = new DateTime(int.Parse(datetime.Substring(0, 4)), int.Parse(datetime.Substring(4, 2)), int.Parse(datetime.Substring(6, 2)), int.Parse(datetime.Substring(8, 2)), int.Parse(datetime.Substring(10, 2)), int.Parse(datetime.Substring(12, 2)));

                string dateTimeStr;
                if (dateFlg)
                {
                    dateTimeStr = cjkCulture.ToString(GetDateFormat());
                }
                else
                {
                    dateTimeStr = string.Empty;
                }
                string timeStr = cjkCulture.ToString(GetTimeFormat());

                ret.Content = dateTimeStr + "\n" + timeStr;

                //日付と日付表示フラグを保存しておく
                object[] ob = { cjkCulture, dateFlg};
                // The Tag order, DateTime first and then the flag, must match what
                // SetListDateTimeFormat casts it back to.
                ret.Tag = ob;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            return ret;
        }

        public event PageChangeClick PageChangeClickEvent;

        private void uCPageControler1_CurrentPageValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Passes page changes on to subscribers. Their exceptions go to ExceptionAfterProc
                // and do not return to the page control.
                if (PageChangeClickEvent != null)
                {
                    PageChangeClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        public void uCSliderbar1_SimilarityChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Before any data has been loaded there is nothing to redraw.
                if (this.orgItemDataList != null)
                {
                    //表示対象が変わった場合のみ再表示
                    if (!this.nowDispItemDataList.SequenceEqual(GetSimilarityChangeData()))
                    {
                        // Resets the shared exception slot, redraws from the cached icons without
                        // rebuilding them, and then raises any exception DispPanel stored. This
                        // order is needed because DispPanel does not throw.
                        BetweenThreadVariable.Initialize();
                        this.DispPanel(this.orgItemDataList, this.orgCameraList, false);
                        BetweenThreadVariable.CheckException();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                // Marks the slider event as handled after the exception has been processed.
                e.Handled = true;
            }
        }

        private UCTimeLineIcon[] GetSimilarityChangeData()
        {
            IEnumerable<UCTimeLineIcon> result;
            try
            {
                // Both filter inputs are strings: the threshold as text from the slider, and the
                // ethnicity code from the combo, where null means no ethnicity filter.
                string similarity = uCSliderbar1.SliderSimilarity;
                string ethnicity = uCEthnicity.EthnicityCombo;

                if (saveDataList == null)
                {
                    // Null here tells DispPanel to clear the panel.
                    return null;
                }
                // An icon passes when its Similarity is "-" or parses, in invariant culture, to a
                // value at or above the slider value. If an ethnicity is selected, its code must
                // also match as a number, so "02" matches "2".
                result = ((UCTimeLineIcon[])saveDataList.ToArray(typeof(UCTimeLineIcon))).Where(data => ethnicity != null ? ((data.Similarity == "-" 
                || double.Parse(data.Similarity, System.Globalization.CultureInfo.InvariantCulture) >= double.Parse(similarity, System.Globalization.CultureInfo.InvariantCulture))
                && int.Parse(data.EthnicityCode) == int.Parse(ethnicity)) 
                : (data.Similarity == "-" 
                || double.Parse(data.Similarity, System.Globalization.CultureInfo.InvariantCulture) >= double.Parse(similarity, System.Globalization.CultureInfo.InvariantCulture))
                    );
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            // Where is lazy, so a parse error from the filter surfaces at ToArray, outside the
            // try, and is not wrapped in FaceMatchingException.
            return result.ToArray();
        }

        private void Thumbnail_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                UCTimeLineIcon item = (UCTimeLineIcon)sender;
                // Puts the previous selection's border back to the normal brush, then marks the
                // clicked icon in lime. Icons are reused, so the lime border stays through
                // redraws.
                if (selectedIcon != null)
                {
                    selectedIcon.boder.BorderBrush = this.brushThumbBorder;
                }
                item.boder.BorderBrush = Brushes.Lime;
                selectedIcon = item;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void Thumbnail_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }
        #region コンテキストメニュー

        /// <summary>
        /// Raised again from the matching icon events wired in CreateThumbnail, with the icon as
        /// sender.
        /// </summary>
        public event ContextMenuSelection ThisFaceClickEvent;
        public event ContextMenuSelection ThisFaceTo1ClickEvent;
        public event ContextMenuSelection ThisFaceTo2ClickEvent;
        public event ContextMenuSelection ThisTimePlayClickEvent;
        public event ContextMenuSelection ThisFaceToAlarmSearchEvent;
        /// <summary>
        /// Passed to each icon only when CreateThumbnail builds it.
        /// </summary>
        public Window Owner { get; set; }

        private void ThisFaceClick(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                // If there are no subscribers the click is dropped. Subscriber exceptions are
                // handled here and the event is marked handled, so they do not pass back into the
                // icon. The other forwarding handlers below work the same way.
                if (ThisFaceClickEvent != null)
                {
                    ThisFaceClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void ThisFaceTo1Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (ThisFaceTo1ClickEvent != null)
                {
                    ThisFaceTo1ClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void ThisFaceTo2Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (ThisFaceTo2ClickEvent != null)
                {
                    ThisFaceTo2ClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void ThisTimePlayClick(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (ThisTimePlayClickEvent != null)
                {
                    ThisTimePlayClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void parts_ThisFaceToAlarmSearchEvent(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (ThisFaceToAlarmSearchEvent != null)
                {
                    // Forwards the alarm search request, which icons offer only when
                    // SetFaceToAlamEnable was passed true.
                    ThisFaceToAlarmSearchEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        #endregion

        #region //---Fix.1678 People Search---
        public event ContextMenuSelection PeopleSearchByThisFaceEvent;
        public event ContextMenuSelection ThisFaceToPeople1Event;
        public event ContextMenuSelection ThisFaceToPeople2Event;

        private void Icon_PeopleSearchByThisFaceEvent(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                // The people search events are wired to icons in every mode, but their menu
                // entries are visible only when the server check in CreateThumbnail passed.
                if (PeopleSearchByThisFaceEvent != null)
                {
                    PeopleSearchByThisFaceEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void Icon_ThisFaceToPeople1Event(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (ThisFaceToPeople1Event != null)
                {
                    ThisFaceToPeople1Event(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void Icon_ThisFaceToPeople2Event(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (ThisFaceToPeople2Event != null)
                {
                    ThisFaceToPeople2Event(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        #region //---For.1678 People Search TC---

        #region Event for alert
        private void OnFaceRegistWindowClosed()
        {
            // Passes an icon's registration window close on to CautionFaceSearch, if it has been
            // set.
            if (CautionFaceSearch != null)
            {
                CautionFaceSearch();
            }
        }
        #endregion

        private void SettingNotifyItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the ThumbSlideValue setting resizes the panel; other settings changes are
            // ignored.
            if (e.PropertyName.Equals("ThumbSlideValue")) SetPicSize();
        }

        public void SetPicSize()
        {
            try
            {

                // Resizes the controls already on screen instead of rebuilding them, so filtering
                // and selection stay as they are.
                double height = CommonUtil.GetCurPicHeight(HTEXT_ROWS_HEIGHT);
                double width = CommonUtil.GetCurPicWidth();

                if (uCTimelineParts1.List.ItemsSource != null)
                {
                    ArrayList items = (ArrayList)uCTimelineParts1.List.ItemsSource;

                    foreach (Border bItems in items)
                    {
                        StackPanel stack = (StackPanel)bItems.Child;
                        for (int j = 0; j < stack.Children.Count; j++)
                        {
                            // Icons take the new size directly.
                            if (stack.Children[j] is UCTimeLineIcon)
                            {
                                UCTimeLineIcon element = (UCTimeLineIcon)stack.Children[j];
                                element.Width = width;
                                element.Height = height;
                            }
                            else if (stack.Children[j] is Label)
                            {
                                Label element = (Label)stack.Children[j];
                                element.Height = height;
                                // Labels of width 2 are spacers and keep their width. Every other
                                // row label, which includes the blank padding slots, takes the
                                // thumbnail width so columns stay aligned.
                                if (element.Width != 2) element.Width = width;
                            }
                        }

                        // Keeps the row height 5 units above the thumbnail height, the same as
                        // DispPanel.
                        bItems.Height = height + 5;//5はTimelinePanelのListサイズが異なる為の補正値
                    }
                    // Refresh makes the items controls lay out the changed sizes.
                    uCTimelineParts1.List.Items.Refresh();
                }
                if (uCTimelineParts1.HeaderList.ItemsSource != null)
                {
                    ArrayList items = (ArrayList)uCTimelineParts1.HeaderList.ItemsSource;

                    foreach (StackPanel headItems in items)
                    {
                        for (int j = 0; j < headItems.Children.Count; j++)
                        {
                            if (headItems.Children[j] is Label)
                            {
                                Label element = (Label)headItems.Children[j];
                                // Header labels keep their height of 40. Only labels that are not
                                // spacers get the new width, the trailing filler included.
                                if (element.Width != 2) element.Width = width;
                            }
                        }
                    }
                    uCTimelineParts1.HeaderList.Items.Refresh();
                }
                if (uCTimelineParts1.Title.ItemsSource != null)
                {
                    foreach (Border bItems in uCTimelineParts1.Title.ItemsSource)
                    {
                        if (bItems.Child != null)
                        {
                            if (bItems.Child is TextBox)
                            {
                                TextBox element = (TextBox)bItems.Child;
                                // The title text box and its border follow the new row height so
                                // titles stay level with their rows.
                                element.Height = height + 5;//5はTimelinePanelのListサイズが異なる為の補正値
                            }
                        }

                        bItems.Height = height + 5;//5はTimelinePanelのListサイズが異なる為の補正値
                    }
                    uCTimelineParts1.Title.Items.Refresh();
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the trace output; they are not shown to the user or
                // rethrown.
                Trace.WriteLine("UCTimelinePanel::SetPicSize Exception=" + ex.ToString());
            }
        }
        #endregion //---For.1678 People Search TC---
    }
}
