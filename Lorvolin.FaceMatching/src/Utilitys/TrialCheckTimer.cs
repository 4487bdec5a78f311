/*
 * Wraps a WPF DispatcherTimer that raises TrialCheckTimerElapsedEvent each time the configured
 * interval passes, passing the interval in seconds in TrialCheckTimerEventArgs. Constructing the
 * object only configures the timer; nothing fires until StartTimer is called, and StopTimer pauses
 * it. Because a DispatcherTimer ticks on the dispatcher of the thread that created it, handlers
 * run on that thread. Dispose stops the timer, detaches the tick handler and drops the timer,
 * after which Start and Stop do nothing and the interval reads as 0.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary> トライアル期間チェック用</summary>
    public class TrialCheckTimer : IDisposable
    {
        /// <summary> トライアル期間チェック間隔(Sec)</summary>
        public const double TIMER_INTERVAL_SEC = 600.0;

        /// <summary> トライアル期間チェック間隔(Msec)</summary>
        public double TrialTimerIntervalMsec
        {
            get
            {
                double retVal = 0;
                // Returns 0 once Dispose has cleared the timer; with the default constructor it
                // returns 600000.
                if (this._timerTrialCheck != null)
                {
                    retVal = this._timerTrialCheck.Interval.TotalMilliseconds;
                }
                return retVal;
            }
        }

        /// <summary> トライアル期間チェック間隔経過時処理</summary>
        public event EventHandler<TrialCheckTimerEventArgs> TrialCheckTimerElapsedEvent = null;

        /// <summary> トライアル期間チェック用タイマー </summary>
        private DispatcherTimer _timerTrialCheck = null;

        /// <summary> Dispose判定フラグ</summary>
        private bool disposedValue = false;

        /// <summary>
        ///  コンストラクタ初期化処理
        /// </summary>
        public TrialCheckTimer()
        {
            this._timerTrialCheck = new DispatcherTimer();
            this._timerTrialCheck.Tick += this._timerTrialCheck_Tick;
            // TimeSpan(hours, minutes, seconds) with the constant cast to int gives 600 seconds.
            this._timerTrialCheck.Interval = new TimeSpan(0,0,(int)TIMER_INTERVAL_SEC);
        }

        /// <summary>
        ///  コンストラクタ初期化処理
        /// </summary>
        /// <param name="intervalSec">タイマー間隔（Sec）</param>
        public TrialCheckTimer(double intervalSec)
        {
            this._timerTrialCheck = new DispatcherTimer();
            this._timerTrialCheck.Tick += this._timerTrialCheck_Tick;
            // The cast truncates fractions, so 1.9 becomes a one-second interval and 0.5 becomes
            // zero.
            this._timerTrialCheck.Interval = new TimeSpan(0, 0, (int)intervalSec);
        }

        /// <summary>
        /// タイマー開始
        /// </summary>
        public void StartTimer()
        {
            if (this._timerTrialCheck != null)
            {
                this._timerTrialCheck.Start();
            }
        }

        /// <summary>
        /// タイマー停止
        /// </summary>
        public void StopTimer()
        {
            if (this._timerTrialCheck != null)
            {
                this._timerTrialCheck.Stop();
            }
        }

        /// <summary>
        /// チェック間隔経過を通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _timerTrialCheck_Tick(object sender, EventArgs e)
        {
            // イベント委譲されている場合のみ呼び出し
            if (this.TrialCheckTimerElapsedEvent != null)
            {
                // A new args object is created on each tick and carries the current interval, for
                // example 600 with the default constructor.
                TrialCheckTimerEventArgs handler = new TrialCheckTimerEventArgs();

                handler.IntervalSec = this._timerTrialCheck.Interval.TotalSeconds;
                // 呼び出し
                this.TrialCheckTimerElapsedEvent(this, handler);
            }
        }

        #region IDisposable Support
        /// <summary>
        /// リソースの開放
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Guards against repeat calls, so a second Dispose does nothing.
            if (!disposedValue)
            {
                // The timer is released only on this path.
                if (disposing)
                {
                    if (this._timerTrialCheck != null)
                    {
                        this._timerTrialCheck.Stop();
                        // Detaching the handler removes the timer's reference back to this object.
                        this._timerTrialCheck.Tick -= _timerTrialCheck_Tick;
                        this._timerTrialCheck = null;
                    }
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// リソースの開放
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }

    /// <summary>
    /// イベント時に発生すする
    /// </summary>
    public class TrialCheckTimerEventArgs : EventArgs
    {
        /// <summary>チェック間隔時間（Sec）</summary>
        public double IntervalSec = 0;
    }
}
