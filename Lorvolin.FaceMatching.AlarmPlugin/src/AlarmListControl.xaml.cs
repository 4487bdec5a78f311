/*
 * Shows a WPF list of up to 100 face-matching alarms. A reload starts when a custom SDK event
 * arrives, or once at start-up if the GetLatestAlarm setting is 1. A BackgroundWorker then asks
 * each FMUnit that has cameras for alarms newer than the newest one already held, merges them into
 * guidArray, filters and sorts them, and the completion handler rebuilds one panel row per alarm.
 * Initialize must run first, since it stores the SDK, subscribes to its events and wires the
 * worker handlers. guidArray carries state between runs: DispData reads it to pick the search
 * start time and replaces it, and DispUpdate reads it to build rows.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Genetec.Sdk;
using Genetec.Sdk.Maps;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Workspace;

using Lorvolin.FaceMatching.AlarmPlugin.Utilitys;
using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.AlarmPlugin.UserControls;
using System.ComponentModel;



using System.Security.Cryptography;
using System.Resources;
using System.Windows.Threading;


using System.Windows.Documents;



namespace Lorvolin.FaceMatching.AlarmPlugin
{
    /// <summary>
    /// alarmListControl Control
    /// </summary>
    public partial class AlarmListControl : UserControl, IWorkspaceMap
    {

        #region グローバルの宣言
        /// <summary>
        /// Only events whose EventType text equals this value trigger a reload in OnEventReceived;
        /// every other event type is ignored.
        /// </summary>
        private const string CUSTOM_EVENT = "CustomEvent";

        /// <summary>
        /// Holds the mouse position from the last preview mouse down and is reset to null on mouse
        /// up, so it is null while no button is held over the control.
        /// </summary>
        private Point? m_ptMouseDown;

        /// <summary>
        /// Set from the workspace in Initialize and null until then; SubscribeSdk and
        /// UnsubscribeSdk do nothing while it is null.
        /// </summary>
        private IEngine Sdk { get; set; }

        private Genetec.Sdk.Workspace.Workspace Workspace { get; set; }

        //曖昧検索で取得した質問を画像取得順に前から取得するオブジェクト
        private dynamic[] guidArray = new dynamic[0];

        /// <summary>
        /// One worker serves every reload. DispDataEx starts it only when IsBusy is false, so two
        /// alarm fetches never run at the same time.
        /// </summary>
        private BackgroundWorker bw = new BackgroundWorker();

        bool errDialogflg = false;
        #endregion


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AlarmListControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="workspace"></param>
        //画面表示時に呼ばれるメソッド
        public void Initialize( Genetec.Sdk.Workspace.Workspace workspace )
        {
            // Any failure during set-up, including the null-workspace case below, goes to
            // ExceptionAfterProc and is not passed on to the caller.
            try
            {
                CommonUtil.Log( "AlarmPlugin", CommonUtil.Level.Debug, "Initialize start" );

                if ( workspace == null )
                {
                    CommonUtil.Log( "AlarmPlugin", CommonUtil.Level.Debug, "Initialize failed(no workspace)" );
                    // The throw lands in the catch below, so with a null workspace nothing is
                    // subscribed, wired or fetched.
                    throw new ArgumentNullException( "workspace" );
                }

                Workspace = workspace;
                Sdk = workspace.Sdk;
                // The SDK reference must be stored before subscribing, because SubscribeSdk does
                // nothing while Sdk is null.
                SubscribeSdk();

                // Clears any rows from an earlier session before the first fetch fills the list
                // again.
                viewData.ItemsSource = null;


                //オーバーライド実装
                Lorvolin.FaceMatching.Utilitys.InitialProcess.Initialize( Sdk );
                // 005's per-unit camera list keeps to the cameras the camera tree shows
                Lorvolin.FaceMatching.UserControls.UCCameraTreeView.SetDisplayItem( Sdk );

                CommonUtil.Log( "AlarmPlugin", CommonUtil.Level.Debug, "Initialize SDK OK" );

                bw.WorkerSupportsCancellation = true;
                bw.WorkerReportsProgress = true;

                // Handlers are removed before they are added, so a second Initialize call does not
                // attach them twice. Removing a handler that is not attached does nothing, and
                // delegates compare equal by target and method, so these new instances match the
                // ones attached earlier.
                this.Unloaded -= new RoutedEventHandler( ap_Unloaded );
                bw.DoWork -= new DoWorkEventHandler( bw_DoWork );
                bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler( bw_RunWorkerCompleted );

                this.Unloaded += new RoutedEventHandler( ap_Unloaded );         //UserControl終了時に呼ばれるイベントにセット
                bw.DoWork += new DoWorkEventHandler( bw_DoWork );       //読み込みするメソッドにセット
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler( bw_RunWorkerCompleted );     //描画メソッドにセット

                // 直近のアラーム取得設定（"GetLatestAlarm")が取得 = "1" ：設定値有効
                int iGetLatestAlarm = CommonUtil.GetAsInt( "GetLatestAlarm" );

                //直近のアラーム取得設定＝有効である場合には、起動時に前100件のアラームを表示
                if ( iGetLatestAlarm == 1 )
                {
                    // Loads the most recent alarms at start-up instead of waiting for the first
                    // custom event; with any other setting value the list stays empty until an
                    // event arrives.
                    DispDataEx();
                }
            }
            catch ( Exception exp )
            {
                ExceptionAfterProc.AfterProc( exp );
            }
        }

        /// <summary>
        /// カスタムイベント受信設定
        /// </summary>
        private void SubscribeSdk()
        {
            if ( Sdk != null )
            {
                // OnEventReceived runs on whatever thread the SDK raises the event on; it only
                // starts the worker and touches no UI elements itself.
                Sdk.EventReceived += new EventHandler<EventReceivedEventArgs>( OnEventReceived );
            }
        }

        /// <summary>
        /// カスタムイベント受信解除
        /// </summary>
        private void UnsubscribeSdk()
        {
            if ( Sdk != null )
            {
                // Detaches the handler that SubscribeSdk attached. It is called from the Unloaded
                // handler, so an unloaded control no longer reloads on SDK events.
                Sdk.EventReceived -= new EventHandler<EventReceivedEventArgs>( OnEventReceived );
            }
        }

        /// <summary>
        /// カスタムイベント受信
        /// </summary>
        /// <param name="sender">
        /// イベント通知受領オブジェクト
        /// </param>
        /// <param name="e">
        /// 通知データ
        /// </param>
        private void OnEventReceived( object sender, EventReceivedEventArgs e )
        {
            try
            {
                // The event type is compared as text, so only an enum value whose name is exactly
                // CustomEvent passes the check below.
                string eventType = e.EventType.ToString();

                if ( !CUSTOM_EVENT.Equals( eventType ) )
                {
                    return;
                }

                // アラーム一覧取得処理呼出
                DispDataEx();
            }
            catch ( Exception exp )
            {
                ExceptionAfterProc.AfterProc( exp );
            }
        }

        /// <summary>
        /// アラーム一覧取得処理
        /// </summary>
        private void DispDataEx()
        {
            // If a fetch is already running, this call does nothing. An event that arrives
            // mid-fetch is not queued, so the alarms it signals appear only after the next event's
            // fetch.
            CommonUtil.Log( "AlarmPlugin", CommonUtil.Level.Debug, "DispDataEx IsBusy: " + bw.IsBusy );

            // アラーム一覧取得処理が動作していない場合
            if ( !bw.IsBusy )
            {
                // アラーム一覧取得処理を実行
                bw.RunWorkerAsync();
            }
        }

        //＊＊＊2012/2/7
        //　background workerからというか、他スレッドからのDispatcherアクセスが禁止されているようなので
        //　バックグランドでデータ取得するところだけ保持。取ったデータをもとにUI操作するところは UIスレッドで。

        /// <summary>
        /// バックグラウンドでアラーム一覧を取得する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bw_DoWork( object sender, DoWorkEventArgs e )
        {
            // Runs on a worker thread and only gathers data into guidArray. Any exception it
            // throws is caught by BackgroundWorker and handed to bw_RunWorkerCompleted as e.Error.
            DispData();
        }

        /// <summary>
        /// アラーム一覧取得完了時に画面を更新する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bw_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
        {
            // A cancelled or failed run leaves the rows already on screen untouched; only a
            // successful run rebuilds them from guidArray.
            if ( e.Cancelled )
            {
                CommonUtil.Log( "AlarmPlugin", CommonUtil.Level.Debug, "dispData cancelled" );
                return;
            }

            // Errors here come from DispData, wrapped in FaceMatchingException; only the message
            // is logged.
            if ( e.Error != null )
            {
                CommonUtil.Log( "AlarmPlugin", CommonUtil.Level.Error, "getAlarmListDate err: " + e.Error.Message );
                return;
            }

            // DispUpdate creates WPF elements and assigns viewData.ItemsSource, so it runs in this
            // completion handler and not in bw_DoWork.
            DispUpdate();
        }

        //データ取得
        private void DispData()
        {
            try
            {
                JsonUtil jsonUtil = new JsonUtil();

                //alarmID変数
                string outAlarmId = null;
                // 端末最終アクセス日時初期化
                string outlastModifiedStr = null;
                string Result = FaceMatchingConst.RES_OK;

                // [ディスク]を取得する。
                List<FMUnit> fmList = CommonUtil.GetFMUnits( Sdk );

                // [カメラ]を取得する。
                List<Entity> cameraList = CommonUtil.GetCameraInfoList( Sdk, fmList );

                //カメラリストのGUIDと名称を記憶しておく
                Hashtable guidDic = new Hashtable();
                // The camera Guid strings collected here form the filter set: after the searches,
                // alarms whose guid is not a key in this table are dropped.
                foreach ( Entity camera in cameraList )
                {
                    // Hashtable.Add throws on a repeated key, so a camera listed twice ends the
                    // whole fetch through the catch below.
                    guidDic.Add( camera.Guid.ToString(), camera.Name );
                }

                List<Object> jsonRetList01 = new List<Object>();

                // One alarm search is posted for each FMUnit that has at least one camera; a unit
                // with an empty camera list gets no request.
                for ( int i = 0; i < fmList.Count; i++ )
                {
                    FMUnit dr = fmList[ i ];

                    ArrayList cameraListArr = null;
                    // Collects the Guid strings of this unit's cameras, which are passed to
                    // CreateJsonForRTAlarm as the request's camera list.
                    cameraListArr = new ArrayList( new string[] { } );

                    List<Entity> fmCameraList = CommonUtil.GetCameraInfoList( Sdk, dr );

                    if ( fmCameraList.Count != 0 )
                    {
                        foreach ( Entity camera in fmCameraList )
                        {
                            cameraListArr.Add( camera.Guid.ToString() );
                        }

                        //最終アラームIDを降順で並び変え1つ１つCrossSearchを実行する
                        string eventTimeStamp = string.Empty;

                        // guidArray is kept sorted newest first, so element 0 holds the latest
                        // alarm already held and its timestamp becomes the search start. An empty
                        // array or an empty timestamp leaves the start as an empty string.
                        if ( guidArray.Length > 0 && !string.IsNullOrEmpty( guidArray[ 0 ][ "event_timestamp" ] ) )
                        {
                            eventTimeStamp = guidArray[ 0 ][ "event_timestamp" ];
                            DateTime eventDateTime = DateTime.Parse( eventTimeStamp );
                            // Adding one second moves the start past the newest held alarm; for
                            // example, a held timestamp ending 10:15:30 makes the request start at
                            // 10:15:31.
                            eventDateTime = eventDateTime.AddSeconds( 1.0 );  //Add one second
                            // The start time is parsed and reformatted as it is, with no
                            // conversion between UTC and local time.
                            eventTimeStamp = eventDateTime.ToString( "yyyy/MM/dd HH:mm:ss" );
                        }

                        // The first argument is the literal "1", and outAlarmId and
                        // outlastModifiedStr are both still null, so requests differ only in start
                        // time and camera list.
                        string jsonString = jsonUtil.CreateJsonForRTAlarm( "1", eventTimeStamp, null, null, outAlarmId, outlastModifiedStr, cameraListArr );
                        // The URL uses this unit's own address and port, so each FMUnit is queried
                        // separately.
                        string searchURL = CommonUtil.GetInterfaceUrl( ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH, dr.IPAddr, dr.Port );
                        InterfaceHeader objInterfaceHeader = new InterfaceHeader();

                        // IF SYS131
                        jsonRetList01.Add( jsonUtil.JsonToDynamicData( jsonUtil.PostJsonFaceSearch( searchURL, jsonString, objInterfaceHeader, null ) ) );

                        // 戻り値異常の場合
                        if ( objInterfaceHeader.XStatus == null )
                        {
                            Result = FaceMatchingConst.RES_NG;
                        }
                        else if ( objInterfaceHeader.XStatus[ 0 ] == FaceMatchingConst.RES_NG )
                        {
                            Result = FaceMatchingConst.RES_NG;
                        }
                    }

                }

                // alarmDic refers to the same Hashtable as guidDic, keyed by camera Guid string.
                Hashtable alarmDic = guidDic;


                //2014/06/03 一覧の時間は類似度を算定した時間ではなく、撮影時に戻す
                object[] objJsonRetList = new object[] { };
                // A unit whose response converted to null adds nothing; otherwise its sect_result
                // array is appended to the combined result.
                foreach ( dynamic objJson in jsonRetList01 )
                {
                    if ( objJson != null )
                    {
                        Object[] subJson = ( ( Object[] )objJson.sect_result ).ToArray();

                        if ( subJson != null && subJson.Length > 0 )
                        {
                            // Concat builds a new array each time, so results from all units end
                            // up in one flat array in unit order.
                            objJsonRetList = objJsonRetList.Concat( subJson ).ToArray();
                        }
                    }
                }

                // Alarms already held come first and new results follow. The list is sorted again
                // below, so this order does not decide the final order.
                List<object> list = new List<object>( guidArray.Length + objJsonRetList.Length );
                list.AddRange( guidArray );
                list.AddRange( objJsonRetList );
                guidArray = list.ToArray();

                // Keeps only alarms from cameras collected above, sorts them newest first by
                // converted event time and keeps at most 100; for example, 95 held alarms plus 10
                // new ones leave the 100 newest. The start-time lookup at the top of the next run
                // depends on this newest-first order.
                guidArray = guidArray.Where( ( e ) => alarmDic.ContainsKey( e.guid ) ).OrderByDescending( ( e => DateTimeUtil.ConvUTCToLocalDateTime( e.event_timestamp ) ) ).Take( 100 ).ToArray();

                return;
            }
            catch ( Exception ex )
            {
                // Wrapping the error means BackgroundWorker reports a FaceMatchingException to
                // bw_RunWorkerCompleted.
                throw new FaceMatchingException( ex );
            }

        }

        /// <summary>
        /// アラームリストを生成する
        /// 取得結果を画面に設定する
        /// </summary>
        private void DispUpdate()
        {
            //リストボックスを初期化する
            if ( ( viewData != null && viewData.ItemsSource != null ) )
            {
                // This block runs only when a list is already bound; each old row is emptied
                // before the item source is dropped.
                foreach ( AlarmStackPanel element in viewData.ItemsSource )
                {
                    element.Children.Clear();
                }
                // ItemsSource is set to null before Items.Clear, because WPF does not allow Items
                // to be changed directly while ItemsSource is in use.
                viewData.ItemsSource = null;
                viewData.Items.Clear();
            }

            // Categories are fetched once per rebuild and passed to GetCategoryName and
            // GetCategoryColor for every row.
            List<FaceCategoryDetail> cateList = CommonUtil.GetCategory( Sdk );

            // flg flips after each row, real or filler, so row backgrounds alternate between the
            // two brushes, starting with the first.
            bool flg = true;
            int alarmCnt = 0;
            List<AlarmStackPanel> resultAddList = new List<AlarmStackPanel>();

            // guidArray is read here after DispData has replaced it, so rows appear newest first.
            foreach ( var alarmData in guidArray )
            {

                // Every alarm passed the camera filter in DispData; if GetCameraEntity returns null
                // all the same, the row is shown without a camera name.
                Entity camera = GenetecSdkUtil.GetCameraEntity( Sdk, alarmData.guid );

                // Every row, including filler rows, has the same fixed size of 110 by 640.
                AlarmStackPanel sp_total = new AlarmStackPanel( 110, 640, Orientation.Horizontal );
                if ( flg == true )
                {
                    sp_total.Background = new BrushConverter().ConvertFromString( "#FF333133" ) as SolidColorBrush;
                }
                else
                {
                    sp_total.Background = new BrushConverter().ConvertFromString( "#FF202020" ) as SolidColorBrush;
                }

                //履歴種類
                AlarmStackPanel cate_sc = new AlarmStackPanel( 5, Orientation.Horizontal );

                AlarmStackPanel category_sp = new AlarmStackPanel( 60, Orientation.Vertical );

                AlarmTextBlock category_tb = new AlarmTextBlock();

                category_tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                category_tb.TextWrapping = System.Windows.TextWrapping.Wrap;
                category_tb.TextTrimming = TextTrimming.CharacterEllipsis;

                int cateId = 0;
                // A missing or unparsable category becomes 0 and is looked up as category 0.
                int.TryParse( alarmData.category, out cateId );

                // The name is empty when no category matches.
                category_tb.Text = GetCategoryName( cateList, cateId );

                category_sp.Children.Add( category_tb );

                AlarmBorder category_border = new AlarmBorder();

                // The circle stays transparent when no category matches.
                category_border.Background = GetCategoryColor( cateList, cateId );
                category_sp.Children.Add( category_border );

                //検索対象
                AlarmGrid camera_sp = new AlarmGrid( 90d );

                AlarmTextBlock camera_name = new AlarmTextBlock();

                camera_name.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                camera_name.TextWrapping = System.Windows.TextWrapping.Wrap;
                // When GetCameraEntity returns null, the camera text is left null.
                camera_name.Text = camera != null ? camera.Name : null;

                camera_sp.Children.Add( camera_name );

                //撮像時間
                AlarmStackPanel date_sp = new AlarmStackPanel( 105, Orientation.Vertical );

                date_sp.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;

                AlarmTextBlock date_tb = new AlarmTextBlock();
                AlarmTextBlock time_tb = new AlarmTextBlock();

                date_tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                time_tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;

                // Converted to local time and split into a date line and a time line. A timestamp
                // that cannot be parsed throws FaceMatchingException out of DispUpdate.
                DateTime eventTime = ConvUTCToLocalDateTime( ( string )alarmData.event_timestamp );

                date_tb.Text = eventTime.ToString( "yyyy/MM/dd" );
                time_tb.Text = eventTime.ToString( "HH:mm:ss" );

                date_sp.Children.Add( date_tb );
                date_sp.Children.Add( time_tb );

                //類似度
                AlarmGrid kennin_sp = new AlarmGrid( 62d );

                kennin_sp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                AlarmTextBlock kennin_tb = new AlarmTextBlock();

                kennin_tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                // The similarity text comes from CommonUtil.GetSimilarityString by way of
                // doubleConvert.
                kennin_tb.Text = doubleConvert( alarmData.degree_of_similarity );

                kennin_sp.Children.Add( kennin_tb );

                //人物画像
                AlarmGrid jinbutu_sp = new AlarmGrid( 95d );

                jinbutu_sp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                FaceMatchingImage jinbutu_image = new FaceMatchingImage();

                jinbutu_image.Height = 90;
                jinbutu_image.Width = 90;

                JsonUtil jutil = new JsonUtil();
                // matching_img_binary feeds this first image and registered_img_binary the second;
                // one JsonUtil instance serves both conversions.
                jinbutu_image.SetSource( jutil.ConvUriToImage( alarmData.matching_img_binary ) );

                jinbutu_sp.Children.Add( jinbutu_image );

                //登録対象
                AlarmGrid jinbutu_up = new AlarmGrid( 95d );

                jinbutu_up.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                FaceMatchingImage jinbutu_image_up = new FaceMatchingImage();

                jinbutu_image_up.Height = 90;
                jinbutu_image_up.Width = 90;
                jinbutu_image_up.SetSource( jutil.ConvUriToImage( alarmData.registered_img_binary ) );

                jinbutu_up.Children.Add( jinbutu_image_up );

                //性別、年齢
                // Bug-357 対応 Start
                AlarmStackPanel sex_age_sp = new AlarmStackPanel( 125, Orientation.Vertical );
                // Bug-357 対応 End

                sex_age_sp.ToolTip = alarmData.remarks;

                AlarmTextBlock name_tb = new AlarmTextBlock();

                //＊＊描画に負荷がかかる可能性があるのでToolTipで Bug-357 対応 Start
                name_tb.TextWrapping = System.Windows.TextWrapping.Wrap;
                name_tb.TextTrimming = TextTrimming.CharacterEllipsis;
                // The full name is also set as a tooltip, because the text below can be cut off
                // with an ellipsis inside the 125-wide panel.
                name_tb.ToolTip = alarmData.first_name + " " + alarmData.last_name;
                // Bug-357 対応 End

                AlarmTextBlock kennin_siya = new AlarmTextBlock();
                AlarmTextBlock s_a_ok_tb = new AlarmTextBlock();

                //＊＊描画に負荷がかかる可能性があるので省略して描画 Bug-357 対応 Start
                name_tb.Text = alarmData.first_name + " " + alarmData.last_name;
                // Bug-357 対応 End

                if ( String.IsNullOrEmpty( alarmData.age ) )
                {
                    // A null or empty age is shown as "-" in the same STR_06_007 format.
                    kennin_siya.Text = String.Format( Properties.Resources.STR_06_007, "-" );
                }
                else
                {
                    kennin_siya.Text = String.Format( Properties.Resources.STR_06_007, alarmData.age );
                }

                // A sex of "0" selects STR_06_009, "1" selects STR_06_010, and any other value,
                // including null, selects STR_06_011.
                s_a_ok_tb.Text = String.Format( Properties.Resources.STR_06_008
                                              , ( alarmData.sex != "0" ) ? ( ( alarmData.sex == "1" ) ? Properties.Resources.STR_06_010 : Properties.Resources.STR_06_011 )
                                              : Properties.Resources.STR_06_009 );

                //性別、年齢情報
                sex_age_sp.Children.Add( name_tb );
                sex_age_sp.Children.Add( kennin_siya );
                sex_age_sp.Children.Add( s_a_ok_tb );

                //StackPanel
                sp_total.Children.Add( cate_sc );
                // The order of these Add calls sets the column order within the row: spacer,
                // category, camera, time, similarity, the two images, then name, age and sex.
                sp_total.Children.Add( category_sp );
                sp_total.Children.Add( camera_sp );
                sp_total.Children.Add( date_sp );
                sp_total.Children.Add( kennin_sp );
                sp_total.Children.Add( jinbutu_sp );
                sp_total.Children.Add( jinbutu_up );
                sp_total.Children.Add( sex_age_sp );

                // Dock.Top is attached to each row; it only affects layout if the items panel is a
                // DockPanel.
                DockPanel.SetDock( sp_total, Dock.Top );

                resultAddList.Add( sp_total );
                flg = ( flg == true ) ? false : true;
                alarmCnt++;
            }

            // アラーム一覧表示領域を３件分作る
            if ( alarmCnt < 3 )
            {
                // At least three rows are shown. With one alarm, two empty filler rows follow;
                // with three or more, none are added.
                for ( int i = 0; i < 3 - alarmCnt; i++ )
                {
                    AlarmStackPanel sp_total = new AlarmStackPanel( 110, 640, Orientation.Horizontal );
                    if ( flg == true )
                    {
                        sp_total.Background = new BrushConverter().ConvertFromString( "#FF333133" ) as SolidColorBrush;
                    }
                    else
                    {
                        sp_total.Background = new BrushConverter().ConvertFromString( "#FF202020" ) as SolidColorBrush;
                    }

                    DockPanel.SetDock( sp_total, Dock.Top );

                    resultAddList.Add( sp_total );
                    flg = ( flg == true ) ? false : true;
                }
            }

            // The new list is bound in one assignment, after all rows are built.
            viewData.ItemsSource = resultAddList;
            resultAddList = null;
        }

        /// <summary>
        /// 類似度を表示用の文字列に変換する
        /// </summary>
        /// <param name="similarity"></param>
        private string doubleConvert( string similarity )
        {
            // Passes the value straight to CommonUtil.GetSimilarityString.
            string sSimilar = CommonUtil.GetSimilarityString( similarity );

            return sSimilar;
        }

        /// <summary>
        /// 画面終了時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ap_Unloaded( object sender, RoutedEventArgs e )
        {
            CommonUtil.Log( "AlarmPlugin", CommonUtil.Level.Debug, "ap_Unloaded" );

            // Only the SDK event subscription is removed here. The worker handlers stay attached,
            // and the next Initialize re-attaches them without duplicates.
            UnsubscribeSdk();
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
        }

        /// <summary>
        /// UTC日時をローカル日時に変換する
        /// </summary>
        /// <param name="s_shot_date"></param>
        /// <returns></returns>
        public DateTime ConvUTCToLocalDateTime( string s_shot_date )
        {
            // DateTime.Parse gives Kind Unspecified for text without an offset, and ToLocalTime
            // treats Unspecified as UTC; for example, 01:00:00 becomes 10:00:00 on a machine at
            // UTC+9. Parse failures are rethrown as FaceMatchingException.
            try
            {
                // 時刻の受けとり。　
                DateTime utcTime = DateTime.Parse( s_shot_date );

                // ローカル時間へ変換する。
                DateTime localTime = utcTime.ToLocalTime();

                return localTime;
            }
            catch ( Exception ex )
            {
                // 例外ログを記述する。
                throw new FaceMatchingException( ex );
            }
        }

        /// <summary>
        /// マウスの左ボタンが押された直後に発生するイベントをハンドルし、マウスの位置を記憶
        /// </summary>
        /// <param name="e"><see cref="MouseButtonEventArgs" />で、イベント データが格納されています。</param>
        protected override void OnPreviewMouseDown( MouseButtonEventArgs e )
        {
            base.OnPreviewMouseDown( e );
            // The position is taken relative to this control, and the cursor stays ScrollAll until
            // the button is released.
            m_ptMouseDown = new Point?( e.MouseDevice.GetPosition( this ) );
            m_ptMouseDown = new Point?( m_ptMouseDown.Value );
            this.Cursor = Cursors.ScrollAll;
        }

        /// <summary>
        /// マウスの押されていたボタンが離されたときに発生するイベントをハンドルし、
        /// 記憶したマウスの位置とカーソルを元に戻す
        /// </summary>
        /// <param name="e"><see cref="MouseButtonEventArgs" />で、イベント データが格納されています。</param>
        protected override void OnPreviewMouseUp( MouseButtonEventArgs e )
        {
            base.OnPreviewMouseUp( e );
            // Releasing any button clears the stored position and restores the arrow cursor.
            m_ptMouseDown = null;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// カテゴリ名を取得する
        /// </summary>
        /// <param name="cateList">カテゴリリスト</param>
        /// <param name="catenum">検索したいカテゴリNo</param>
        private string GetCategoryName( List<FaceCategoryDetail> cateList, int catenum )
        {
            // Returns the name of the first category whose CateID parses to catenum, or an empty
            // string when none matches or the list is empty.
            string strResult = string.Empty;
            int iCateNum;
            foreach ( FaceCategoryDetail cateDetail in cateList )
            {
                iCateNum = 0;
                // An unparsable CateID counts as 0, so it matches an alarm whose category is 0 or
                // unparsable.
                int.TryParse( cateDetail.CateID, out iCateNum );

                if ( iCateNum == catenum )
                {
                    strResult = cateDetail.CateName;
                    break;
                }
            }
            return strResult;
        }

        /// <summary>
        /// カテゴリ色を取得する
        /// </summary>
        /// <param name="cateList">カテゴリリスト</param>
        /// <param name="catenum">カテゴリNo</param>
        private SolidColorBrush GetCategoryColor( List<FaceCategoryDetail> cateList, int catenum )
        {
            // Starts as a transparent brush, which is returned when no category matches.
            SolidColorBrush retBrush = new SolidColorBrush( Colors.Transparent );

            int iCateNum;
            foreach ( FaceCategoryDetail cateDetail in cateList )
            {
                iCateNum = 0;
                int.TryParse( cateDetail.CateID, out iCateNum );

                if ( iCateNum == catenum )
                {
                    int cateNum = 0;
                    // CateColor is read as a signed decimal ARGB integer. If it does not parse,
                    // cateNum stays 0 and the brush is fully transparent, because alpha is 0.
                    int.TryParse( cateDetail.CateColor, out cateNum );


                    // Alpha comes from the top byte. The long cast keeps a negative value's top
                    // bits inside the mask, and each byte cast keeps the low 8 bits after its
                    // shift. For example, -16711936 is 0xFF00FF00, giving alpha 255, red 0, green
                    // 255 and blue 0.
                    byte color1 = ( byte )( ( ( long )cateNum & 0xFF000000 ) >> 24 & 0x00FF );
                    byte color2 = ( byte )( ( cateNum & 0x00FF0000 ) >> 16 & 0x00FF );
                    byte color3 = ( byte )( ( cateNum & 0x0000FF00 ) >> 8 & 0x00FF );
                    byte color4 = ( byte )( cateNum & 0x000000FF );

                    // Color.FromArgb takes alpha, red, green and blue in that order, matching the
                    // byte extraction above.
                    retBrush = new SolidColorBrush( Color.FromArgb( color1, color2, color3, color4 ) );

                    break;
                }
            }
            return retBrush;
        }


        /// <summary>
        /// alarmListControl Control
        /// </summary>
        private class AlarmTextBlock : System.Windows.Controls.TextBlock
        {
            /// <summary>
            /// AlarmTextBlock
            /// 記述テキスト作成
            /// </summary>
            public AlarmTextBlock()
            {
                // All text in the rows is white and vertically centred.
                Foreground = Brushes.White;
                this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
        }

        /// <summary>
        /// alarmListControl Control
        /// </summary>
        private class AlarmGrid : System.Windows.Controls.Grid
        {
            /// <summary>
            /// AlarmGrid
            /// </summary>
            /// <param name="width"></param>
            public AlarmGrid( double width )
            {
                // Fixed column widths keep the columns of every row lined up.
                this.Width = width;
            }
        }

        /// <summary>
        /// alarmListControl Control
        /// </summary>
        private class AlarmStackPanel : System.Windows.Controls.StackPanel
        {
            /// <summary>
            /// AlarmStackPanel
            /// </summary>
            /// <param name="width"></param>
            /// <param name="orie"></param>
            public AlarmStackPanel( double width, Orientation orie )
            {
                // This overload sets width and orientation and centres the panel vertically; the
                // three-argument overload below, used for whole rows, sets no alignment.
                this.Width = width;
                Orientation = orie;
                this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }

            /// <summary>
            /// AlarmStackPanel
            /// </summary>
            /// <param name="height"></param>
            /// <param name="width"></param>
            /// <param name="orie"></param>
            public AlarmStackPanel( double height, double width, Orientation orie )
            {
                this.Height = height;
                this.Width = width;
                Orientation = orie;
            }
        }

        /// <summary>
        /// alarmListControl Control
        /// </summary>
        private class AlarmBorder : System.Windows.Controls.Border
        {
            /// <summary>
            /// AlarmBorder
            /// </summary>
            public AlarmBorder()
            {
                // A 20 by 20 border with corner radius 10 draws as a circle; the brush from
                // GetCategoryColor replaces this transparent default.
                this.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                this.Width = 20;
                this.Height = 20;

                CornerRadius = new CornerRadius( 10 );

                Background = new SolidColorBrush( Colors.Transparent );
            }
        }
    }


}
