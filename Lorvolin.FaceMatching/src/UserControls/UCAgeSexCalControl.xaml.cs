/*
 * Backs a date-and-month picker: a Windows Forms DateTimePicker hosted in SrhDate and a WPF combo
 * box named monthBox. The constructor builds the XAML tree and then calls InitCalendar.
 * InitCalendar sets the picker to the first day of the month before the end date that
 * CommonUtil.GetStartTimeDate fills in, and it seeds month from the combo index. After that,
 * monthBox_SelectionChanged keeps month in step with the chosen item. GetDate and GetMonth read
 * the current values back out.
 */
using System;
using System.Windows.Controls;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCAgeSexCalControl.xaml の相互作用ロジック
    /// </summary>
    public partial class UCAgeSexCalControl : ucDateTimeContain
    {
        #region プロパティ

        #region 開示日時
        /// <summary>
        /// 開示日時
        /// </summary>
        public DateTime dt { get; set; }
        #endregion

        #region 月選択のインデックス
        /// <summary>
        /// 選択された月数
        /// </summary>
        public int month{ get; set; }
        #endregion

        #region 日付選択コントロール
        /// <summary>
        /// 日付選択コントロール
        /// </summary>
        public System.Windows.Forms.DateTimePicker ReportDateTimePicker
        {
            // The as-cast yields null when SrhDate's child is not a DateTimePicker, and then
            // InitCalendar and GetDate throw a NullReferenceException.
            get { return SrhDate.Child as System.Windows.Forms.DateTimePicker; }
        }
        #endregion

        #endregion

        #region 変数
        /// <summary>
        /// カレンダーコントロールユーザコントロール
        /// </summary>
        private UCCalendorControl calControl = new UCCalendorControl();
        #endregion

        #region 関数
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCAgeSexCalControl()
        {
            try
            {

                // InitCalendar must run after InitializeComponent, because it reads SrhDate and
                // monthBox, which the XAML creates. Any failure is passed to ExceptionAfterProc,
                // so the constructor does not throw.
                InitializeComponent();
                InitCalendar();

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 選択中の日付
        /// </summary>
        /// <returns></returns>
        public string GetDate()
        {
            // 'T' is not a custom format specifier, so it is copied literally between the date and
            // the 24-hour time, which ends in three millisecond digits.
            string retDate = ReportDateTimePicker.Value.ToString("yyyy-MM-ddTHH:mm:ss.fff");

            return retDate;
        }

        /// <summary>
        /// 指定時期の取得
        /// </summary>
        /// <returns></returns>
        public int GetMonth()
        {
            return month;

        }
        #endregion

        #region イベントハンドラー
        /// <summary>
        /// 選択項目が変更された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void monthBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The month number comes from the item's displayed text, not its index. A null
                // selection or non-numeric content throws, which leaves month unchanged and marks
                // the event handled.
                month = System.Int32.Parse(((ComboBoxItem)monthBox.SelectedItem).Content.ToString());
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        #region カレンダー初期化処理
        /// <summary>
        /// カレンダー初期化処理
        /// </summary>
        public void InitCalendar()
        {
            // データフォーマットを変更
            ReportDateTimePicker.CustomFormat = GetDateFormat();
            DateTime strdt = new DateTime();
            DateTime enddt = new DateTime();

            // Both dates are filled by ref, but only enddt is used below.
            CommonUtil.GetStartTimeDate(ref strdt, ref enddt);

            // AddMonths(-1) rolls the year back when needed: an end date in January gives December
            // of the previous year, and the picker is set to its 1st.
            int year = enddt.AddMonths(-1).Year;
            int mon = enddt.AddMonths(-1).Month;
            int day = 1;
            DateTime tmpDateTime = new DateTime(year, mon, day);
            ReportDateTimePicker.Value = tmpDateTime;

            // ComboBoxの初期表示
            if(0 <= monthBox.SelectedIndex && monthBox.SelectedIndex < 12)
            {
                month = monthBox.SelectedIndex + 1;
            }
            else
            {
                month = 1;
            }
        }
        #endregion
    }
}
