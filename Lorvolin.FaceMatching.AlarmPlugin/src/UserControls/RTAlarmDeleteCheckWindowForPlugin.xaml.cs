/*
 * Asks for confirmation before deleting one alarm item and, when enabled, draws its face frame
 * scaled onto a canvas. Deletion runs on a background thread that finds the FM unit whose camera
 * list contains the alarm's camera and posts a JSON update to that unit. The shared settings
 * object `CommonUtil.SettingNotifyItem` holds the running flag, which prevents a second start and
 * blocks closing until the thread ends. When the thread finishes, it returns to the UI thread,
 * re-enables the buttons, closes the window and raises `AlarmDeleteCompletedEvent` with 0 or -1.
 * `Sdk` is read by the lookups on the thread, so it has to be assigned before a delete starts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using System.Threading;
using Lorvolin.FaceMatching.AlarmPlugin.Utilitys;
using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.AlarmPlugin.Properties;
using Genetec.Sdk.Workspace;

namespace Lorvolin.FaceMatching.AlarmPlugin.UserControls
{
    /// <summary>
    /// ALARM削除確認画面の処理を定義するコードビハインドクラスです。
    /// </summary>
    public partial class RTAlarmDeleteCheckWindowForPlugin : System.Windows.Window
    {
        /// <summary>
        /// Alarm削除通信用Thread
        /// </summary>
        private Thread _thdSending;

        /// <summary>
        /// 中止時の確認非表示設定値
        /// </summary>
        private bool _isBeforeWindowNoDisp;

        /// <summary>
        /// 中止時の全削除設定値
        /// </summary>
        private bool _isBeforeDeletePerfectry;

        /// <summary>
        /// Sdk設定値
        /// </summary>
        public IEngine Sdk { get; set; }

        /// <summary>
        /// Workspaceオブジェクトにアクセスするためのプロパティ
        /// </summary>
        public Workspace workspace { get; set; }

        /// <summary>
        /// Alarm削除completedイベント
        /// </summary>
        public event EventHandler<AlarmDeleteCompletedEventArgs> AlarmDeleteCompletedEvent = (a, b) => { };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="item">アラームアイコン情報を格納したインスタンス</param>
        public RTAlarmDeleteCheckWindowForPlugin(RTAlarmDataList item)
        {
            //　UIの初期化
            InitializeComponent();

            // 指定したアラームアイコンを割り当てる。
            this.DataContext = item;
            // The check grid works on the shared settings object rather than a copy, which is why
            // `Cancel_Click` puts back the values `ShowDialog` captured.
            this.grd_checkd.DataContext = CommonUtil.SettingNotifyItem;

            // The frame is computed once, here, from the canvas's `Width` and `Height` properties
            // rather than from its rendered size.
            DispFaceRect(item);
        }

        /// <summary>
        /// 顔枠ガッタを表示します。
        /// </summary>
        /// <param name="item"></param>
        private void DispFaceRect(RTAlarmDataList item)
        {
            try
            {
                // When face frames are turned off in the settings, the frame is simply hidden.
                if (CommonUtil.SettingNotifyItem.IsDispFaceFrameOnAlarm == true)
                {
                    //顔枠情報がnullの場合は処理を行わない
                    if (string.IsNullOrEmpty(item.matching_face_x)
                        || string.IsNullOrEmpty(item.matching_face_y)
                        || string.IsNullOrEmpty(item.matching_face_w)
                        || string.IsNullOrEmpty(item.matching_face_h)
                        || item.matchingFace == null
                        || FaceRectCanvas.Width <= 0
                        || FaceRectCanvas.Height <= 0
                        || item.matching_face_org_size_w <= 0
                        || item.matching_face_org_size_h <= 0)
                    {
                        // Any missing coordinate, missing matched image or non-positive size hides
                        // the frame. Checking both original sizes for a positive value also keeps
                        // the ratio divisions below from dividing by zero.
                        this.FaceRect.Visibility = Visibility.Hidden;
                        return;
                    }

                    //比率計算
                    double wRatio = FaceRectCanvas.Width / item.matching_face_org_size_w;
                    // Each ratio maps original-image pixels to canvas units, for example a 320x240
                    // canvas over a 1280x960 image gives 0.25 for both.
                    double hRatio = FaceRectCanvas.Height / item.matching_face_org_size_h;

                    //顔枠設定
                    int x = (int)(CommonUtil.GetInt(item.matching_face_x, 0) * wRatio);
                    // Coordinates are parsed with 0 as the fallback and truncated by the `int`
                    // cast; continuing the example, x=400 and w=200 become x=100 and w=50.
                    int y = (int)(CommonUtil.GetInt(item.matching_face_y, 0) * hRatio);
                    int w = (int)(CommonUtil.GetInt(item.matching_face_w, 0) * wRatio);
                    int h = (int)(CommonUtil.GetInt(item.matching_face_h, 0) * hRatio);

                    //顔枠表示チェック
                    if (w <= 0 || h <= 0)
                    {
                        //顔枠非表示
                        this.FaceRect.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // This clips the frame to the canvas's right edge, for example canvas
                        // width 320, x=300 and w=50 gives w=20.
                        if (x + w > FaceRectCanvas.Width)
                        {
                            w = ((int)FaceRectCanvas.Width) - x;
                        }
                        // The frame is clipped to the bottom edge in the same way as the width.
                        if (y + h > FaceRectCanvas.Height)
                        {
                            h = ((int)FaceRectCanvas.Height) - y;
                        }

                        //顔枠表示
                        Canvas.SetLeft(this.FaceRect, x);
                        Canvas.SetTop(this.FaceRect, y);
                        this.FaceRect.Width = w;
                        this.FaceRect.Height = h;
                        this.FaceRect.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    this.FaceRect.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
                // Any exception while computing the frame only hides it, so the window still
                // opens.
                this.FaceRect.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// ShowDialog関数実行時の動作の定義です
        /// </summary>
        new public void ShowDialog()
        {
            //確認画面非表示設定なら削除THRを実行して終了
            if (CommonUtil.SettingNotifyItem.IsAlarmDeleteCheckWindowNoDisp == true)
            {
                // With the confirmation suppressed, deletion starts without the window ever being
                // shown. The thread's completion step still calls `Close` and raises the event.
                SendAlarmDeleteThreadStart();
                return;
            }

            //エリア利用ONの場合カテゴリ、カメラ名を表示しない
            _isBeforeDeletePerfectry = CommonUtil.SettingNotifyItem.IsAlarmDeletePerfectry;
            // Both settings are captured before the dialog opens so that `Cancel_Click` can undo
            // any change made through the bound checks.
            _isBeforeWindowNoDisp = CommonUtil.SettingNotifyItem.IsAlarmDeleteCheckWindowNoDisp;
            // In area mode the category and camera-name rows are collapsed and only timestamp and
            // place are shown; otherwise all rows are visible.
            if (CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()))
            {
                // 「カテゴリ、抽出パラメータ」を表示しない。
                CategoryHeader.Visibility = Visibility.Collapsed;
                CategoryValue.Visibility = Visibility.Collapsed;

                // 「発生日時、場所」を表示する。
                TimestampHeader.Visibility = Visibility.Visible;
                TimestampValue.Visibility = Visibility.Visible;
                PlaceHeader.Visibility = Visibility.Visible;
                PlaceValue.Visibility = Visibility.Visible;

                //「カメラ名」を非表示にする
                NameHeader.Visibility = Visibility.Collapsed;
                NameValue.Visibility = Visibility.Collapsed;
            }
            else
            {
                // 「カテゴリ、抽出パラメータ、発生日時、場所、カメラ名」を表示する。
                CategoryHeader.Visibility = Visibility.Visible;
                CategoryValue.Visibility = Visibility.Visible;
                TimestampHeader.Visibility = Visibility.Visible;
                TimestampValue.Visibility = Visibility.Visible;
                PlaceHeader.Visibility = Visibility.Visible;
                PlaceValue.Visibility = Visibility.Visible;
                NameHeader.Visibility = Visibility.Visible;
                NameValue.Visibility = Visibility.Visible;
            }

            // The base call blocks until the window closes. Because this method is declared with
            // `new`, it only runs when called through this type.
            base.ShowDialog();
        }

        /// <summary>
        /// [削除]ボタンクリック時のイベントハンドラです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Deletion starts first. Settings are then written to the plugin file only when the
            // "don't show confirmation" option was just switched on; other changes to the checks
            // are not saved here.
            try
            {
                //Alarm削除開始
                SendAlarmDeleteThreadStart();

                //確認表示設定値が変更された場合
                if (_isBeforeWindowNoDisp != CommonUtil.SettingNotifyItem.IsAlarmDeleteCheckWindowNoDisp
                    && CommonUtil.SettingNotifyItem.IsAlarmDeleteCheckWindowNoDisp == true)
                {
                    //Alarmプラグイン設定ファイルの更新
                    AlarmPluginSettings.Data.AlarmDeleteCheckWindowNoDisp = CommonUtil.SettingNotifyItem.IsAlarmDeleteCheckWindowNoDisp ? 1 : 0;
                    AlarmPluginSettings.Data.AlarmDeletePerfectry = CommonUtil.SettingNotifyItem.IsAlarmDeletePerfectry ? 1 : 0;
                    AlarmPluginSettings.SaveSetting();
                }
            }
            catch (Exception ex)
            {
                // Errors go to `ExceptionAfterProc`, and the routed event is marked handled.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// [中止]ボタンクリック時のイベントハンドラです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //中止時に確認非表示値を変更している場合は戻す
                CommonUtil.SettingNotifyItem.IsAlarmDeletePerfectry = this._isBeforeDeletePerfectry;
                // Both settings are restored before closing, so anything the user changed through
                // the checks is discarded.
                CommonUtil.SettingNotifyItem.IsAlarmDeleteCheckWindowNoDisp = this._isBeforeWindowNoDisp;

                //小ウィンドウを閉じる。
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }


        #region ***** 通信処理（Alarm削除） *****

        /// <summary>
        /// 小ウィンドウを閉じるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // While the shared running flag is set, closing is cancelled. `SendAlarmDelete`
                // clears the flag before it calls `Close`, so its own close goes through.
                if (CommonUtil.SettingNotifyItem.IsFaceAlmDeleteTheadRunning == true)
                {
                    //削除完了まで処理を継続
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// Alarm削除開始処理
        /// </summary>
        private void SendAlarmDeleteThreadStart()
        {
            // If a delete is already running, which the flag records across all users of the
            // shared settings object, this call does nothing. Both buttons are disabled so the
            // window cannot be cancelled or resubmitted mid-request.
            if (CommonUtil.SettingNotifyItem.IsFaceAlmDeleteTheadRunning == false)
            {
                this.btn_Cancel.IsEnabled = false;
                this.btn_Delete.IsEnabled = false;

                //Alarm削除設定
                CommonUtil.SettingNotifyItem.IsFaceAlmDeleteTheadRunning = true;

                //削除用通信THR起動
                _thdSending = new Thread(SendAlarmDelete);
                _thdSending.IsBackground = true;
                // The item and the full-delete choice are passed as a two-element array. The
                // choice is therefore fixed at the moment the thread starts.
                _thdSending.Start(new object[] { this.DataContext, CommonUtil.SettingNotifyItem.IsAlarmDeletePerfectry });
            }
        }

        /// <summary>
        /// Alarm削除処理
        /// </summary>
        /// <param name="prm"></param>
        private void SendAlarmDelete(object prm)
        {
            string errmsg = string.Empty;

            // The array is unpacked in the same order it was built in
            // `SendAlarmDeleteThreadStart`.
            RTAlarmDataList item = (RTAlarmDataList)((object[])prm)[0];
            bool isDeletePerfectry = (bool)((object[])prm)[1];

            try
            {
                //アラームアイコンのメモリカメラを検索
                Entity cameraEntity = GenetecSdkUtil.GetCameraEntity(Sdk, item.guid);

                //FMサーバ検索
                List<FMUnit> listFmUnit = CommonUtil.GetFMUnits(Sdk);
                // The first FM unit whose camera list holds a camera with the same GUID as the
                // alarm's camera is selected, and both loops stop once it is found.
                FMUnit selectFmUnit = null;

                //アラームアイコンのメモリカメラと登録カメラをマッチング
                foreach (FMUnit fmUnit in listFmUnit)
                {
                    //FMUnitの対象カメラパック取得
                    foreach (Entity infoCameraEntity in CommonUtil.GetCameraInfoList(Sdk, fmUnit))
                    {
                        // Cameras are compared by their GUID strings.
                        if (infoCameraEntity.Guid.ToString() == cameraEntity.Guid.ToString())
                        {
                            selectFmUnit = fmUnit;
                            break;
                        }
                    }

                    if (selectFmUnit != null)
                    {
                        break;
                    }
                }

                // If no unit matches, no request is sent and `errmsg` stays empty, so the
                // completion event reports 0.
                if (selectFmUnit != null)
                {
                    //Json変換クラスインスタンス作成
                    JsonUtil jsonUtil = new JsonUtil();

                    //RTAlram削除Jsoｎ作成
                    string jsonRTAlarmDelete = jsonUtil.CreateJsonForRTAlarmUpdate(item.img_matching_id, item.server_id, "1", isDeletePerfectry);

                    //RTAlarm削除通信
                    InterfaceHeader header = new InterfaceHeader();
                    // `header` is passed into `PostJson` and its status fields are read right
                    // after the call.
                    jsonUtil.PostJson(CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_UPDATE_RT_ALARM_HISTORY, selectFmUnit.IPAddr, selectFmUnit.Port), jsonRTAlarmDelete, header);
                    // Only the first `XStatus` entry is compared with `RES_OK`.
                    if (FaceMatchingConst.RES_OK != header.XStatus[0])
                    {
                        // The dialog is a UI element, so it is built inside an action that runs on
                        // the window's dispatcher. `errmsg` is captured by that closure, and
                        // because `Invoke` is synchronous, the message is already set when the
                        // `finally` block reads it.
                        Action errorAction = () =>
                        {
                            if (header.XErrorCode == null)
                            {
                                errmsg = Properties.Resources.STR_01_056;
                            }
                            else
                            {
                                // The message includes the first status value and the first error
                                // code returned by the server.
                                errmsg = string.Format(Properties.Resources.STR_05_076, header.XStatus[0], header.XErrorCode[0]);
                            }

                            UCDialog dialog = new UCDialog();
                            dialog.AddMessage(errmsg, false);
                            dialog.SetBtnName(Properties.Resources.STR_01_045);
                            dialog.ShowDialog();

                        };

                        //エラーダイアログ表示
                        this.Dispatcher.Invoke(errorAction);
                    }
                }
            }
            catch (Exception ex)
            {
                // Setting `errmsg` here makes the completion event report -1 for exceptions too.
                errmsg = Properties.Resources.STR_01_056;
                ExceptionAfterProc.AfterProc(ex);
            }
            finally
            {
                // The flag is cleared before the close below. Otherwise `Window_Closing` would
                // cancel it.
                CommonUtil.SettingNotifyItem.IsFaceAlmDeleteTheadRunning = false;

                // The buttons are re-enabled, the window is closed and the event is raised, all on
                // the UI thread.
                Action action = () =>
                {
                    this.btn_Cancel.IsEnabled = true;
                    this.btn_Delete.IsEnabled = true;

                    this.Close();
                    try
                    {
                        int result = 0;

                        // A non-empty error message means the server rejected the delete or an
                        // exception was caught above, so the result is -1.
                        if (!string.IsNullOrEmpty(errmsg))
                        {
                            result = -1;
                        }
                        // The event is raised after `Close`. Any exception thrown by a subscriber
                        // is swallowed by the empty catch.
                        AlarmDeleteCompletedEvent(this, new AlarmDeleteCompletedEventArgs(result, item.img_matching_id, item.server_id));
                    }
                    catch
                    {
                        ;
                    }
                };
                //閉じるボタン押下可能に戻す
                this.Dispatcher.Invoke(action);
            }
        }
        #endregion
    }


    /// <summary>
    /// Alarm削除結果
    /// </summary>
    public class AlarmDeleteCompletedEventArgs
    {
        /// <summary>
        /// 成否結果
        /// </summary>
        public int result { get; set; }

        /// <summary>
        /// img_matching_id
        /// </summary>
        public String img_matching_id { get; set; }

        /// <summary>
        /// server_id
        /// </summary>
        public String server_id { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AlarmDeleteCompletedEventArgs(int r, String img_m_id, String svid)
        {
            // The constructor only copies its three arguments into the matching properties.
            result = r;
            img_matching_id = img_m_id;
            server_id = svid;
        }
    }
}
