/*
 * Shows a calendar whose display language is set to en-US. On every selection change it stores the
 * selected date as text in date, then passes the same sender and arguments on to any
 * CalendarChanged subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lorvolin.FaceMatching.Utilitys;
using System.Windows.Markup;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCCalendorUtility.xaml の相互作用ロジック
    /// </summary>
    public partial class UCCalendorUtility : ucDateTimeContain
    {
        public string date { get; set; }

        public UCCalendorUtility()
        {
            InitializeComponent();
            calendar1.Language = XmlLanguage.GetLanguage("en-US");

        }


        public event MySelectedDatesChangedHandler CalendarChanged;
        public delegate void MySelectedDatesChangedHandler(object sender, SelectionChangedEventArgs e);


        private void calendar1_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                // SelectedDate is nullable, and its ToString gives an empty string when nothing is
                // selected, so date becomes "" rather than null.
                date = calendar1.SelectedDate.ToString();
                if (CalendarChanged != null)
                {
                    CalendarChanged(sender, e);
                }
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
                e.Handled = true;

            }
        }
    }
}
