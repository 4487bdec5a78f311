using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Text;
using System.Windows;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCDialog.xaml クラスの相互作用ロジック
    /// </summary>
    public partial class UCDialog : Window
    {
        /// <summary>
        /// Messages accumulate across AddMessage calls on the same instance; nothing here ever
        /// clears this buffer.
        /// </summary>
        private StringBuilder dialogMsg = new StringBuilder();

        /// <summary>
        /// Cancel Cancel window
        /// </summary>
        public delegate void CancelOKClick();
        /// <summary>
        /// Cancel window
        /// </summary>
        public event CancelOKClick SearchCancelClick;

        /// <summary>
        /// Delegate to cancel cancel Ok.
        /// </summary>
        public delegate void CancelCancelClick();
        /// <summary>
        /// Event of cancel cancel.
        /// </summary>
        public event CancelCancelClick SearchCancelCancel;

        public UCDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This function adds a message string to the dialog.
        /// Function adds string to dialog message whenever is opened.
        /// </summary>
        /// <param name="msg">dialog message</param>
        public void AddMessage(string msg, bool IsOkCancel = false)
        {
            try
            {
                // The first message goes in alone; each later one is put on its own line, so "A"
                // then "B" gives "A\nB".
                if (String.Empty.Equals(this.dialogMsg.ToString()))
                {
                    this.dialogMsg.Append(msg);
                }
                else
                {
                    this.dialogMsg.Append(Environment.NewLine);
                    this.dialogMsg.Append(msg);
                }

                //Set the Button Visibility 
                if (IsOkCancel)
                {
                    // OK/Cancel mode hides the single close button; the two button sets are never
                    // visible together because they share one grid cell.
                    this.buttonOK.Visibility = Visibility.Visible;
                    this.buttonCancel.Visibility = Visibility.Visible;
                    this.button1.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.button1.Visibility = Visibility.Visible;
                    this.buttonOK.Visibility = Visibility.Hidden;
                    this.buttonCancel.Visibility = Visibility.Hidden;
                }

                // The whole accumulated text is rewritten each time, not just the new message.
                this.textBlock1.Text = dialogMsg.ToString();
            }
            catch (Exception ex)
            {
                //Throw the exceptions to outer layers.
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// This function sets the button display name in Try again button.
        /// </summary>
        /// <param name="msg">button name</param>
        public void SetBtnName(string msg)
        {
            this.button1.Content = msg;
        }

        /// <summary>
        /// ExcIconVisibility
        /// </summary>
        /// <param name="v">Visibility</param>
        public void ExcIconVisibility(Visibility v)
        {
            imgExcIcon.Visibility = v;
        }

        /// <summary>
        /// This function closes the dialog when TRY AGAIN is clicked.
        /// </summary>
        /// <param name="sender">Object passed in.</param>
        /// <param name="e">Event arguments.</param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        ///<summary>
        /// This function cancel cancel the search process if it is cancel.
        ///Function cancel searches process if its canceled.
        ///</summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            //Check if the search cancel dialog is null.
            if (this.SearchCancelCancel != null)
            {
                //Cancel the search cancel cancel
                SearchCancelCancel();
            }
            // SearchCancelCancel is raised before closing, unlike BtnOK_Click which closes first.
            this.Close();
        }

        ///<summary>
        /// This function cancel OK the search process if its cancel OK.
        ///Function cancel OK search process, if its canceled.
        ///</summary>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // The window closes before subscribers run, so a handler that shows another dialog is
            // not stacked over this one.
            this.Close();
            //Check if the search cancel dialog is null.
            if (this.SearchCancelClick != null)
            {
                //Cancel OK the stream
                SearchCancelClick();
            }
        }
    }
}
