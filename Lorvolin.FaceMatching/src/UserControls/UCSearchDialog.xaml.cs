using System.Windows;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    ///UCSearchDialog class interface logic 
    /// </summary>
    public partial class UCSearchDialog : Window
    {
        /// <summary>
        /// Cancel window delegate.
        /// </summary>
        public delegate void CancelOKClick();
        /// <summary>
        /// Cancel window event.
        /// </summary>
        public event CancelOKClick SearchCancelClick;

        /// <summary>
        /// Initaialize the UC Dialog.
        /// </summary>
        public UCDialog Dialog = null;

        /// <summary>
        /// Boolean value to check if window is shown.
        /// </summary>
        public bool IsSearchCanceldialogShown = false;

        /// <summary>
        /// Cancel here only asks for confirmation; the search is told to stop only if the user
        /// presses OK in the UCDialog.
        /// </summary>
        public UCSearchDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This function closes the dialog when cancel button is clicked.
        /// </summary>
        /// <param name="sender">Object passed in.</param>
        /// <param name="e">Event arguments.</param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            //Check if UC dialog is not null
            if (this.Dialog != null)
            {
                //Make dialog null
                this.Dialog = null;
            }
            //Get new instance of UCDialog
            this.Dialog = new UCDialog();
            //Show the new instance of UCDialog with search cancel message
            this.Dialog.AddMessage(Properties.Resources.STR_01_066, true);
            //Store delegate for cance search in Dialog
            this.Dialog.SearchCancelClick += new UCDialog.CancelOKClick(this.SearchCancelOK);
            //Store delegate for cance cancel search in Dialog
            this.Dialog.SearchCancelCancel += new UCDialog.CancelCancelClick(this.SearchCancelCancel);
            //Let the search cancel disable clicking this cancel button when its shown.
            this.IsSearchCanceldialogShown = true;
            //Show the dialog
            this.Dialog.ShowDialog();
        }

        /// <summary>
        /// Stop the search if its cancelled.
        /// </summary>
        private void SearchCancelOK()
        {
            //Let the search process be able to cancel.
            this.IsSearchCanceldialogShown = false;
            //Check search cancel delegate not null.
            if (this.SearchCancelClick != null)
            {
                //Notify the search cancel using delegate.
                this.SearchCancelClick();
            }
        }

        /// <summary>
        /// Cancels the search cancel.
        /// </summary>
        private void SearchCancelCancel()
        {
            //Enable Cancel button by setting flag to false.
            this.IsSearchCanceldialogShown = false;
        }
    }
}
