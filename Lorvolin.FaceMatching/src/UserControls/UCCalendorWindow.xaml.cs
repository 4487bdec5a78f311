/*
 * A popup calendar window that copies the selected date from calendarUtility1 into date and closes
 * on the first selection change, so a caller reading date after ShowDialog receives it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCCalendorWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class UCCalendorWindow : ucDateTimeContainWindow
    {
        /// <summary>
        /// 日付
        /// </summary>
        public string date { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCCalendorWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// カレンダー変更済み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calendarUtility1_CalendarChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The value is copied before Close, so it is already set when the caller's
                // ShowDialog returns. Closing another way leaves date null.
                date = calendarUtility1.date;
                this.Close();

            }
            catch (Exception ex)
            {
                Lorvolin.FaceMatching.Utilitys.ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }

        }

    }
}
