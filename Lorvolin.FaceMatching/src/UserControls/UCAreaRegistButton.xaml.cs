/*
 * A WPF control whose button opens the appearance-interval registration window, using the engine
 * returned by CommonUtil.GetAsmSDK(). Each click writes START and END debug logs. A failure is
 * passed to the shared exception handler and marks the routed event as handled.
 */
using System;
using Genetec.Sdk;
using System.Windows;
using System.Windows.Controls;

using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.Dialogs;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCAreaRegistButton.xaml の相互作用ロジック
    /// </summary>
    public partial class UCAreaRegistButton : ucDateTimeContain
    {
        //SDKのインスタンス
        private IEngine _sdk;

        public UCAreaRegistButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the given engine in _sdk for this control.
        /// </summary>
        public void Initialize(IEngine sdk)
        {
            _sdk = sdk;
        }

        /// <summary>
        /// 登場区間登録起動ボタンのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void registButton_Click(object sender, RoutedEventArgs e)
        {

            // Setting e.Handled on failure stops the click event from bubbling to parent elements.
            try
            {
                //ログ出力
                CommonUtil.Log("MainAp", CommonUtil.Level.Debug,
                    "UCAreaRegist.UCAreaRegistButton.registButton_Click() START");
                

                //登場区間登録画面表示
                AreaRegistWindow.ShowAreaRegistWindow(CommonUtil.GetAsmSDK());
            }
            catch (Exception ex)
            {
                //例外共通処理
                ExceptionAfterProc.AfterProc(ex);

                //イベントのキャンセル(releaseでのエラーが前から出ていたので)
                e.Handled = true;
            }

            // The exception is swallowed, so END is logged even if the window failed to open.
            CommonUtil.Log("MainAp", CommonUtil.Level.Debug,
                "UCAreaRegist.UCAreaRegistButton.registButton_Click() END");
        }
    }
}
