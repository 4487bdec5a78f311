/*
 * Holds the same start/end picker pairs as the event timestamp control, but for an export range
 * with no checkboxes, so both bounds always apply. InitCalendar seeds the last ten minutes and
 * writes the span into exportLength, and every date or time change repeats that through getHHMMDD.
 * getHHMMDD reparses the converted strings from GetStartDate and GetEndDate and formats their
 * difference as hours, minutes and seconds. SetDateTime moves the range by configured minute
 * offsets, and SetCameraName only sets a label.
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
    /// UCExportTimeStamp.xaml の相互作用ロジック
    /// </summary>
    public partial class UCExportTimeStamp : ucDateTimeContain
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

        public UCExportTimeStamp()
        {
            try
            {
                this.InitializeComponent();
                StartDate_DateTimePicker.Format = DateTimePickerFormat.Custom;
                StartDate_DateTimePicker.CustomFormat = GetDateFormat();
                StartTime_DateTimePicker.Format = DateTimePickerFormat.Custom;
                StartTime_DateTimePicker.CustomFormat = GetTimeFormat();
                EndDate_DateTimePicker.Format = DateTimePickerFormat.Custom;
                EndDate_DateTimePicker.CustomFormat = GetDateFormat();
                EndTime_DateTimePicker.Format = DateTimePickerFormat.Custom;
                EndTime_DateTimePicker.CustomFormat = GetTimeFormat();

                // InitCalendar also computes exportLength, so a failure inside getHHMMDD during
                // construction ends up in ExceptionAfterProc here.
                InitCalendar();
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
            }
        }


        #region public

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
                // There is no IsInvalid or checkbox gate, so this returns null only when building
                // or converting the string throws.
                strStartDate = StartDate.ToString("yyyy/MM/dd") + " " + StartTime.ToString("HH:mm:ss");
                strStartDate = DateTimeUtil.ConvLocalToUTCDateTime(strStartDate).ToString("yyyy/MM/dd HH:mm:ss");
            }
            catch (Exception err)
            {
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
                // Same text as GetStartDate before its DateTimeUtil conversion, so the two can
                // differ by whatever offset that conversion applies.
                strStartDate = StartDate.ToString("yyyy/MM/dd") + " " + StartTime.ToString("HH:mm:ss");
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
                strEndDate = EndDate.ToString("yyyy/MM/dd") + " " + EndTime.ToString("HH:mm:ss");
                strEndDate = DateTimeUtil.ConvLocalToUTCDateTime(strEndDate).ToString("yyyy/MM/dd HH:mm:ss");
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
                strEndDate = EndDate.ToString("yyyy/MM/dd") + " " + EndTime.ToString("HH:mm:ss");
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
        }

        #endregion

        #region event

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
                // The length label is recomputed on every picker value change, using the converted
                // bounds.
                exportLength.Content = getHHMMDD();
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
            }
        }


        // 各カレンダーコントロールを初期化する。
        public void InitCalendar()
        {

            DateTime d = new DateTime();
            d = DateTime.Now;
            // Seeds a ten-minute range ending now: 14:05:12 gives a start of 13:55:12, so
            // exportLength normally starts at 00:10:00.
            DateTime d2 = d.AddMinutes(-10); // 10m

            StartDate_DateTimePicker.Value = d2;
            EndDate_DateTimePicker.Value = d;


            StartTime_DateTimePicker.Value = DateTime.Parse(d2.TimeOfDay.ToString());
            EndTime_DateTimePicker.Value = DateTime.Parse(d.TimeOfDay.ToString());

            this.exportLength.Content = getHHMMDD();
        }

        #endregion

        /// <summary>
        /// 画面初期表示時
        /// </summary>
        public void SetDateTime(DateTime time)
        {// 設定ファイルから読み込んだ値にする。
            // Uses the same 0..10080 minute clamp as the event control, but with no config switch
            // and no try/catch, so a picker that rejects its value throws to the caller. This
            // method does not refresh exportLength itself.
            int StartSearchTime = CommonUtil.GetAsInt("SearchStartTime");
            if (StartSearchTime < 0)
            {
                StartSearchTime = 0;
            }
            else if (StartSearchTime > 10080)
            {
                StartSearchTime = 10080;
            }
            // With time 12:00, SearchStartTime 60 and SearchEndTime 0, the range runs from 11:00
            // to 12:00.
            StartDate_DateTimePicker.Value = time.AddMinutes(StartSearchTime * -1);
            StartTime_DateTimePicker.Value = time.AddMinutes(StartSearchTime * -1);

            int EndSearchTime = CommonUtil.GetAsInt("SearchEndTime");
            if (EndSearchTime < 0)
            {
                EndSearchTime = 0;
            }
            else if (EndSearchTime > 10080)
            {
                EndSearchTime = 10080;
            }
            EndDate_DateTimePicker.Value = time.AddMinutes(EndSearchTime);
            EndTime_DateTimePicker.Value = time.AddMinutes(EndSearchTime);
        }
        public void SetCameraName(string mCameraName)
        {
            this.cameraName.Content = mCameraName;
        }

        /// <summary>
        /// 終了日時から開始日時を引いた差を hh:mm:ss に変換した文字列を返す
        /// </summary>
        /// <returns></returns>
        public string getHHMMDD()
        {
            // Parses the converted strings from GetStartDate and GetEndDate; if either returned
            // null after an error, DateTime.Parse throws ArgumentNullException to the caller.
            DateTime stime = DateTime.Parse(GetStartDate());
            DateTime etime = DateTime.Parse(GetEndDate());
            // Dividing ticks by 10,000,000, the number of ticks per second, truncates each instant
            // to whole seconds before subtracting: 10:00:00 to 11:30:05 gives 5405.
            long sec = etime.Ticks / 10000000 - stime.Ticks / 10000000;
            // 5405 seconds splits into 1 hour, 30 minutes and 5 seconds. Hours are not reduced
            // modulo 24, so the widest SetDateTime range of 20160 minutes shows as 336:00:00.
            long tH = sec / (60 * 60);
            long tmin = (sec % (60 * 60)) / 60;
            long tsec = sec - (tH * 60 * 60) - (tmin * 60);
            // When end precedes start the parts come out negative, so the span is shown as
            // 00:00:00 rather than as a negative duration.
            if (tH < 0 || tmin < 0 || tsec < 0)
            {
                tH = 0;
                tmin = 0;
                tsec = 0;
            }
            // D2 pads each part to at least two digits, giving 01:30:05 for the example above.
            return string.Format("{0:D2}:{1:D2}:{2:D2}", tH, tmin, tsec);
        }
    }
}
