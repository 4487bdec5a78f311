/*
 * Handles the visitor-registration button by launching the external PersonRegist.exe, passing it a
 * command line built from all configured servers (comma-joined hosts, ports and encrypted keys), a
 * process-detail option and the quoted operator name. It shows an error dialog when the launch
 * fails. It also keeps the inner grid within the outer grid's size and toggles the HTML output
 * button.
 */
using System.Windows.Controls;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.IO;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows;
using Lorvolin.FaceMatching.UserControls;
using System.Text.RegularExpressions;
using A9EKM_SME_XT02;
using Lorvolin.FaceMatching.Properties;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using Microsoft.Win32;
using System.Reflection;
using System.Windows.Threading;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// FaceMatchingEventSearchPage.xaml の相互作用ロジック
    /// </summary>
    public partial class FaceMatchingEventSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {
        /// <summary>
        /// 訪問登録ボタンクリック処理
        /// </summary>
        /// <param name="sender"></param>
        private void uCVisitorRegistButton1_RegistVisitorButtonClickEvent(object sender)
        {
            // Any playing timeline or real-time alarm video is paused before the registration
            // program starts.
            if (IsPlayTimelineVideo) uCTimelineVideoPanel.uCVideoControler1.Pause();
            if (IsPlayRTAlarmVideo) uCRTAlarmVideoPanel.uCVideoControler1.Pause();

            try
            {
                CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCVisitorRegistButton.registVisitorButton_Click() START");

                //STA-256
                string hostList = null;
                string portList = null;
                string encKeyList = null;
                var srvInfoList = XmlConfig.GetAllServer();
                foreach (XmlConfig.ServerInfo srvInfo in srvInfoList)
                {
                    // The separator is added only after the first server, so two servers yield
                    // lists such as "h1,h2" and "p1,p2".
                    if (hostList != null)
                    {
                        hostList += ",";
                        portList += ",";
                        encKeyList += ",";
                    }
                    hostList += srvInfo.IpAddr;
                    portList += srvInfo.Port;
                    //STA-225 暗号化　ここから
                    string encryptionKey = string.Empty;
                    // A fresh key is obtained for each server and used to encrypt that server's
                    // stored key before it is appended.
                    AE9K.selpc(1, ref encryptionKey);
                    encKeyList += CryptgraphyAES.Encrypt(srvInfo.EncryptionKey, encryptionKey);
                    //STA-225 暗号化　ここまで
                }
                string argCmn = "-a " + hostList;
                argCmn += " -p " + portList;
                // With no configured servers every list stays null, so "-a" and "-p" get empty
                // values and "-k" is left out.
                if (!string.IsNullOrEmpty(encKeyList))
                {
                    argCmn += " -k " + encKeyList;
                }
                argCmn += " -z";

                //STA-225 暗号化追加　ここから
                if (UCRegistFaceImage.processDetailOption == null) UCRegistFaceImage.setRegistProcessDetailOption();
                // The detail option is filled lazily on first use and then reused on later clicks.
                argCmn += " -d " + UCRegistFaceImage.processDetailOption;
                //STA-225 暗号化追加　ここまで

                if (!string.IsNullOrEmpty(CommonUtil.OperationUserName))
                {
                    // The user name is quoted, so a name containing spaces or quotes reaches the
                    // program as one argument.
                    argCmn += " -x " + QuoteArgument(CommonUtil.OperationUserName);
                }

                //595 対応
                CommonUtil.SetCategoryFile();

                //システムのインストール先（通常は”TrunkCapture”）を取得
                string strAssemblyFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                //起動するシステムのパスをセット
                string strPath = System.IO.Path.Combine(Path.GetDirectoryName(strAssemblyFilePath), "PersonRegist.exe");
                // When the launch reports failure, a topmost modal error dialog is shown, and
                // afterwards the registration window is brought back to the front.
                if (!CommonUtil.StartPersonRegist(strPath, argCmn))
                {
                    UCDialog dlg = new UCDialog();

                    string strDlgMsg = Properties.Resources.STR_PERSON_REGISTRATION_ERR_EXECUTED;
                    string strDlgButton = Properties.Resources.STR_01_045;

                    dlg.AddMessage(strDlgMsg, false);
                    dlg.SetBtnName(strDlgButton);
                    dlg.Owner = Window.GetWindow(this);
                    dlg.ExcIconVisibility(System.Windows.Visibility.Visible); //感嘆符マークを表示
                    dlg.Topmost = true;
                    dlg.ShowDialog();
                    //ダイアログを表示したことで、登録画面が背面にあるので最前面に表示する。
                    CommonUtil.ForeGroundPersonRegist(strPath);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are passed to the shared handler, and the END log line below still
                // runs.
                ExceptionAfterProc.AfterProc(ex);
            }

            CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCVisitorRegistButton.registVisitorButton_Click() END");
        }

        /// <summary>
        /// コマンドライン引数として安全に渡せるよう値を引用符で囲む
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>引用符で囲んだ値</returns>
        private static string QuoteArgument(string value)
        {
            // Backslashes just before a quote are doubled and the quote is escaped, so a\"b
            // becomes a\\\"b.
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they don't escape the closing quote: dir\ ends
            // up as "dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// 訪問監視サイズ変更イベント
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">e</param>
        private void gridBack_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Caps the inner grid to the outer grid's current rendered size on every resize.
            gridInsideBack.MaxHeight = gridBack.ActualHeight;
            gridInsideBack.MaxWidth = gridBack.ActualWidth;
        }

        /// <summary>
        /// 訪問監視Viewのイベント有効/無効設定
        /// </summary>
        /// <param name="enable">trueの場合は有効、falseの場合は無効</param>
        new private void SetButtonEnable(bool enable)
        {
            // Only the HTML output button is switched, and because the method is declared with
            // new, calls made through the base type still reach the base version.
            this.uCRTAlarmPanel1.uCHTMLCreate1.btnHTMLOutput.IsEnabled = enable;
        }
    }
}
