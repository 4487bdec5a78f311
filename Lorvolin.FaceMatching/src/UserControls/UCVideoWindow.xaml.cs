/*
 * Hosts a media player in a window-style panel that shows the current playback time, shares it
 * with uCVideoControler1, and raises events for its window buttons and the timeline's context-menu
 * actions. Initialize passes the SDK engine and display elements to the controller, hooks the
 * player's frame and state events, pre-initializes the player and resets _maxWindow, so it must
 * run before playback. Each rendered frame formats its time to the second and stores the text both
 * in playTime and in the controller's renderedTime. Dropping a DropInfo starts archive or live
 * playback, and every button click becomes an event that carries only the sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using System.Xml.Serialization;
using System.IO.Compression;
using System.Runtime.Serialization.Json;

using Genetec.Sdk;
using Genetec.Sdk.Media;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Queries;

using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCVideoWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class UCVideoWindow : UserControl
    {

        /// <summary>
        /// Engine given to Initialize, kept here after it has been handed to the controller and the
        /// player.
        /// </summary>
        private IEngine sdk;

        // ウィンドウ引渡情報
        public VideoDropInfo videoDropInfo { get; set; }

        /// <summary>
        /// Reset to false on every call to Initialize.
        /// </summary>
        public bool _maxWindow;
        private double _fixRate;
        private double _horizontalMargin;
        private double _verticalMargin;
        public double _thisWindowMinHeight;
        public double _thisWindowMinWidth;
        public double _thisWindowBottom;
        public double previousHeight;
        public double previousWidth;


        public UCVideoWindow()
        {
            InitializeComponent();
        }

        // 初期設定
        public void Initialize(IEngine sdk)
        {
            // SDK取得
            this.sdk = sdk;
            // UCVideoControlerにてMediaPlayerを初期化
            uCVideoControler1.Initialize(sdk, player, videoTitle, playImg, playState, playLiveText);
            player.FrameRendered += new EventHandler<FrameRenderedEventArgs>(player_FrameRendered);
            player.PlayerStateChanged += new EventHandler<PlayerStateChangedEventArgs>(player_PlayerStateChanged);
            player.PreInitialize(sdk);

            _maxWindow = false;
        }

        string befPlayTime = String.Empty;
        // プレイ時間表示
        // 映像が再生されると、再生位置情報(FrameRenderedEventArgs)が連続して送信される
        private void player_FrameRendered(object sender, FrameRenderedEventArgs e)
        {
            try
            {
                playTime.Text = e.FrameTime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                // The controller receives the same local, second-resolution text shown in
                // playTime, so both hold identical values after each frame unless formatting
                // throws.
                uCVideoControler1.renderedTime = playTime.Text;
                befPlayTime = playTime.Text;
            }
            catch (Exception exp)
            {
                // A failure before the assignments leaves all three values holding the previous
                // frame's text; the error goes to the shared handler.
                ExceptionAfterProc.AfterProc(exp);
            }
        }


        // プレイヤー状態
        private void player_PlayerStateChanged(object sender, PlayerStateChangedEventArgs e)
        {
        }


        ////////////////////////////////////////////////
        #region イベント処理

        ////////////////////////////////////////////////
        // サムネイルのシークバー部分をクリック時
        // ビデオの時刻がサムネイルのシークバー部分で入力した時刻に変わる
        private void thumbnailTimelineScroll_Click(object sender, MouseEventArgs e)
        {
            // Only pauses the video; unlike UCVideoPanel, no thumbnail fetch is stopped. The event
            // is marked handled only when Pause throws.
            try
            {
                // 映像を一時停止
                uCVideoControler1.Pause();
            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same signature as the panel's context-menu delegate but declared separately, so handlers
        /// are typed against UCVideoWindow.ContextMenuSelection.
        /// </summary>
        public delegate void ContextMenuSelection(object sender, TimelineIconContextMenuEventArgs e);
        // この顔のみ表示
        public event ContextMenuSelection ThisFaceClickEvent;
        /// <summary>
        /// Relays to ThisFaceClickEvent with the sender and arguments unchanged. The null check
        /// avoids invoking an event that has no subscribers.
        /// </summary>
        private void ThisFaceClick(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                // TabCommonFaceからkey項目と検索の種類を取得する
                if (ThisFaceClickEvent != null)
                {
                    ThisFaceClickEvent(sender, e);
                }
            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }
        }

        // 顔基準検索検索1
        public event ContextMenuSelection ThisFaceTo1ClickEvent;
        /// <summary>
        /// All four relays follow the same pattern: a listener that throws is caught here, logged
        /// through ExceptionAfterProc, and the routed arguments are marked handled.
        /// </summary>
        private void ThisFaceTo1Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                // TabCommonFaceからkey項目と検索の種類を取得する
                if (ThisFaceTo1ClickEvent != null)
                {
                    ThisFaceTo1ClickEvent(sender, e);
                }
            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }
        }

        // 顔基準検索検索2
        public event ContextMenuSelection ThisFaceTo2ClickEvent;
        private void ThisFaceTo2Click(object sender, TimelineIconContextMenuEventArgs e)
        {

            try
            {
                // TabCommonFaceからkey項目と検索の種類を取得する
                if (ThisFaceTo2ClickEvent != null)
                {
                    ThisFaceTo2ClickEvent(sender, e);
                }
            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }
        }

        // この時間から再生
        public event ContextMenuSelection ThisTimePlayClickEvent;
        private void ThisTimePlayClick(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                if (ThisTimePlayClickEvent != null)
                {
                    ThisTimePlayClickEvent(sender, e);
                }
            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same rule as the panel: a default DateTime in V_info.playDateTime plays live video, and
        /// any other time plays the archive at that moment. A drag without DropInfo is ignored.
        /// </summary>
        private void player_Drop(Object sender, DragEventArgs e)
        {
            try
            {
                DropInfo obj_di = (DropInfo)e.Data.GetData(typeof(DropInfo));
                if (obj_di != null)
                {
                    DateTime obj_dttm = obj_di.V_info.playDateTime;
                    if (obj_dttm.CompareTo(new DateTime()) != 0)
                    {
                        uCVideoControler1.PlayArchive(obj_di.V_info);
                    }
                    else
                    {
                        uCVideoControler1.PlayLive(obj_di.V_info);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Stores the info in videoDropInfo, replacing any earlier value; null is accepted as is.
        /// </summary>
        public void setVideoDropInrfo(VideoDropInfo info)
        {
            videoDropInfo = info;
        }
        #endregion

        #region  ビデオ共通イベント

        /// <summary>
        /// Window button events pass only the sender, so listeners can't see or mark the routed
        /// click arguments. Each handler below raises its event only when it has subscribers.
        /// </summary>
        public delegate void VideoWindowMaximizationButtonClickEventHandler(object sender);
        // 最大化ボタン選択時
        public event VideoWindowMaximizationButtonClickEventHandler VideoWindowMaximizationButtonClickEvent;
        /// <summary>
        /// An exception from a listener is passed to ExceptionAfterProc and the click is marked
        /// handled, which stops further routing.
        /// </summary>
        private void videoWindowMaximizationButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (VideoWindowMaximizationButtonClickEvent != null)
                {
                    VideoWindowMaximizationButtonClickEvent(sender);
                }
            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }
        }

        public delegate void VideoWindowMinimizationButtonClickEventHandler(object sender);
        // 最小化ボタン選択時
        public event VideoWindowMinimizationButtonClickEventHandler VideoWindowMinimizationButtonClickEvent;
        /// <summary>
        /// Raised on minimize clicks. The control itself changes no size or state and leaves that
        /// to the listener.
        /// </summary>
        private void videoWindowMinimizationButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (VideoWindowMinimizationButtonClickEvent != null)
                {
                    VideoWindowMinimizationButtonClickEvent(sender);
                }
            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }
        }

        public delegate void VideoWindowCloseButtonClickEventHandler(object sender);
        // Closeボタン選択時
        public event VideoWindowCloseButtonClickEventHandler VideoWindowCloseButtonClickEvent;
        /// <summary>
        /// Closing is also left to the listener; this control only forwards the click.
        /// </summary>
        private void videoWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (VideoWindowCloseButtonClickEvent != null)
                {
                    VideoWindowCloseButtonClickEvent(sender);
                }
            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }
        }

        public delegate void VideoWindowSizeUpButtonClickEventHandler(object sender);
        // 大きさ評価の最大化ボタン選択時
        public event VideoWindowSizeUpButtonClickEventHandler VideoWindowSizeUpButtonClickEvent;
        /// <summary>
        /// Size-up clicks raise VideoWindowSizeUpButtonClickEvent. _maxWindow is not touched here,
        /// so the listener has to keep any size state.
        /// </summary>
        private void videoWindowSizeUpButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (VideoWindowSizeUpButtonClickEvent != null)
                {
                    VideoWindowSizeUpButtonClickEvent(sender);
                }
            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }
        }

        public delegate void VideoWindowSizeDownButtonClickEventHandler(object sender);
        // 大きさ評価の標準化ボタン選択時
        public event VideoWindowSizeDownButtonClickEventHandler VideoWindowSizeDownButtonClickEvent;
        /// <summary>
        /// Counterpart of the size-up relay, with the same failure handling.
        /// </summary>
        private void videoWindowSizeDownButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (VideoWindowSizeDownButtonClickEvent != null)
                {
                    VideoWindowSizeDownButtonClickEvent(sender);
                }
            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }
        }

        #endregion




    }
}
