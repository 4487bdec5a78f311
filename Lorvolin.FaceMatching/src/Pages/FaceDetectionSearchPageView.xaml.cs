/*
 * Runs a face search screen with two modes: search by detection time and place, and search by face
 * similarity. The search button checks the camera selection and the date range, then resets the
 * search-state flags and calls Search(). Paging and similarity-tab handlers instead set those
 * flags and a saved page number, GUID and tab index before calling Search() again. Initialize
 * wires the SDK into the child controls, lays out the button column from settings and the license
 * category, and may start a trial timer that refreshes the expiry shown on the logo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Threading;
using System.Windows.Interop;
using System.ComponentModel;
using System.Windows.Markup;

using Genetec.Sdk;
using Genetec.Sdk.Workspace;

using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.UserControls;
using static Lorvolin.FaceMatching.UserControls.UCRTAlarmParts;
using System.IO.Pipes;
using System.Security.Principal;


using Drawing = System.Drawing;
using Timer = System.Threading.Timer;


namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// 顔検索結果を表示する画面クラスです。
    /// </summary>
    public partial class FaceDetectionSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {                        
        #region Processing related to search processing

        // 顔類似度による検索（続きから表示）
        private bool searchSimilarity = false;
        // 時間による検索（続きから表示）
        private bool searchTimeline = false;
        /// <summary>
        /// Cleared by a new search from the button and set to true by every paging or
        /// similarity-tab request, together with searchTimeline or searchSimilarity, just before
        /// Search() is called.
        /// </summary>
        private bool searchOfSaveCond = false;

        /// <summary>
        /// True only while a search handler is running; each handler sets it before calling
        /// Search() and clears it afterwards.
        /// </summary>
        private bool IsSearching = false;
        private SearchDialogManager sdm;

        // バックアップ
        private string searchPage;
        /// <summary>
        /// Taken from the active UCSimilarityParts when a similarity page or tab change triggers a
        /// search, together with searchTabIdx.
        /// </summary>
        private string searchGuid;
        private int searchTabIdx;
        /// <summary>
        /// Its image1 and image2 values decide whether the similarity slider and ethnicity combo
        /// are enabled after a similarity tab switch.
        /// </summary>
        private SearchCondition searchCondition;
        private SearchCondition searchConditionTL = null;
        private SearchCondition searchConditionList = null;

        /// <summary>
        /// Copied from PlaceTimeTab.IsSelected on each new search, and used to choose which saved
        /// date-time condition is updated.
        /// </summary>
        bool IsTimelineSelected = false;

        /// <summary>
        /// Each video flag is checked before pausing its player, so only a panel marked as playing
        /// is paused.
        /// </summary>
        bool IsDispPanel = false;
        bool IsPlayTimelineVideo = false;
        bool IsPlaySimilarityVideo = false;
        private SearchCondition _htmlsearchCondition = null;

        /// <summary>
        /// Both ids are cleared whenever a similarity inner tab is selected.
        /// </summary>
        private String x_Mddb_Session_id = null;                    // MDDB API 返却のセッションidヘッダー
        private String search_info_id = null;                       // 検索IDiヘッダー
        #endregion

        #region UR Function
        /// <summary>
        /// 画面遷移前の後片付け
        /// 現状、このタブでは動画再生の停止を行う
        /// </summary>
        public void pageTabChangeEvent()
        {
            //再生中ならば停止
            if (IsPlayTimelineVideo == true)
                uCTimelineVideoPanel.uCVideoControler1.Pause();
            // The two players are checked independently, so both are paused when both flags are
            // set.
            if (IsPlaySimilarityVideo == true)
                uCSimilarityVideoPanel.uCVideoControler1.Pause();

        }
        #endregion

        #region XAML related process

        // 顔検索開始処理
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // 動画の再生があれば停止する
            if (IsPlayTimelineVideo == true)
                uCTimelineVideoPanel.uCVideoControler1.Pause();
            if (IsPlaySimilarityVideo == true)
                uCSimilarityVideoPanel.uCVideoControler1.Pause();

            // Validates the inputs before searching. A red background and a warning icon mark each
            // invalid section, and a dark gray background with a hidden icon marks a valid one.
            // Any invalid section ends the click without searching.
            IsSearching = true;
            try
            {
                //入力選択チェック
                bool camSel = false;
                // Both flags start false, so only an explicit passing check can allow the search.
                bool intervalCorrect = false;
                //検出地点チェック
                if (CommonUtil.GetFMUnits(Sdk).Count == 0)
                {
                    // No configured face server units means there is nothing to search, whatever
                    // is selected in the tree.
                    camSel = false;
                }
                else if (this.uCCameraTreeView1._tree.ctl.SelectedItems.Count == 0)
                {
                    camSel = false;
                }
                else
                {
                    //カメラ名背景 黒へ 警告アイコン非表示
                    uCCameraTreeView1._tree.Background = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
                    uCCameraTreeView1.cameraView.Background = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
                    uCCameraTreeView1.enableFrame.Background = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
                    uCCameraTreeView1.alertImg.Visibility = Visibility.Hidden;
                    // The gray reset happens before the error check, so a section the user has
                    // corrected loses its red highlight even when the other section still fails.
                    camSel = true;
                }

                //時間からの検索
                if (uCEventTimeStamp1.startCheckBox.IsChecked.Value && uCEventTimeStamp1.endCheckBox.IsChecked.Value)
                {
                    //開始、終了のチェックあり
                    try
                    {
                        string dateStr;
                        DateTime start;
                        DateTime end;
                        // The picked date and time are joined as long-format strings and parsed
                        // back into one DateTime. Any text that DateTime.Parse rejects is caught
                        // below and marks the range invalid.
                        dateStr = this.uCEventTimeStamp1.StartDate.ToLongDateString() + " " + this.uCEventTimeStamp1.StartTime.ToLongTimeString();
                        start = DateTime.Parse(dateStr);
                        dateStr = this.uCEventTimeStamp1.EndDate.ToLongDateString() + " " + this.uCEventTimeStamp1.EndTime.ToLongTimeString();
                        end = DateTime.Parse(dateStr);
                        // An empty or reversed range fails: a start of 10:00 and an end of 10:00
                        // on the same day is rejected because start >= end.
                        if (start >= end)
                        {
                            //日時が不正
                            intervalCorrect = false;
                        }
                        else
                        {
                            //期間指定背景も黒へ　警告アイコン非表示
                            uCEventTimeStamp1.BackPanel.Background = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
                            uCEventTimeStamp1.calendorControl1.controlPanel.Background = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
                            uCEventTimeStamp1.calendorControl2.controlPanel.Background = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
                            uCEventTimeStamp1.alertImg.Visibility = Visibility.Hidden;
                            intervalCorrect = true;
                        }
                    }
                    catch (Exception)
                    {
                        // A parse failure is treated like a bad range and only highlights the time
                        // section; it does not reach the outer handler.
                        intervalCorrect = false;
                    }
                }
                else
                {
                    //期間指定背景も黒へ　警告アイコン非表示
                    uCEventTimeStamp1.BackPanel.Background = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
                    uCEventTimeStamp1.calendorControl1.controlPanel.Background = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
                    uCEventTimeStamp1.calendorControl2.controlPanel.Background = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
                    uCEventTimeStamp1.alertImg.Visibility = Visibility.Hidden;
                    // With only one bound checked, or none, the range is not validated and counts
                    // as correct.
                    intervalCorrect = true;
                }

                //エラー時
                if ((camSel != true) || (intervalCorrect != true))
                {
                    // Either failing section or both are highlighted before returning.
                    if (camSel != true)
                    {
                        //カメラ名背景 赤へ 警告アイコン表示
                        uCCameraTreeView1._tree.Background = new SolidColorBrush(Color.FromArgb(255, 150, 0, 0));
                        uCCameraTreeView1.cameraView.Background = new SolidColorBrush(Color.FromArgb(255, 150, 0, 0));
                        uCCameraTreeView1.enableFrame.Background = new SolidColorBrush(Color.FromArgb(255, 150, 0, 0));
                        uCCameraTreeView1.alertImg.Visibility = Visibility.Visible;
                    }

                    if (intervalCorrect != true)
                    {
                        //期間指定背景も赤へ　警告アイコン表示
                        uCEventTimeStamp1.BackPanel.Background = new SolidColorBrush(Color.FromArgb(255, 150, 0, 0));
                        uCEventTimeStamp1.calendorControl1.controlPanel.Background = new SolidColorBrush(Color.FromArgb(255, 150, 0, 0));
                        uCEventTimeStamp1.calendorControl2.controlPanel.Background = new SolidColorBrush(Color.FromArgb(255, 150, 0, 0));
                        uCEventTimeStamp1.alertImg.Visibility = Visibility.Visible;
                    }
                    // Returning from inside the try also skips the IsSearching reset after the
                    // catch block.
                    return;
                }

                CommonUtil.Log("FaceDetectionSearchPageView", CommonUtil.Level.Debug, "button1_Click()");
                
                // Clearing both panels' searched flags marks their results as stale before the new
                // search.
                uCTimelinePanel1.searchedFlg = false;
                uCSimilarityPanel1.searchedFlg = false;

                //停止していた検索処理を再開
                //tabにより処理を分ける
                if (this.PlaceTimeTab.IsSelected)
                {
                    // The selected mode tab decides which saved date-time condition the new search
                    // updates.
                    IsTimelineSelected = true;
                }
                else
                {
                    IsTimelineSelected = false;
                }
                if (IsTimelineSelected)
                {
                    // Passed by ref so the call can assign the field itself; the timeline and list
                    // modes each keep a separate saved condition.
                    SaveSearchCondDttm(ref _saveCondDttmTL);
                }
                else
                {
                    SaveSearchCondDttm(ref _saveCondDttmList);
                }
                // A fresh search clears every continuation flag, unlike the paging handlers, which
                // set them before calling Search().
                searchTimeline = false;
                searchSimilarity = false;
                searchOfSaveCond = false;
                IsDispPanel = false;
                Search();
            }
            catch (Exception ex)
            {
                // Exceptions from validation or Search() go to the shared handler, and the event
                // is marked handled so it does not bubble further.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
            // 全体から検索中でない
            IsSearching = false;
        }

        // 時間からの検索でのページ遷移処理
        private void uCTimelinePanel1_PageChangeClickEvent(object sender, EventArgs e)
        {
            try
            {
                // Re-runs the time-based search for the page now shown in the timeline pager. The
                // page number is stored as a string, for example page 3 becomes "3".
                IsSearching = true;

                //停止していた検索処理を再開

                searchTimeline = true;
                searchOfSaveCond = true;
                searchPage = this.uCTimelinePanel1.uCPageControler1.CurrentPageValue.ToString();
                Search();

                IsSearching = false;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        // 類似度からの検索でのページ遷移処理
        private void uCSimilarityPanel1_PageChangeClickEvent(object sender, EventArgs e)
        {
            try
            {
                IsSearching = true;

                // The current similarity parts hold the GUID and tab index of the result set being
                // paged, so the same set is requested for the new page.
                Lorvolin.FaceMatching.UserControls.UCSimilarityParts parts = this.uCSimilarityPanel1.uCSimilarityParts1;

                //停止していた検索処理を再開
                searchSimilarity = true;
                // searchOfSaveCond marks this as a continuation that reuses the saved condition
                // rather than a new search from the inputs.
                searchOfSaveCond = true;
                searchPage = this.uCSimilarityPanel1.uCPageControler1.CurrentPageValue.ToString();
                searchGuid = parts.guid;
                searchTabIdx = parts.tabIdx;
                Search();

                IsSearching = false;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// Handles SelectionChanged raised anywhere inside the similarity panel. The name check
        /// limits it to the inner similarity tab, because selection events from nested selectors
        /// bubble up to this handler too.
        /// </summary>
        private void uCSimilarityPanel1_TabChangeEvent(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // 類似度検索のタブのみ適用する
                if (e.OriginalSource.GetType() == typeof(TabControl) && ((TabControl)e.OriginalSource).Name == "SimilarityInnerTab")
                {
                    // SelectedContent is null when no tab is left selected; nothing is searched in
                    // that case.
                    if(((TabControl)e.OriginalSource).SelectedContent != null)
                    {
                        //タブ周りにある▲が表示されないので、そのためだけのフォーカス
                        ((TabItem)e.AddedItems[0]).Focus();
                        // Each inner tab's content is a UCSimilarityParts that carries its own
                        // GUID and tab index.
                        UCSimilarityParts parts = (UCSimilarityParts)((TabItem)e.AddedItems[0]).Content;
                        parts.searchedFlg = false;

                        // The ids are cleared so the search for the newly selected tab starts
                        // without the previous tab's ids.
                        x_Mddb_Session_id = null; 
                        search_info_id = null; 
                        if (!parts.searchedFlg)
                        {
                            IsSearching = true;
                            //検索済でないなら検索する
                            //停止していた検索処理を再開
                            searchSimilarity = true;
                            searchOfSaveCond = true;
                            // A tab switch always starts at page 1, and the pager is reset to 1 to
                            // match.
                            searchPage = "1";
                            searchGuid = parts.guid;
                            searchTabIdx = parts.tabIdx;
                            //ページャ処理対応
                            this.uCSimilarityPanel1.uCPageControler1.IsEvent = false;
                            this.uCSimilarityPanel1.uCPageControler1.CurrentPageValue = 1;
                            //ページャ処理対応
                            Search();

                            IsSearching = false;
                        }
                        else
                        {
                            // 類似度の変更を行う
                            parts.ThumbnailList.ItemsSource = parts.SimilarityChange(parts.DisplayItems, this.uCSimilarityPanel1.uCSliderbar1.SliderSimilarity, this.uCSimilarityPanel1.uCEthnicity.EthnicityCombo);

                            //ページャ処理対応　類似度【B】タブ選択時の不具合対応
                            //ページャの現在ページも変更する
                            this.uCSimilarityPanel1.uCPageControler1.MaxPageValue = parts.tabRelatedInfo.MaxPage;
                            this.uCSimilarityPanel1.uCPageControler1.IsEvent = false;
                            this.uCSimilarityPanel1.uCPageControler1.CurrentPageValue = parts.tabRelatedInfo.CurrentPageValue;
                            this.uCSimilarityPanel1.uCPageControler1.textDataCount.Content = parts.tabRelatedInfo.DataCount;
                            string dataCnt = parts.tabRelatedInfo.DataCount;
                            if (!String.IsNullOrEmpty(dataCnt) && dataCnt != "0")
                            {
                                if (searchCondition.image1 != null || searchCondition.image2 != null)
                                {
                                    //スライダーと人種のコンボボックスをデフォルト値で復旧して両方使用可にする
                                    this.SetUCSliderbarEnabled(true);
                                }
                                else
                                {
                                    //スライダーと人種のコンボボックスを両方使用不可にする
                                    this.SetUCSliderbarEnabled(false);
                                }
                            }
                            //ページャ処理対応

                        }
                    }
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Picks one of two tab-switch routines by server version: below 601 the existing routine
        /// runs, and 601 or higher the V61 routine runs. For example, a reported version of 600
        /// takes the existing path.
        /// </summary>
        private void ModeTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //タブコントロールの他にイベントの発生有り
                if (e.OriginalSource.GetType() == typeof(TabControl) && ((TabControl)e.OriginalSource).Name == "ModeTab")
                {
                    // If no unit is selected, selectedUnit is null, and reading its address
                    // throws; the catch below logs it and marks the event handled.
                    FMUnit selectedUnit = this.uCCameraTreeView1.GetSelectedFMUnit();
                    int ver = CommonUtil.GetServerVersion(selectedUnit.IPAddr, selectedUnit.Port);
                    // The version is queried from the selected unit's address and port each time
                    // the mode tab changes.
                    if (ver < 601)
                    {
                        //ページャ処理対応 既存の検索処理とページャーの扱いが異なる
                        //flgの切り替え関数を呼ぶ（既存）
                        ModeTab_SelectionChangedExisting(sender, e);
                    }
                    else
                    {
                        //ページャ処理対応
                        //検出状況か類似度、類似度の置き換えをしてページャ処理を特別に呼ぶ。 
                        ModeTab_SelectionChangedV61(sender, e);
                        

                    }
                }
                // Marking the event handled stops it from bubbling to outer tab handlers.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                //エラーダイアログは出さなくても良いみたい
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        #region Interface Implementation

        /// <summary>
        /// Both properties stay null until Initialize runs, which is why InitializeCameraTree
        /// checks Sdk first.
        /// </summary>
        private IEngine Sdk { get; set; }

        private Workspace Workspace { get; set; }

        /// <summary>
        /// 初期化を行う。Genetec.SDK.Workspaceインスタンスを引数としてとる。<br/>
        /// ※初期化はGenetec側に依存。別画面表示はLorvolinに依存。<br/>
        ///  今回は、Lorvolinの別画面として、画面遷移する管理を行っている。<br/>
        ///  GenetecソースはIntegrationPageViewに保存している状態です。
        /// </summary>
        /// <param name="workspace">Genetecワークスペースを扱う。</param>
        public void Initialize(Workspace workspace)
        {
            // Any failure, including a null workspace, is passed to InitializeError and then
            // rethrown wrapped in FaceMatchingException.
            try
            {
                if (workspace == null)
                {
                    // This throw happens inside the try, so the caller receives it wrapped in
                    // FaceMatchingException rather than as an ArgumentNullException.
                    throw new ArgumentNullException("workspace");
                }

                // 省略できます
                Workspace = workspace;
                // The SDK engine comes from the workspace and is handed to each child control
                // below that needs it.
                Sdk = workspace.Sdk;

                //ライセンスの情報を取得
                RegistKeyInfoMain info = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;                
                //期間ライセンスか体験版ライセンスなら有効期限カウントダウンの設定を行う（ライセンスのサービスはすでに開始済み）
                InitialProcess.Initialize(Sdk);

                uCSimilarityPanel1.Sdk = Sdk;
                //uCCameraTreeView1にSdkを渡す。
                uCCameraTreeView1.Initialize(Sdk, UCCameraTreeView.MODE_NORMAL);
                // 動画再生用
                this.uCTimelineVideoPanel.Initialize(Sdk);
                this.uCSimilarityVideoPanel.Initialize(Sdk);
                //PersonSearchView
                uCPersonSearchView1.uCSearchControl1.Initialize(Sdk);
                //バージョン情報
                uCGetVersionButton1.SetLogo(CommonUtil.GetAsmSDK());

                // Category 2 shows the expiry date as not yet expired, and category 0 shows the
                // same date marked as expired. Category 1 sets no logo text here; it is handled by
                // the timer check below.
                if (info.Category==2)
                {
                    //体験版ライセンスの有効期限をロゴに表示する
                    DateTime exdate = LIBFacePluginCmn.LicenseFlag.ExpiredDate;
                    SetDispLorvolinLogoExp(exdate, false, false);
                }
                else if (info.Category == 0)
                {
                    //有効期限切れとしてロゴに表示する
                    DateTime exdate = LIBFacePluginCmn.LicenseFlag.ExpiredDate;
                    SetDispLorvolinLogoExp(exdate, true, false);
                }

                // The result panels are cleared before their button events are registered, so a
                // repeated Initialize starts from empty panels.
                uCTimelinePanel1.ClearPanel();
                uCSimilarityPanel1.ClearPanel();

                // ライブ・記録映像ボタンイベント登録
                uCTimelinePanel1.Initialize(false);
                uCSimilarityPanel1.Initialize(false);

                uCAreaRegistButton1.Initialize(this.Sdk);

                // Timeline mode is selected on every Initialize, whatever tab was open before.
                this.PlaceTimeTab.IsSelected = true;

                //類似度スライダーの表示非表示（３．０仕様の機能）
                if (CommonUtil.IsOverFMVer3_00())
                {
                    uCPersonSearchView1.uCSearchControl1.sim.Visibility = Visibility.Visible;
                    // The default similarity for the person search is read from settings when the
                    // server version is 3.00 or later.
                    uCPersonSearchView1.uCSearchControl1.sim.SliderCurrentValue = CommonUtil.GetAsFloat("SimSrhDefValue");
                }
                else
                {
                    uCPersonSearchView1.uCSearchControl1.sim.Visibility = Visibility.Hidden;
                }

                //スライダーを期間からの検索では表示しないものでFM3.x以前では非対応のUIのため非表示と同じ機能②
                uCTimelinePanel1.uCSliderbar1.SearchSimilarityValue = null;
                // Both result panels start with no similarity search value.
                uCSimilarityPanel1.uCSliderbar1.SearchSimilarityValue = null;

                // The result sliders show if the FaceResultSimDisp setting is 1 or the server is
                // older than 3.00. Otherwise they are collapsed and set to 0.
                if (CommonUtil.GetAsInt("FaceResultSimDisp") == 1 || (CommonUtil.IsOverFMVer3_00() == false))
                {
                    uCTimelinePanel1.uCSliderbar1.Visibility = Visibility.Visible;
                    uCSimilarityPanel1.uCSliderbar1.Visibility = Visibility.Visible;
                }
                else
                {
                    uCTimelinePanel1.uCSliderbar1.Visibility = Visibility.Collapsed;
                    uCSimilarityPanel1.uCSliderbar1.Visibility = Visibility.Collapsed;

                    uCTimelinePanel1.uCSliderbar1.SliderCurrentValue = 0;
                    uCSimilarityPanel1.uCSliderbar1.SliderCurrentValue = 0;
                }
                

                SearchButton.IsEnabled = true;
                uCFaceRegistButton1.IsEnabled = true;

                // NaN marks that the designed row height has not been captured yet. It is captured
                // once and restored on every call, so repeated Initialize calls do not keep
                // shrinking the row.
                if (double.IsNaN(_gridRowButtonsBaseMaxHeight))
                {
                    _gridRowButtonsBaseMaxHeight = gridRowButtons.MaxHeight;
                }
                gridRowButtons.MaxHeight = _gridRowButtonsBaseMaxHeight;

                //エリア登録ボタンのレイアウト
                if (CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()))
                {

                    uCAreaRegistButton1.IsEnabled = true;
                    if (!CommonUtil.FaceAreaRegistPermission())
                    {
                        uCAreaRegistButton1.Visibility = System.Windows.Visibility.Collapsed;
                        // Each hidden button removes its own height from the row's limit. For
                        // example, a base of 300 with a 40-high area button and a 40-high visitor
                        // button both hidden leaves 220.
                        gridRowButtons.MaxHeight = this.gridRowButtons.MaxHeight - this.uCAreaRegistButton1.Height;
                    }
                    else
                    {
                        uCAreaRegistButton1.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    uCAreaRegistButton1.IsEnabled = false;
                    uCAreaRegistButton1.Visibility = System.Windows.Visibility.Collapsed;
                    gridRowButtons.MaxHeight = this.gridRowButtons.MaxHeight - this.uCAreaRegistButton1.Height;
                }

                //簡易登録ボタンのレイアウト
                Boolean _ShowSimpleRegisterButton = true;

                // The simple register button shows by default. When the ShowSimpleRegistButton key
                // exists, only the value 1 keeps it visible.
                if (CommonUtil.CheckXMLInDataExist("ShowSimpleRegistButton"))
                {
                     _ShowSimpleRegisterButton = CommonUtil.GetAsInt("ShowSimpleRegistButton")==1 ? true : false;
                }

                // The visitor button also needs area support, so it stays hidden when area
                // registration is unavailable even if the setting allows it.
                if (CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()) & _ShowSimpleRegisterButton)
                {
                    uCVisitorRegistButton1.IsEnabled = true;
                    uCVisitorRegistButton1.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    uCVisitorRegistButton1.Visibility = System.Windows.Visibility.Collapsed;
                    gridRowButtons.MaxHeight = this.gridRowButtons.MaxHeight - this.uCVisitorRegistButton1.Height;
                }

                // Every category other than 1 starts the expiry check, and only when no timer
                // exists yet, so repeated Initialize calls do not create a second timer.
                if (info.Category != 1)
                {
                    //期間ライセンスで認証されていないなら有効期限チェック用のタイマー処理を行う
                    if (_TrialCheckTimer == null)
                    {
                        //体験版ライセンスの有効確認用の設定を行う
                        SetupTrialTimer();
                        //有効期限の確認を開始する
                        _TrialCheckTimer.StartTimer();
                    }
                }

                //各コントロールに抜粋検索画面のSimilarityの値を反映する。
                CommonUtil.setFaceDetectionSearchPageViewControls(this);

            }
            catch (Exception e)
            {
                // Turns a server connection failure into disabled buttons and a deferred dialog
                // before the exception is rethrown.
                InitializeError(e);
                throw new FaceMatchingException(e);
            }
        }
        #endregion

        //体験版ライセンスの有効確認用の設定を行う
        private void SetupTrialTimer()
        {
            // Creates the timer and subscribes once. An existing timer is only stopped, so its
            // single subscription is kept.
            if (_TrialCheckTimer == null)
            {
                _TrialCheckTimer = new TrialCheckTimer();
                _TrialCheckTimer.TrialCheckTimerElapsedEvent += _TrialCheckTimer_TrialCheckTimerElapsedEvent;
            }
            else
            {
                _TrialCheckTimer.StopTimer();
            }            
        }


        /// <summary>
        /// タイマーの経過処理
        /// 期間ライセンスで認証されているなら、その表示に更新
        /// 体験版なら残り期間を更新し、期限切れなら表示を更新する
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        void _TrialCheckTimer_TrialCheckTimerElapsedEvent(object sender, TrialCheckTimerEventArgs e)
        {
            // Any exception in this handler is swallowed. The timer is then left stopped if the
            // failure happens before the restart.
            try
            {
                //カウントダウン処理は終了させる
                if (_TrialCheckTimer != null)
                    _TrialCheckTimer.StopTimer();

                // Once category 1 is registered, the logo shows the licensed state and the timer
                // is not restarted, so the checks end.
                if (LicenceKeyManage.Instance.RegistKeyInfoMainRegisted.Category == 1)
                {
                    //期間ライセンスによる認証済み
                    DateTime exdate = DateTime.Now;
                    // The date passed here is only formatted for display, with the licensed flag
                    // set.
                    SetDispLorvolinLogoExp(exdate, false, true);

                    //各コントロールに抜粋検索画面のSimilarityの値を反映する。
                    CommonUtil.setFaceDetectionSearchPageViewControls(this);
                }
                else
                {
                    //体験版ライセンスによる認証済みだけど時間は体験期間がある状態

                    bool ret;
                    // 現在の残り時間情報を保存する
                    ret = LIBFacePluginCmn.LicenseFlag.UpdateTrialPeriod((Int32)e.IntervalSec);

                    // UpdateTrialPeriod receives the elapsed interval in seconds. A false result
                    // switches the logo to the expired state, and the timer is still restarted
                    // afterwards.
                    if (ret == false)
                    {
                        //体験版終了ステータス
                        //メッセージ更新
                        DateTime exdate = LIBFacePluginCmn.LicenseFlag.ExpiredDate;                        
                        SetDispLorvolinLogoExp(exdate, true, false);

                        //各コントロールに抜粋検索画面のSimilarityの値を反映する。
                        CommonUtil.setFaceDetectionSearchPageViewControls(this);
                    }

                    //カウントダウン処理を再開する
                    if (_TrialCheckTimer != null)
                        _TrialCheckTimer.StartTimer();
                }
            }
            catch
            {
            }
            finally
            {
            }
        }

        /// <summary>
        /// 有効期限を書式化してロゴの表示を更新する
        /// </summary>
        /// <param name="expDate">表示する期限</param>
        /// <param name="expired">期限切れかどうか</param>
        /// <param name="licenced">ライセンス認証済みかどうか</param>
        public void SetDispLorvolinLogoExp(DateTime expDate, bool expired, bool licenced)
        {
            // Formatting and the logo update are wrapped together, so a failure to reach the
            // control leaves the logo as it was.
            try
            {
                String fmt = GetDateFormat();
                String exp = expDate.ToString(fmt);
                this.uCGetVersionButton1.SetDispLorvolinLogoExp(exp, expired, licenced);
            }
            catch
            {
                //なにもしない(サービスダウンしてる、再起動前にUIコントルールにアクセスするとここに来る)
            }
        }

        #region Initialize:処理

        /// <summary>
        /// Acts only on an exception whose message exactly equals the connection failure text; any
        /// other exception changes nothing here before Initialize rethrows it.
        /// </summary>
        private void InitializeError(Exception ex)
        {
            //サーバと接続できないというExceptionなら通信できないというダイアログを出して、
            //検索、エリア登録、顔登録、簡易登録の各ボタンをDisabledにする。
            //(初期化中)
            try
            {
                if (ex.Message.Equals("There is a connection NG server."))
                {
                    SearchButton.IsEnabled = false;
                    uCAreaRegistButton1.IsEnabled = false;
                    uCCameraTreeView1.IsEnabled = false;
                    uCFaceRegistButton1.IsEnabled = false;
                    uCVisitorRegistButton1.IsEnabled = false;

                    // Removing the handler before adding it keeps a single subscription when
                    // Initialize fails more than once.
                    _errDispTimer.Tick -= _errDispTimer_Tick;
                    _errDispTimer.Tick += _errDispTimer_Tick;
                    // The dialog waits for a 200 ms tick rather than opening inside the failing
                    // Initialize call.
                    _errDispTimer.Interval = TimeSpan.FromMilliseconds(200);

                    _errDispTimer.Start();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Created with the page and reused for every connection failure dialog.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _errDispTimer = new System.Windows.Threading.DispatcherTimer();

        void _errDispTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Threading.DispatcherTimer _timer = (System.Windows.Threading.DispatcherTimer)sender;
                // Stopping the timer on its first tick means the connection dialog is shown once
                // per failure.
                _timer.Stop();

                UCDialog dialog = new UCDialog();

                string dialogConnectMess = Properties.Resources.STR_FACESERVER_CONNECTION_ERROR;
                string dialogCloseMess = Properties.Resources.STR_01_045;
                dialog.AddMessage(dialogConnectMess, false);
                dialog.SetBtnName(dialogCloseMess);
                // The dialog is owned by this page's window, and ShowDialog blocks until the user
                // closes it.
                dialog.Owner = Window.GetWindow(this);
                dialog.ExcIconVisibility(Visibility.Visible);
                dialog.Topmost = true;
                dialog.ShowDialog();
            }
            catch
            {
            }
        }

        #endregion

        #region 【全体】起動：ライブ

        public event VideoControlEventHandler VideoControl;

        public event ContextMenuSelection ThisFaceClickEvent;

        public event ContextMenuSelection ThisFaceTo1ClickEvent;

        public event ContextMenuSelection ThisFaceTo2ClickEvent;

        #endregion

        #region Initialize

        /// <summary>
        /// 画面の初期化を行う。
        /// </summary>
        public FaceDetectionSearchPageView()
        {
            // The controls must exist after InitializeComponent before any handler is attached or
            // any tab is selected.
            InitializeComponent();
            PlaceTimeTab.IsSelected = true;
            // The similarity slider and ethnicity combo start disabled until a similarity result
            // enables them.
            SetUCSliderbarEnabled(false);
            // The HTML creator in the similarity panel calls back into this page to get the face
            // search result.
            uCSimilarityPanel1.uCFaceHTMLCreate1.GetFaceSearchResult = new DelegateGetFaceSearchResultEvent(GetFaceSearchResult);
            //ページング
            uCTimelinePanel1.uCPageControlerV61.btnPageNext.Click += new RoutedEventHandler(TimelinePanel_BtnPageNext_Click);
            // These pager buttons belong to the V61 pagers; Dispose removes exactly these four
            // subscriptions.
            uCTimelinePanel1.uCPageControlerV61.btnPagePrev.Click += new RoutedEventHandler(TimelinePanel_BtnPagePrev_Click);
            uCSimilarityPanel1.uCPageControlerV61.btnPageNext.Click += new RoutedEventHandler(SimilarityPanel_BtnPageNext_Click);
            uCSimilarityPanel1.uCPageControlerV61.btnPagePrev.Click += new RoutedEventHandler(SimilarityPanel_BtnPagePrev_Click);
            // Changing the face server in the tree's combo switches the pager to match that
            // server's interface version.
            uCCameraTreeView1._tree.cmb_FaceUnit.SelectionChanged += new SelectionChangedEventHandler(Cmb_FaceUnit_SelectionChanged);
            uCCameraTreeView1._tree.CameraDoubleClickEvent += TreeCamera_CameraDoubleClickEvent;
        }

        // 選択された顔認証サーバのバージョンに応じてページャを切り替える
        private void Cmb_FaceUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The version comes from the unit's InterfaceVersion: 601 or higher selects the
                // 601 pager, and anything lower selects the 600 pager. A null unit changes
                // nothing.
                FMUnit selectedUnit = uCCameraTreeView1.GetSelectedFMUnit();
                if (selectedUnit != null)
                {
                    if (selectedUnit.InterfaceVersion >= 601)
                    {
                        DisplayFacePageControler(601);
                    }
                    else
                    {
                        DisplayFacePageControler(600);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// uCCameraTreeView1を初期化。
        /// </summary>
        public void InitializeCameraTree()
        {
            // Before Initialize has stored the SDK, the call does nothing.
            if (Sdk != null)
            {
                this.uCCameraTreeView1.Initialize(Sdk, UCCameraTreeView.MODE_NORMAL);
            }
            else
            { }
        }

        #endregion

        #region Dispose
        /// <summary>
        /// 後片付けを行う。
        /// </summary>
        public void Dispose()
        {
            //ページング
            uCTimelinePanel1.uCPageControlerV61.btnPageNext.Click -= new RoutedEventHandler(TimelinePanel_BtnPageNext_Click);
            // Delegates built from the same target and method compare equal, so these new
            // instances remove the handlers added in the constructor.
            uCTimelinePanel1.uCPageControlerV61.btnPagePrev.Click -= new RoutedEventHandler(TimelinePanel_BtnPagePrev_Click);
            uCSimilarityPanel1.uCPageControlerV61.btnPageNext.Click -= new RoutedEventHandler(SimilarityPanel_BtnPageNext_Click);
            uCSimilarityPanel1.uCPageControlerV61.btnPagePrev.Click -= new RoutedEventHandler(SimilarityPanel_BtnPagePrev_Click);
        }
        #endregion

        private PageControlManage _pageContMgrTL = null;
        private PageControlManage _pageContMgrList = null;
        /// <summary>
        /// Each mode keeps its own saved search date-time, updated through a ref argument when a
        /// new search starts in that mode.
        /// </summary>
        private SearchCondDatetimeSave _saveCondDttmTL = null;
        private SearchCondDatetimeSave _saveCondDttmList = null;
        /// <summary>
        /// Starts as NaN so Initialize can tell whether the designed maximum height has been
        /// captured yet.
        /// </summary>
        private double _gridRowButtonsBaseMaxHeight = double.NaN;
    }
}
