/*
 * Drives the age-and-gender statistics report panel. Initialize binds the workspace, shows the
 * license expiry on the version button, prepares the camera tree and starts a trial-check timer
 * that every instance shares. The search button checks the camera selection, sets chart defaults
 * on first use and hands this control to a SearchDialogManager as its ISearchProcess. ExecProcess
 * reads the tree and calendar through the Dispatcher, posts a statistics cross-search request to
 * the selected FM unit and passes the reply to the report panel. The shared FMUnitVersion setting
 * is overwritten during a search and restored afterwards.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Lorvolin.FaceMatching.Utilitys;
using Genetec.Sdk.Workspace;
using Genetec.Sdk;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.UserControls;
using System.Windows.Media;
using LIBFacePluginCmn;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// 解析パネルの統計情報レポート画面のパネル部分(UserControl)
    /// </summary>
    public partial class AgeReportPageView : ucDateTimeContain, ISearchProcess
    {
        /// <summary>
        /// Shows the connection-error dialog after a failed Initialize. The timer is reused, and
        /// its Tick handler is removed before it is added again, so repeated failures leave a
        /// single subscription.
        /// </summary>
        private DispatcherTimer _errDispTimer = new DispatcherTimer();
        /// <summary>
        /// Static, so one trial-check timer serves every instance of this view. Initialize creates
        /// and starts it only while it is still null, so later instances share the timer that is
        /// already running.
        /// </summary>
        static private TrialCheckTimer _TrialCheckTimer = null;

        #region Constructer
        /// <summary>
        /// Initializes a new instance of the AgeReportPageView class.
        /// </summary>
        public AgeReportPageView()
        {
            InitializeComponent();
        }
        #endregion

        #region Event
        public delegate void CalenderDateSelectEventHandler(object sender,
            SelectionChangedEventArgs e,
            string SelectDate);
        /// <summary>
        /// Raised by ReportCalendar_SelectedDatesChanged with the picked date already formatted as
        /// a yyyy/MM/dd string.
        /// </summary>
        public event CalenderDateSelectEventHandler CalenderDateSelect;

        public delegate void TodayButtonClickEventHandler(object sender,
            RoutedEventArgs e);
        /// <summary>
        /// Raised by TodayButton_Click, which only forwards the click; the subscribers decide what
        /// is shown.
        /// </summary>
        public event TodayButtonClickEventHandler TodayButtonClick;

        #endregion

        #region Property

        /// <summary>
        /// Sdk property
        /// </summary>
        private IEngine Sdk { get; set; }

        /// <summary>
        /// Workspace property for this view
        /// </summary>
        private Workspace Workspace { get; set; }
        /// <summary>
        /// Reset to null at the start of every search, just before the calendar blackout dates are
        /// cleared.
        /// </summary>
        public ArrayList CalendarDate { get; set; }

        /// <summary>
        /// Created on the first search that finds the report panel without a parent control; later
        /// searches keep the existing instance and its settings.
        /// </summary>
        public ChartParameter ParentChartParam { get; set; }

        #endregion

        #region Initialize
        /// <summary>
        ///  初期化
        /// </summary>
        public void Initialize(Workspace workspace)
        {
            try
            {
                // The null check runs inside the try, so a missing workspace also passes through
                // InitializeError and is rethrown wrapped in FaceMatchingException.
                if (workspace == null)
                {
                    throw new ArgumentNullException("workspace");
                }
                Workspace = workspace;
                Sdk = workspace.Sdk;

                //ライセンスチェック
                RegistKeyInfoMain keyInfo = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;

                //初期化共通処理
                Utilitys.InitialProcess.Initialize(Sdk);

                //Version情報を表示
                uCGetVersionButton1.SetLogo(CommonUtil.GetAsmSDK());

                // 商用時
                if (keyInfo.Category == 2)
                {
                    // Category 2 shows the expiry date with the expired flag off, and category 0
                    // shows it with the flag on. Any other category leaves the expiry display
                    // untouched here.
                    DateTime expDate = LIBFacePluginCmn.LicenseFlag.ExpiredDate;
                    SetDispLorvolinLogoExp(expDate, false, false);
                }
                // 評価版時
                else if (keyInfo.Category == 0)
                {
                    DateTime expDate = LIBFacePluginCmn.LicenseFlag.ExpiredDate;
                    //有効期限を表示
                    SetDispLorvolinLogoExp(expDate, true, false);
                }

                // The tree is put into statistics mode before the search button is enabled,
                // because both SearchButton_Click and ExecProcess read its selection.
                uCCameraTreeView1.Initialize(Sdk, UCCameraTreeView.MODE_STAT);
                // トライアルチェックタイマ起動
                if (keyInfo.Category != 1)
                {
                    // Category 1 never starts the timer. For other categories, the null check
                    // keeps a second view from creating another timer or restarting the shared
                    // one.
                    if (_TrialCheckTimer == null)
                    {
                        SetupTrialTimer();
                        _TrialCheckTimer.StartTimer();
                    }
                }
                SearchButton.IsEnabled = true;
                CommonUtil.setAgeReportPageViewControls(this);
            }
            catch (Exception ex)
            {
                // InitializeError reacts only to the server-connection message. The exception is
                // rethrown in every case, so the caller still sees the failure.
                InitializeError(ex);
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// Creates the shared timer and subscribes the elapsed handler exactly once. If the timer
        /// already exists, it is only stopped and not subscribed again.
        /// </summary>
        private void SetupTrialTimer()
        {
            if (_TrialCheckTimer == null)
            {
                _TrialCheckTimer = new TrialCheckTimer();
                _TrialCheckTimer.TrialCheckTimerElapsedEvent += new EventHandler<TrialCheckTimerEventArgs>(_TrialCheckTimer_TrialCheckTimerElapsedEvent);
            }
            else
            {
                _TrialCheckTimer.StopTimer();
            }
        }

        /// <summary>
        /// The timer is stopped while the license is checked and restarted only on the
        /// non-category-1 path. A category 1 license therefore ends the checks after one elapse,
        /// and an exception before the restart also leaves the timer stopped.
        /// </summary>
        void _TrialCheckTimer_TrialCheckTimerElapsedEvent(object sender, TrialCheckTimerEventArgs e)
        {
            try
            {
                if (_TrialCheckTimer != null) _TrialCheckTimer.StopTimer();


                // ライセンスを取得していない評価版の場合
                if (LicenceKeyManage.Instance.RegistKeyInfoMainRegisted.Category == 1)
                {
                    // Category 1 shows the current time as the date, with the licenced flag set,
                    // and then refreshes the registered controls.
                    DateTime expDate = System.DateTime.Now;
                    //有効期限を表示
                    SetDispLorvolinLogoExp(expDate, false, true);
                    CommonUtil.setAgeReportPageViewControls(this);
                }
                //ライセンスを取得している評価版の場合
                else
                {
                    //チェックタイマイベントを更新
                    bool flgTrialPeriod = LIBFacePluginCmn.LicenseFlag.UpdateTrialPeriod((int)(e.IntervalSec));

                    //トライアル期間切れ？
                    if (!flgTrialPeriod)
                    {
                        // Reached when UpdateTrialPeriod, given the timer interval cast to int
                        // seconds, returns false. The stored expiry date is then shown with the
                        // expired flag on.
                        DateTime expDate = LIBFacePluginCmn.LicenseFlag.ExpiredDate;
                        SetDispLorvolinLogoExp(expDate, true, false);
                        CommonUtil.setAgeReportPageViewControls(this);

                    }
                    // The timer restarts whether or not the period has ended, so checks continue
                    // after expiry.
                    if (_TrialCheckTimer != null) _TrialCheckTimer.StartTimer();
                }
                return;
            }
            catch
            {

            }
            finally
            {
            }
        }

        /// <summary>
        /// 有効期限表示
        /// </summary>
        /// <param name="expDate">有効期限</param>
        /// <param name="expired">期限切れ</param>
        public void SetDispLorvolinLogoExp(DateTime expDate, bool expired, bool licenced)
        {
            // Formats expDate with the pattern returned by GetDateFormat and forwards both flags
            // unchanged to the version button. A bad format or a failing button call is swallowed.
            try
            {
                // 時刻フォーマットを取得
                string format = GetDateFormat();
                // 時刻のフォーマットを変更
                string strDate = expDate.ToString(format);
                //有効期限を表示
                uCGetVersionButton1.SetDispLorvolinLogoExp(strDate, expired, licenced);
            }
            catch
            {
            }
        }

        #endregion

        #region  初期化失敗時の動作
        /// <summary>
        /// 初期化失敗時の動作を行う
        /// </summary>
        private void InitializeError(Exception ex)
        {
            try
            {
                // Only an exact match of this message disables searching and schedules the dialog.
                // Any other failure leaves the button state as it was.
                if (ex.Message.Equals("There is a connection NG server."))
                {
                    SearchButton.IsEnabled = false;
                    _errDispTimer.Tick -= new EventHandler(_errDispTimer_Tick);
                    _errDispTimer.Tick += new EventHandler(_errDispTimer_Tick);
                    // The 200 ms timer defers the modal dialog to a later dispatcher tick, so
                    // Initialize can rethrow without waiting for the user to close it.
                    _errDispTimer.Interval = TimeSpan.FromMilliseconds(200);
                    _errDispTimer.Start();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// エラーダイアログ表示処理
        /// </summary>
        private void _errDispTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer timer = (DispatcherTimer)sender;
                // Stopping the timer first makes the dialog appear once per Start, rather than on
                // every tick while it stays open.
                timer.Stop();

                UCDialog dialog = new UCDialog();
                string Message = Lorvolin.FaceMatching.Properties.Resources.STR_FACESERVER_CONNECTION_ERROR;  //"FaceMatching サーバに接続できませんでした。";
                string btnMessage = Lorvolin.FaceMatching.Properties.Resources.STR_01_045; // "OK"
                dialog.AddMessage(Message, false);
                dialog.SetBtnName(btnMessage);
                // The dialog is owned by the window that hosts this control and is kept topmost,
                // so it stays above that window.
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

        #region ISearchProcess メンバ

        public void Dispose()
        {
        }

        #region ExecProcess

        /// <summary>
        ///  ページビューにてデータ検索を行う
        /// </summary>
        public object ExecProcess()
        {
            object ret;
            //サーバのバージョンを保存
            var fmUnitVersion = CommonUtil.SettingNotifyItem.FMUnitVersion;
            // fmUnitVersion is read before the try block, so the finally block restores it on
            // success, on an NG return and when an exception is thrown.
            try
            {
                //スレッド間共通変数初期化
                BetweenThreadVariable.Initialize();

                // All control access below goes through this Dispatcher. CheckException runs after
                // each call, before that call's result is used.
                Dispatcher disp = this.Dispatcher;
                //カメラ選択情報を取得
                ArrayList cameraList = disp.Invoke(new ArrayListDelegate(uCCameraTreeView1.GetSelectedCameraData)) as ArrayList;
                BetweenThreadVariable.CheckException();
                //選択しているFMユニット情報を取得
                FMUnit fmUnit = disp.Invoke(new ObjectDelegate(uCCameraTreeView1.GetSelectedFMUnit)) as FMUnit;
                // fmUnit is not checked for null. If no unit is selected, or the result is not an
                // FMUnit, reading IPAddr throws and surfaces as FaceMatchingException.
                BetweenThreadVariable.CheckException();

                //Common共通のSettingNotifyItemを上書きしてしまうため,ここで値を取得する
                CommonUtil.SettingNotifyItem.FMUnitVersion = CommonUtil.GetServerVersion(fmUnit.IPAddr, fmUnit.Port);

                //選択カメラのID一覧を作成
                ArrayList cameraIDList = new ArrayList();
                // Each selected TreeInfo adds its guid to the request, in the order
                // GetSelectedCameraData returns them.
                foreach (TreeInfo info in cameraList)
                {
                    cameraIDList.Add(info.guid);
                }

                //1日単位の計算の場合
                string calendarSelectDate = uCAgeSexCalControl.GetDate();
                // Only the first ten characters of the calendar control's date string are sent. A
                // shorter string throws, and the exception is wrapped like any other.
                string selectDate = calendarSelectDate.Substring(0, 10);

                int selectMonth = uCAgeSexCalControl.GetMonth();
                // The month is sent as plain digits without padding, so 5 becomes "5".
                string month = Convert.ToString(selectMonth);

                //統計情報クロス検索(0G-A51)処理
                JsonUtil json = new JsonUtil();

                // The request body is built from the date, the month and the camera IDs, then
                // posted to the FM unit's cross-search URL. The header object receives the
                // response status that is checked next.
                string template = json.CreateJsonForWaitTime(selectDate, month, cameraIDList);
                string url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_STATISTICS_CROSS_SEARCH, fmUnit.IPAddr, fmUnit.Port);
                InterfaceHeader header = new InterfaceHeader();
                ret = json.JsonToDynamicData(json.PostJson(url, template, header));

                // NG応答の場合
                if (FaceMatchingConst.RES_NG == header.XStatus[0])
                {
                    // On an NG status, the FM unit label is still updated. An ErrResult carrying
                    // the unit's logical ID and the header is then returned in place of the data.
                    object[] args = { Lorvolin.FaceMatching.Properties.Resources.STR_01_075 + ":" + fmUnit.Name };
                    disp.Invoke(new VoidDelegateParaStr(SetMyFMUnitName), args);
                    return new ErrResult(fmUnit.LogicalId, header);
                }

                // The argument order must match VoidDelegate's (data, cameraList, sdk) signature,
                // because DispPanel is invoked through it.
                object[] pargs = { ret, cameraList, Sdk };

                // The panel receives the full calendar string, even though the request used only
                // its first ten characters.
                uCStatisticalReportPanel.ReportKind = ChartParameter.MODE_AGEANDGENDER;
                uCStatisticalReportPanel.SelectDate = calendarSelectDate;
                uCStatisticalReportPanel.SelectMonth = month;
                disp.Invoke(new VoidDelegate(uCStatisticalReportPanel.DispPanel), pargs);
                BetweenThreadVariable.CheckException();

                object[] margs = { Lorvolin.FaceMatching.Properties.Resources.STR_01_075 + ":" + fmUnit.Name };
                disp.Invoke(new VoidDelegateParaStr(SetMyFMUnitName), margs);
            }
            catch (Exception e)
            {
                // Every failure in the search is rethrown as FaceMatchingException, after the
                // finally block has restored the version.
                throw new FaceMatchingException(e);
            }
            finally
            {
                //共通のSettingNotifyItemを上書きしてしまっているため,上書きしていた場合は
                CommonUtil.SettingNotifyItem.FMUnitVersion = fmUnitVersion;
            }

            return ret;
        }
        /// <summary>
        /// These delegate types match the tree, panel and label methods that are called through
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void VoidDelegateParaStr(string mstr);

        ///// <summary> Get選択Camera FMUnit情報へのdelegateを行う </summary>
        private delegate ArrayList ArrayListDelegate();
        private delegate object ObjectDelegate();
        /// <summary> パネル表示へのdelegateを行う </summary>
        private delegate void VoidDelegate(object data, ArrayList cameraList, IEngine sdk);
        private delegate string StringDelegate();
        #endregion

        /// <summary>
        /// 検索結果表示を行う
        /// </summary>
        public void ResultDisp(Object data)
        {

        }

        #region 後処理
        /// <summary>
        /// 完了処理
        /// </summary>
        public void CompleteProcess()
        {
        }
        #endregion

        #endregion

        #region 検索条件セット,チェック

        /// <summary>
        /// 検索ボタンを押下
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // error becomes true only when at least one FM unit exists and the tree has a
                // selection. Despite the name, false means the check failed.
                bool error = false;
                // カメラリストなし、カメラ未選択時
                if (CommonUtil.GetFMUnits(this.Sdk).Count == 0)
                {
                    error = false;
                }
                else if (this.uCCameraTreeView1._tree.ctl.SelectedItems.Count == 0)
                {
                    error = false;
                }
                else
                {
                    // 背景を元の色にする
                    this.uCCameraTreeView1._tree.Background = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
                    this.uCCameraTreeView1.cameraView.Background = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
                    this.uCCameraTreeView1.enableFrame.Background = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
                    // 警告表示成分を非表示にする
                    uCCameraTreeView1.alertImg.Visibility = Visibility.Hidden;
                    error = true;
                }

                // On a failed check, the three tree areas turn dark red (150,0,0) and the alert
                // image is shown. A passing check resets them to gray (58,58,58) and hides the
                // image, so a corrected selection clears the warning.
                if (!error)
                {
                    // カメラが正しく操作されていないとき、フィールド部分を赤くする
                    this.uCCameraTreeView1._tree.Background = new SolidColorBrush(Color.FromArgb(255, 150, 0, 0));
                    this.uCCameraTreeView1.cameraView.Background = new SolidColorBrush(Color.FromArgb(255, 150, 0, 0));
                    this.uCCameraTreeView1.enableFrame.Background = new SolidColorBrush(Color.FromArgb(255, 150, 0, 0));
                    // 警告成分を表示
                    uCCameraTreeView1.alertImg.Visibility = Visibility.Visible;
                    return;
                }

                // ログ出力
                CommonUtil.Log("AgeReportPageView", CommonUtil.Level.Debug, "SearchButton_Click()");

                Dispatcher disp = this.Dispatcher;
                //カメラ選択情報を取得
                ArrayList cameraList = disp.Invoke(new ArrayListDelegate(uCCameraTreeView1.GetSelectedCameraData)) as ArrayList;

                //選択しているカメラのID情報を取得
                ArrayList idList = new ArrayList();
                foreach (TreeInfo info in cameraList)
                {
                    idList.Add(info.guid);
                }
                // A selection of nine or more cameras is refused with a message, so a single
                // search covers at most eight cameras.
                if (idList.Count >= 9)
                {
                    UCDialog Dialog = new UCDialog();
                    Dialog.AddMessage(Lorvolin.FaceMatching.Properties.Resources.STR_01_077, false);
                    Dialog.SetBtnName(Lorvolin.FaceMatching.Properties.Resources.STR_01_045);
                    Dialog.ShowDialog();
                    idList = null;
                    return;
                }
                idList = null;

                // 親コントロールを設定し、チャートパラメータを初期化する
                if (uCStatisticalReportPanel.parentControl == null)
                {
                    // The defaults are chart kind 2 with the stack, gender, man, women and unknown
                    // buttons all on, and ratio chart kind 0.
                    uCStatisticalReportPanel.parentControl = this;
                    this.ParentChartParam = new ChartParameter();

                    // 層別のチャートパラメータを初期化
                    this.ParentChartParam.ChartKind = 2;
                    this.ParentChartParam.StackButtonMode = true;
                    this.ParentChartParam.GenderButtonMode = true;
                    this.ParentChartParam.ManButtonMode = true;
                    this.ParentChartParam.WomenButtonMode = true;
                    this.ParentChartParam.UnknownButtonMode = true;
                    this.ParentChartParam.RatioChartKind = 0;
                }

                //カレンダー情報をクリアする。
                CalendarDate = null;
                // Calendar state is cleared before the search runs. Setting SelectedDate to null
                // does not raise CalenderDateSelect, because the selection handler ignores a null
                // date.
                reportCalendar.BlackoutDates.Clear();

                // 集計対象日を取得
                string targetDateTime = this.uCAgeSexCalControl.GetDate();

                // カレンダーコントロールを初期化する
                reportCalendar.SelectedDate = null;

                // ダイアログを作成し、表示する
                SearchDialogManager processDialog = new SearchDialogManager();
                // After ShowDialog returns, an ErrResult from GetData is shown in the error
                // dialog. Any other result needs no further handling here.
                processDialog.SetProcess(this);
                processDialog.ShowDialog();
                BetweenThreadVariable.CheckException();

                if (processDialog.GetData() != null &&
                    processDialog.GetData().GetType() == typeof(ErrResult))
                {
                    CommonUtil.ShowErrorDialog((ErrResult)processDialog.GetData(), null);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception goes to ExceptionAfterProc, and the click is marked as handled.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        #region Calendar SelectChange
        /// <summary>
        /// 選択状況が変更された時、召喚されます
        /// </summary>
        private void ReportCalendar_SelectedDatesChanged(object sender,
            SelectionChangedEventArgs e)
        {
            string SelectDate = null;
            if (reportCalendar.SelectedDate != null)
            {
                // Only a non-null selection is formatted and passed on to listeners.
                SelectDate = ((DateTime)reportCalendar.SelectedDate).ToString("yyyy/MM/dd");

                if (CalenderDateSelect != null)
                {
                    CalenderDateSelect(sender, e, SelectDate);
                }
                // フォーカスを強制的に他のオブジェクトに移す(カレンダー画面の通知を防止)
                this.CaptureMouse();
                this.ReleaseMouseCapture();
            }
        }
        #endregion

        #region Label Click
        /// <summary>
        /// 当月データの表示に戻るボタン   TODAY
        /// </summary>
        private void TodayButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TodayButtonClick != null)
                {
                    TodayButtonClick(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        #region 検索条件チェック
        /// <summary>
        /// 検索条件の値が正しいかチェックを行う
        /// </summary>
        private void SearchCondErrChk(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }
        #endregion

        private void SetMyFMUnitName(string FMName)
        {
            // Called from ExecProcess through the Dispatcher, with the STR_01_075 resource, a
            // colon and the unit name.
            lblFMName.Content = FMName;
        }

        public void SetTodayDateforTodayButton()
        {
            try
            {
                DateTime lclsNowDttm = DateTime.Now; // 現在日時を取得
            }
            catch (Exception ex)
            {
                Utilitys.ExceptionAfterProc.AfterProc(ex);
            }
        }
        /// <summary>
        /// 年齢性別カレンダー初期化
        /// </summary>
        public void InitCalendar()
        {
            // Delegates to the age-sex calendar control, whose date and month values feed
            // ExecProcess.
            uCAgeSexCalControl.InitCalendar();
        }

        #region ルート要素とスクロールバーの表示領域の調整
        /// <summary>
        /// ルート要素とスクロールバーの表示領域の調整を行います
        /// </summary>
        public void AdjustScrollViewer(Grid grid, ScrollViewer scv)
        {
            // First limits the grid to the control size minus one, so no scroll bar is forced. If
            // the grid is then at least as tall as the viewport, the width is reduced by the
            // vertical scroll bar width: 1000 minus 17 gives 983. If the viewport is then wider,
            // say 990, the grid widens to 989. Any failure is swallowed.
            try
            {
                // 一旦ルート要素の高さをWindowの高さ-1にして、スクロールバーを消す。
                grid.MaxWidth = this.ActualWidth - 1;
                grid.MaxHeight = this.ActualHeight - 1;
                // UpdateLayout refreshes ActualHeight and ViewportHeight under the new limits
                // before they are compared.
                this.UpdateLayout();

                // ルート要素がスクロールバー付きの表示領域を超えている場合
                // ルート要素がスクロールバー付きの表示領域内に収まってにように、幅を調整する
                if (grid.ActualHeight >= scv.ViewportHeight)
                {
                    grid.MaxWidth = this.ActualWidth - SystemParameters.VerticalScrollBarWidth;
                    scv.UpdateLayout();
                    if (scv.ViewportWidth > grid.ActualWidth)
                    {
                        grid.MaxWidth = scv.ViewportWidth - 1;
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
