/*
 * Provides the control bar for a camera video player: live view, archive playback from a chosen
 * date and time, pause, frame stepping, speed cycling, 15-second jumps, slow motion, snapshot and
 * export. The host must call Initialize before PlayLive or PlayArchive, because every action works
 * through the SDK engine, MediaPlayer, title, overlay image and state TextBlocks that Initialize
 * stores. Each action drives the player, records the mode in six flags through StateFlagControl
 * and the speed label in state, then calls AfterSetting to redraw the button icons and the
 * player's overlay from those values. Button enablement is switched separately: all off at
 * construction, a live subset for live view, all on for archive or pause.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Utilitys;

using Genetec.Sdk;
using Genetec.Sdk.Media;
using Genetec.Sdk.Entities;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCVideoControler.xaml の相互作用ロジック
    /// </summary>
    public partial class UCVideoControler
    {

        #region 公開プロパティ定義
        /// <summary>
        ///  ライブ再生中か
        /// </summary>
        public bool IsLive { get; private set; }
        /// <summary>
        ///  録画再生中か
        /// </summary>
        public bool IsPlay { get; private set; }
        /// <summary>
        ///  一時停止中か
        /// </summary>
        public bool IsPause { get; private set; }
        /// <summary>
        ///  スロー中か
        /// </summary>
        public bool IsSlow { get; private set; }
        /// <summary>
        ///  逆転中か
        /// </summary>
        public bool IsRew { get; private set; }
        /// <summary>
        /// 正転中か
        /// </summary>
        public bool IsFf { get; private set; }
        #endregion

        #region プロパティ定義
        /// <summary>
        /// Playerが指定している日時
        /// </summary>
        public string goDateTime { get; set; }
        /// <summary>
        /// ステート文字列
        /// </summary>
        public string state { get; set; }
        /// <summary>
        /// 選択したビデオのGuid
        /// </summary>
        public string guid { get; set; }
        /// <summary>
        /// プレイヤーでレンダリングしている日時
        /// </summary>
        public string renderedTime { get; set; }
        /// <summary>
        /// TimePickerはSystem.Windows.Forms.DateTimePickerなので、
        /// WindowsFormsHostで包まれたものを開いて取り出す
        /// </summary>
        private System.Windows.Forms.DateTimePicker timePicker1
        {
            // The as-cast yields null when formsHost's child is not a DateTimePicker, so the
            // constructor, btnGotoTime_Click and both enable methods would then throw
            // NullReferenceException on this property.
            get { return formsHost.Child as System.Windows.Forms.DateTimePicker; }
        }
        #endregion

        #region イメージ定義
        /// <summary>
        /// Relative pack URIs into this assembly's Resources folder. The same instances serve as
        /// button icons in ChangeControllerImage and as overlay images in ChangePlayerState.
        /// </summary>
        private readonly BitmapImage constImgPause = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/asm970_pause.png", UriKind.Relative));
        private readonly BitmapImage constImgPlay = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/asm970_play2.png", UriKind.Relative));
        private readonly BitmapImage constImgFf = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/asm970_ff.png", UriKind.Relative));
        private readonly BitmapImage constImgRew = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/asm970_rew.png", UriKind.Relative));
        private readonly BitmapImage constImgNextFrame = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/asm970_nextimage.png", UriKind.Relative));
        private readonly BitmapImage constImgPrevFrame = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/asm970_previmage.png", UriKind.Relative));
        private readonly BitmapImage constImgSlow = new BitmapImage(new Uri("/Lorvolin.FaceMatching;component/Resources/kame.png", UriKind.Relative));
        #endregion

        /// <summary>
        /// プレーヤーオブジェクト格納用
        /// </summary>
        private MediaPlayer player;
        /// <summary>
        /// プレイヤーのタイトル
        /// </summary>
        private TextBlock videoTitle;
        /// <summary>
        /// プレイヤーの要求イメージ
        /// </summary>
        private System.Windows.Controls.Image playImg;
        /// <summary>
        /// プレイヤーのステート
        /// </summary>
        private TextBlock playState;

        /// <summary>
        /// プレイヤーのステート文字列（Normal時も表示）
        /// </summary>
        private TextBlock playLiveText;

        /// <summary>
        /// Engine connection received from Initialize; it is used to look up camera entities by
        /// guid, to bind the player and to open the export window, and is null until Initialize
        /// runs.
        /// </summary>
        private IEngine sdk;

        /// <summary>
        /// プレイヤーの表示幅（横幅）
        /// </summary>
        private readonly double MEDIA_VIEW_WIDTH = 300;
        /// <summary>
        /// プレイヤーの表示幅(縦)
        /// </summary>
        private readonly double MEDIA_VIEW_HEIGHT = 155;

        /// <summary>
        /// Sets tooltips, seeds both pickers, disables every control and clears all six flags. Any
        /// exception goes to ExceptionAfterProc instead of propagating, so construction still
        /// yields a control.
        /// </summary>
        public UCVideoControler()
        {
            try
            {
                InitializeComponent();

                // ToolTipのリソース設定
                btnRew2.ToolTip = Properties.Resources.STR_01_032;
                btnRew.ToolTip = Properties.Resources.STR_01_035;
                btnPlay.ToolTip = Properties.Resources.STR_01_030;
                btnFf.ToolTip = Properties.Resources.STR_01_037;
                btnFf2.ToolTip = Properties.Resources.STR_01_033;
                btnLive.ToolTip = Properties.Resources.STR_01_029;
                btnGotoTime.ToolTip = Properties.Resources.STR_01_040;
                btnSlow.ToolTip = Properties.Resources.STR_01_059;
                lblDate.ToolTip = Properties.Resources.STR_01_038;
                lblTime.ToolTip = Properties.Resources.STR_01_039;


                // 表示期限開始日時、表示期間を取得する。
                DateTime dtFrom = new DateTime();
                DateTime dtTo = new DateTime();
                // Both values are filled by reference; only the end of the display period is used
                // below.
                CommonUtil.GetStartTimeDate(ref dtFrom, ref dtTo);

                // 表示期間終了日時から、１時間前の時刻を設定
                dtTo = dtTo.AddHours(-1);

                // Both pickers get the same value, for example 17:00 when the period ends at
                // 18:00; btnGotoTime_Click later takes the date from datePicker1 and the time of
                // day from timePicker1.
                datePicker1.SelectedDate = dtTo;
                timePicker1.Value = dtTo;
                // ボタン非活性化
                ControlButtonActivate(false);
                // フラグを初期化
                StateFlagControl(false, false, false, false, false, false);
            }
            catch (Exception e)
            {
                // Unlike the public play methods, construction failures are handled here rather
                // than wrapped and rethrown.
                ExceptionAfterProc.AfterProc(e);
            }
        }

        /// <summary>
        /// プレイヤーの初期化処理
        /// </summary>
        /// <param name="sdk">Sdk接続オブジェクト</param>
        /// <param name="player">プレイヤー</param>
        /// <param name="videoTitle">プレイヤーに表示されている文字</param>
        /// <param name="playImg">プレイヤーに表示されているイメージ</param>
        /// <param name="playState">プレイヤーに表示されているステート文字列</param>
        /// <param name="playLiveText">プレイヤーステート・ライブ時の文字列</param>
        public void Initialize(IEngine sdk, MediaPlayer player, TextBlock videoTitle, System.Windows.Controls.Image playImg, TextBlock playState, TextBlock playLiveText)
        {
            // Only stores references and checks none for null; every later method dereferences
            // these fields, so this must be called first.
            this.sdk = sdk;
            this.player = player;
            this.videoTitle = videoTitle;
            this.playImg = playImg;
            this.playState = playState;
            this.playLiveText = playLiveText;
        }

        /// <summary>
        /// 要求プレイヤーの初期化
        /// </summary>
        public void PlayLive(VideoDropInfo info)
        {
            try
            {
                // An unknown camera makes the method return without touching the player, flags,
                // buttons or stored guid.
                Entity entity = GenetecSdkUtil.GetCameraEntity(sdk, info.guid);
                if (entity == null)
                {
                    return;
                }

                // A string that is not a valid GUID throws FormatException here, which is wrapped
                // in FaceMatchingException below.
                Guid guid = new Guid(info.guid);
                // The player is bound to the camera before PlayLive is requested. The guid is
                // stored for the later snapshot and export handlers.
                player.Initialize(sdk, guid);
                this.guid = info.guid;
                videoTitle.Text = entity.Name;
                player.PlayLive();
                // Only IsLive is set. ControlButtonActivateForLive then leaves just the go-to-time
                // controls usable.
                StateFlagControl(true, false, false, false, false, false);
                ControlButtonActivateForLive();
                AfterSetting();
            }
            catch (Exception e)
            {
                // Errors are wrapped and rethrown to the caller, while the click handlers report
                // them through ExceptionAfterProc.
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// アーカイブ再生の初期化
        /// </summary>
        public void PlayArchive(VideoDropInfo info)
        {
            try
            {
                Entity entity = GenetecSdkUtil.GetCameraEntity(sdk, info.guid);
                if (entity == null)
                {
                    return;
                }

                Guid guid = new Guid(info.guid);
                // The requested local time is converted to a string and then to UTC by
                // DateTimeUtil, so the string form of playDateTime must be one that the converter
                // can parse.
                DateTime utc = DateTimeUtil.ConvLocalToUTCDateTime(info.playDateTime.ToString());

                player.Initialize(sdk, guid);

                //表示サイズ調整
                PlayViewSizeSet();

                player.Initialize(sdk, guid);

                PlayViewSizeSet();

                this.guid = info.guid;
                videoTitle.Text = entity.Name;

                //録画開始位置を設定秒数前から再生する処理
                int preplaytime = CommonUtil.GetAsInt("FaceMatchingPrePlayTime");
                // Playback starts the configured number of seconds before the requested moment.
                // For example, a request for 10:00:30 with a setting of 10 starts at 10:00:20. A
                // negative setting would start after the moment.
                player.PlayArchive(utc - new TimeSpan(0, 0, 0, preplaytime, 0));

                // Archive playback sets only IsPlay and enables every control, including the Live
                // button.
                StateFlagControl(false, true, false, false, false, false);
                ControlButtonActivate(true);
                AfterSetting();
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }

        }

        /// <summary>
        /// プレイヤーサイズの再設定
        /// </summary>
        private void PlayViewSizeSet()
        {
            //一度現在のサイズを取得
            System.Windows.Size box = player.ViewSize;

            //プレイヤーサイズ再設定
            System.Windows.Size size = new System.Windows.Size(MEDIA_VIEW_WIDTH, MEDIA_VIEW_HEIGHT);
            // The view is forced to the fixed 300 x 155 from MEDIA_VIEW_WIDTH and
            // MEDIA_VIEW_HEIGHT, whatever size the player reported.
            player.ViewSize = size;
        }


        /// <summary>
        /// ポーズ時の初期化
        /// </summary>
        public void Pause()
        {
            try
            {
                // Also called by the snapshot and export handlers so the frame holds still. After
                // it, every control is enabled, whatever the previous mode was.
                player.Pause();

                StateFlagControl(false, false, true, false, false, false);
                ControlButtonActivate(true);
                AfterSetting();
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// １５秒戻るクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRew2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The jump is relative to the last frame actually rendered. For example, a frame
                // at 12:00:20 seeks to 12:00:05. Speed is then reset to 1x and playback resumes,
                // so any slow, reverse or fast mode ends as plain play.
                player.Seek(player.LastRenderedFrameTime - TimeSpan.FromSeconds(15));
                player.PlaySpeed = PlaySpeed.Normal;
                player.ResumePlaying();
                StateFlagControl(false, true, false, false, false, false);
                AfterSetting();

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
            // This log line sits after the try block, so it runs whether or not the jump failed.
            CommonUtil.Log(GetType().Name, CommonUtil.Level.Debug, "btnRew2_Click player.PlaySpeed: " + player.PlaySpeed);
        }
        /// <summary>
        /// 反転クリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When paused, the button steps back one frame and the control stays paused.
                if (IsPause)
                {
                    player.PlayPreviousFrame();
                    StateFlagControl(false, false, true, false, false, false);
                }
                else
                {
                    if (IsSlow)
                    {
                        // When already in slow reverse, the flags are set before SetSlowPlaySpeed
                        // so that IsRew selects the negative labels. The slow speed then cycles,
                        // for example from -1/8x to -1/4x.
                        if (IsRew)
                        {
                            StateFlagControl(false, false, false, true, true, false);
                            SetSlowPlaySpeed();
                        }
                        else
                        {
                            // This enters slow reverse from slow forward: Rewind is called, then
                            // the speed is set to 1/8.
                            StateFlagControl(false, false, false, true, true, false);
                            player.Rewind();
                            player.PlaySpeed = PlaySpeed.EighthSlowSpeed;
                            state = "-1/8x";
                        }
                    }
                    else
                    {
                        if (IsRew)
                        {
                            // When already reversing at normal rates, SetReversePlaySpeed moves to
                            // the next step of the fast ladder, for example from -1x to -2x. It
                            // does not call Rewind, so it relies on the player already running
                            // backwards.
                            StateFlagControl(false, false, false, false, true, false);
                            SetReversePlaySpeed();
                        }
                        else
                        {
                            // This starts plain reverse: speed is set to 1x before Rewind, so any
                            // fast or slow rate is dropped.
                            StateFlagControl(false, false, false, false, true, false);
                            player.PlaySpeed = PlaySpeed.Normal;
                            state = "-1x";
                            player.Rewind();
                        }
                    }
                    // Logged only on the non-paused path; frame steps are not logged.
                    CommonUtil.Log(GetType().Name, CommonUtil.Level.Debug, "btnRew_Click player.PlaySpeed: " + player.PlaySpeed);
                }
                AfterSetting();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// 再生クリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pressing the button toggles between pause and play. Resuming clears any slow,
                // reverse or fast flags, and pure play hides the speed label in ChangePlayerState.
                if (IsPause)
                {
                    player.ResumePlaying();
                    StateFlagControl(false, true, false, false, false, false);
                }
                else
                {
                    // Speed is reset to 1x before pausing, so a later resume runs at normal speed.
                    player.PlaySpeed = PlaySpeed.Normal;
                    player.Pause();
                    StateFlagControl(false, false, true, false, false, false);
                }
                AfterSetting();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// 正転クリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFf_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsPause)
                {
                    // When paused, the button advances one frame and the control stays paused.
                    player.PlayNextFrame();
                    StateFlagControl(false, false, true, false, false, false);
                }
                else
                {
                    if (IsSlow)
                    {
                        if (IsFf)
                        {
                            // When already in slow forward, the slow speed cycles, for example
                            // from 1/8x to 1/4x, and the label follows through IsFf.
                            StateFlagControl(false, false, false, true, false, true);
                            player.ResumePlaying();
                            SetSlowPlaySpeed();
                        }
                        else
                        {
                            // From slow reverse or plain slow, this switches to slow forward at
                            // 1/8x.
                            StateFlagControl(false, false, false, true, false, true);
                            player.ResumePlaying();
                            player.PlaySpeed = PlaySpeed.EighthSlowSpeed;
                            state = "1/8x";
                        }
                    }
                    else
                    {
                        if (IsFf)
                        {
                            //100倍速だったら、通常再生状態に戻る
                            if (player.PlaySpeed == PlaySpeed.FastSpeed100)
                            {
                                // FastSpeed100 is the last step before SetNormalPlaySpeed wraps to
                                // Normal, so the flags return to plain play first. With IsFf now
                                // false, the label is not rewritten, and ChangePlayerState hides
                                // it anyway.
                                StateFlagControl(false, true, false, false, false, false);
                            }
                            else
                            {
                                // Below 100x the control stays in fast forward, and
                                // SetNormalPlaySpeed moves one step up, for example from 2x to 4x.
                                StateFlagControl(false, false, false, false, false, true);
                            }
                            SetNormalPlaySpeed();
                        }
                        else
                        {
                            // From play or reverse, speed is set to Normal and playback resumes,
                            // then SetNormalPlaySpeed moves it at once from Normal to Double. So
                            // the first press gives "2x".
                            StateFlagControl(false, false, false, false, false, true);
                            player.PlaySpeed = PlaySpeed.Normal;
                            state = null;
                            player.ResumePlaying();
                            SetNormalPlaySpeed();
                        }
                    }
                    CommonUtil.Log(GetType().Name, CommonUtil.Level.Debug, "btnFf_Click player.PlaySpeed: " + player.PlaySpeed);
                }
                AfterSetting();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
                return;
            }
        }


        /// <summary>
        /// 15秒進むクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFf2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirrors btnRew2_Click: it jumps 15 seconds past the last rendered frame and
                // returns to plain 1x play.
                player.Seek(player.LastRenderedFrameTime + TimeSpan.FromSeconds(15));
                player.PlaySpeed = PlaySpeed.Normal;
                player.ResumePlaying();
                StateFlagControl(false, true, false, false, false, false);
                AfterSetting();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
                return;
            }
        }
        /// <summary>
        /// ライブクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLive_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The speed label is cleared, live playback starts and only the go-to-time
                // controls stay enabled.
                state = null;
                player.PlayLive();
                StateFlagControl(true, false, false, false, false, false);
                ControlButtonActivateForLive();
                AfterSetting();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// スナップショットクリック。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSnapShot_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pausing first keeps the grabbed frame and the time in renderedTime aligned. It
                // also leaves the control in pause mode afterwards.
                Pause();
                SnapShot ss = new SnapShot();
                Bitmap bitmap = player.SnapShot(false, false, null);
                //ビデオのタイトルを取る
                string cameraTitle = GenetecSdkUtil.GetCameraEntity(sdk, guid).Name;

                // renderedTime is set from outside this class. It must hold text that
                // DateTime.Parse accepts, because a null value throws ArgumentNullException and
                // bad text throws FormatException, and both end in the catch below.
                DateTime dt = DateTime.Parse(this.renderedTime);

                //ダイアログを表示して、ファイルの場所を選択
                ss.SnapShotSave(cameraTitle, bitmap, dt);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
                return;
            }

        }
        /// <summary>
        /// エクスポートクリック。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Pause();
                Entity entity = GenetecSdkUtil.GetCameraEntity(sdk, guid);
                // ShowDialog blocks until the export window closes, so playback stays paused
                // meanwhile.
                MediaExporterWindow window = new MediaExporterWindow(sdk, guid, entity.Name);
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// スロークリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSlow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button toggles slow motion. Leaving slow motion returns to plain 1x play and
                // clears the label.
                if (IsSlow)
                {
                    player.PlaySpeed = PlaySpeed.Normal;
                    player.ResumePlaying();
                    StateFlagControl(false, true, false, false, false, false);
                    state = null;
                }
                else
                {
                    // Entering slow motion also sets IsFf, so btnFf_Click then cycles the slow
                    // speeds and btnRew_Click switches to slow reverse.
                    player.PlaySpeed = PlaySpeed.EighthSlowSpeed;
                    player.ResumePlaying();
                    StateFlagControl(false, false, false, true, false, true);
                    state = "1/8x";
                }
                AfterSetting();

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
                return;
            }

        }

        /// <summary>
        /// 指定時刻から再生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGotoTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //日付を指定する。
                String date = datePicker1.SelectedDate.Value.ToString("yyyy/MM/dd") + " " + timePicker1.Value.ToString("HH:mm:ss");
                DateTime utc = DateTimeUtil.ConvLocalToUTCDateTime(date);
                // Playback starts exactly at the chosen time, without the pre-play offset that
                // PlayArchive subtracts.
                player.PlayArchive(utc);
                StateFlagControl(false, true, false, false, false, false);
                ControlButtonActivate(true);
                // Keeps the local date-time string of the last jump for code that reads
                // goDateTime.
                goDateTime = date;
                AfterSetting();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// 適切な通常再生データを参照する
        /// </summary>
        private void SetNormalPlaySpeed()
        {
            // Moves the player one step along Normal, 2x, 4x, 6x, 8x, 10x, 20x, 40x, 100x, then
            // back to Normal. The label's sign comes from IsRew or IsFf, so callers must set the
            // flags first. When neither flag is set, the label is left as it was. Any speed
            // outside this ladder, such as a slow speed, is left unchanged.
            try
            {
                if (player.PlaySpeed == PlaySpeed.Normal)
                {
                    player.PlaySpeed = PlaySpeed.DoubleSpeed;
                    if (IsRew)
                    {
                        state = "-2x";
                    }
                    else if (IsFf)
                    {
                        state = "2x";
                    }

                }
                else if (player.PlaySpeed == PlaySpeed.DoubleSpeed)
                {
                    player.PlaySpeed = PlaySpeed.FourTimesFastSpeed;
                    if (IsRew)
                    {
                        state = "-4x";
                    }
                    else if (IsFf)
                    {
                        state = "4x";
                    }
                }
                else if (player.PlaySpeed == PlaySpeed.FourTimesFastSpeed)
                {
                    player.PlaySpeed = PlaySpeed.SixTimesFastSpeed;
                    if (IsRew)
                    {
                        state = "-6x";
                    }
                    else if (IsFf)
                    {
                        state = "6x";
                    }
                }
                else if (player.PlaySpeed == PlaySpeed.SixTimesFastSpeed)
                {
                    player.PlaySpeed = PlaySpeed.EightTimesFastSpeed;
                    if (IsRew)
                    {
                        state = "-8x";
                    }
                    else if (IsFf)
                    {
                        state = "8x";
                    }
                }
                else if (player.PlaySpeed == PlaySpeed.EightTimesFastSpeed)
                {
                    player.PlaySpeed = PlaySpeed.TenTimesFastSpeed;
                    if (IsRew)
                    {
                        state = "-10x";
                    }
                    else if (IsFf)
                    {
                        state = "10x";
                    }
                }
                else if (player.PlaySpeed == PlaySpeed.TenTimesFastSpeed)
                {
                    player.PlaySpeed = PlaySpeed.TwentyTimesFastSpeed;
                    if (IsRew)
                    {
                        state = "-20x";
                    }
                    else if (IsFf)
                    {
                        state = "20x";
                    }
                }
                else if (player.PlaySpeed == PlaySpeed.TwentyTimesFastSpeed)
                {
                    player.PlaySpeed = PlaySpeed.FortyTimesFastSpeed;
                    if (IsRew)
                    {
                        state = "-40x";
                    }
                    else if (IsFf)
                    {
                        state = "40x";
                    }
                }
                else if (player.PlaySpeed == PlaySpeed.FortyTimesFastSpeed)
                {
                    player.PlaySpeed = PlaySpeed.FastSpeed100;
                    if (IsRew)
                    {
                        state = "-100x";
                    }
                    else if (IsFf)
                    {
                        state = "100x";
                    }
                }
                else if (player.PlaySpeed == PlaySpeed.FastSpeed100)
                {
                    // From 100x the ladder wraps to Normal.
                    player.PlaySpeed = PlaySpeed.Normal;
                    if (IsRew)
                    {
                        state = "-1x";
                    }
                    else if (IsFf)
                    {
                        state = "null";
                    }

                }
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// 適切な逆転再生データを参照する
        /// </summary>
        private void SetReversePlaySpeed()
        {
            // Uses the same ladder as SetNormalPlaySpeed but always writes negative labels, so it
            // is meant only while reversing. Speeds outside the ladder are left unchanged.
            try
            {
                if (player.PlaySpeed == PlaySpeed.Normal)
                {
                    player.PlaySpeed = PlaySpeed.DoubleSpeed;
                    state = "-2x";

                }
                else if (player.PlaySpeed == PlaySpeed.DoubleSpeed)
                {
                    player.PlaySpeed = PlaySpeed.FourTimesFastSpeed;
                    state = "-4x";
                }
                else if (player.PlaySpeed == PlaySpeed.FourTimesFastSpeed)
                {
                    player.PlaySpeed = PlaySpeed.SixTimesFastSpeed;
                    state = "-6x";
                }
                else if (player.PlaySpeed == PlaySpeed.SixTimesFastSpeed)
                {
                    player.PlaySpeed = PlaySpeed.EightTimesFastSpeed;
                    state = "-8x";
                }
                else if (player.PlaySpeed == PlaySpeed.EightTimesFastSpeed)
                {
                    player.PlaySpeed = PlaySpeed.TenTimesFastSpeed;
                    state = "-10x";
                }
                else if (player.PlaySpeed == PlaySpeed.TenTimesFastSpeed)
                {
                    player.PlaySpeed = PlaySpeed.TwentyTimesFastSpeed;
                    state = "-20x";
                }
                else if (player.PlaySpeed == PlaySpeed.TwentyTimesFastSpeed)
                {
                    player.PlaySpeed = PlaySpeed.FortyTimesFastSpeed;
                    state = "-40x";
                }
                else if (player.PlaySpeed == PlaySpeed.FortyTimesFastSpeed)
                {
                    player.PlaySpeed = PlaySpeed.FastSpeed100;
                    state = "-100x";
                }
                else if (player.PlaySpeed == PlaySpeed.FastSpeed100)
                {
                    // From -100x the cycle wraps back to -1x.
                    player.PlaySpeed = PlaySpeed.Normal;
                    state = "-1x";
                }
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// 適切なスロー再生データを参照する
        /// </summary>
        private void SetSlowPlaySpeed()
        {
            // Cycles 1/8, 1/4, 1/3, 1/2 and back to 1/8, with the label's sign taken from IsRew or
            // IsFf. Normal or fast speeds are left unchanged, so callers must have set a slow
            // speed before.
            try
            {
                if (player.PlaySpeed == PlaySpeed.EighthSlowSpeed)
                {
                    player.PlaySpeed = PlaySpeed.QuarterSlowSpeed;
                    if (IsRew)
                    {
                        state = "-1/4x";
                    }
                    else if (IsFf)
                    {
                        state = "1/4x";
                    }

                }
                else if (player.PlaySpeed == PlaySpeed.QuarterSlowSpeed)
                {
                    player.PlaySpeed = PlaySpeed.ThirdSlowSpeed;
                    if (IsRew)
                    {
                        state = "-1/3x";
                    }
                    else if (IsFf)
                    {
                        state = "1/3x";
                    }
                }
                else if (player.PlaySpeed == PlaySpeed.ThirdSlowSpeed)
                {
                    player.PlaySpeed = PlaySpeed.HalfSlowSpeed;
                    if (IsRew)
                    {
                        state = "-1/2x";
                    }
                    else if (IsFf)
                    {
                        state = "1/2x";
                    }
                }
                else if (player.PlaySpeed == PlaySpeed.HalfSlowSpeed)
                {
                    player.PlaySpeed = PlaySpeed.EighthSlowSpeed;
                    if (IsRew)
                    {
                        state = "-1/8x";
                    }
                    else if (IsFf)
                    {
                        state = "1/8x";
                    }
                }
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// ステートの設定
        /// </summary>
        /// <param name="live"></param>
        /// <param name="play"></param>
        /// <param name="pause"></param>
        /// <param name="slow"></param>
        /// <param name="rew"></param>
        /// <param name="ff"></param>
        public void StateFlagControl(bool live, bool play, bool pause, bool slow, bool rew, bool ff)
        {
            // All six flags are replaced together, so no flag from the previous mode survives. In
            // this class the combinations passed are all false, live, play, pause, reverse,
            // forward, slow reverse and slow forward.
            IsLive = live;
            IsPlay = play;
            IsPause = pause;
            IsSlow = slow;
            IsRew = rew;
            IsFf = ff;
        }

        /// <summary>
        /// ボタンの制御
        /// </summary>
        private void ControlButtonActivate(bool state)
        {
            // One switch covers every playback button and both pickers. The time picker is a
            // Windows Forms control, so it uses Enabled rather than IsEnabled.
            btnRew2.IsEnabled = state;
            btnRew.IsEnabled = state;
            btnPlay.IsEnabled = state;
            btnFf.IsEnabled = state;
            btnFf2.IsEnabled = state;
            btnLive.IsEnabled = state;
            btnSlow.IsEnabled = state;
            btnGotoTime.IsEnabled = state;
            datePicker1.IsEnabled = state;
            this.timePicker1.Enabled = state;
        }

        /// <summary>
        /// ボタンの制御ライブ時
        /// </summary>
        private void ControlButtonActivateForLive()
        {
            // In live view only the go-to-time button and the two pickers stay usable, so leaving
            // live view means jumping to an archive time.
            btnRew2.IsEnabled = false;
            btnRew.IsEnabled = false;
            btnPlay.IsEnabled = false;
            btnFf.IsEnabled = false;
            btnFf2.IsEnabled = false;
            btnLive.IsEnabled = false;
            btnSlow.IsEnabled = false;
            btnGotoTime.IsEnabled = true;
            datePicker1.IsEnabled = true;
            timePicker1.Enabled = true;
        }
        /// <summary>
        /// コントローライメージ、プレイヤーの表示の変更
        /// </summary>
        private void AfterSetting()
        {
            try
            {
                // Both steps read the flags and state as they are now, so each caller updates them
                // before calling this.
                ChangeControllerImage();
                ChangePlayerState();
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }

        }

        /// <summary>
        /// コントローライメージの変更
        /// </summary>
        private void ChangeControllerImage()
        {
            try
            {
                // Live and pause show the play icon and the frame-step icons with their tooltips,
                // because the side buttons step frames when paused. Every other mode shows pause,
                // fast-forward and rewind icons.
                if (this.IsLive)
                {
                    imgPlay.Source = this.constImgPlay;
                    imgFf.Source = this.constImgNextFrame;
                    imgRew.Source = this.constImgPrevFrame;

                    //ボタンGuide修正
                    btnPlay.ToolTip = Properties.Resources.STR_01_030;
                    btnRew.ToolTip = Properties.Resources.STR_01_035;
                    btnFf.ToolTip = Properties.Resources.STR_01_037;
                }
                else if (this.IsPause)
                {
                    imgPlay.Source = this.constImgPlay;
                    imgFf.Source = this.constImgNextFrame;
                    imgRew.Source = this.constImgPrevFrame;

                    //ボタンGuide修正
                    btnPlay.ToolTip = Properties.Resources.STR_01_030;
                    btnRew.ToolTip = Properties.Resources.STR_01_035;
                    btnFf.ToolTip = Properties.Resources.STR_01_037;
                }
                else
                {
                    imgPlay.Source = this.constImgPause;
                    imgFf.Source = this.constImgFf;
                    imgRew.Source = this.constImgRew;

                    //ボタンGuide修正
                    btnPlay.ToolTip = Properties.Resources.STR_01_031;
                    btnRew.ToolTip = Properties.Resources.STR_01_034;
                    btnFf.ToolTip = Properties.Resources.STR_01_036;
                }
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// プレイヤーの状態（正転、逆転など）を変更する
        /// </summary>
        public void ChangePlayerState()
        {
            try
            {
                // The image, live text and label are cleared first so nothing from the previous
                // mode remains. The checks then run in order of priority: slow, live, pause,
                // reverse, forward, play. For example, slow plus reverse shows the slow icon with
                // "-1/4x". The speed label is shown only for slow, reverse and forward.
                playImg.Source = null;
                playLiveText.Text = null;
                playState.Text = state;

                if (this.IsSlow)
                {
                    playImg.Source = this.constImgSlow;
                }
                else if (this.IsLive)
                {
                    playLiveText.Text = Properties.Resources.STR_05_029;
                    playState.Text = null;
                }
                else if (this.IsPause)
                {
                    playImg.Source = this.constImgPause;
                    playState.Text = null;
                }
                else if (this.IsRew)
                {
                    playImg.Source = this.constImgRew;
                }
                else if (this.IsFf)
                {
                    playImg.Source = this.constImgFf;
                }
                else
                {
                    playImg.Source = this.constImgPlay;
                    playState.Text = null;
                }
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }
    }
}
