/*
 * Lets the user pick an optional start bound and an optional end bound. Each bound is split across
 * a date picker and a time picker hosted in calendorControl1 or calendorControl2, with a checkbox
 * that enables or greys out its pair. The constructor applies the inherited custom formats and
 * then calls InitCalendar, which seeds the last hour and turns the end bound off. Callers read the
 * bounds through GetStartDate and GetEndDate, which go through DateTimeUtil, or through the Local
 * variants. Each returns null when IsInvalid is true or its own checkbox is clear. SetDateTime can
 * later move both bounds around a given time by configured minute offsets.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCEventTimeStamp.xaml の相互作用ロジック
    /// </summary>
    public partial class UCEventTimeStamp : ucDateTimeContain
    {
        public delegate void SearchCondErrChk(object sender, EventArgs e);

        public event SearchCondErrChk SearchCondErrChkEvent;
        public bool SearchCndErrFlg { get; set; }


        private static DateTime FirstUtcDateTime;

        protected string m_strDayFormat = "dd/MMM/yyyy HH:mm:ss";
        protected int m_intDayType = 0;
        protected int m_intTimeType = 0;


        /// <summary>
        /// チェック用フラグ
        /// </summary>
        public bool ErrFlag { get; set; }

        public UCEventTimeStamp()
        {
            try
            {
                // All four CustomFormat assignments below dereference the picker properties, so
                // they need InitializeComponent to have built the calendar controls first.
                this.InitializeComponent();
                StartDate_DateTimePicker.Format = DateTimePickerFormat.Custom;
                StartDate_DateTimePicker.CustomFormat = GetDateFormat();
                StartTime_DateTimePicker.Format = DateTimePickerFormat.Custom;
                StartTime_DateTimePicker.CustomFormat = GetTimeFormat();
                EndDate_DateTimePicker.Format = DateTimePickerFormat.Custom;
                EndDate_DateTimePicker.CustomFormat = GetDateFormat();
                EndTime_DateTimePicker.Format = DateTimePickerFormat.Custom;
                EndTime_DateTimePicker.CustomFormat = GetTimeFormat();

                InitCalendar();
            }
            catch (Exception err)
            {
                // Constructor errors are reported and not rethrown, so the control can still
                // appear with only part of its setup done.
                ExceptionAfterProc.AfterProc(err);
            }
        }

        #region error check



        public bool IsInvalid()
        {
            // The control is invalid when ErrFlag is set or neither bound is ticked, so at least
            // one box must be ticked for any getter to return text. IsChecked is a nullable bool,
            // and .Value assumes both checkboxes are two-state.
            if (ErrFlag || (!startCheckBox.IsChecked.Value && !endCheckBox.IsChecked.Value))
            {
                return true;
            }
            else
                return false;

        }



        #region public

        /// <summary>
        /// The four picker properties reach through each calendar control's SrhDate and SrhTime
        /// hosts; the as cast yields null if a host holds anything other than a DateTimePicker.
        /// </summary>
        public DateTimePicker StartDate_DateTimePicker
        {
            get
            {
                return calendorControl1.SrhDate.Child as DateTimePicker;
            }
        }

        public DateTimePicker StartTime_DateTimePicker
        {
            get
            {
                return calendorControl1.SrhTime.Child as DateTimePicker;
            }
        }

        public DateTimePicker EndDate_DateTimePicker
        {
            get
            {
                return calendorControl2.SrhDate.Child as DateTimePicker;
            }
        }

        public DateTimePicker EndTime_DateTimePicker
        {
            get
            {
                return calendorControl2.SrhTime.Child as DateTimePicker;
            }
        }



        /// <summary>
        /// StartDate and StartTime return whole DateTime values, but the getters below use only the
        /// date part of the first and the time part of the second.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return this.StartDate_DateTimePicker.Value;
            }
        }

        public DateTime EndDate
        {
            get
            {
                return this.EndDate_DateTimePicker.Value;
            }
            set
            {
                this.EndDate_DateTimePicker.Value = value;
            }
        }

        public DateTime StartTime
        {
            get
            {
                return this.StartTime_DateTimePicker.Value;
            }
        }

        public DateTime EndTime
        {
            get
            {
                return this.EndTime_DateTimePicker.Value;
            }
            set
            {
                this.EndTime_DateTimePicker.Value = value;
            }
        }

        /// <summary>
        /// 開始時刻を文字列型で取得する
        /// </summary>
        /// <returns>開始時刻の文字列</returns>
        public string GetStartDate()
        {
            string strStartDate = null;

            try
            {
                // Returns null when the control is invalid or the start box is clear, so null here
                // means no start bound.
                if (IsInvalid() == false)
                {
                    if (startCheckBox.IsChecked.Value)
                    {
                        // Joins the date part of StartDate with the time part of StartTime: a time
                        // picker at 09:15:30 gives the start picker's day followed by 09:15:30.
                        // The '/' and ':' in these patterns become the current culture's
                        // separators.
                        strStartDate = StartDate.ToString("yyyy/MM/dd") + " " + StartTime.ToString("HH:mm:ss");
                        // The combined text goes through DateTimeUtil.ConvLocalToUTCDateTime, and
                        // the DateTime it returns is formatted again with the same pattern, so the
                        // result keeps the shape of the local string.
                        strStartDate = DateTimeUtil.ConvLocalToUTCDateTime(strStartDate).ToString("yyyy/MM/dd HH:mm:ss");
                    }
                }
            }
            catch (Exception err)
            {
                // Failures are stored in BetweenThreadVariable instead of being thrown, and the
                // method still returns null. Null alone cannot tell an error from an unticked
                // bound; the IsException flag can.
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(err);
            }

            return strStartDate;
        }

        /// <summary>
        /// 開始時刻を文字列型で取得する
        /// </summary>
        /// <returns>開始時刻の文字列</returns>
        public string GetLocalStartDate()
        {
            string strStartDate = null;

            try
            {
                if (IsInvalid() == false)
                {
                    if (startCheckBox.IsChecked.Value)
                    {
                        // Runs the same checks as GetStartDate, but returns the local string
                        // without the DateTimeUtil conversion.
                        strStartDate = StartDate.ToString("yyyy/MM/dd") + " " + StartTime.ToString("HH:mm:ss");
                    }
                }
            }
            catch (Exception err)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(err);
            }

            return strStartDate;
        }

        /// <summary>
        /// 終了日時を日時型で取得する
        /// </summary>
        /// <returns>終了日時を日時型で取得する</returns>
        public string GetEndDate()
        {
            string strEndDate = null;

            try
            {
                if (IsInvalid() == false)
                {
                    if (endCheckBox.IsChecked.Value)
                    {
                        // Mirrors the start case: the date part of EndDate plus the time part of
                        // EndTime, gated on endCheckBox instead of startCheckBox.
                        strEndDate = EndDate.ToString("yyyy/MM/dd") + " " + EndTime.ToString("HH:mm:ss");
                        strEndDate = DateTimeUtil.ConvLocalToUTCDateTime(strEndDate).ToString("yyyy/MM/dd HH:mm:ss");
                    }
                }
            }
            catch (Exception err)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(err);
            }

            return strEndDate;
        }

        /// <summary>
        /// 終了日時を日時型で取得する
        /// </summary>
        /// <returns>終了日時を日時型で取得する</returns>
        public string GetLocalEndDate()
        {
            string strEndDate = null;

            try
            {
                if (IsInvalid() == false)
                {
                    if (endCheckBox.IsChecked.Value)
                    {
                        strEndDate = EndDate.ToString("yyyy/MM/dd") + " " + EndTime.ToString("HH:mm:ss");
                    }
                }
            }
            catch (Exception err)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(err);
            }

            return strEndDate;
        }
        #endregion

        #region チェック処理

        public void CheckDateTime()
        {
            try
            {
            }
            catch (Exception err)
            {
                throw new FaceMatchingException(err);
            }
        }

        #endregion

        #endregion

        #region event


        private void startCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ticking enables calendorControl1 and hides both its Activate layer and alertImg.
                // Unticking disables the control and shows Activate again, but leaves alertImg as
                // it is.
                if (startCheckBox.IsChecked.Value)
                {
                    // 検索条件コントロールに活性をかける
                    calendorControl1.IsEnabled = true;
                    calendorControl1.Activate.Visibility = System.Windows.Visibility.Hidden;
                    alertImg.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    // 検索条件コントロールに非活性をかける
                    calendorControl1.IsEnabled = false;
                    calendorControl1.Activate.Visibility = System.Windows.Visibility.Visible;
                }
                // CheckDateTime runs after every toggle; anything thrown inside it arrives wrapped
                // in FaceMatchingException and goes to ExceptionAfterProc below.
                CheckDateTime();
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
                // Marking the routed event handled stops it from bubbling further once the error
                // has been reported.
                e.Handled = true;

            }
        }


        private void endCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirrors startCheckBox_Click for the end bound and calendorControl2; ticking
                // either box hides the shared alertImg.
                if (endCheckBox.IsChecked.Value)
                {
                    // 検索条件コントロールに活性をかける
                    calendorControl2.IsEnabled = true;
                    calendorControl2.Activate.Visibility = System.Windows.Visibility.Hidden;
                    alertImg.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    // 検索条件コントロールに非活性をかける
                    calendorControl2.IsEnabled = false;
                    calendorControl2.Activate.Visibility = System.Windows.Visibility.Visible;
                }
                CheckDateTime();
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
                e.Handled = true;

            }
        }


        /// <summary>
        /// カレンダーアイコン押下時：チェック処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calendorControl_CalendarIconClickEvent(
            object sender, MouseButtonEventArgs e)
        {
            try
            {
                CheckDateTime();
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
                e.Handled = true;

            }
        }

        /// <summary>
        /// 値変更時：チェック処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calendorControl_ChangeDateTimeEvent(object sender, EventArgs e)
        {
            try
            {
                CheckDateTime();
            }
            catch (Exception err)
            {
                // This handler gets plain EventArgs, so unlike the others there is nothing to mark
                // handled.
                ExceptionAfterProc.AfterProc(err);
            }
        }


        // 各カレンダーコントロールを初期化する。
        public void InitCalendar()
        {

            DateTime d = new DateTime();
            d = DateTime.Now;
            // Seeds a one-hour window ending now: at 14:05:12 the start becomes 13:05:12. Shortly
            // after midnight, say 00:30, the start date picker moves to the previous day while its
            // time picker shows 23:30.
            DateTime d2 = d.AddHours(-1); // 1h

            StartDate_DateTimePicker.Value = d2;
            EndDate_DateTimePicker.Value = d;


            // TimeOfDay.ToString gives a time-only string such as 13:05:12.1234567, and
            // DateTime.Parse turns it into today's date at that time. Only the time part of these
            // pickers is read later.
            StartTime_DateTimePicker.Value = DateTime.Parse(d2.TimeOfDay.ToString());
            EndTime_DateTimePicker.Value = DateTime.Parse(d.TimeOfDay.ToString());

            // The end bound starts switched off: its control is disabled, its Activate layer shown
            // and its checkbox cleared, so GetEndDate returns null until the user ticks it.
            this.calendorControl2.IsEnabled = false;
            this.calendorControl2.Activate.Visibility = System.Windows.Visibility.Visible;
            this.endCheckBox.IsChecked = false;
        }

        #endregion

        /// <summary>
        /// 画面初期表示時
        /// </summary>
        public void SetDateTime(DateTime time)
        {// 設定ファイルから読み込んだ値にする。
            // The setting is compared case-insensitively with "false". Only that value leaves the
            // pickers untouched; any other text applies the configured offsets.
            if (XmlConfig.GetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.SETTING_DATETIMEAUTOCHANGE).ToLower() == false.ToString().ToLower())
            {
            }
            else
            {
                // Offsets are in minutes and clamped to 0..10080, which is at most seven days
                // before or after time; a negative configured value becomes 0.
                int StartSearchTime = CommonUtil.GetAsInt("SearchStartTime");
                if (StartSearchTime < 0)
                {
                    StartSearchTime = 0;
                }
                else if (StartSearchTime > 10080)
                {
                    StartSearchTime = 10080;
                }
                // An exception while setting a picker is swallowed. If the date picker throws, the
                // time picker keeps its old value, and the end bound is still applied below.
                try
                {
                    // Both start pickers get the same instant: time 12:00 with SearchStartTime 30
                    // puts 11:30 in each, and only the date of one and the time of the other are
                    // used later.
                    StartDate_DateTimePicker.Value = time.AddMinutes(StartSearchTime * -1);
                    StartTime_DateTimePicker.Value = time.AddMinutes(StartSearchTime * -1);
                }
                catch { }
                int EndSearchTime = CommonUtil.GetAsInt("SearchEndTime");
                if (EndSearchTime < 0)
                {
                    EndSearchTime = 0;
                }
                else if (EndSearchTime > 10080)
                {
                    EndSearchTime = 10080;
                }
                try
                {
                    // The end pickers move forward from time: SearchEndTime 15 with time 12:00
                    // gives 12:15. Checkboxes are not changed here, so an end bound set this way
                    // stays ignored while endCheckBox is clear.
                    EndDate_DateTimePicker.Value = time.AddMinutes(EndSearchTime);
                    EndTime_DateTimePicker.Value = time.AddMinutes(EndSearchTime);
                }
                catch { }
            }
        }
    }
}
