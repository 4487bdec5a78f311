/*
 * Wraps a registration button that stays disabled after a click until CommonUtil.ExistPersonRegist
 * returns false for the registration executable's path, or until a retry limit is reached. The
 * click handler disables the button and starts a two-second DispatcherTimer, then raises
 * RegistButtonClickEvent. Each tick either restarts the timer or re-enables the button. The tick
 * handler and StartButtonDisable share _disableCount and the timer, and the tick handler is
 * attached only by SetupButtonDisableTimer, which the constructor runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using System.Windows.Markup;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using System.Windows.Threading;


namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCFaceRegistButton.xaml の相互作用ロジック
    /// </summary>
    public partial class UCFaceRegistButton : ucDateTimeContain
    {
        #region メンバ変数
        public Window Owner = null;
        #endregion

        #region イベント定義

        /// <summary>
        /// Raised after the button has been disabled; the sender passed on is the click's sender,
        /// not this control.
        /// </summary>
        public event RegistButtonClickEventHandler RegistButtonClickEvent;

        public delegate void RegistButtonClickEventHandler(object sender);

        public delegate void CautionFaceSearchDelegate();
        public CautionFaceSearchDelegate CautionFaceSearch = null;

        #endregion

        #region メンバ変数
        //個人登録の連続起動防止のためのタイマ間隔(秒)
        private const int DISABLE_TIMER_SEC = 2;
        //個人登録の連続起動防止のためのタイマ間隔(回数)
        private const int MAX_DISABLE_COUNT = 10;
        //個人登録の連続起動防止のためのタイマ
        private DispatcherTimer _disableTimer = new DispatcherTimer();
        //個人登録の連続起動防止のためのカウント
        private int _disableCount = 0;
        #endregion
        #region 初期化処理
        public UCFaceRegistButton()
        {
            InitializeComponent();
            SetupButtonDisableTimer();
        }
        /// <summary>
        /// 個人登録の連続起動防止のためのタイマをセットアップする
        /// </summary>
        public void SetupButtonDisableTimer()
        {
            try
            {
                // The constructor calls this once; each further call would attach
                // _disableTimer_Tick again, so a single tick would run the handler twice and
                // advance the count twice.
                _disableTimer.Tick += new EventHandler(_disableTimer_Tick);
                _disableTimer.Interval = TimeSpan.FromSeconds(DISABLE_TIMER_SEC);
                _disableTimer.Stop();
            }
            catch
            {
            }
        }
        /// <summary>
        /// 個人登録の連続起動防止のためのタイマのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _disableTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first so no further tick arrives while the check runs; only
                // a positive check starts it again.
                _disableTimer.Stop();
                _disableCount++;
                // StartButtonDisable sets the count to 1, so the first eight ticks (count 2 to 9)
                // check the executable and the ninth tick (count 10) re-enables the button without
                // checking: at most about 18 seconds of disabling at a two-second interval.
                if (_disableCount < MAX_DISABLE_COUNT)
                {
                    //個人登録が終了しているかチェックする
                    string execPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    // The executable is looked for in the same directory as the running assembly.
                    string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(execPath), "PersonRegist.exe");
                    if (CommonUtil.ExistPersonRegist(path))
                    {
                        //存在する場合は、もうしばらく待ってから判定をし直したいので、繰り返し
                        _disableTimer.Start();
                        // Returning here leaves the button disabled until a later tick decides.
                        return;
                    }
                }
                //条件を満たしたので、ボタンを復帰させる
                registButton.IsEnabled = true;
            }
            catch
            {
                //例外が発生した場合は、ボタンを復帰させる
                registButton.IsEnabled = true;
            }

        }
        /// <summary>
        /// 個人登録の連続起動防止のための停止確認処理を実行する
        /// </summary>
        public void StartButtonDisable()
        {
            try
            {
                //個人登録ボタンを一時押させないように無効にする
                registButton.IsEnabled = false;
                //タイマを起動する
                _disableCount = 1;
                // Stop then Start restarts the interval, so a repeated call gets a full two
                // seconds and, with the count reset to 1, the whole nine-tick limit again.
                _disableTimer.Stop();
                _disableTimer.Start();
            }
            catch
            {
                //例外が発生した場合は、ボタンを復帰させる
                registButton.IsEnabled = true;
            }

        }


        #endregion 初期化処理

        #region UIイベントハンドラ



        /// <summary>
        /// 個人登録ボタンを押下したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void registButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //個人登録の連続起動防止の停止確認処理を実行する
                StartButtonDisable();

                // The button is already off while subscribers run.
                if (RegistButtonClickEvent != null)
                {
                    RegistButtonClickEvent(sender);
                }
            }
            catch (Exception ex)
            {
                // A subscriber's exception is reported and the routed event marked handled; the
                // timer keeps running, so the button still comes back on a later tick.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

    }




}
