/*
 * Shows the running assembly's version in a WPF window and, when the registered licence info has
 * category 1, reveals a licence link. Clicking that link closes this window and opens a
 * registration explanation form modally; other clicks just close the window. Hovering the link
 * turns its text red, and leaving turns it white.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCGetVersionWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class UCGetVersionWindow : Window
    {
        /// <summary>
        /// バージョン情報
        /// </summary>
        public string version { get { return assemblyName.Version.ToString(); } }

        /// <summary>
        /// The version property reads this name, taken from the assembly that contains this code
        /// when the window is created.
        /// </summary>
        private AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();

        private const string REGISTED_KEY = @"RegistedID";

        private string _RegistedKey = string.Empty;

        // UBM対応（集約）
        private const string REGISTED_PATH_GENETEC = @"SOFTWARE\Genetec";
        private string _setupKey = string.Empty;
        private const string SETUP_PASS = @"Identities";
        private const string SETUP_NAME = @"Default User ID";

        /// <summary>
        /// UCGetVersionWindow
        /// </summary>
        public UCGetVersionWindow()
        {
            InitializeComponent();

            // Named elements such as version_label exist only after InitializeComponent, so this
            // must follow it.
            this.version_label.Content = this.version;

            // 無償登録かどうか
            RegistKeyInfoMain info = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;
            // Only category 1 makes the link visible; otherwise it keeps the visibility set in the
            // XAML.
            if (info.Category == 1)
            {
                Licence.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// ライセンス表示をクリックした時のイベント
        /// </summary>
        private void version_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // This window closes first, then ShowDialog blocks until the form is closed, after
                // which the form is disposed.
                this.Close();
                RegistExplanationForm regist = new RegistExplanationForm();

                regist.ShowDialog();
                regist.Dispose();
                regist = null;
            }
            catch (Exception ex)
            {
                // Errors go to the shared handler, and the event is marked handled so no further
                // mouse handling runs.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void version_MouseDown_all(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void version_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Red marks the link as clickable while the pointer is over it.
            Licence.Foreground = Brushes.Red;
        }

        private void version_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Licence.Foreground = Brushes.White;
        }

    }
}
