/*
 * Shows face thumbnails for the source identified by playGuid around the current play time, and
 * passes clicks on them to the owner. DispThumbnail records the source and time. On its first
 * call, or the first after StopGetThumbnail, it reads the span and interval parameters, fetches
 * once and starts a DispatcherTimer whose ticks call search again. search posts a request for
 * thumbnails within ±span seconds of the play time and replaces the cached thumbnailDataList.
 * DispThumbnail then builds icons from that cache for the minute after the play time, and each
 * icon's mouse and context-menu events are re-raised as this control's own events.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCThumbnailTimelineScroll.xaml の相互作用ロジック
    /// </summary>
    public partial class UCThumbnailTimelineScroll : UserControl
    {
        /// <summary>
        /// タイマー
        /// </summary>
        private DispatcherTimer timer = null;

        /// <summary>
        /// 選択中アイコンデータ
        /// </summary>
        private UCVideoTimeLineIcon selectedIcon
        {
            // Icon whose border is currently lime. ucVideoTimeLineIcon_MouseDown repaints it gray
            // before highlighting a new one, so at most one icon is highlighted through this
            // handler. It is not cleared when ItemsSource is replaced.
            get; set;
        }

        /// <summary>
        /// 登録リンク用警戒顔データ再取得
        /// </summary>
        public delegate void CautionFaceSearchDelegate();
        /// <summary>
        /// 登録リンク用警戒顔データ再取得
        /// </summary>
        public CautionFaceSearchDelegate CautionFaceSearch;


        /// <summary>
        /// 再取得間隔
        /// </summary>
        private int timerGetSpan
        {
            // Half-width, in seconds, of the fetch window in search: a value of 30 requests
            // thumbnails from 30 seconds before to 30 seconds after the play time. It is parsed in
            // DispThumbnail, where a non-numeric parameter makes int.Parse throw, and that
            // surfaces as FaceMatchingException.
            get; set;
        }

        /// <summary>
        /// タイマー間隔
        /// </summary>
        private int timerInterval
        {
            // Seconds between timer ticks, used by Start as new TimeSpan(0, 0, timerInterval). It
            // is read, together with timerGetSpan, only when the timer is created.
            get; set;
        }

        /// <summary>
        /// サムネイルリスト
        /// </summary>
        private volatile ThumbnailData[] thumbnailDataList;

        /// <summary>
        /// カメラID
        /// </summary>
        private string playGuid
        {
            // Source identifier sent with every search request and copied into each
            // ThumbnailData.guId. It is updated on each DispThumbnail call, so later timer ticks
            // fetch for the newest source.
            get; set;
        }

        /// <summary>
        /// 起動日時
        /// </summary>
        private string playDatetime
        {
            // Local play time as a string that DateTime.Parse can read. search converts it to UTC
            // for the request window, while DispThumbnail uses it as local time for the display
            // window.
            get; set;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCThumbnailTimelineScroll()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 起動中のカメラ・動画(サムネイル)再取得し表示
        /// </summary>
        /// <param name="playGuid"></param>
        /// <param name="playDatetime"></param>
        /// <param name="playKind"></param>
        public void DispThumbnail(string playGuid, string playDatetime, int playKind)
        {
            try
            {          
                //処理前に保存
                this.playGuid = playGuid;
                // Both values are stored before the timer check because the immediate search below
                // and every later tick read them from these properties.
                this.playDatetime = playDatetime;

                // A null timer means polling is not running, either on first use or after
                // Stop/StopGetThumbnail. Only then are the parameters reread, one synchronous
                // fetch made so there is data to show at once, and the timer started, since its
                // first tick comes only after one full interval.
                if (this.timer == null)
                {
                    //再取得間隔取得
                    string span = ParameterInfo.GetParameterSelectKey(
                        ParameterInfo.KEY1_THUMBNAIL, ParameterInfo.KEY2_SPAN);
                    //タイマー間隔取得
                    string interval = ParameterInfo.GetParameterSelectKey(
                        ParameterInfo.KEY1_THUMBNAIL, ParameterInfo.KEY2_INTERVAL);

                    this.timerGetSpan = int.Parse(span);
                    this.timerInterval = int.Parse(interval);
                    search();
                    Start();
                }

                // The cache is read once into a local because search replaces the whole array on
                // each tick. A null (never fetched or cleared) or empty array leaves the current
                // ItemsSource untouched.
                ThumbnailData[] tempThumbnailDataList = thumbnailDataList;

                if (tempThumbnailDataList != null && tempThumbnailDataList.Length > 0)
                {
                    //再生時刻から1分後までの位置を特定

                    //開始日
                    string sdate = 
                        DateTime.Parse(playDatetime).ToString("yyyy/MM/dd HH:mm:ss");
                    //終了日
                    string edate =
                        DateTime.Parse(playDatetime).AddMinutes(1).ToString("yyyy/MM/dd HH:mm:ss");

                    // Both bounds and shotDate use the yyyy/MM/dd HH:mm:ss pattern, so comparing
                    // the strings orders them by time, and the window is inclusive at both ends.
                    // For a play time of 10:00:00 it keeps shots from 10:00:00 through 10:01:00,
                    // while search may have fetched a wider span around it.
                    var result = thumbnailDataList.Where(data =>
                    string.Compare(sdate, data.shotDate) <= 0 &&
                    !(string.Compare(edate, data.shotDate) < 0));

                    // A fresh list is built on each call, so every refresh replaces all icons and
                    // their handlers rather than updating existing ones.
                    ArrayList dataList = new ArrayList();

                    foreach (var resultData in result)
                    {
                        UCVideoTimeLineIcon icon = new UCVideoTimeLineIcon();

                        //値設定
                        icon.ThumbnailImage.Source = resultData.thumbnailImage;
                        // shotDate is already local time (converted in search), so the label shows
                        // only the local clock time.
                        icon.TimeLabel.Text = DateTime.Parse(resultData.shotDate).ToString("HH:mm:ss");
                        icon.guid = resultData.guId;
                        //顔の情報
                        icon.shotDate = resultData.shotDate;

                        //イベント設定
                        icon.ThisFaceClickEvent += new UCVideoTimeLineIcon.ContextMenuSelection(ThisFaceClick);
                        // Each icon's context-menu events go to the relay handlers below, which
                        // re-raise them as this control's events with the icon as sender.
                        icon.ThisFaceTo1ClickEvent += new UCVideoTimeLineIcon.ContextMenuSelection(ThisFaceTo1Click);
                        icon.ThisFaceTo2ClickEvent += new UCVideoTimeLineIcon.ContextMenuSelection(ThisFaceTo2Click);
                        icon.ThisTimePlayClickEvent += new UCVideoTimeLineIcon.ContextMenuSelection(ThisTimePlayClick);
                        // MouseDown drives selection highlighting, while MouseDoubleClick is
                        // mapped to the time-play event.
                        icon.MouseDown += new System.Windows.Input.MouseButtonEventHandler(ucVideoTimeLineIcon_MouseDown);
                        icon.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(ucVideoTimeLineIcon_MouseDoubleClick);
                        // Notifications that an icon's face registration window has closed end in
                        // the CautionFaceSearch delegate via OnFaceRegistClosed.
                        icon.OnFaceRegistWindowClosed += OnFaceRegistClosed;
                        
                        dataList.Add(icon);
                    }
                    //イベント設定
                    pictureList.ItemsSource = dataList;
                    // The ScrollViewer lives inside the list's template, so it is found by walking
                    // the visual tree. If the template has not been applied yet it may be null,
                    // and then no scroll-area handler is attached.
                    ScrollViewer scrollViewer = GetScrollViewer(this.pictureList);
                    if (scrollViewer != null)
                    {
                        // Removing before adding keeps a single subscription even though this
                        // block runs on every display refresh. Removing a handler that is not
                        // attached does nothing.
                        scrollViewer.PreviewMouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(this.scrollLabel_PreviewMouseLeftButtonDown);
                        scrollViewer.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.scrollLabel_PreviewMouseLeftButtonDown);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a date or parameter parse, is rethrown wrapped in
                // FaceMatchingException for the caller.
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// タイマー処理中止
        /// </summary>
        public void StopGetThumbnail()
        {
            try
            {
                // Does nothing if polling is not running. Clearing the cache after Stop means the
                // next DispThumbnail shows only what its own synchronous fetch brings back.
                if (this.timer != null)
                {
                    //タイマー停止
                    Stop();
                    //サムネイルリストクリア
                    this.thumbnailDataList = null;
                        
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// UCVideoTimeLineIconのマウスダウンイベント発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ucVideoTimeLineIcon_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                UCVideoTimeLineIcon idata = (UCVideoTimeLineIcon)sender;

                // Restores the previous selection's border to the default gray before the clicked
                // icon is marked lime.
                if (selectedIcon != null)
                    selectedIcon.boder.BorderBrush =
                        (new BrushConverter().ConvertFromString("#ff686868") as SolidColorBrush);
                idata.boder.BorderBrush = System.Windows.Media.Brushes.Lime;
                selectedIcon = idata; // 選択したアイコンデータを保存
                // Only the first press of a click sequence is forwarded. The second press of a
                // double-click has ClickCount 2 and is left to MouseDoubleClick, which raises the
                // time-play event instead.
                if (e.ClickCount == 1)
                {
                    if (TimelineIcon_MouseDownEvent != null)
                    {
                        TimelineIcon_MouseDownEvent(sender, e);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors are reported through ExceptionAfterProc instead of thrown, and the event
                // is marked handled so it stops routing.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// スクロール領域のマウスダウンイベント発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scrollLabel_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // This runs in the tunneling phase for any left press inside the scroll area, before
            // the icon's own MouseDown. Subscribers of TimelineIcon_MouseDownEvent can therefore
            // receive the ScrollViewer as sender, not only an icon.
            try
            {
                if (this.TimelineIcon_MouseDownEvent != null)
                {
                    this.TimelineIcon_MouseDownEvent(sender, e);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        // 子からスクロールビューワーを探すメソッド
        private ScrollViewer GetScrollViewer(UIElement uiParent)
        {
            try
            {
                int childCount = VisualTreeHelper.GetChildrenCount(uiParent);
                // Depth-first search: each child is checked, then its own subtree, before the next
                // sibling, and the first ScrollViewer found in that order is returned.
                for (int i = 0; i < childCount; i++)
                {
                    UIElement uiChild = VisualTreeHelper.GetChild(uiParent, i) as UIElement;
                    // The exact type comparison does not match classes derived from ScrollViewer.
                    if (uiChild.GetType() == typeof(ScrollViewer))
                    {
                        return (ScrollViewer)uiChild;
                    }
                    ScrollViewer target = GetScrollViewer(uiChild);
                    if (target != null)
                    {
                        return target;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            // Reached when no ScrollViewer exists below uiParent.
            return null;
        }


        /// <summary>
        /// UCVideoTimeLineIconのダブルクリックイベント発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ucVideoTimeLineIcon_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                UCVideoTimeLineIcon icon = (UCVideoTimeLineIcon)sender;

                // A double-click raises the same event as the icon's time-play menu item, wrapping
                // the icon in new event args that carry the routed event.
                if (this.ThisTimePlayClickEvent != null)
                {
                    this.ThisTimePlayClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, icon));
                }
            }
            catch (System.Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        // ------------------------------------------------------------------------
        // 以下Contextメニューからのイベント送信用
        // ------------------------------------------------------------------------

        /// <summary>
        /// コンテキストメニュー選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ContextMenuSelection(object sender, TimelineIconContextMenuEventArgs e);

        /// <summary>
        /// コンテキストメニューのイベント送信
        /// </summary>
        public event ContextMenuSelection ThisFaceClickEvent;
        public event ContextMenuSelection ThisFaceTo1ClickEvent;
        public event ContextMenuSelection ThisFaceTo2ClickEvent;
        /// <summary>
        /// Raised both from the icon's context menu and from a double-click on an icon.
        /// </summary>
        public event ContextMenuSelection ThisTimePlayClickEvent;

        /// <summary>
        /// 外部位からイベントハンドラ追加用
        /// </summary>
        public delegate void TimelineIcon_MouseDown(object sender, MouseEventArgs e);

        /// <summary>
        /// 外部位からイベントハンドラ追加用
        /// </summary>
        public event TimelineIcon_MouseDown TimelineIcon_MouseDownEvent;

        /// <summary>
        /// コンテキストメニューのイベント送信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThisFaceClick(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                // Re-raised with the icon's sender and args unchanged, so subscribers see which
                // icon was chosen. A subscriber's exception is reported, and the original event is
                // marked handled.
                if (ThisFaceClickEvent != null)
                {
                    ThisFaceClickEvent(sender, e);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// コンテキストメニューのイベント送信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThisFaceTo1Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                // Same relay as ThisFaceClick, for the icon's first registration-target menu item.
                if (ThisFaceTo1ClickEvent != null)
                {
                    ThisFaceTo1ClickEvent(sender, e);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// コンテキストメニューのイベント送信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThisFaceTo2Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                // Same relay as ThisFaceClick, for the icon's second registration-target menu
                // item.
                if (ThisFaceTo2ClickEvent != null)
                {
                    ThisFaceTo2ClickEvent(sender, e);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// コンテキストメニューのイベント送信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThisTimePlayClick(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                // Same relay, shared by the context menu path, while the double-click path raises
                // this event directly.
                if (ThisTimePlayClickEvent != null)
                {
                    ThisTimePlayClickEvent(sender, e);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        // ------------------------------------------------------------------------
        // 以下定期処理サーチ用
        // ------------------------------------------------------------------------
        /// <summary>
        /// 起動中のカメラ・動画(サムネイル)取得開始
        /// </summary>
        public void Start()
        {
            // Creates a new DispatcherTimer on each call, tied to the calling thread's dispatcher,
            // so ticks run on that thread. The interval is whole seconds from timerInterval: 5
            // gives a search every 5 seconds.
            try
            {
                
                //タイマー生成
                this.timer = new DispatcherTimer();

                //タイマー間隔
                this.timer.Interval = new TimeSpan(0, 0, this.timerInterval);

                //定期イベント
                this.timer.Tick += new EventHandler(this.searchFromTimer);

                //タイマースタート(開始と同時に間隔の期間がここから開始)
                this.timer.Start();
            }
            catch (Exception ex)
            {
                //例外エラー
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// タイマー停止
        /// </summary>
        public void Stop()
        {
            try
            {
                // Setting the timer to null is what lets the next DispThumbnail call reread the
                // parameters and start polling again.
                if (this.timer != null)
                {
                    this.timer.Stop();
                    this.timer = null;
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// データの検索
        /// </summary>
        private void search()
        {
            // The request window is ±timerGetSpan seconds around the play time, converted to UTC
            // first. With a span of 30 and a local play time of 10:00:00, shots from 09:59:30 to
            // 10:00:30 local are requested, expressed in UTC.
            try
            {
                // 再生時刻の前後指定秒の位置を特定
                //開始日
                string sdate =
                    DateTimeUtil.ConvLocalToUTCDateTime(playDatetime).AddSeconds(timerGetSpan * -1).ToString("yyyy/MM/dd HH:mm:ss");
                //終了日
                string edate =
                    DateTimeUtil.ConvLocalToUTCDateTime(playDatetime).AddSeconds(timerGetSpan).ToString("yyyy/MM/dd HH:mm:ss");


                //検索生成
                JsonUtil jsonUtil = new JsonUtil();


                // Builds the request body from the source identifier and the UTC window.
                string searchParam = jsonUtil.CreateJsonForFaceThumb(playGuid, sdate, edate);

                //通信ヘッダー設定
                string surl = "";
                // The header object is passed to PostJson and read afterwards for the response
                // status.
                InterfaceHeader interfaceHeader = new InterfaceHeader();

                //顔検索データ受信
                string resultJson = jsonUtil.PostJson(surl, searchParam, interfaceHeader);

                //サーバー接続エラー
                bool blTimeOut = false;
                // If the first element of XStatus equals RES_NG, the call counts as a server
                // failure. The cached list is then left as it was, so the display keeps the last
                // successful data.
                if (FaceMatchingConst.RES_NG == interfaceHeader.XStatus[0])
                {
                    blTimeOut = true;
                }

                if (blTimeOut == false)
                {

                    //データ数取得
                    dynamic resultData = jsonUtil.JsonToDynamicData(resultJson);

                    ArrayList jsonDataList = new ArrayList();

                    //件数取得
                    dynamic dataCount = resultData.data_count is string
                        ? int.Parse(resultData.data_count)
                        : resultData.data_count;

                    // data_count may arrive as a string or a number, and the string case is parsed
                    // above. A zero count skips the loop, and the empty array still replaces the
                    // cache, while DispThumbnail leaves the current icons in place because it only
                    // rebuilds for a non-empty cache.
                    if (resultData != null && dataCount != 0)
                    {
                        foreach (var data in resultData.sect_result)
                        {
                            ThumbnailData thumbnail = new ThumbnailData();

                            //テキスト系を設定
                            thumbnail.guId = playGuid;

                            //表示用日付に変換
                            DateTime shotDateTime = DateTimeUtil.ConvUTCToLocalDateTime((string)data.shot_date);

                            // shot_date arrives in UTC and is stored as local time in the same
                            // pattern that DispThumbnail compares against.
                            thumbnail.shotDate = shotDateTime.ToString("yyyy/MM/dd HH:mm:ss");

                            //サムネイル画像変換
                            thumbnail.thumbnailImage = jsonUtil.ConvUriToImage(data.thumbnail_img_binary);

                            //設定したデータをリストに登録
                            jsonDataList.Add(thumbnail);
                        }
                    }

                    // The whole array is swapped in one assignment, so readers see either the old
                    // list or the new one, never a partly filled one.
                    thumbnailDataList = (ThumbnailData[])jsonDataList.ToArray(typeof(ThumbnailData));

                }


            }
            catch (Exception ex)
            {
                //例外エラー
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// データの検索（タイマーからの検索用）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void searchFromTimer(object sender, EventArgs e)
        {
            try
            {
                search();
            }
            catch (Exception ex)
            {
                // Errors on a tick are reported rather than thrown, so the timer keeps firing and
                // the cache keeps its previous contents.
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 顔登録ウィンドウクローズ時処理
        /// </summary>
        private void OnFaceRegistClosed()
        {
            // Lets the owner refetch caution-face data after a face has been registered from an
            // icon. Nothing happens if no delegate is assigned.
            if (CautionFaceSearch != null)
            {
                CautionFaceSearch();
            }
        }
    }
}
