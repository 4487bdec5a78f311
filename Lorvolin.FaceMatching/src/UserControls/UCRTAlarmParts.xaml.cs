/*
 * WPF user control that lists face-matching alarm rows in LV1st and turns header clicks,
 * context-menu picks, double-clicks and drags on a row into events or dialogs for the hosting
 * screen. The array helpers work on data the caller passes in. SimilarityChange drops rows below a
 * score, Sort orders rows and can stamp page numbers, and PageChange picks one page by that stamp,
 * so PageChange needs a prior Sort with pageNoFlg set. SetDataContext then refills the observable
 * collection published as DataContext. Sort keeps the last column and direction in sort_name and
 * sort_asc between calls. The rtAlarm flag given to the constructor turns off header sorting, the
 * face lens and the original-size menu item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Globalization;
using System.Diagnostics;
using Lorvolin.FaceMatching.Utilitys;
using Genetec.Sdk.Workspace;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCRTAlarmParts.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRTAlarmParts : UserControl
    {
        #region メンバ変数
        // ドラッグ開始位置
        private bool m_isDragging;
        /// <summary>
        /// Pointer position of the last left press, relative to the pressed image. Image_MouseMove
        /// measures drag distance from it, and m_isDragging stops a new drag from starting while
        /// DoDragDrop is still running.
        /// </summary>
        private Point m_lastMouseDown;

        // リストビューのカラム（フェイス類似度）幅、設定表示変更用
        private const int SimilarityMinWidth = 70;

        // 日時の最小幅
        private const int TimeStampMinWidth = 120;

        /// <summary>
        /// ソートデータ
        /// </summary>
        public RTAlarmDataList[] allDataList { get; set; }

        #region プロパティー変数
        /// <summary>
        /// Backing store for the rows shown. It is only changed through SetDataContext, and the
        /// read-only wrapper below is what gets published, so outside code cannot add or remove
        /// rows directly.
        /// </summary>
        private readonly ObservableCollection<RTAlarmDataList> m_allDataList1st = new ObservableCollection<RTAlarmDataList>();
        /// <summary>
        /// Created once in the constructor over m_allDataList1st. A ReadOnlyObservableCollection is
        /// a live view, so later Clear/Add calls on the backing collection show through it and
        /// raise change notifications.
        /// </summary>
        private ReadOnlyObservableCollection<RTAlarmDataList> AlarmDataList1st { get; set; }
        private readonly ObservableCollection<RTAlarmDataList> m_allDataList2nd = new ObservableCollection<RTAlarmDataList>();
        private ReadOnlyObservableCollection<RTAlarmDataList> AlarmDataList2nd { get; set; }
        #endregion

        /// <summary>
        /// Replaces the displayed rows with items, in the given order. Because the wrapper is live,
        /// the list updates as rows are added. Setting DataContext again to the same wrapper object
        /// keeps it in place. A null items array throws in the foreach.
        /// </summary>
        public void SetDataContext(RTAlarmDataList[] items)
        {
            // Clearing first means repeated calls replace the rows rather than append to them,
            // e.g. showing page 2 after page 1.
            m_allDataList1st.Clear();
            foreach (var item in items)
            {
                m_allDataList1st.Add(item);
            }
            DataContext = AlarmDataList1st;
        }

        // 指定人関連の情報退避先
        public TabCommonInfo tabRelatedInfo { get; set; }

        // 2段目を表示する？
        private bool f2ndHeaderVisible = false;
        #endregion

        #region プロパティ
        //Genetec情報
        private Workspace workspace { get; set; }
        /// <summary>
        /// Column key of the last Sort call. It starts null, which the switch in Sort treats as the
        /// default timestamp ordering.
        /// </summary>
        private string sort_name { get; set; }
        /// <summary>
        /// Stores the same flag Sort calls sortDesc. True means the last sort used OrderBy
        /// (ascending) and false means OrderByDescending. Sort reads it back to repeat or toggle
        /// the direction.
        /// </summary>
        private bool sort_asc { get; set; }
        #endregion

        #region イベント
        // ソート・ページ切り替えイベント
        public delegate void SortPageChange(object sender, RoutedEventArgs e);
        /// <summary>
        /// Raised from GridViewColumnHeader_Click with the clicked header as sender, so a
        /// subscriber can read its Tag and call Sort.
        /// </summary>
        public event SortPageChange SortPageChangeEvent;
        #endregion

        // RTAlarm
        private bool m_blnRTAlarm = false;

        /// <summary>
        /// 固定列の数
        /// </summary>
        public int FrozenRowCount { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCRTAlarmParts(Workspace workspace, bool rtAlarm)
        {
            InitializeComponent();

            //Genetec情報の保存
            m_blnRTAlarm = rtAlarm;
            this.workspace = workspace;

            // Both visibility settings run after InitializeComponent because they touch the column
            // and header elements created from XAML.
            SimilarityVisibleSetting();
            AreaVisibleSetting();

            // The wrappers must exist before SetDataContext is called; SetDataContext publishes
            // AlarmDataList1st as-is.
            AlarmDataList1st = new ReadOnlyObservableCollection<RTAlarmDataList>(m_allDataList1st);
            AlarmDataList2nd = new ReadOnlyObservableCollection<RTAlarmDataList>(m_allDataList2nd);
        }

        public void SimilarityVisibleSetting()
        {
            // bool.ToString() gives "False", so only that exact text hides the column. Any other
            // value shows it, including "false" or a missing entry.
            if (XmlConfig.GetConstantXmlInfo(XmlConfig.ConstantsXmlConst.SETTING_SIMILARITYVISIBLE) == false.ToString())
            {
                // Width 0 plus a collapsed header removes the similarity column from view without
                // removing it from the GridView.
                clm_Similarity.Width = 0;
                head_Similarity1st.Visibility = Visibility.Collapsed;
            }
            else
            {
                clm_Similarity.Width = SimilarityMinWidth;
                head_Similarity1st.Visibility = Visibility.Visible;

            }
        }

        public void AreaVisibleSetting()
        {
            // Whether the area column is available is decided by CommonUtil from the SDK handle
            // returned by GetAsmSDK.
            if (!CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()))
            {
                clm_Area.Width = 0;
                // Hidden, unlike Collapsed, still reserves layout space for the header element.
                // When the area is enabled, the column width is left as XAML set it.
                head_Area1st.Visibility = Visibility.Hidden;
            }
            else
            {
                head_Area1st.Visibility = Visibility.Visible;
            }
        }

        #region ソート系メソッド
        /// <summary>
        /// データ配列をソート
        /// </summary>
        /// <param name="items"></param>
        /// <param name="targetName"></param>
        /// <param name="sortType"></param>
        /// <param name="pageNoFlg">ページ番号を設定したい場合はtrueを指定</param>
        /// <returns></returns>
        public RTAlarmDataList[] Sort(RTAlarmDataList[] items, string targetName, string sortType, bool pageNoFlg)
        {
            IOrderedEnumerable<RTAlarmDataList> dataList;

            // Despite its name, true selects OrderBy (ascending) and false selects
            // OrderByDescending below. It starts true, so any case that does not set it sorts
            // ascending.
            bool sortDesc = true;

            // Any exception raised inside this block, including one thrown while the page-number
            // loop enumerates the ordering, is rethrown wrapped in FaceMatchingException.
            try
            {
                //ソートするカラム項目名が指定されていないかつ昇順/降順の指定もない場合、前回選択したソート項目に対して逆順にソートする
                if (string.IsNullOrEmpty(targetName) && string.IsNullOrEmpty(sortType))
                {
                    // With neither argument given, both the column and the direction flag are
                    // taken from the previous call, so the previous ordering is applied again to
                    // the new items.
                    targetName = sort_name;
                    // A call with sortType but no column reuses the last column. "1" forces
                    // ascending, "2" forces descending, and any other text keeps the default
                    // ascending.
                    sortDesc = sort_asc;
                }
                //ソートするカラム項目名が指定されていないかつ昇順/降順の指定がある場合
                else if (string.IsNullOrEmpty(targetName) && !string.IsNullOrEmpty(sortType))
                {
                    //前回指定された項目名をセットする
                    targetName = sort_name;
                    //昇順降順
                    if ("1" == sortType) //1は昇順
                        sortDesc = true;
                    else if ("2" == sortType) //2は降順
                        sortDesc = false;
                }
                //ソートするカラム項目名と昇順/降順フラグがどちらもからの場合
                else if (!string.IsNullOrEmpty(targetName) && string.IsNullOrEmpty(sortType))
                {
                    //前回ソートした項目と同じ場合は昇順に変更
                    if (sort_name == targetName && sort_asc)
                    {
                        // A column name with no sortType toggles the direction. Clicking "name"
                        // first gives ascending (sort_asc stored true), clicking it again gives
                        // descending (stored false), and a third click gives ascending again.
                        // Clicking a different column always starts ascending.
                        sortDesc = false;
                    }
                }
                else //それ以外はそのまま
                {
                    // Both arguments given: the column is used as passed, "1" means ascending and
                    // "2" means descending.
                    if ("1" == sortType) //1は昇順
                        sortDesc = true;
                    else if ("2" == sortType) //2は降順
                        sortDesc = false;
                }

                // Each case sorts on the chosen key and then breaks ties with a fixed chain of
                // other columns. LINQ ordering is stable, so rows that tie on every key keep their
                // input order. A null or unknown key falls to default, which matches "timestamp".
                switch (targetName)
                {
                    case "timestamp":
                        if (sortDesc)
                        {
                            // For timestamp sorting, ties are broken by place ascending, then
                            // similarity descending, then userId, name and remarks ascending. Only
                            // the primary key follows the chosen direction.
                            dataList = items.OrderBy(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenByDescending(data => data.similarity)
                                .ThenBy(data => data.userId)
                                .ThenBy(data => data.name)
                                .ThenBy(data => data.remarks);
                        }
                        else
                        {
                            dataList = items.OrderByDescending(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenByDescending(data => data.similarity)
                                .ThenBy(data => data.userId)
                                .ThenBy(data => data.name)
                                .ThenBy(data => data.remarks);
                        }
                        break;
                    // similarity is a string property (SimilarityChange parses it), so this
                    // ordering compares text rather than numbers. Ties go to the newest timestamp
                    // first.
                    case "similarity":
                        if (sortDesc)
                        {
                            // Descending timestamp as the first tie-breaker means rows with equal
                            // similarity list the latest detection first, whichever direction the
                            // primary key uses.
                            dataList = items.OrderBy(data => data.similarity)
                                .ThenByDescending(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenBy(data => data.userId)
                                .ThenBy(data => data.name)
                                .ThenBy(data => data.remarks);
                        }
                        else
                        {
                            dataList = items.OrderByDescending(data => data.similarity)
                                .ThenByDescending(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenBy(data => data.userId)
                                .ThenBy(data => data.name)
                                .ThenBy(data => data.remarks);
                        }
                        break;
                    case "userId":
                        if (sortDesc)
                        {
                            dataList = items.OrderBy(data => data.userId)
                                .ThenByDescending(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenByDescending(data => data.similarity)
                                .ThenBy(data => data.name)
                                .ThenBy(data => data.remarks);
                        }
                        else
                        {
                            dataList = items.OrderByDescending(data => data.userId)
                                .ThenByDescending(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenByDescending(data => data.similarity)
                                .ThenBy(data => data.name)
                                .ThenBy(data => data.remarks);
                        }
                        break;
                    case "name":
                        if (sortDesc)
                        {
                            dataList = items.OrderBy(data => data.name)
                                .ThenByDescending(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenByDescending(data => data.similarity)
                                .ThenBy(data => data.userId)
                                .ThenBy(data => data.remarks);
                        }
                        else
                        {
                            dataList = items.OrderByDescending(data => data.name)
                                .ThenByDescending(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenByDescending(data => data.similarity)
                                .ThenBy(data => data.userId)
                                .ThenBy(data => data.remarks);
                        }
                        break;
                    case "remarks":
                        if (sortDesc)
                        {
                            // Unlike the other named columns, remarks breaks ties by oldest
                            // timestamp first.
                            dataList = items.OrderBy(data => data.remarks)
                                .ThenBy(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenByDescending(data => data.similarity)
                                .ThenBy(data => data.userId)
                                .ThenBy(data => data.name);
                        }
                        else
                        {
                            dataList = items.OrderByDescending(data => data.remarks)
                                .ThenBy(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenByDescending(data => data.similarity)
                                .ThenBy(data => data.userId)
                                .ThenBy(data => data.name);
                        }
                        break;
                    case "place":
                        if (sortDesc)
                        {
                            // For place sorting, place appears again as the third key; the tie
                            // chain is otherwise newest timestamp, similarity descending, then
                            // userId, name and remarks.
                            dataList = items.OrderBy(data => data.place)
                                .ThenByDescending(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenByDescending(data => data.similarity)
                                .ThenBy(data => data.userId)
                                .ThenBy(data => data.name)
                                .ThenBy(data => data.remarks);
                        }
                        else
                        {
                            dataList = items.OrderByDescending(data => data.place)
                                .ThenByDescending(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenByDescending(data => data.similarity)
                                .ThenBy(data => data.userId)
                                .ThenBy(data => data.name)
                                .ThenBy(data => data.remarks);
                        }
                        break;
                    // Covers null (the state before any sort) and any unrecognised column key,
                    // using the same ordering as "timestamp".
                    default:
                        if (sortDesc)
                        {
                            dataList = items.OrderBy(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenByDescending(data => data.similarity)
                                .ThenBy(data => data.userId)
                                .ThenBy(data => data.name)
                                .ThenBy(data => data.remarks);
                        }
                        else
                        {
                            dataList = items.OrderByDescending(data => data.timestampDatetime)
                                .ThenBy(data => data.place)
                                .ThenByDescending(data => data.similarity)
                                .ThenBy(data => data.userId)
                                .ThenBy(data => data.name)
                                .ThenBy(data => data.remarks);
                        }
                        break;
                }

                //入力されていないフォームも含めて保持し、逆順の場合は昇順に、昇順の場合は降順にするため
                sort_name = targetName;
                // Stored only after a successful ordering is built, so a failing call leaves the
                // previous column and direction for the next call.
                sort_asc = sortDesc;


                // With pageNoFlg set, each row is stamped with its page in the new order, 256 rows
                // per page.
                if (pageNoFlg)
                {
                    int i = 1;

                    // The foreach runs the deferred ordering once to stamp pages, and ToArray at
                    // the end runs it again. Both passes give the same order because pageNo is not
                    // one of the sort keys.
                    foreach (RTAlarmDataList dataDetail in dataList)
                    {
                        // Page = ceiling(position / 256) with 1-based position. Positions 1–256
                        // give "1", 257 gives "2", and 513 gives "3". The decimal cast avoids
                        // integer division, which would truncate.
                        dataDetail.pageNo = Math.Ceiling((decimal)i / 256).ToString();
                        i++;
                    }
                }
            }
            catch (Exception e)
            {
                // Callers see FaceMatchingException with the original exception inside, not the
                // raw LINQ or parse error.
                throw new FaceMatchingException(e);
            }
            
            // When pageNoFlg is false, the ordering is first run here, outside the try, so a
            // comparison error would surface unwrapped. A null items array also throws here, since
            // the LINQ calls are lazy.
            return dataList.ToArray();
        }

        /// <summary>
        /// データ行数変更
        /// </summary>
        /// <param name="items"></param>
        /// <param name="similarity"></param>
        /// <returns></returns>
        public RTAlarmDataList[] SimilarityChange(RTAlarmDataList[] items, string similarity)
        {
            // Builds a new array that keeps every row whose similarity is empty, plus every row
            // whose similarity parses to a value at or above the threshold. The input order is
            // kept.
            ObservableCollection<RTAlarmDataList> reExtractionAlarmData = new ObservableCollection<RTAlarmDataList>();
            try
            {
                // 類似度で絞込み
                reExtractionAlarmData.Clear();
                foreach (RTAlarmDataList data in items)
                {
                    // Rows with no score are kept regardless of the threshold. A null similarity
                    // is not equal to "" and fails in double.Parse, which ends up wrapped as
                    // FaceMatchingException.
                    if (data.similarity == "")
                    {
                        reExtractionAlarmData.Add(data);
                    }
                    else if (double.Parse(data.similarity, System.Globalization.CultureInfo.InvariantCulture) >= double.Parse(similarity, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        // The invariant culture makes "0.75" parse the same on every system
                        // locale. With threshold "0.8", "0.85" and "0.8" are kept and "0.79" is
                        // dropped.
                        reExtractionAlarmData.Add(data);
                    }
                }
            }
            catch (Exception e)
            {
                // A threshold or score that is not a number aborts the whole filter; no partial
                // result is returned.
                throw new FaceMatchingException(e);
            }

            return reExtractionAlarmData.ToArray();
        }

        /// <summary>
        /// ページ番号から該当ページデータを返す
        /// </summary>
        /// <param name="items"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public RTAlarmDataList[] PageChange(RTAlarmDataList[] items, string page)
        {
            IEnumerable<RTAlarmDataList> dataList;

            try
            {
                // Matches rows by the pageNo strings set in Sort. Rows never stamped have no page
                // to parse. Where is lazy, so the parsing actually happens during ToArray below,
                // outside this try.
                dataList = items.Where(data => int.Parse(data.pageNo) == int.Parse(page));
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }

            // Parsing happens here, so a bad page or pageNo string throws a plain FormatException
            // or ArgumentNullException rather than FaceMatchingException. An unknown page number
            // simply gives an empty array.
            return dataList.ToArray();
        }
        #endregion ソート系メソッド

        #region イベント
        /// <summary>
        /// カラムヘッダークリック時の動作
        /// RTAlarm設定の場合なにもしない
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //RTAlarm設定の場合なにもしない
                if (m_blnRTAlarm)
                {
                    // In RT alarm mode, clicking a header does nothing, so the list keeps the
                    // order it was given.
                    return;
                }

                var header = (string)((GridViewColumnHeader)sender).Tag;
                // Sorting is left to the subscriber. The original sender and arguments are passed
                // on unchanged, and failures in the subscriber are reported and the click is
                // marked handled.
                if (SortPageChangeEvent != null)
                {
                    SortPageChangeEvent.Invoke(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// LVの行数に応じて先頭行を選択状態にして、スクロールバーの位置を一番上にする
        /// </summary>
        public void SelectFirstItem()
        {
            try
            {
                //LVに行データが1行以上含まれている場合、先頭行を選択させる
                if (LV1st.Items.Count > 0)
                {
                    // Selecting index 0 and then scrolling that item into view brings the list
                    // back to the top, for example after new data has been loaded.
                    LV1st.SelectedIndex = 0;

                    //スクロールバーを一番上にする
                    LV1st.ScrollIntoView(LV1st.SelectedItem);
                }
            }
            catch (Exception es)
            {
                ExceptionAfterProc.AfterProc(es);
            }
        }
        #endregion イベント

        #region 共通部品呼び出し制御
        // フェイスマッチングのコンテキストメニューを押したときのイベント
        public delegate void ContextMenuSelection(object sender, TimelineIconContextMenuEventArgs e);
        // 【登録】フェイスマッチングイベント
        public event ContextMenuSelection ThisFaceClickEvent;
        // 【指定人１】フェイスマッチングイベント
        public event ContextMenuSelection ThisFaceTo1ClickEvent;
        // 【指定人２】フェイスマッチングイベント
        public event ContextMenuSelection ThisFaceTo2ClickEvent;
        // 【再生】フェイスマッチングイベント
        public event ContextMenuSelection ThisTimePlayClickEvent;
        // 【アラーム検索】フェイスマッチングイベント
        public event ContextMenuSelection ThisFaceToAlarmSearchEvent;
        #endregion

        #region フェイスマッチング呼び出し関連
        // フェイス登録を呼び出したときに親ウィンドウを取得しておく（保存時のダイアログで使用）
        public Window Owner { get; set; }
        public delegate void OnFaceRegistWindowClosedDelegate();
        public event OnFaceRegistWindowClosedDelegate OnFaceRegistWindowClosed;
        #endregion

        /// <summary>
        /// 日時の再描画を行う
        /// </summary>
        public void UpdateDateTime(string dateTimeFormat, string cultureName)
        {
            // ListViewに設定されているItems（ObservableCollectionクラスのオブジェクト）を呼び出し項目分ループ
            ReadOnlyObservableCollection<RTAlarmDataList> _listView = (ReadOnlyObservableCollection<RTAlarmDataList>)LV1st.ItemsSource;

            // The cast requires LV1st.ItemsSource to be a ReadOnlyObservableCollection of
            // RTAlarmDataList, the type SetDataContext publishes.
            if(_listView.Count > 0)
            {
                foreach (var data in _listView)
                {
                    // timestamp is the display text and timestampDatetime is the source value.
                    // Only the text is rebuilt, in the given format and culture, so sorting,
                    // playback and drag data are unaffected.
                    data.timestamp = data.timestampDatetime.ToString(dateTimeFormat, new System.Globalization.CultureInfo(cultureName));
                }
                // Refresh makes the list re-read the rows so the rewritten timestamp text is
                // shown.
                LV1st.Items.Refresh();
            }

            // ソートデータの取得
            RTAlarmDataList[] allData = this.allDataList;

            // Rows kept in allDataList are reformatted too, so pages taken from it later show the
            // same format as the visible rows.
            foreach (var data in allData)
            {
                data.timestamp = data.timestampDatetime.ToString(dateTimeFormat, new System.Globalization.CultureInfo(cultureName));
            } 
        }

        #region ボタンイベント関連
        /// <summary>
        /// 1人まで登録を実行
        /// </summary>
        private void ThisFaceTo1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu items that lead here are disabled while nothing is selected (see
                // viewData_ContextMenuOpening). If currentItem is still null, the dereference
                // below throws and is reported by ExceptionAfterProc.
                RTAlarmDataList currentItem = (RTAlarmDataList)GetCurrentSelectedItem();
                if (ThisFaceTo1ClickEvent != null)
                {
                    // The event carries the detected face image, its URI and the detection time,
                    // and it is raised only if a subscriber is attached.
                    ThisFaceTo1ClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, currentItem.matchingFace, currentItem.matchingFaceUri, currentItem.timestampDatetime));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns the selected row of LV1st, or null when nothing is selected. In RT alarm mode
        /// the index is checked first; otherwise SelectedItem, which is null with no selection, is
        /// returned directly. Callers cast the result to RTAlarmDataList.
        /// </summary>
        public object GetCurrentSelectedItem()
        {
            // Every row action in this control, including the context menu, drag and thumbnail
            // popup, reads the selected row through this method, so it decides which row those
            // actions act on.
            if (m_blnRTAlarm)
            {
                if (LV1st.SelectedIndex >= 0)
                {
                    return LV1st.SelectedItem;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return LV1st.SelectedItem;
            }
        }

        /// <summary>
        /// 2人まで登録を実行
        /// </summary>
        private void ThisFaceTo2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RTAlarmDataList currentItem = (RTAlarmDataList)GetCurrentSelectedItem();
                if (ThisFaceTo2ClickEvent != null)
                {
                    ThisFaceTo2ClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, currentItem.matchingFace, currentItem.matchingFaceUri, currentItem.timestampDatetime));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }

        }
        /// <summary>
        /// アラームフィルタ登録画面を表示
        /// </summary>
        private void ThisFaceToAlarmFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RTAlarmDataList currentItem = (RTAlarmDataList)GetCurrentSelectedItem();
                if (ThisFaceToAlarmSearchEvent != null)
                {
                    ThisFaceToAlarmSearchEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, currentItem));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }

        }

        /// <summary>
        /// フェイスマッチング実行
        /// </summary>
        private void ThisFaceToAlm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //最大数エラーチェック
                string retVal = CommonUtil.IsRegistMaxOver();
                // Registration is refused before any window is built if the registration count
                // check does not return the in-range code. The error dialog is owned by Owner.
                if (retVal != FaceMatchingConst.REG_MAX_CHK_INRANGE)
                {
                    CommonUtil.ShowErrorDialog(new ErrResult(retVal), this.Owner);
                    return;
                }
                // Opens the registration window on the selected detection. imgSrc is set before
                // initializeWindow and uri after it; this order is kept as written.
                RTAlarmDataList currentItem = (RTAlarmDataList)GetCurrentSelectedItem();
                UCRegistFaceImage win = new UCRegistFaceImage();
                win.screenClass = 0;
                win.imgSrc = currentItem.matchingFace;
                win.initializeWindow();
                win.evaluation = true;
                win.uri = currentItem.matchingFaceUri;
                win.Owner = this.Owner;

                // 顔情報
                win.right_x = currentItem.right_x;
                // The face position coordinates recorded with the detection are copied over so the
                // registration window can work with the same face location.
                win.right_y = currentItem.right_y;
                win.left_x = currentItem.left_x;
                win.left_y = currentItem.left_y;
                win.upper_lip_x = currentItem.upper_lip_x;
                win.upper_lip_y = currentItem.upper_lip_y;

                // ShowDialog blocks until the registration window closes.
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// フェイスマッチング登録を実行
        /// </summary>
        private void ThisFaceAddToAlm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //フェイスマッチング登録画面オープン
                UCRegistFaceImage windowRegistFaceImage = new UCRegistFaceImage();
                // Same window class as ThisFaceToAlm_Click but with screenClass 3, a fresh
                // PersonData and bFaceSelectList set, all assigned before initializeWindow.
                windowRegistFaceImage.screenClass = 3;

                PersonData personData = new PersonData();
                windowRegistFaceImage.personData = personData;

                RTAlarmDataList currentItem = (RTAlarmDataList)GetCurrentSelectedItem();

                windowRegistFaceImage.imgSrc = currentItem.matchingFace;
                windowRegistFaceImage.uri = currentItem.matchingFaceUri;
                windowRegistFaceImage.bFaceSelectList = true;
                windowRegistFaceImage.initializeWindow();

                // registFaces is read only after initializeWindow has run. The window is shown
                // only while it is below MAX_FACE_REGIST.
                if (windowRegistFaceImage.registFaces < UCRegistFaceImage.MAX_FACE_REGIST)
                {
                    windowRegistFaceImage.Owner = this.Owner;

                    // 顔情報
                    windowRegistFaceImage.right_x = currentItem.right_x;
                    windowRegistFaceImage.right_y = currentItem.right_y;
                    windowRegistFaceImage.left_x = currentItem.left_x;
                    windowRegistFaceImage.left_y = currentItem.left_y;
                    windowRegistFaceImage.upper_lip_x = currentItem.upper_lip_x;
                    windowRegistFaceImage.upper_lip_y = currentItem.upper_lip_y;

                    windowRegistFaceImage.ShowDialog();
                }
                else
                {
                    // ※個人識別保存上限のエラーは引き続き残しておくが、上でまだ空きがあればフェイスマッチング画面に行ってしまうのでこの処理は通らないはず。
                    UCDialog win = new UCDialog();
                    // The limit message is built from three resource strings, two message lines
                    // and the button caption, and shown modally over Owner.
                    win.AddMessage(Properties.Resources.STR_03_035, false);
                    win.AddMessage(Properties.Resources.STR_03_036, false);
                    win.SetBtnName(Properties.Resources.STR_03_037);
                    win.Owner = this.Owner;
                    win.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 再生クリック時指定時刻の前後5秒をタイムラインで返す
        /// </summary>
        private void ThisTimePlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RTAlarmDataList currentItem = (RTAlarmDataList)GetCurrentSelectedItem();
                // Playback needs only the detection time and guid, so the image is null and the
                // URI is empty. This call raises the event without checking for subscribers; a
                // missing handler throws and is reported by ExceptionAfterProc.
                ThisTimePlayClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, null, "", currentItem.timestampDatetime, currentItem.guid));
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        #region 画像ダブルクリックでファイルに誘導
        public delegate void ImageDoubleClick(object sender, MouseButtonEventArgs e);
        public event ImageDoubleClick ImageDoubleClickEvent;
        /// <summary>
        /// 画像ダブルクリック処理。実態設定時は、振り分けを外部に委譲。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MathcingFace_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // How a double-clicked image is handled is left entirely to the subscriber; with
                // no subscriber the double-click does nothing here.
                if (ImageDoubleClickEvent != null)
                {
                    ImageDoubleClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        #region ドラッグ制御
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only the start point is recorded here. The drag itself begins in Image_MouseMove
                // once the pointer has moved far enough.
                m_lastMouseDown = e.GetPosition((Image)sender);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Acts only while the left button is held and no drag is already running.
                // DoDragDrop runs a nested message loop, so move events can arrive during it.
                if (!m_isDragging && e.LeftButton == MouseButtonState.Pressed)
                {
                    Point currentPosition = e.GetPosition((Image)sender);

                    // Uses the system drag thresholds on each axis. For example, with a minimum of
                    // 4 pixels, a move of 3 px right and 4 px down starts a drag because the
                    // vertical test passes.
                    if ((Math.Abs(currentPosition.X - m_lastMouseDown.X) >= SystemParameters.MinimumHorizontalDragDistance) ||
                        (Math.Abs(currentPosition.Y - m_lastMouseDown.Y) >= SystemParameters.MinimumVerticalDragDistance))
                    {
                        try
                        {
                            // Set before DoDragDrop and cleared in finally, so a failed or
                            // cancelled drag still allows the next one.
                            m_isDragging = true;
                            RTAlarmDataList currentItem = (RTAlarmDataList)GetCurrentSelectedItem();
                            DropInfo dropInfo = new DropInfo();

                            VideoDropInfo vInfo = new VideoDropInfo();
                            vInfo.guid = currentItem.guid;
                            // The stored timestamp value is used directly, so the display format
                            // set by UpdateDateTime does not affect it.
                            vInfo.playDateTime = currentItem.timestampDatetime;
                            dropInfo.V_info = vInfo;

                            PersonDropInfo pInfo = new PersonDropInfo();
                            pInfo.faceImage = currentItem.registeredFace;
                            pInfo.imagePath = currentItem.registeredFaceUri;
                            pInfo.name = currentItem.name;
                            pInfo.age = currentItem.age;
                            pInfo.sex = currentItem.genderCode;
                            pInfo.remarks = currentItem.remarks;
                            pInfo.userId = currentItem.userId;
                            pInfo.Category = currentItem.category;
                            // unregist is true only when detect_status is exactly "1". Null, empty
                            // or any other value gives false.
                            pInfo.unregist = string.IsNullOrEmpty(currentItem.detect_status) ? false : currentItem.detect_status == "1";

                            dropInfo.P_info = pInfo;

                            // The payload combines playback data (guid and time) with person data
                            // (registered face, name, age, sex code, remarks, user id, category),
                            // so a drop target can use either part. Copy and Link are the only
                            // effects offered.
                            DragDrop.DoDragDrop(this, dropInfo, DragDropEffects.Copy | DragDropEffects.Link);
                        }
                        finally
                        {
                            m_isDragging = false;
                        }
                    }
                    // The move is marked handled whenever the button is held, even below the
                    // threshold, so parent elements do not react to the press-and-move.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// カラムを押下しているとき右クリックを押下するとListViewの選択が解除される事象対策。
        /// ContextMenuOpeningを処理し、そもそも選択を変更させないようにする。（それ以外の箇所に影響を出さないようハンドル＋コールで番兵を入れている）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void viewData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only marks the routed SelectionChanged event as handled so it stops bubbling to
            // ancestor controls; the list's own selection is not changed here.
            e.Handled = true;
        }
        private void viewData_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            try
            {
                // 未選択時は選択肢非活性
                bool activeFlg = true;
                // A null row disables every row action in the menu, so the click handlers normally
                // run with a row selected.
                RTAlarmDataList currentItem = (RTAlarmDataList)GetCurrentSelectedItem();
                if (currentItem == null)
                {
                    activeFlg = false;
                }

                // KnowWho
                Visibility kwVisibility = CommonUtil.IsKnowWhoServerEnabled ? Visibility.Visible : Visibility.Collapsed;
                // The three people-search entries follow the KnowWho server flag and are shown or
                // collapsed regardless of selection.
                mnu_ExecPeopleSearch.Visibility = kwVisibility;
                mnu_SetToPeopleSearch1.Visibility = kwVisibility;
                mnu_SetToPeopleSearch2.Visibility = kwVisibility;


                mnu_FaceTo1.IsEnabled = activeFlg;
                mnu_FaceTo2.IsEnabled = activeFlg;

                mnu_FaceToAlarmFilter.IsEnabled = activeFlg;

                if (currentItem != null)
                {
                    // The alarm-filter entry is also disabled for rows whose detect_status is "1",
                    // the same value drag-and-drop marks as unregist.
                    mnu_FaceToAlarmFilter.IsEnabled =
                        activeFlg && currentItem.detect_status != "1";
                }

                mnu_FaceToAlm.IsEnabled = activeFlg;
                mnu_FaceAddToAlm.IsEnabled = activeFlg;
                mnu_TimePlay.IsEnabled = activeFlg;
                if (m_blnRTAlarm)
                {
                    // In RT alarm mode, the original-size entry and its separator are hidden but
                    // keep their space; otherwise they follow the selection like the other
                    // entries.
                    mnu_ThumbOrgSize1.Visibility = Visibility.Hidden;
                    sep_ThumbOrgSize1.Visibility = Visibility.Hidden;
                }
                else
                {
                    mnu_ThumbOrgSize1.IsEnabled = activeFlg;
                    sep_ThumbOrgSize1.IsEnabled = activeFlg;
                }

                //現在のマウスポインタの位置を保持する（画面にポップアップが表示されるとずれるため）
                int x = System.Windows.Forms.Cursor.Position.X;
                // Cursor.Position is in screen coordinates. It is captured before the menu appears
                // and handed to CommonUtil for later use.
                int y = System.Windows.Forms.Cursor.Position.Y;

                // Any failure in this setup is swallowed so the menu still opens, possibly with
                // entries left in their previous state.
                CommonUtil.SetMousePosition(x, y);
            }
            catch (Exception)
            {
                // 呼出し元が処理をしていないので、無風状態で抜ける
            }
        }
        #endregion

        /// <summary>
        /// 指定時刻の前後5秒をタイムラインで返す
        /// </summary>
        private void ListViewItem_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                // A direct cast is used, so a sender that is not a ListViewItem throws
                // InvalidCastException, which is reported below. The null check only catches a
                // null sender.
                ListViewItem clickedItem = (ListViewItem)sender;
                if (clickedItem == null)
                {
                    return;
                }
                // The row is taken from the double-clicked item itself, not from the selection, so
                // this works even when the selection differs.
                RTAlarmDataList currentItem = (RTAlarmDataList)clickedItem.DataContext;
                if (currentItem == null)
                {
                    return;
                }
                if (ThisTimePlayClickEvent != null)
                {
                    // Same payload as ThisTimePlay_Click: no image, an empty URI, and the row's
                    // time and guid for playback.
                    ThisTimePlayClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, null, "", currentItem.timestampDatetime, currentItem.guid));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        # region KnowWho

        private void LV1st_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both list views route their SelectionChanged and ContextMenuOpening events into the
            // shared handlers, so the two lists behave the same.
            viewData_SelectionChanged(sender, e);
        }

        private void LV1st_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            viewData_ContextMenuOpening(sender, e);
        }

        private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.WidthChanged)
                {
                    // after resize
                    var gridViewColumnHeader = e.Source as GridViewColumnHeader;
                    if (gridViewColumnHeader != null)
                    {
                    }
                }
            }
        }

        private void LV1st_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clears the selection whenever the list loses focus. Row actions then see no selected
            // row until the user selects one again.
            if (LV1st.Items.Count > 0)
                LV1st.SelectedIndex = -1;
        }

        private void LV1st_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void LV2nd_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void LV2nd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewData_SelectionChanged(sender, e);
        }

        private void LV2nd_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            viewData_ContextMenuOpening(sender, e);
        }

        private void Disp1stHorizontalScrollBar()
        {
            try
            {
                // Trick of how to set scrollbar visible
                var Child1 = VisualTreeHelper.GetChild(LV1st, 0) as Decorator;
                // Reaches into the ListView template: its first visual child is expected to be a
                // Decorator whose Child is the ScrollViewer. This works only after the template
                // has been applied.
                var Child2 = Child1.Child as ScrollViewer;
                // Auto shows the horizontal bar only when the columns are wider than the view. Any
                // failure along the chain is only traced.
                Child2.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Disp1stHorizontalScrollBar: Error=" + ex.Message);
            }
        }

        public void AdjustWidth(double baseWidth)
        {
            if (this.FrozenRowCount > 0)
            {
                //値調整等は他の方法に変更
            }
            else
            {
                //固定列がないときの対応
            }
        }

        #endregion

        #region フェイスレンズ

        private void img_Lupe_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                //RTAlarmの場合はフェイスレンズを表示しない
                RTAlarmDataList data = (RTAlarmDataList)((Image)sender).DataContext;
                // LupeVisibility is a property of the row data, so each row has its own lens
                // state. RT alarm mode keeps the lens hidden.
                data.LupeVisibility = m_blnRTAlarm ? Visibility.Hidden : Visibility.Visible;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void img_Lupe_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                RTAlarmDataList data = (RTAlarmDataList)((Image)sender).DataContext;
                // Always hides the lens on leave, whatever the mode.
                data.LupeVisibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void img_Lupe_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview event handled also stops handlers of the matching bubbling
            // mouse-down event along the route, so a press on the lens does not reach them.
            // MouseLeftButtonUp is not blocked, so the click still opens the popup.
            try
            {
                // 処理stop
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void img_Lupe_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Handling the preview move likewise stops bubbling MouseMove handlers along the
            // route, so moving over the lens with the button held does not start Image_MouseMove's
            // drag.
            try
            {
                // 処理stop
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void img_Lupe_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Uses the lens image's own row rather than the list selection, so the popup shows
                // the hovered row even if another row is selected.
                RTAlarmDataList data = (RTAlarmDataList)((Image)sender).DataContext;
                if (data != null)
                {
                    //現在のマウスポインタの位置を保持する（画面にポップアップが表示されるとずれるため）
                    int x = System.Windows.Forms.Cursor.Position.X;
                    int y = System.Windows.Forms.Cursor.Position.Y;

                    CommonUtil.SetMousePosition(x, y);

                    // The popup is shown over the window that contains this control, after the
                    // cursor position has been recorded.
                    CommonUtil.ShowThumbPopUpWindow(Window.GetWindow(this), data);

                    // Handled only when a row was found, so the release is consumed only when a
                    // popup was opened.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        #endregion

        /// <summary>
        /// 原寸表示メニュー押下時にサムネイルのポップアップを表示
        /// </summary>
        private void ThumbOrgSize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the other menu handlers, this one checks for a null row and then does
                // nothing.
                RTAlarmDataList data = (RTAlarmDataList)GetCurrentSelectedItem();
                if (data != null)
                    CommonUtil.ShowThumbPopUpWindow(Window.GetWindow(this), data);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }


        #region KnowWho PeopleSearch


        // KWコンテキストメニュー押下のイベント
        public event ContextMenuSelection PeopleSearchByThisFaceEvent;
        /// <summary>
        /// These two events, with PeopleSearchByThisFaceEvent, receive the same payload as
        /// ThisFaceTo1ClickEvent: the face image, its URI and the detection time of the selected
        /// row.
        /// </summary>
        public event ContextMenuSelection ThisFaceToPeople1Event;
        public event ContextMenuSelection ThisFaceToPeople2Event;

        private void mnu_ExecPeopleSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu entry is enabled only with a selection, so currentItem is normally set.
                // The event is raised only if a subscriber is attached.
                RTAlarmDataList currentItem = (RTAlarmDataList)GetCurrentSelectedItem();
                if (PeopleSearchByThisFaceEvent != null)
                {
                    PeopleSearchByThisFaceEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, currentItem.matchingFace, currentItem.matchingFaceUri, currentItem.timestampDatetime));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 1人まで登録を実行
        /// </summary>
        private void mnu_SetToPeopleSearch1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RTAlarmDataList currentItem = (RTAlarmDataList)GetCurrentSelectedItem();
                if (ThisFaceToPeople1Event != null)
                {
                    ThisFaceToPeople1Event(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, currentItem.matchingFace, currentItem.matchingFaceUri, currentItem.timestampDatetime));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 2人まで登録を実行
        /// </summary>
        private void mnu_SetToPeopleSearch2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RTAlarmDataList currentItem = (RTAlarmDataList)GetCurrentSelectedItem();
                if (ThisFaceToPeople2Event != null)
                {
                    ThisFaceToPeople2Event(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, currentItem.matchingFace, currentItem.matchingFaceUri, currentItem.timestampDatetime));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
#endregion


        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                //RTAlarmの場合はフェイスレンズを表示しない
                RTAlarmDataList data = (RTAlarmDataList)((Grid)sender).DataContext;
                // Same lens rule as img_Lupe_MouseEnter, applied when the pointer enters the cell
                // grid rather than the image.
                data.LupeVisibility = m_blnRTAlarm ? Visibility.Hidden : Visibility.Visible;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                RTAlarmDataList data = (RTAlarmDataList)((Grid)sender).DataContext;
                // Hides the lens when the pointer leaves the grid, whatever the mode.
                data.LupeVisibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

    }
}
