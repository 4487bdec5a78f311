/*
 * Runs a waiting-time statistics search and shows the result in the statistical report panel.
 * Initialize stores the workspace's Sdk, which is passed to the camera tree and later to the
 * panel. The search button opens a SearchDialogManager with this page as its process. ExecProcess
 * reads the selected cameras and FM unit through the page's Dispatcher, builds a JSON request from
 * the selected date and month, posts it to that unit, and hands the parsed reply to the panel. A
 * response header status of RES_NG comes back as a string, which the click handler turns into an
 * error dialog.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Genetec.Sdk;
using Genetec.Sdk.Workspace;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.Properties;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// 待ち時間レポートページクラスです。
    /// </summary>
    public partial class WaitingTimeReportPageView : UserControl, ISearchProcess
    {
        /// <summary>
        /// These delegate types match the signatures of the control methods that ExecProcess runs
        /// through Dispatcher.Invoke.
        /// </summary>
        private delegate ArrayList ArrayListDelegate();
        private delegate object ObjectDelegate();
        private delegate string StringDelegate();
        private delegate void VoidDelegate(object data, ArrayList cameraList, IEngine sdk);

        /// <summary>
        /// フォームを初期化します。
        /// </summary>
        public WaitingTimeReportPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Genetecの接続情報
        /// </summary>
        private IEngine Sdk { get; set; }

        /// <summary>
        /// Genetecサーバーに接続中のワークスペース
        /// </summary>
        private Genetec.Sdk.Workspace.Workspace Workspace { get; set; }

        /// <summary>
        /// フォームの初期化処理を行います。
        /// </summary>
        /// <param name="workspace">現在Genetecサーバに接続しているワークスペース</param>
        public void Initialize(Genetec.Sdk.Workspace.Workspace workspace)
        {
            try
            {
                // パラメータのnull チェック
                if (workspace == null)
                {
                    // This exception is caught below and rethrown wrapped in
                    // FaceMatchingException, like any other failure here.
                    throw new ArgumentNullException("workspace");
                }
                // ワークスペースの取得
                this.Workspace = workspace;
                // Genetec接続情報の取得
                this.Sdk = workspace.Sdk;

                //表情解析カメラツリー生成
                this.uCCameraTreeView1.Initialize(Sdk, UCCameraTreeView.MODE_WAIT_TIME);
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// 破棄処理を行います。
        /// </summary>
        public void Dispose()
        {
        }

        public object ExecProcess()
        {
            object returnObj;
            try
            {
                // Called before the Invoke and CheckException pairs below, each of which checks
                // BetweenThreadVariable right after a Dispatcher call.
                BetweenThreadVariable.Initialize();

                Dispatcher _thisDispatcher = this.Dispatcher;

                //選択カメラリスト取得
                ArrayList cmrArray = _thisDispatcher.Invoke(new ArrayListDelegate(this.uCCameraTreeView1.GetSelectedCameraData)) as ArrayList;
                BetweenThreadVariable.CheckException();

                //最後に選択されたカメラからFMUnit情報取得
                FMUnit tgtFMUnit = _thisDispatcher.Invoke(new ObjectDelegate(this.uCCameraTreeView1.GetSelectedFMUnit)) as FMUnit;
                BetweenThreadVariable.CheckException();

                //対象カメラリスト作成
                ArrayList tgtCmrArr = new ArrayList();
                // Each selected entry is cast to TreeInfo, and only its guid goes into the
                // request; a null list from the failed cast throws here.
                foreach (TreeInfo info in cmrArray)
                {
                    tgtCmrArr.Add(info.guid);
                }

                string selectDate = this.uCAgeSexCalControl.GetDate();
                // Keeps only the first ten characters of the selected date; a shorter string
                // throws ArgumentOutOfRangeException, which the catch below wraps.
                string date = selectDate.Substring(0, 10);
                int selectMonth = this.uCAgeSexCalControl.GetMonth();
                string month = Convert.ToString(selectMonth);

                //Json作成(待ち時間集計用)
                JsonUtil jut = new JsonUtil();
                String jsonstr = jut.CreateJsonForWaitTime(date, month, tgtCmrArr);

                // The request goes to the address and port of the FM unit taken from the last
                // selected camera, so a null unit throws here.
                String url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_TIME_STATISTICS, tgtFMUnit.IPAddr, tgtFMUnit.Port);

                // PostJson receives this header, and its XStatus is read once the post returns.
                InterfaceHeader header = new InterfaceHeader();
                returnObj = jut.JsonToDynamicData(jut.PostJson(url, jsonstr, header));
                // Only the first status value is compared; on RES_NG the string is returned
                // without updating the panel.
                if (FaceMatchingConst.RES_NG == header.XStatus[0])
                {
                    return FaceMatchingConst.RES_NG;
                }

                // The order of the arguments must match VoidDelegate: response data, camera list,
                // then Sdk.
                object[] args = new object[] { returnObj, cmrArray, Sdk };

                // The report kind, date and month are set before DispPanel is invoked, so the
                // panel draws with this search's conditions.
                this.uCStatisticalReportPanel.ReportKind = ChartParameter.MODE_WAITINGTIME;
                this.uCStatisticalReportPanel.SelectDate = selectDate;
                this.uCStatisticalReportPanel.SelectMonth = month;
                //プログレスバーに渡す情報に必要な情報をセットする
                _thisDispatcher.Invoke(new VoidDelegate(this.uCStatisticalReportPanel.DispPanel), args);
                BetweenThreadVariable.CheckException();

            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }

            // On success the parsed response object is returned, so the click handler's string
            // check does not match it.
            return returnObj;

        }

        public void ResultDisp(object data)
        {
        }

        public void CompleteProcess()
        {
        }

        /// <summary>
        /// 検索ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SearchDialogManager dialog = new SearchDialogManager();

                dialog.SetProcess(this);

                dialog.ShowDialog();

                BetweenThreadVariable.CheckException();

                // Only a string result is inspected, so a normal response object ends the handler
                // without a message.
                if (dialog.GetData() != null && dialog.GetData().GetType() == typeof(string))
                {
                    if ((string)dialog.GetData() == FaceMatchingConst.RES_NG)
                    {
                        // メッセージ表示
                        UCDialog errDialog = new UCDialog();
                        errDialog.AddMessage(Lorvolin.FaceMatching.Properties.Resources.STR_01_056, false);
                        errDialog.AddMessage(Lorvolin.FaceMatching.Properties.Resources.STR_01_057, false);
                        errDialog.SetBtnName(Lorvolin.FaceMatching.Properties.Resources.STR_01_045);
                        errDialog.ShowDialog();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                // Marks the routed click as handled so it does not bubble further after the error
                // has been processed.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 検索条件変更時の入力チェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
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
    }
}
