/*
 * Provides a window that collects message lines and shows either a single close button or an
 * OK/Cancel pair, depending on the latest AddMessage call. Callers build the text with AddMessage,
 * can relabel the close button or toggle the exception icon, and subscribe to SearchCancelClick or
 * SearchCancelCancel to learn whether OK or Cancel was pressed. Each of the three click handlers
 * closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using Lorvolin.FaceMatching.AlarmPlugin.Utilitys;

namespace Lorvolin.FaceMatching.AlarmPlugin.UserControls
{
    /// <summary>
    /// UCDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class UCDialog : Window
    {
        /// <summary>
        /// Holds every message added so far, joined by newlines. Nothing clears it, so the dialog
        /// text only grows across calls.
        /// </summary>
        private StringBuilder dialogMsg = new StringBuilder();
        public delegate void CancelOKClick();
        public delegate void CancelCancelClick();

        public event CancelOKClick SearchCancelClick;
        public event CancelCancelClick SearchCancelCancel;

        public UCDialog()
        {
            InitializeComponent();
        }

        public void AddMessage(string msg, bool IsOkCancel = false)
        {
            try
            {
                // The first message is appended as is and each later one after
                // Environment.NewLine, so adding "A" and then "B" shows A on one line and B on the
                // next.
                if (string.Empty.Equals(this.dialogMsg.ToString()))
                {
                    this.dialogMsg.Append(msg);
                }
                else
                {
                    this.dialogMsg.Append(Environment.NewLine);
                    this.dialogMsg.Append(msg);
                }

                // Button visibility follows only the latest call's IsOkCancel, so a later plain
                // message hides an earlier OK/Cancel pair. Hidden buttons still keep their layout
                // space.
                if (IsOkCancel)
                {
                    buttonOK.Visibility = System.Windows.Visibility.Visible;
                    buttonCancel.Visibility = System.Windows.Visibility.Visible;
                    button1.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    button1.Visibility = System.Windows.Visibility.Visible;
                    buttonOK.Visibility = System.Windows.Visibility.Hidden;
                    buttonCancel.Visibility = System.Windows.Visibility.Hidden;
                }

                // The whole accumulated text is reassigned on every call rather than only the new
                // line.
                this.textBlock1.Text = this.dialogMsg.ToString();
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
        /// <summary>
        /// CloseButtonNameを設定
        /// </summary>
        /// <param name="msg"></param>
        public void SetBtnName(string msg)
        {
            this.button1.Content = msg;
        }

        /// <summary>
        /// ExceptionIconの表示状態を設定
        /// </summary>
        /// <param name="v"></param>
        public void ExcIconVisibility(Visibility v)
        {
            this.imgExcIcon.Visibility = v;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel raises SearchCancelCancel before closing, so its subscribers run while the
            // window is still open.
            if (SearchCancelCancel != null)
            {
                SearchCancelCancel();
            }
            Close();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // OK closes first and raises SearchCancelClick afterwards, so its subscribers run
            // after the window has closed, the reverse order from Cancel.
            Close();
            if (SearchCancelClick != null)
            {
                SearchCancelClick();
            }
        }
    }
}
