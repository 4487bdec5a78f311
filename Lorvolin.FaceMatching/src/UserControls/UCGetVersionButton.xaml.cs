/*
 * A WPF user control shows a logo image and opens a version window as a modal dialog when clicked.
 * Callers pick the logo directly, through SetLogo based on the engine's FMUnit entities, or set
 * demo and expiry captions from license state. Images load from assembly resources through
 * relative pack URIs.
 */
using Lorvolin.FMGenetec.Sdk;
using Lorvolin.FMGenetec.Sdk.Entities;
using System;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCGetVersionButton.xaml の相互作用ロジック
    /// </summary>
    public partial class UCGetVersionButton : UserControl
    {
        public UCGetVersionButton()
        {
            InitializeComponent();
        }

        public void SetLorvolinLogo()
        {
            image1.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;component/Resources/Face_2.bmp", UriKind.Relative));
        }

        /// <summary>
        /// ShowDialog blocks until the window closes; any exception goes to the shared handler, and
        /// the click is then marked handled.
        /// </summary>
        private void VersionLogo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var win = new UCGetVersionWindow();
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                Utilitys.ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        public void SetUnregistLogo()
        {
            image1.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;component/Resources/Face_2_unregist.png", UriKind.Relative));
        }

        public void SetBlackListLogo()
        {
            image1.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;component/Resources/Face_2_BL.png", UriKind.Relative));
        }

        /// <summary>
        /// Both captions are shown only when unlicensed; expDate is appended to the date label only
        /// while not expired, and licensed mode collapses both.
        /// </summary>
        public void SetDispLorvolinLogoExp(string expDate, bool expired, bool licenced)
        {
            if (!licenced)
            {
                TextDemo.Text = Properties.Resources.STR_LOGO_DEMO_TEXT;
                TextDemo.Visibility = Visibility.Visible;
                if (expired)
                {
                    TextExpire.Text = Properties.Resources.STR_LOGO_EXPIRED;
                }
                else
                {
                    TextExpire.Text = Properties.Resources.STR_LOGO_EXPIRED_DATE + expDate;
                }
                TextExpire.Visibility = Visibility.Visible;
            }
            else
            {
                TextDemo.Visibility = Visibility.Collapsed;
                TextExpire.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only the first FMUnit whose converted server version is at least 200 decides the logo,
        /// and the break skips the rest; with no such unit the current image stays.
        /// </summary>
        public void SetLogo(IEngine asmsdk)
        {
            foreach (Lorvolin.FMGenetec.Sdk.Entities.FMUnit unit in asmsdk.GetEntity(EntityType.FMUnit))
            {
                int ver = Utilitys.CommonUtil._versionStringToInt(unit.ServerVersion);
                // Registration mode selects the unregistered logo, and any other operation mode
                // selects the black-list logo.
                bool RegMode = unit.OperationMode == UnitOperation.RegMode ? true : false;
                if (ver >= 200)//Ver2.0以降
                {
                    if (RegMode)
                    {
                        SetUnregistLogo();
                    }
                    else
                    {
                        SetBlackListLogo();
                    }
                    break;
                }
            }
        }
    }
}
