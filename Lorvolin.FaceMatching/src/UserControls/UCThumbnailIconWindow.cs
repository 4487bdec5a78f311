/*
 * Shows a window with a thumbnail image and five text fields the caller supplies as ready-made
 * strings. The detailed constructor loads the layout and then fills the named elements. It
 * rethrows any failure in that setup as FaceMatchingException. The close button closes the window.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// Interaction logic for UCThumbnailIconWindow.xaml
    /// </summary>
    public partial class UCThumbnailIconWindow : Window
    {
        #region "Methods"

        /// <summary>
        /// Default Constructor
        /// </summary>
        public UCThumbnailIconWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// UCThumbnailIconWindow
        /// </summary>
        public UCThumbnailIconWindow(BitmapImage pThumbnail,string pSimilarity,string pGender,string pAge,string pEthnicity, string pDateTime)
        {
            try
            {
                // This must run before the assignments below, because it creates imgThumbnail and
                // the text elements they write to.
                InitializeComponent();
                this.imgThumbnail.Source = pThumbnail;

                this.txtSimilarity.Text = pSimilarity;
                this.txtGender.Text = pGender;
                this.txtAge.Text = pAge;
                this.txtEthnicity.Text = pEthnicity;
                this.txtDateTime.Text = pDateTime;
            }
            catch (Exception ex)
            {
                // Callers see FaceMatchingException instead of the underlying exception from
                // loading the layout or assigning the values.
                throw new FaceMatchingException(ex);
            }
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
