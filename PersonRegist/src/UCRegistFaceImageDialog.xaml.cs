/*
 * A window that records whether its yes or no button was clicked in iBtnVal (0 for yes, 1 for no)
 * and then closes, so the caller reads iBtnVal after it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace PersonRegist
{
    /// <summary>
    /// UCRegistFaceImageDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRegistFaceImageDialog : Window
    {
        /// <summary>
        /// If the window closes without either button, this keeps its default of 0, the same value
        /// as yes.
        /// </summary>
        public  int iBtnVal { get; set; }

        public UCRegistFaceImageDialog()
        {
            InitializeComponent();
        }

        private void yesButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                iBtnVal = 0;
                this.Close();
            }
            catch (Exception ex)
            {
                // Exceptions from closing go to the shared handler and the event is marked
                // handled.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
            return;
        }

        private void noButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                iBtnVal = 1;
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
            return;
        }

    }
}
