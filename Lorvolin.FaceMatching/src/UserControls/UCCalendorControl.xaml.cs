/*
 * A date field whose icon opens a calendar popup just below the control, stores the picked date as
 * text in selectDate, then raises CalendarIconClickEvent. Separately, it passes a date-time
 * picker's value changes on as ChangeDateTimeEvent. Errors in either handler go to
 * ExceptionAfterProc.AfterProc.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms.Integration;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCCalendorControl.xaml の相互作用ロジック
    /// </summary>
    public partial class UCCalendorControl : ucDateTimeContain
    {
        /// <summary>
        /// 選択日付
        /// </summary>
        public string selectDate { get; set; }

        /// <summary>
        /// カレンダーアイコンクリックイベント用
        /// </summary>
        public event CalendarIconClick CalendarIconClickEvent;

        /// <summary>
        /// 日付変更クリックイベント用
        /// </summary>
        public event ChangeDateTime ChangeDateTimeEvent;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCCalendorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// カレンダーアイコンクリック済み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DateImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                UCCalendorWindow window = new UCCalendorWindow();
                window.WindowStartupLocation = WindowStartupLocation.Manual;

                // The panel's top-left in screen coordinates plus its rendered height puts the
                // popup just under it. For example, a panel at screen (100, 200) that is 30 high
                // gives Left 100 and Top 230.
                Point point = controlPanel.PointToScreen(new Point(0, 0));
                window.Left = point.X;
                window.Top = point.Y + controlPanel.RenderSize.Height;

                // ShowDialog blocks until the popup closes, so window.date is read only after the
                // user picks a date or dismisses the window.
                window.ShowDialog();

                //カレンダーウィンドウの日付取得
                if (window.date != null)
                {
                    // A null date leaves selectDate unchanged. A string DateTime.Parse cannot read
                    // throws into the catch below, and then the click event is not raised.
                    DateTime outputTime = DateTime.Parse(window.date);
                    selectDate = outputTime.ToString("yyyy/MM/dd");
                }

                // The event is raised whether or not a new date was picked.
                if (CalendarIconClickEvent != null)
                {
                    CalendarIconClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                Lorvolin.FaceMatching.Utilitys.ExceptionAfterProc.AfterProc(ex);
                // Marks the mouse event handled so it stops routing after a failure.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 日付変更済み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            try
            {

                if (ChangeDateTimeEvent != null)
                {
                    // The picker's own sender and args are passed through unchanged.
                    ChangeDateTimeEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                Lorvolin.FaceMatching.Utilitys.ExceptionAfterProc.AfterProc(ex);
            }
        }

    }
}
