/*
 * Sets up the face matching event search page and starts its searches. Initialize wires the
 * controls to the workspace SDK and shows the licence state on the logo. It shows or hides the
 * registration buttons based on area use, permission and constants.xml, and it starts a trial
 * check timer unless the page is fully licensed. The search button checks that a location is
 * selected, stops any playing video and resets the search state. It then opens a
 * SearchDialogManager that calls back into this page through ISearchProcess and ISearchCancel. An
 * ErrResult left by that dialog is shown as an error.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Genetec.Sdk;
using Genetec.Sdk.Workspace;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// FaceMatchingEventSearchPageView の中核: 状態、コンストラクタ、初期化、検索、検索ボタン、体験版タイマー
    /// (FaceDetectionSearchPageView に倣う)
    /// </summary>
    public partial class FaceMatchingEventSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {
        #region 検索処理の状態

        // 時間による検索（続きから表示）
        private bool searchTimeline = false;
        // アラーム一覧による検索（続きから表示）
        private bool searchAlarmList = false;
        /// <summary>
        /// When true, Search runs even if the camera tree or time stamp has input errors;
        /// SearchButton_Click sets it false.
        /// </summary>
        private bool searchOfSaveCond = false;

        /// <summary>
        /// True only while SearchButton_Click runs; the finally block clears it, even after an
        /// early return.
        /// </summary>
        private bool IsSearching = false;
        /// <summary>
        /// A new manager is made for each search; after its dialog closes, GetData holds the
        /// result.
        /// </summary>
        private SearchDialogManager sdm;

        // バックアップ
        private string searchPage;
        private SearchConditionRT searchCondition;
        private SearchConditionRT _htmlsearchCondition = null;
        private List<string> Category;

        /// <summary>
        /// Taken from AlarmListTab when the search starts, so a later tab switch does not change
        /// it.
        /// </summary>
        private bool IsAlarmListSelected = false;
        /// <summary>
        /// This flag and the next one choose which players pageTabChangeEvent pauses.
        /// </summary>
        private bool IsPlayTimelineVideo = false;
        private bool IsPlayRTAlarmVideo = false;

        private string x_Mddb_Session_id = null;                    // MDDB API 返却のセッションidヘッダー
        private string search_info_id = null;                       // 検索IDヘッダー
        #endregion

        /// <summary>
        /// Null until Initialize sets it from workspace.Sdk; the search checks use it.
        /// </summary>
        private IEngine Sdk { get; set; }

        private Workspace Workspace { get; set; }

        /// <summary>
        /// 画面の初期化を行う。
        /// </summary>
        public FaceMatchingEventSearchPageView()
        {
            // Must run first, because the lines below reach named controls that it creates.
            InitializeComponent();
            PlaceTimeTab.IsSelected = true;
            // HTML出力は検索結果をこの画面のGetSearchResultから取得する
            uCRTAlarmPanel1.uCHTMLCreate1.GetSearchResult = new DelegateGetSearchResultEvent(GetSearchResult);
            // Selecting another FM unit in the camera tree goes to Cmb_FaceUnit_SelectionChanged.
            uCCameraTreeView1._tree.cmb_FaceUnit.SelectionChanged += new SelectionChangedEventHandler(Cmb_FaceUnit_SelectionChanged);
            // One handler takes checking and unchecking of both the registered and unregistered
            // boxes, so any toggle calls it.
            uCRtPersonSearchView1.uCRtSearchControl1.chkRegist.Checked += ChkRegist_CheckChanged;
            uCRtPersonSearchView1.uCRtSearchControl1.chkRegist.Unchecked += ChkRegist_CheckChanged;
            uCRtPersonSearchView1.uCRtSearchControl1.chkUnRegist.Checked += ChkRegist_CheckChanged;
            uCRtPersonSearchView1.uCRtSearchControl1.chkUnRegist.Unchecked += ChkRegist_CheckChanged;
            uCRtPersonSearchView1.uCRtSearchControl1.AlarmCondImageUpdateEvent += UCRtSearchControl1_AlarmCondImageUpdateEvent;
        }

        /// <summary>
        /// 画面遷移前の後片付け（動画再生の停止）
        /// </summary>
        public void pageTabChangeEvent()
        {
            // Pauses only the players that are flagged as playing; SearchButton_Click also calls
            // this before it searches.
            if (IsPlayTimelineVideo)
                uCTimelineVideoPanel.uCVideoControler1.Pause();
            if (IsPlayRTAlarmVideo)
                uCRTAlarmVideoPanel.uCVideoControler1.Pause();
        }

        /// <summary>
        /// 初期化を行う。Genetec.SDK.Workspaceインスタンスを引数としてとる。
        /// </summary>
        /// <param name="workspace">Genetecワークスペース</param>
        public void Initialize(Workspace workspace)
        {
            // Checked outside the try, so this exception reaches the caller as is and is not
            // wrapped in FaceMatchingException.
            if (workspace == null)
            {
                throw new ArgumentNullException("workspace");
            }
            try
            {
                // Workspace and Sdk are set before anything else because every later step uses
                // Sdk.
                Workspace = workspace;
                Sdk = workspace.Sdk;

                // The licence is read once here; the logo and the timer decisions below both use
                // it.
                RegistKeyInfoMain info = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;
                // Runs before the controls are set up and before the category refresh further
                // down.
                InitialProcess.Initialize(Sdk);

                uCCameraTreeView1.Initialize(Sdk, UCCameraTreeView.MODE_NORMAL);
                uCTimelineVideoPanel.Initialize(Sdk);
                uCRTAlarmVideoPanel.Initialize(Sdk);
                uCRtPersonSearchView1.uCRtSearchControl1.Initialize(Sdk);
                uCGetVersionButton1.SetLogo(CommonUtil.GetAsmSDK());

                // 体験版(2)は有効期限を、期限切れ(0)はその旨をロゴに表示する
                if (info.Category == 2 || info.Category == 0)
                {
                    // The second argument marks the licence as expired only for category 0; for a
                    // trial (2), only the end date is shown.
                    SetDispLorvolinLogoExp(LIBFacePluginCmn.LicenseFlag.ExpiredDate, info.Category == 0, false);
                }

                // Both panels are cleared before they are initialized, so a repeated Initialize
                // starts them empty.
                uCTimelinePanel1.ClearPanel();
                uCRTAlarmPanel1.ClearPanel();
                uCTimelinePanel1.Initialize(true);
                uCRTAlarmPanel1.Initialize(Workspace, false);
                uCAreaRegistButton1.Initialize(Sdk);
                this.PlaceTimeTab.IsSelected = true;

                // エリア登録ボタンはエリア利用時で、エリア登録の権限があるときのみ
                if (!CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()) || !CommonUtil.FaceAreaRegistPermission())
                {
                    // Collapsed also removes the button's space from the layout.
                    uCAreaRegistButton1.Visibility = Visibility.Collapsed;
                }
                // 簡易登録ボタンはエリア利用時のみ（constants.xmlにShowSimpleRegistButtonがあれば1のときのみ）
                if (!CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()) ||
                    (CommonUtil.CheckXMLInDataExist("ShowSimpleRegistButton") && CommonUtil.GetAsInt("ShowSimpleRegistButton") != 1))
                {
                    // For example, with area use enabled: no ShowSimpleRegistButton key shows the
                    // button, a key of 0 hides it, and a key of 1 shows it.
                    uCVisitorRegistButton1.Visibility = Visibility.Collapsed;
                }

                // カテゴリ一覧はInitialProcess(GetBrokerInfo)で読み込まれている
                CommonUtil_CategoryListChanged(this, EventArgs.Empty);

                // Runs only without a full licence (category 1), and only once, so calling
                // Initialize again adds no second timer or handler.
                if (info.Category != 1 && _TrialCheckTimer == null)
                {
                    _TrialCheckTimer = new TrialCheckTimer();
                    _TrialCheckTimer.TrialCheckTimerElapsedEvent += _TrialCheckTimer_TrialCheckTimerElapsedEvent;
                    _TrialCheckTimer.StartTimer();
                }

                // Called again by the timer handler whenever the logo's licence state changes.
                CommonUtil.setFaceMatchingEventSearchPageViewControls(this);
            }
            catch (Exception e)
            {
                // Any other failure reaches the caller as a FaceMatchingException.
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// 体験版の有効期限の確認（期限切れなら表示と操作可否を更新する）
        /// </summary>
        void _TrialCheckTimer_TrialCheckTimerElapsedEvent(object sender, TrialCheckTimerEventArgs e)
        {
            // Every exception is swallowed; one thrown before StartTimer leaves the timer stopped.
            try
            {
                // The timer is stopped during the check so checks cannot overlap.
                _TrialCheckTimer.StopTimer();
                // Once the licence becomes full, the logo shows it and the timer is not restarted,
                // so checking ends.
                if (LicenceKeyManage.Instance.RegistKeyInfoMainRegisted.Category == 1)
                {
                    SetDispLorvolinLogoExp(DateTime.Now, false, true);
                    CommonUtil.setFaceMatchingEventSearchPageViewControls(this);
                    return;
                }
                // The elapsed interval in seconds goes to UpdateTrialPeriod; false means the trial
                // has ended, and the expired date is shown.
                if (!LIBFacePluginCmn.LicenseFlag.UpdateTrialPeriod((Int32)e.IntervalSec))
                {
                    SetDispLorvolinLogoExp(LIBFacePluginCmn.LicenseFlag.ExpiredDate, true, false);
                    CommonUtil.setFaceMatchingEventSearchPageViewControls(this);
                }
                // Restarted even after expiry, so the check keeps running until a full licence
                // appears.
                _TrialCheckTimer.StartTimer();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 有効期限を書式化してロゴの表示を更新する
        /// </summary>
        public void SetDispLorvolinLogoExp(DateTime expDate, bool expired, bool licenced)
        {
            // A failure in formatting or display is ignored, and the logo keeps its old text.
            try
            {
                this.uCGetVersionButton1.SetDispLorvolinLogoExp(expDate.ToString(GetDateFormat()), expired, licenced);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 検索開始処理
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // Stops any playing video before the search dialog opens.
            pageTabChangeEvent();
            IsSearching = true;
            try
            {
                // 検出地点が選択されていなければ検索しない
                if (CommonUtil.GetFMUnits(Sdk).Count == 0 || uCCameraTreeView1._tree.SelectedItems.Count == 0)
                {
                    // The alert shows when there is no FM unit or no selected item; the finally
                    // block still clears IsSearching.
                    uCCameraTreeView1.alertImg.Visibility = Visibility.Visible;
                    return;
                }
                // Hidden keeps the alert's space in the layout.
                uCCameraTreeView1.alertImg.Visibility = Visibility.Hidden;

                CommonUtil.Log("FaceMatchingEventSearchPageView", CommonUtil.Level.Debug, "SearchButton_Click()");

                // 新しい条件で検索するので、両方のタブを未検索にする
                uCTimelinePanel1.searchedFlg = false;
                uCRTAlarmPanel1.searchedFlg = false;
                IsAlarmListSelected = AlarmListTab.IsSelected;
                searchTimeline = false;
                searchAlarmList = false;
                // False here means that input errors block this new search.
                searchOfSaveCond = false;
                Search();
            }
            catch (Exception ex)
            {
                // Failures from Search arrive here as FaceMatchingException; AfterProc handles
                // them and the click is marked handled.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
            finally
            {
                IsSearching = false;
            }
        }

        /// <summary>
        /// 検索ダイアログでISearchProcess/ISearchCancelを実行する
        /// </summary>
        private void Search()
        {
            try
            {
                // 入力エラーがあれば新しい検索は行わない（保存した条件からの検索は行う）
                if ((uCCameraTreeView1.SearchCndErrFlg || uCEventTimeStamp1.SearchCndErrFlg) && !searchOfSaveCond)
                {
                    return;
                }

                // The page is both the process and the cancel target; ShowDialog blocks until the
                // dialog closes.
                sdm = new SearchDialogManager();
                sdm.SetCancel(this);
                sdm.SetProcess(this);
                sdm.ShowDialog();

                // Runs after the dialog closes, before its result is read.
                BetweenThreadVariable.CheckException();

                // 検索エラー
                if (sdm.GetData() != null && sdm.GetData().GetType() == typeof(ErrResult))
                {
                    // Only an ErrResult is acted on here; other results are ignored.
                    CommonUtil.ShowErrorDialog((ErrResult)sdm.GetData(), null);
                }
            }
            catch (Exception ex)
            {
                // Any failure here is passed up wrapped in FaceMatchingException.
                throw new FaceMatchingException(ex);
            }
        }
    }
}
