/*
 * Code-behind for a WPF search page that works with a face-matching server and with the Genetec
 * workspace. Initialize(Workspace) sets up the SDK, the license and expiry display and the server
 * list, and starts a static trial timer. The constructor wires the view model's events to modal
 * windows, HTML output and page switching. Searches go through a fresh SearchDialogManager that
 * calls back into this page through ISearchProcess and ISearchCancel: ExecProcess and ResultDisp
 * reset per-thread state and culture, then forward to the view model. Snapshot images come from an
 * external PersonRegist.exe, and a one-second timer polls the temp folder for the files it writes.
 */
using System;
using System.Windows.Controls;
using Genetec.Sdk.Workspace;
using Genetec.Sdk;
using System.Windows;
using System.Windows.Threading;
using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using static Lorvolin.FaceMatching.UserControls.UCRTAlarmParts;
using Genetec.Sdk.Workspace.Pages;
using Lorvolin.FaceMatching.Properties;
using System.Threading;
using System.Globalization;
using System.Reflection;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// Interaction logic for KnowWhoSearchPageView.xaml
    /// </summary>
    public partial class KnowWhoSearchPageView : UserControl, ISearchProcess, ISearchCancel
    {
        #region プロパティ

		/// <summary>
        /// SDKプロバイダ？
        /// </summary>
        private IEngine Sdk { get; set; }

        /// <summary>
        /// Workspace
        /// </summary>
        private Workspace Workspace { get; set; }

        /// <summary>
        /// 検索ダイアログマネージャ
        /// </summary>
        private SearchDialogManager _objSrchDialogManager;

        /// <summary>
        /// Allies検索画面ViewModel
        /// </summary>
        private KnowWhoSearchPageViewModel _objViewModel;

        /// <summary>
        /// Raised only from vm_SetFaceFilterEvent when the view model reports number "1". The
        /// arguments carry the image and the face box, with an empty string, a default DateTime and
        /// nulls in the other slots.
        /// </summary>
        public event ContextMenuSelection ThisFaceTo1ClickEvent;

        /// <summary>
        /// Counterpart of ThisFaceTo1ClickEvent, raised when the view model reports number "2".
        /// </summary>
        public event ContextMenuSelection ThisFaceTo2ClickEvent;

        /// <summary>
        /// KnowWhoタブ選択時のイベント
        /// </summary>
        public event EventHandler<EventArgs> KnowWhoTabSelectEvent;

        /// <summary>
        /// Culture情報
        /// </summary>
        private CultureInfo _curCulture;

        /// <summary>
        /// UICulture情報
        /// </summary>
        private CultureInfo _curUICulture;

        /// <summary>
        /// KnowWhoサーバ接続個数確認用プロパティ
        /// </summary>
        public int ServerCount
        {
            get
            {
                // Counts the view model's ServerInfoList as it stands at the call. The view model
                // is created in the constructor, so this can be read at any time after
                // construction.
                return _objViewModel.ServerInfoList.Count;
            }
        }

        #endregion

        #region ライセンス種別

        /// <summary>
        /// トライアル版
        /// </summary>
        private const int LICENSE_CATEGORY_TRIAL = 0;

        /// <summary>
        /// 未登録
        /// </summary>
        private const int LICENSE_CATEGORY_FREE = 1;

        /// <summary>
        /// 有料版
        /// </summary>
        private const int LICENSE_CATEGORY_PAID = 2;

        #endregion

        #region 体験版トライアル

        /// <summary>
        /// Static, so one timer is shared by every instance of this page in the process. Initialize
        /// creates it only while it is still null, so only the first page to initialize starts it,
        /// and elapsed events go to that instance's handler.
        /// </summary>
        private static TrialCheckTimer _TrialCheckTimer = null;

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public KnowWhoSearchPageView()
        {
            // Must run first, because the lines below and Initialize use named controls such as
            // uCGetVersionButton1 and cboPeopleServer that the XAML creates.
            InitializeComponent();

            //データコンテキストの変化を監視して、画面のシーケンスを変える
            this.DataContextChanged += (o, e) =>
            {
                // This handler is attached before DataContext is assigned below, so that
                // assignment fires it and the new view model's events get wired here. A context
                // that is not a KnowWhoSearchPageViewModel is ignored. Each later change to
                // another view model subscribes to that one as well.
                KnowWhoSearchPageViewModel vm = this.DataContext as KnowWhoSearchPageViewModel;
                if (vm != null)
                {
                    vm.SetFaceImageFromList += new EventHandler<KnowWhoSearchPageViewModel.SetFaceImageEventArgs>(vm_SetFaceImageFromList);
                    vm.SetFaceImageFromSnap += new EventHandler<KnowWhoSearchPageViewModel.SetFaceImageEventArgs>(vm_SetFaceImageFromSnap);
                    vm.ShowDtlEvent += new EventHandler<KnowWhoSearchPageViewModel.KnowWhoDetailsEventArgs>(vm_ShowDtlEvent);
                    vm.OutPutHtmlEvent += new EventHandler<KnowWhoSearchPageViewModel.KnowWhoDetailsEventArgs>(vm_OutPutHtmlEvent);
                    vm.SetFaceFilterEvent += new EventHandler<KnowWhoSearchPageViewModel.PersonImageEventArgs>(vm_SetFaceFilterEvent);
                    vm.KnowWhoTabSelectEvent += new EventHandler<KnowWhoSearchPageViewModel.PersonImageEventArgs>(vm_KnowWhoTabSelectEvent);
                    vm.NewRegistEvent += new EventHandler<KnowWhoSearchPageViewModel.PersonImageEventArgs>(vm_NewRegistEvent);
                    vm.AddRegistEvent += new EventHandler<KnowWhoSearchPageViewModel.PersonImageEventArgs>(vm_AddRegistEvent);
                    vm.ListOutPutHtmlEvent += new EventHandler<EventArgs>(vm_ListOutPutHtmlEvent);
                }
            };

            //初期化
            _objViewModel = new KnowWhoSearchPageViewModel();
            // Setting the context here fires the DataContextChanged handler above, which is what
            // connects every vm_* handler in this class.
            this.DataContext = _objViewModel;
            // The list-output button shows only when the configuration value "KnowWhoListOutput"
            // is exactly 1; any other value, including 0, collapses it.
            _objViewModel.ListHtmlOutVisibility =
                CommonUtil.GetAsInt("KnowWhoListOutput") == 1 ? Visibility.Visible : Visibility.Collapsed;

            // Fixed en-US cultures, kept so that ExecProcess and ResultDisp can apply them to
            // whatever thread calls them. SetCulture does not change these.
            _curCulture = new CultureInfo("en-US");
            _curUICulture = new CultureInfo("en-US");

            // Polls every second for PersonRegist.exe output. It is started only by
            // ExecPersonRegistForSelSnap and stops itself once both snapshot name slots are empty.
            timerCheckSnapPic = new DispatcherTimer(DispatcherPriority.Normal);
            timerCheckSnapPic.Interval = new TimeSpan(0, 0, 1);
            timerCheckSnapPic.Tick += new EventHandler(timerCheckSnapPic_Tick);
            // An empty slot name means no snapshot is pending for that image number, so the
            // polling tick skips it.
            _snapPicFileName1 = "";
            _snapPicFileName2 = "";
        }

        #region タイマー
        /// <summary>
        /// ワークスペースオープン通知タイマー
        /// </summary>
        DispatcherTimer _msgtimer = null;

        /// <summary>
        /// エラー表示タイマー
        /// </summary>
        private DispatcherTimer _errDispTimer = new DispatcherTimer();

        /// <summary>
        /// 切り出し画像監視タイマー
        /// </summary>
        private DispatcherTimer timerCheckSnapPic;
        #endregion

        #region パブリック関数

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="workspace">GenetecSDKworkspace</param>
        public void Initialize(Workspace workspace)
        {
            // Order matters: the workspace and SDK are stored before InitialProcess and the view
            // model use them, and the server list is filtered before the view model receives it.
            // Any exception is passed to InitializeError, then rethrown wrapped in
            // FaceMatchingException.
            try
            {
                if (workspace == null)
                {
                    throw new ArgumentNullException("workspace");
                }

                Workspace = workspace;
                Sdk = workspace.Sdk;
                // The registered license category read here picks both the expiry display below
                // and whether the trial timer starts.
                RegistKeyInfoMain oRegistKeyInfo = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;

                // SDK初期化
                InitialProcess.Initialize(Sdk);

                //ライセンスロゴ付きバージョン表示ボタン初期化
                uCGetVersionButton1.SetLogo(CommonUtil.GetAsmSDK());

                //有効期限表示（ライセンスキー）
                if (oRegistKeyInfo.Category == LICENSE_CATEGORY_PAID)
                {
                    // Paid license: the expiry date is shown with both flags false. A trial passes
                    // true as the second flag. A free (unregistered) license shows nothing here;
                    // the trial handler shows it later.
                    DateTime expDate = (DateTime)LIBFacePluginCmn.LicenseFlag.ExpiredDate;
                    SetDispLorvolinLogoExp(expDate, false, false); //有効な有料版
                }
                else if (oRegistKeyInfo.Category == LICENSE_CATEGORY_TRIAL)
                {
                    DateTime expDate = (DateTime)LIBFacePluginCmn.LicenseFlag.ExpiredDate;
                    SetDispLorvolinLogoExp(expDate, true, false);  //有効なトライアル版
                }

                //ServerUnitSettingの有無による、　有効・無効
                List<FMUnit> serverInfo = CommonUtil.GetFMUnits(Sdk);

                //serverInfoから、KnowWhoサーバのみを抽出
                //KnowWhoServerNameが指定されていないものは、0件となる。
                serverInfo.RemoveAll((item) => string.IsNullOrEmpty(item.KnowWhoServerName));

                // エリア未選択のため、ダミーでユニットを配置
                foreach(var serverInfoItem in serverInfo)
                {
                    // Every remaining unit gets a new, empty HierarchicalChildren collection,
                    // replacing whatever GetFMUnits put there. The view model therefore sees no
                    // child entities under any server.
                    serverInfoItem.HierarchicalChildren = new System.Collections.ObjectModel.Collection<System.Guid>();
                }

                //KnowWhoサーバが接続されていなければ、boolにfalseが入る。
                bool isKnowWhoEnabled = CommonUtil.IsKnowWhoServerEnabled;
                //検索パネルのコンポーネントを検索画面側から、操作不可能とする処理
                cboPeopleServer.IsEnabled = isKnowWhoEnabled;
                // Both the server combo box and the report button follow the same enabled flag.
                // InitializeError turns both off again if the connection check fails.
                btnPeopleGenerateReport.IsEnabled = isKnowWhoEnabled;

                //未登録以外の場合に、24H計測を入れる
                if (oRegistKeyInfo.Category != LICENSE_CATEGORY_FREE)
                {
                    // Trial and paid licenses both get the timer; the null check means a second
                    // page instance reuses the already running static timer instead of starting
                    // another one.
                    if (_TrialCheckTimer == null)
                    {
                        SetupTrialTimer();
                        _TrialCheckTimer.StartTimer();
                    }
                }

                // This overload catches and reports its own exceptions, so failures inside the
                // view model's Initialize do not reach the catch below.
                Initialize(serverInfo);
                //ワークスペースオープン通知(KnowWhoサーバ待機状態)
                //※KnowWhoサーバに接続されていない場合の処理
                if (!CommonUtil.IsKnowWhoServerEnabled)
                {
                    try
                    {
                        // Deferring the waiting-for-server dialog by one second lets Initialize
                        // return first. MsgTimer_Tick then shows it on the dispatcher once and
                        // discards the timer.
                        _msgtimer = new DispatcherTimer(DispatcherPriority.Normal);
                        _msgtimer.Interval = new TimeSpan(0, 0, 1);// 1秒
                        _msgtimer.Tick += new EventHandler(MsgTimer_Tick);
                        _msgtimer.Start();
                    }
                    catch (Exception ex)
                    {
                    }

                }
            }
            catch (Exception ex)
            {
                // InitializeError may schedule the connection-error dialog. The rethrow does not
                // cancel that dialog, because it runs later from the dispatcher timer.
                InitializeError(ex);
                throw new FaceMatchingException(ex);
            }
        }
        /// <summary>
        /// トライアルチェックタイマー準備
        /// </summary>
        private void SetupTrialTimer()
        {
            // Creates the shared timer and subscribes this instance's handler only once. An
            // existing timer is stopped instead, and the caller must start it again.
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
        /// トライアルチェックタイマー処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _TrialCheckTimer_TrialCheckTimerElapsedEvent(object sender, TrialCheckTimerEventArgs e)
        {
            try
            {
                // The timer is stopped while the handler runs and restarted only on the non-free
                // path. An unregistered license therefore leaves it stopped after showing the
                // unregistered display with today's date, and an exception before the restart also
                // leaves it stopped.
                if (_TrialCheckTimer != null) _TrialCheckTimer.StopTimer();

                if (LicenceKeyManage.Instance.RegistKeyInfoMainRegisted.Category == LICENSE_CATEGORY_FREE)
                {
                    DateTime expDate = DateTime.Now;
                    SetDispLorvolinLogoExp(expDate, false, true);  //未登録
                }
                else
                {
                    //24時間以上たっていたらトライアル機能を終了して、有効期限の更新を行う
                    bool ret = LIBFacePluginCmn.LicenseFlag.UpdateTrialPeriod((int)e.IntervalSec);
                    // UpdateTrialPeriod receives the elapsed interval in whole seconds, truncated
                    // by the int cast. Only when it returns false is the expiry shown again with
                    // the trial flag; the timer restarts in both cases.
                    if (!ret)
                    {
                        DateTime expDate = (DateTime)LIBFacePluginCmn.LicenseFlag.ExpiredDate;
                        SetDispLorvolinLogoExp(expDate, true, false);  //有効なトライアル版
                    }
                    if (_TrialCheckTimer != null) _TrialCheckTimer.StartTimer();
                }
            }
            catch (Exception)
            {
            }
            finally
            {

            }
        }

        /// <summary>
        /// 日付表示フォーマット取得
        /// </summary>
        /// <returns>日付フォーマット</returns>
        protected string GetDateFormat()
        {
            // Always the same custom pattern. In .NET a "/" in a custom format is the current
            // culture's date separator, so the character shown between year, month and day follows
            // the thread culture.
            string sFormat = "";
            sFormat = "yyyy/MM/dd";
            return sFormat;
        }

        /// <summary>
        /// Lorvolinロゴ付き表示
        /// </summary>
        /// <param name="expDate">有効期限</param>
        /// <param name="expired">期限切れ</param>
        /// <param name="licenced">未登録</param>
        public void SetDispLorvolinLogoExp(DateTime expDate, bool expired, bool licenced)
        {
            try
            {
                string sDateFormat = GetDateFormat();
                var expTimeString = expDate.ToString(sDateFormat);
                // The date is turned into text here, and the version button gets only the string
                // and the two flags. Any failure in formatting or display is swallowed, so
                // Initialize and the trial handler carry on.
                uCGetVersionButton1.SetDispLorvolinLogoExp(expTimeString, expired, licenced);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 初期化処理に問題が発生
        /// </summary>
        /// <param name="ex">Exception</param>
        private void InitializeError(Exception ex)
        {
            try
            {
                // KnowWhoサーバ制御
                // KnowWhoサーバに対する接続が失敗した場合
                if (ex.Message.Equals("There is a connection NG server.") == true)
                {
                    // Reacts only when the top-level exception message equals this exact text; any
                    // other initialization failure leaves the controls as they were. The dialog is
                    // not shown here but 200 ms later from the timer.
                    btnPeopleGenerateReport.IsEnabled = false;
                    cboPeopleServer.IsEnabled = false;

                    // Removing the handler before adding it keeps exactly one subscription even if
                    // InitializeError runs more than once on the shared timer.
                    _errDispTimer.Tick -= _errDispTimer_Tick;
                    _errDispTimer.Tick += _errDispTimer_Tick;
                    _errDispTimer.Interval = TimeSpan.FromMilliseconds(200.0);
                    _errDispTimer.Start();
                }
            }
            catch
            {
                // シーケンスは継続するため、ここでは何も処理しない
            }
        }

        /// <summary>
        /// エラー表示タイマー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _errDispTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                var timer = (System.Windows.Threading.DispatcherTimer)sender;
                // Stops the timer first so the modal dialog appears once per Start and the next
                // tick cannot queue a second dialog while this one is open.
                timer.Stop();

                UCDialog dialog = new UCDialog();
                string sMsg = Properties.Resources.STR_FACESERVER_CONNECTION_ERROR;
                string btnMsg = Properties.Resources.STR_01_045;
                dialog.AddMessage(sMsg, false);
                dialog.SetBtnName(btnMsg);
                dialog.Owner = System.Windows.Window.GetWindow(this);
                dialog.ExcIconVisibility(Visibility.Visible);
                dialog.Topmost = true;
                dialog.ShowDialog();
            }
            catch { }
        }

        /// <summary>
        /// ワークスペースオープン通知のタイマー（KnowWhoサーバが未同時だった場合）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MsgTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // After the first tick the field is null, so a tick already queued returns at
                // once. Unsubscribing and dropping the timer makes the dialog one-shot.
                if (_msgtimer == null) return;
                _msgtimer.Stop();
                _msgtimer.Tick -= new EventHandler(MsgTimer_Tick);
                _msgtimer = null;

                UCDialog dialog = new UCDialog();
                string sMsg = Properties.Resources.STR_09_042;
                string btnMsg = Properties.Resources.STR_03_037;
                dialog.AddMessage(sMsg, false);
                dialog.SetBtnName(btnMsg);
                dialog.Owner = System.Windows.Window.GetWindow(this);
                dialog.ShowDialog();

            }
            catch
            {
                //シーケンスは継続するため、ここでは何も処理しない
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="serverInfo">サーバ情報</param>
        public void Initialize(List<FMUnit> serverInfo)
        {
            try
            {
                // The dispatcher is handed over before the view model's Initialize, so the view
                // model has it from the start of its own setup.
                _objViewModel.UIDispatcher = this.Dispatcher;
                _objViewModel.Initialize(serverInfo);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }


        /// <summary>
        /// Culture情報更新処理
        /// </summary>
        /// <param name="langType">言語コード</param>
        public void SetCulture(int langType)
        {
            try
            {
                // Only the view model's language value changes. The cultures applied to worker
                // threads stay en-US.
                _objViewModel.LangType = langType;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 日時関連フォーマット情報更新処理
        /// </summary>
        /// <param name="dayType">表示形式</param>
        /// <param name="timeType">表示形式</param>
        public void SetDayFormat(int dayType, int timeType)
        {
            try
            {
                // Both values are copied into each detail model, HTML output and face-select
                // window that the handlers below open.
                _objViewModel.DayType = dayType;
                _objViewModel.TimeType = timeType;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 画像セット処理
        /// </summary>
        /// <param name="img">画像</param>
        /// <param name="opeNo">オペレーションNo</param>
        /// <param name="data">顔位置データ</param>
        public void SetKnowWhoImage(BitmapImage img, int opeNo, KnowWhoData data)
        {
            try
            {
                // The public overload has no source path, so it passes an empty url to the private
                // four-argument version.
                SetKnowWhoImage(img, opeNo, "", data);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        #endregion

        #region インタフェース実装

        /// <summary>
        /// 検索処理
        /// </summary>
        public void PeopleSearch()
        {
            // Public entry to the same search as the button. Errors come back wrapped in
            // FaceMatchingException, because Search rethrows them.
            Search();
        }

        /// <summary>
        /// 別スレッド処理実行
        /// </summary>
        public object ExecProcess()
        {
            object ret = null;
            try
            {
                //スレッド間で引き継がれないのでワークスペース引き継ぎ情報を初期化
                BetweenThreadVariable.Initialize();

                //スレッドが変わるため、CurrentCultureを設定
                if (_curCulture != Thread.CurrentThread.CurrentCulture)
                {
                    // The current and UI cultures are set to the stored en-US cultures whenever
                    // the current culture is not the stored object, so formatting inside the view
                    // model does not depend on the caller's thread.
                    Thread.CurrentThread.CurrentCulture = _curCulture;
                    Thread.CurrentThread.CurrentUICulture = _curUICulture;
                }

                //実際には、KnowWhoSearchPageViewModelのExecプロセスが続く。
                ret = _objViewModel.ExecProcess();

                //スレッド間情報取得
                BetweenThreadVariable.CheckException();
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            return ret;
        }

        /// <summary>
        /// 結果表示処理
        /// </summary>
        /// <param name="data">LightFunctionSearchResult</param>
        public void ResultDisp(object data)
        {
            try
            {
                //スレッド間で引き継がれないのでワークスペース引き継ぎ情報を初期化
                BetweenThreadVariable.Initialize();

                //スレッドが変わるため、CurrentCultureを設定
                if (_curCulture != Thread.CurrentThread.CurrentCulture)
                {
                    Thread.CurrentThread.CurrentCulture = _curCulture;
                    Thread.CurrentThread.CurrentUICulture = _curUICulture;
                }

                // Same reset, culture and check sequence as ExecProcess, wrapped around the view
                // model's result display.
                _objViewModel.ResultDisp(data);

                //スレッド間情報取得
                BetweenThreadVariable.CheckException();
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// 完了処理
        /// </summary>
        public void CompleteProcess()
        {

        }

        /// <summary>
        /// 検索画面からキャンセルイベント呼び出し
        /// </summary>
        /// <returns>処理成否</returns>
        public bool ExecCancel()
        {
            try
            {
                //スレッド間で引き継がれないのでワークスペース引き継ぎ情報を初期化
                BetweenThreadVariable.Initialize();

                // Returns true whenever the view model's cancel and the thread check complete. Any
                // failure is thrown as FaceMatchingException, never returned as false.
                _objViewModel.ExecCancel();

                //スレッド間情報取得
                BetweenThreadVariable.CheckException();
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            return true;
        }

        /// <summary>
        /// キャンセル終了処理
        /// </summary>
        public void CompleteCancel()
        {

        }

        #endregion

        #region エンベットイベント

        /// <summary>
		/// 画像切り出し画面
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">wParam</param>
		private void vm_SetFaceImageFromList(object sender, KnowWhoSearchPageViewModel.SetFaceImageEventArgs e)
		{
			// Opens the face-select window with the page's language and date settings. Only an OK
			// result builds a KnowWhoData from the saved face box and passes the image on; cancel
			// or close does nothing.
			try
			{
				//顔画像選択List
				UCRegisterFaceSelectWindow selWindow = new UCRegisterFaceSelectWindow();
				selWindow.SetCulture(e.LangType);
				selWindow.SetDayFormat(e.DayType, e.TimeType);
				selWindow.Owner = System.Windows.Window.GetWindow(this);
				selWindow.ShowDialog();
				if (selWindow.DialogResult == true)
				{
					KnowWhoData kwData = new KnowWhoData(
						selWindow.saveData.s_face_x,
						selWindow.saveData.s_face_y,
						selWindow.saveData.s_face_w,
						selWindow.saveData.s_face_h);
					// The operation number is ImageNum plus 4. For example, ImageNum 2 gives 6,
					// and when the sum equals ImageSetOpe.exactMatch, SetKnowWhoImage also starts
					// a search. The image source must be a BitmapImage, or the cast throws and the
					// error is reported.
					SetKnowWhoImage((BitmapImage)selWindow.selectImage.Source, e.ImageNum + 4, selWindow.saveData.s_imagePath, kwData);
				}

			}
			catch (Exception ex)
			{
				ExceptionAfterProc.AfterProc(ex);
			}
		}

		/// <summary>
		/// カメラ画像から顔位置検出登録画面起動
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">wParam</param>
		private void vm_SetFaceImageFromSnap(object sender, KnowWhoSearchPageViewModel.SetFaceImageEventArgs e)
		{
			try
			{
				// Launches the external capture tool; the result arrives later through
				// timerCheckSnapPic, not through this call.
				ExecPersonRegistForSelSnap(e.ImageNum);
			}
			catch (Exception ex)
			{
				ExceptionAfterProc.AfterProc(ex);
			}
		}

		/// <summary>
		/// すぐ探すボタンクリック時の処理
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">wParam</param>
		private void SearchButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Search wraps failures in FaceMatchingException. They are reported here, and the
				// routed event is marked handled so it does not bubble further.
				Search();
			}
			catch (Exception ex)
			{
				ExceptionAfterProc.AfterProc(ex);
				e.Handled = true;
			}
		}
		#endregion

        /// <summary>
        /// 詳細リストイベントハンドラ
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">DtlViewModel</param>
        private void vm_ShowDtlEvent(object sender, KnowWhoSearchPageViewModel.KnowWhoDetailsEventArgs e)
        {
            try
            {
                // Dispatcher.Invoke runs the action on this control's UI thread and blocks the
                // raising thread until it finishes, including the modal window. The event can
                // therefore come from any thread.
                Action action = new Action(() =>
                {
                    try
                    {
                        // An error from the view model shows a dialog with no owner window and
                        // skips the details window.
                        if (e.Error != null)
                        {
                            //エラー表示
                            CommonUtil.ShowErrorDialog(e.Error, null);
                            return;
                        }

                        var model = e.DtlViewModel;
                        // The page's date, time, summer-time and language settings are copied into
                        // the detail model so the window formats values the same way as the list.
                        model.DayType = _objViewModel.DayType;
                        model.Summer = _objViewModel.Summer;
                        model.TimeType = _objViewModel.TimeType;
                        model.LangType = _objViewModel.LangType;

                        //詳細リスト
                        KnowWhoDetailsWindow dtlWindow = new KnowWhoDetailsWindow(model);
                        dtlWindow.Owner = System.Windows.Window.GetWindow(this);
                        dtlWindow.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        ExceptionAfterProc.AfterProc(ex);
                    }
                });
                this.Dispatcher.Invoke(action);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 情報登録の詳細リストイベントハンドラ
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">DtlViewModel</param>
        private void vm_OutPutHtmlEvent(object sender, KnowWhoSearchPageViewModel.KnowWhoDetailsEventArgs e)
        {
            try
            {
                Action action = new Action(() =>
                {
                    try
                    {
                        if (e.Error != null)
                        {
                            //エラー表示
                            CommonUtil.ShowErrorDialog(e.Error, null);
                            return;
                        }

                        var model = e.DtlViewModel;
                        model.DayType = _objViewModel.DayType;
                        model.Summer = _objViewModel.Summer;
                        model.TimeType = _objViewModel.TimeType;
                        model.LangType = _objViewModel.LangType;

                        //詳細リスト
                        KnowWhoHTMLCreate html = new KnowWhoHTMLCreate(model);
                        html.HTMLOutput();
                    }
                    catch (Exception ex)
                    {
                        ExceptionAfterProc.AfterProc(ex);
                    }
                });
                this.Dispatcher.Invoke(action);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }
		/// <summary>
		/// 一覧表示からの出力イベントイベントハンドラ
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">ListViewModel</param>
		private void vm_ListOutPutHtmlEvent(object sender, EventArgs e)
		{
			try
			{
				Action action = new Action(() =>
				{
					try
					{
						// The sender must be the page's view model, because the HTML builder takes
						// it whole. Any other sender fails the cast, and the error is reported.
						var model = (KnowWhoSearchPageViewModel)sender;
						//詳細リスト
						KnowWhoListHTMLCreate html = new KnowWhoListHTMLCreate(model);
						html.HTMLOutput();
					}
					catch (Exception ex)
					{
						ExceptionAfterProc.AfterProc(ex);
					}
				});
				this.Dispatcher.Invoke(action);
			}
			catch (Exception ex)
			{
				ExceptionAfterProc.AfterProc(ex);
			}
		}


		/// <summary>
		/// Face Detectionに抽出
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">image</param>
		private void vm_SetFaceFilterEvent(object sender, KnowWhoSearchPageViewModel.PersonImageEventArgs e)
        {
            try
            {
                Action action = new Action(() =>
                {
                    try
                    {
                        if (e.Error != null)
                        {
                            //エラー表示
                            CommonUtil.ShowErrorDialog(e.Error, null);
                            return;
                        }

                        // Only "1" and "2" raise an event and fill a slot. Any other value skips
                        // both switches, yet the code below still moves to the face-detection
                        // page.
                        switch (e.Num)
                        {
                            case "1":
                                if (ThisFaceTo1ClickEvent != null)
                                {
									ThisFaceTo1ClickEvent(this,
										new TimelineIconContextMenuEventArgs(
											(RoutedEvent)null,
											e.Image,
											"",
											new DateTime(),
											(string)null,
											e.Data.face_x,
											e.Data.face_y,
											e.Data.face_w,
											e.Data.face_h));
								}
                                break;
                            case "2":
								if (ThisFaceTo2ClickEvent != null)
								{
									ThisFaceTo2ClickEvent(this,
										new TimelineIconContextMenuEventArgs(
											(RoutedEvent)null,
											e.Image,
											"",
											new DateTime(),
											(string)null,
											e.Data.face_x,
											e.Data.face_y,
											e.Data.face_w,
											e.Data.face_h));
								}
								break;
                        }

                        //タブを移動する
                        Genetec.Sdk.Workspace.Pages.Page BackPage = GenetecSdkUtil.MoveTargetPage(Workspace, CommonUtil.GetFaceDetectionSearchGuid());
                        if (BackPage != null)
                        {
                            //表示内容を更新する
                            FaceDetectionSearchPageView ctlPage = (FaceDetectionSearchPageView)BackPage.View;
                            switch (e.Num)
                            {
                                case "1":
                                    ctlPage.SetImage01(
                                        e.Image,
                                        "",
                                        e.Data.face_x,
                                        e.Data.face_y,
                                        e.Data.face_w,
                                        e.Data.face_h);
                                    break;
                                case "2":
                                    ctlPage.SetImage02(
                                        e.Image,
                                        "",
                                        e.Data.face_x,
                                        e.Data.face_y,
                                        e.Data.face_w,
                                        e.Data.face_h);
                                    break;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionAfterProc.AfterProc(ex);
                    }
                });
                this.Dispatcher.Invoke(action);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// KnowWhoタブ選択時のイベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">PersonImageEventArgs</param>
        private void vm_KnowWhoTabSelectEvent(object sender, KnowWhoSearchPageViewModel.PersonImageEventArgs e)
        {
            try
            {

                if (KnowWhoTabSelectEvent != null)
                {
                    // Subscribers to the page's event receive the view model as sender and its own
                    // argument object.
                    KnowWhoTabSelectEvent(sender, e);
                }

                //開く際に初期状態の画像を展開
                SetKnowWhoImage(e.Image, int.Parse(e.Num), e.Url, e.Data);

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 他人新規登録ボタンクリック時のイベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">PersonImageEventArgs</param>
        private void vm_NewRegistEvent(object sender, KnowWhoSearchPageViewModel.PersonImageEventArgs e)
        {
            try
            {
                Action action = new Action(() =>
                {
                    try
                    {
                        if (e.Error != null)
                        {
                            //エラー表示
                            CommonUtil.ShowErrorDialog(e.Error, System.Windows.Window.GetWindow(this));
                            return;
                        }

                        //事前制限チェック
                        string sChkRst = CommonUtil.IsRegistMaxOver();
                        // Any result other than the in-range code is treated as a limit error: it
                        // is shown through an ErrResult built from that code, and no registration
                        // window opens.
                        if (sChkRst != FaceMatchingConst.REG_MAX_CHK_INRANGE)
                        {
                            CommonUtil.ShowErrorDialog(new ErrResult(sChkRst), System.Windows.Window.GetWindow(this));
                            return;
                        }

                        KnowWhoData kwData = e.Data;

                        // 登録画面
                        UCRegistFaceImage win = new UCRegistFaceImage();

                        //画面タイプ(0:KnowWho情報新規登録)
                        win.screenClass = (int)UCRegistFaceImage.SCREEN_TYPE.KNOWWHO_NEW_REGIST;

                        //表示画像
                        win.imgSrc = e.Image;
                        win.initializeWindow();

                        //顔位置情報のセット
                        win.evaluation = true;
                        win.Owner = System.Windows.Window.GetWindow(this);
                        win.right_x = kwData.right_eye_x_position;
                        win.right_y = kwData.right_eye_y_position;
                        win.left_x = kwData.left_eye_x_position;
                        win.left_y = kwData.left_eye_y_position;
                        win.upper_lip_x = kwData.center_upper_lip_x_position;
                        win.upper_lip_y = kwData.center_upper_lip_y_position;

                        // The face box is applied only when face_x is non-empty. The y, width and
                        // height are then parsed too, so a non-numeric value in any of them throws
                        // and the window is not shown.
                        if (!string.IsNullOrEmpty(kwData.face_x))
                        {
                            win.facePos_x = int.Parse(kwData.face_x);
                            win.facePos_y = int.Parse(kwData.face_y);
                            win.facePos_w = int.Parse(kwData.face_w);
                            win.facePos_h = int.Parse(kwData.face_h);
                        }

                        // 表示
                        win.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        ExceptionAfterProc.AfterProc(ex);
                    }
                });
                this.Dispatcher.Invoke(action);

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 追加登録ボタンクリック時のイベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">PersonImageEventArgs</param>
        private void vm_AddRegistEvent(object sender, KnowWhoSearchPageViewModel.PersonImageEventArgs e)
        {
            try
            {
                Action action = new Action(() =>
                {
                    try
                    {
                        if (e.Error != null)
                        {
                            //エラー表示
                            CommonUtil.ShowErrorDialog(e.Error, System.Windows.Window.GetWindow(this));
                            return;
                        }

                        // 登録画面
                        UCRegistFaceImage win = new UCRegistFaceImage();

                        //画面タイプ(3 情報追加)
                        win.screenClass = (int)UCRegistFaceImage.SCREEN_TYPE.INFORMATION_ADD;
                        // Information-add mode starts from an empty PersonData and lets the user
                        // pick from captured faces.
                        win.personData = new PersonData();

                        KnowWhoData kwData = e.Data;

                        //表示画像
                        win.imgSrc = e.Image;

                        //切り出し画像を選べるようにする
                        win.bFaceSelectList = true;

                        win.initializeWindow();

                        //顔登録最大数チェック
                        if (win.registFaces < UCRegistFaceImage.MAX_FACE_REGIST)
                        {
                            //顔位置情報のセット
                            win.Owner = System.Windows.Window.GetWindow(this);
                            win.right_x = kwData.right_eye_x_position;
                            win.right_y = kwData.right_eye_y_position;
                            win.left_x = kwData.left_eye_x_position;
                            win.left_y = kwData.left_eye_y_position;
                            win.upper_lip_x = kwData.center_upper_lip_x_position;
                            win.upper_lip_y = kwData.center_upper_lip_y_position;

                            if (!string.IsNullOrEmpty(kwData.face_x))
                            {
                                win.facePos_x = int.Parse(kwData.face_x);
                                win.facePos_y = int.Parse(kwData.face_y);
                                win.facePos_w = int.Parse(kwData.face_w);
                                win.facePos_h = int.Parse(kwData.face_h);
                            }

                            // 情報追加画面表示
                            win.ShowDialog();
                        }
                        else
                        {
                            // エラー表示
                            UCDialog dialog = new UCDialog();
                            dialog.AddMessage(Properties.Resources.STR_03_035, false);
                            dialog.AddMessage(Properties.Resources.STR_03_036, false);
                            dialog.SetBtnName(Properties.Resources.STR_03_037);
                            dialog.Owner = System.Windows.Window.GetWindow(this);
                            dialog.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionAfterProc.AfterProc(ex);
                    }
                });
                this.Dispatcher.Invoke(action);

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
		///  KnowWhoリスト画像通知
		/// </summary>
		/// <param name="img">画像</param>
		/// <param name="opeNo">オペレーションNo</param>
		/// <param name="url">画像リソース場所となるファイルパス/URL</param>
		/// <param name="data">座標</param>
		private void SetKnowWhoImage(BitmapImage img, int opeNo, string url, KnowWhoData data)
        {
            try
            {
                // Every image goes to the view model first, so the search below already sees the
                // new image.
                _objViewModel.SetKnowWhoImage(img, opeNo, url, data);

                //ぴったり一致画像をセットされた場合は、すぐ探すを実行
                if (opeNo == (int)KnowWhoSearchPageViewModel.ImageSetOpe.exactMatch)
                {
                    // Only the exact-match operation number triggers an immediate search; the
                    // other slots just fill the image.
                    Search();
                }

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// すぐ探すボタンクリック時の処理
        /// </summary>
        private void Search()
        {
            try
            {
                //人物検索ダイアログマネージャのインスタンス化＆コントローラのセット
                _objSrchDialogManager = new SearchDialogManager();

                _objSrchDialogManager.SetCancel(this);
                _objSrchDialogManager.SetProcess(this);

                //検索ダイアログを起動
                _objSrchDialogManager.ShowDialog();
                // The search has ended (the dialog is modal): the result actions are asked again whether they can run.
                _objViewModel.RaiseCanExecuteChanged();

                //スレッド間情報取得
                BetweenThreadVariable.CheckException();

                // After the dialog closes, an ErrResult left as the manager's data is shown as an
                // error. Any other data, including null, ends the search quietly.
                if (
                    _objSrchDialogManager.GetData() != null &&
                    _objSrchDialogManager.GetData().GetType() == typeof(ErrResult))
                {
                    //エラー表示
                    CommonUtil.ShowErrorDialog((ErrResult)_objSrchDialogManager.GetData(), null);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Wrapping means callers such as SearchButton_Click and PeopleSearch receive
                // FaceMatchingException, not the original exception type.
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
		/// 置き換え画像取得＆人物登録画面表示処理
		/// </summary>
		/// <param name="picNum">カメラNo</param>
		private void ExecPersonRegistForSelSnap(int picNum)
        {
            try
            {
                // For example, picNum 1 gives "SnapPeoplePic1.bmp" and the arguments "-g
                // SnapPeoplePic1.bmp". A picNum of 1 fills slot 1, and any other number fills slot
                // 2. The slot is set before DeleteSnapPic, which removes leftover files under that
                // name so the poll cannot pick up an old result.
                string snapPicFileName = "SnapPeoplePic" + picNum.ToString() + ".bmp";
                string parameters = "-g " + snapPicFileName;
                if (picNum == 1) _snapPicFileName1 = snapPicFileName;
                else _snapPicFileName2 = snapPicFileName;
                DeleteSnapPic(picNum);

                // 「顔画像切り出し機能」アプリパスの取得
                string sCallApplPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // PersonRegist.exe is expected in the same folder as the assembly that runs this
                // code.
                string sExePath = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(sCallApplPath), "PersonRegist.exe");

                //人物登録を起動
                if (CommonUtil.StartPersonRegist(sExePath, parameters))
                {
                    // Polling starts only after a successful launch. On failure, an error dialog
                    // is shown and the existing PersonRegist window is brought to the front.
                    timerCheckSnapPic.Start();
                }
                else
                {
                    UCDialog dialog = new UCDialog();
                    //メッセージ設定
                    string sMsg = Properties.Resources.STR_PERSON_REGISTRATION_ERR_EXECUTED;
                    string btnMsg = Properties.Resources.STR_01_045;
                    dialog.AddMessage(sMsg, false);
                    dialog.SetBtnName(btnMsg);
                    dialog.Owner = System.Windows.Window.GetWindow(this);
                    dialog.ExcIconVisibility(Visibility.Visible);
                    dialog.Topmost = true;
                    dialog.ShowDialog();

                    //人物登録自体を前面に
                    CommonUtil.ForeGroundPersonRegist(sExePath);
                }
                return;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// Pending snapshot file names for image slots 1 and 2. A non-empty name means the poll
        /// still waits for that capture; it is cleared once SetSnapPicCommon reports that the info
        /// file was found.
        /// </summary>
        private string _snapPicFileName1;
        private string _snapPicFileName2;
        private void timerCheckSnapPic_Tick(object sender, EventArgs e)
        {
            try
            {
                // Once both slots are empty the timer stops, so polling costs nothing between
                // captures.
                if (string.IsNullOrEmpty(_snapPicFileName1) && string.IsNullOrEmpty(_snapPicFileName2))
                {
                    timerCheckSnapPic.Stop();
                    return;
                }

                if (!string.IsNullOrEmpty(_snapPicFileName1))
                {
                    // The slot is cleared only after SetSnapPicCommon returns, so the
                    // DeleteSnapPic call inside it can still resolve the file name from the slot.
                    if (SetSnapPicCommon(_snapPicFileName1, 1))
                    {
                        _snapPicFileName1 = string.Empty;
                    }
                }
                if (!string.IsNullOrEmpty(_snapPicFileName2))
                {
                    if (SetSnapPicCommon(_snapPicFileName2, 2))
                    {
                        _snapPicFileName2 = string.Empty;
                    }
                }
            }
            catch
            {
                //シーケンスは継続するため、ここでは何も処理しない
            }
        }

        /// <summary>
        /// Returns true as soon as the ".info" file exists, whether or not its content is usable,
        /// so the caller stops waiting for that slot. A missing info file returns false and the
        /// next tick tries again.
        /// </summary>
        private bool SetSnapPicCommon(string fileName, int imgNum)
        {
            bool bRet = false;
            try
            {
                string tempFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName);
                string infoFilePath = tempFilePath + ".info";
                if (!System.IO.File.Exists(infoFilePath)) return bRet;

                //ファイルが存在する場合
                bRet = true;
                try
                {
                    string infoStr = System.IO.File.ReadAllText(infoFilePath);
                    string[] sepInfo = new string[] { "," };
                    // The info text is split on commas with empty entries dropped, and it must
                    // give exactly five fields with "OK" first. For example, "OK,10,20,100,120"
                    // yields a face box x=10, y=20, w=100, h=120. Anything else counts as a faulty
                    // file, and both files are deleted.
                    string[] infoArry = infoStr.Split(sepInfo, StringSplitOptions.RemoveEmptyEntries);
                    bool faultFile = false;
                    if (infoArry.Length == 5)
                    {
                        if (infoArry[0] != "OK") faultFile = true;
                    }
                    else
                    {
                        faultFile = true;
                    }

                    if (faultFile)
                    {
                        if (System.IO.File.Exists(tempFilePath))
                        {
                            try { System.IO.File.Delete(tempFilePath); }
                            catch { }
                        }
                        try { System.IO.File.Delete(infoFilePath); }
                        catch { }
                        return bRet;
                    }

                    try
                    {
                        BitmapImage bitmapImage = new BitmapImage();
                        try
                        {
                            System.IO.FileStream bmpFile = System.IO.File.OpenRead(tempFilePath);
                            bitmapImage.BeginInit();
                            // OnLoad reads the whole stream during EndInit, so closing the file
                            // afterwards does not lose the pixels. Freezing makes the bitmap
                            // usable from other threads.
                            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                            bitmapImage.StreamSource = bmpFile;
                            bitmapImage.EndInit();
                            if (bitmapImage.CanFreeze) bitmapImage.Freeze();
                            bmpFile.Close();
                        }
                        catch { }

                        // KnowWhoリストに画像を展開
                        KnowWhoData kwData = new KnowWhoData(infoArry[1], infoArry[2], infoArry[3], infoArry[4]);
                        // As in the list path, imgNum plus 4 is the operation number (slot 1 gives
                        // 5). The files are deleted afterwards, whether or not the image was set.
                        SetKnowWhoImage(bitmapImage, imgNum + 4, kwData);
                    }
                    catch { }

                    //ファイルを削除する（現状PersonRegist.exeでは削除できないので）
                    DeleteSnapPic(imgNum);
                }
                catch { }
            }
            catch { }

            return bRet;
        }

        /// <summary>
        /// Resolves the file name from the slot (1 picks slot 1, anything else slot 2), so the slot
        /// must still hold the name. The info file and the image are deleted separately, and a
        /// failure on one does not stop the other.
        /// </summary>
        private void DeleteSnapPic(int picNum)
        {
            string fileName = string.Empty;
            if (picNum == 1)
            {
                fileName = _snapPicFileName1;
            }
            else
            {
                fileName = _snapPicFileName2;
            }
            if (string.IsNullOrEmpty(fileName)) return;

            string tempFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName);
            string infoFilePath = tempFilePath + ".info";
            try
            {
                if (System.IO.File.Exists(infoFilePath))
                {
                    System.IO.File.Delete(infoFilePath);
                }
            }
            catch { }
            try
            {
                if (System.IO.File.Exists(tempFilePath))
                {
                    System.IO.File.Delete(tempFilePath);
                }
            }
            catch { }
        }
    }
}
