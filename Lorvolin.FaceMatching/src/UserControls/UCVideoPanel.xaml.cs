/*
 * Hosts a media player whose time display and thumbnail strip follow playback, and passes the
 * strip's context-menu actions on to the owner. Initialize hands the SDK engine and the player's
 * display elements to uCVideoControler1, hooks the frame and state events, then pre-initializes
 * the player, so it must run before anything is played. On each rendered frame the time is shown
 * to the second. In archive playback at one of the listed speeds, each new second asks
 * uCThumbnailTimelineScroll1 for thumbnails in the current direction, while live playback stops
 * that fetch and clears the list. Dropping a DropInfo starts archive or live playback, depending
 * on whether it carries a time.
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
    /// UCVideoPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class UCVideoPanel : UserControl
    {

        private IEngine sdk;

        public UCVideoPanel()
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
        }

        /// <summary>
        /// Holds the last time text shown. Because the text changes only once a second, comparing
        /// against it limits thumbnail requests to one per displayed second. For example, frames at
        /// 10:00:00.2 and 10:00:00.7 give the same text, and only the first asks for thumbnails.
        /// </summary>
        string befPlayTime = String.Empty;
        // プレイ時間表示
        // 映像が再生されると、再生位置情報(FrameRenderedEventArgs)が連続して送信される
        private void player_FrameRendered(object sender, FrameRenderedEventArgs e)
        {
            try
            {
                playTime.Text = e.FrameTime.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss");

                if (uCVideoControler1.IsLive == false &&
                    befPlayTime != playTime.Text)
                {
                    bool flg = false;
                    // Only these speeds request thumbnails; any other PlaySpeed value leaves the
                    // strip as it is.
                    switch (player.PlaySpeed)
                    {
                        case PlaySpeed.Play:
                        case PlaySpeed.HalfSpeedFf:
                        case PlaySpeed.FastBackward:
                        case PlaySpeed.FastForward2:
                        case PlaySpeed.FastForward3:
                        case PlaySpeed.FastForward4:
                            flg = true;
                            break;
                        default:
                            flg = false;
                            break;
                    }
                    if (flg)
                    {
                        // サムネイル表示
                        int i = 0;
                        if (uCVideoControler1.IsFf == true)
                        {
                            i = 1;
                        }
                        else if (uCVideoControler1.IsRew == true)
                        {
                            i = -1;
                        }
                        uCThumbnailTimelineScroll1.DispThumbnail(uCVideoControler1.guid, playTime.Text, i);
                    }
                }
                // ライブの場合、サムネイル表示を停止
                if (uCVideoControler1.IsLive == true)
                {
                    uCThumbnailTimelineScroll1.StopGetThumbnail();
                    uCThumbnailTimelineScroll1.pictureList.ItemsSource = null;
                }
                befPlayTime = playTime.Text;
            }
            catch (Exception exp)
            {
                // A failure in this frame goes to the shared handler and befPlayTime keeps its old
                // value, so the next frame showing the same second tries the request again.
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
            // Pauses first, then stops thumbnail fetching. The event is marked handled only when
            // one of these steps throws.
            try
            {
                // 映像を一時停止
                uCVideoControler1.Pause();
                // サムネイル表示を停止
                uCThumbnailTimelineScroll1.StopGetThumbnail();
            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shared signature for the four context-menu events. Each relay below passes the sender
        /// and arguments through unchanged and does nothing when no one has subscribed.
        /// </summary>
        public delegate void ContextMenuSelection(object sender, TimelineIconContextMenuEventArgs e);
        // この顔のみ表示
        public event ContextMenuSelection ThisFaceClickEvent;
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
        /// A playDateTime equal to the default DateTime (new DateTime()) means no time was chosen,
        /// so live video plays. Any other value plays the archive from V_info. A drop without
        /// DropInfo leaves obj_di null and is ignored.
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

        #endregion

    }
}
