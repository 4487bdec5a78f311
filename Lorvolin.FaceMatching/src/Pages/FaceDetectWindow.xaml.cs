#pragma warning disable CS0105
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lorvolin.FaceMatching.Pages;
using System.ComponentModel;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// Interaction logic for FaceDetectWindow.xaml
    /// </summary>
    public partial class FaceDetectWindow : Window
    {
        #region メインウィンドウイベント、デリゲート
        /// <summary>
        /// デレゲート メニューさせたくないよ^^　処理
        /// </summary>
        /// <param name="value"></param>
        public delegate bool MainFormEnableSetDelegate(bool value);

        /// <summary>
        /// デレゲート メニューさせたくないよ^^　メソッド
        /// </summary>
        public MainFormEnableSetDelegate MainFormEnableSet;
        #endregion

        //ステータス更新の中止制御フラグ
        private Boolean _additionalProcessFlag = true;

        ///<summary>
        ///コンストラクタ
        ///</summary>
        public FaceDetectWindow()
        {
            InitializeComponent();
            CancelButton.Focus();
        }

        /// <summary>
        /// Setting additionalProcessFlag to false before closing stops Window_Closing from calling
        /// MainFormEnableSet, so a programmatic close after detection ends does not report a
        /// cancel.
        /// </summary>
        public void Close(bool additionalProcessFlag)
        {
            _additionalProcessFlag = additionalProcessFlag;
            this.Close();
        }

        ///<summary>
        ///キャンセルボタン押下時
        ///</summary>
        private void Cancel()
        {
            // Every close path (button, Enter, Escape, title bar) ends here through
            // Window_Closing. MainFormEnableSet must be assigned before the window can close while
            // the flag is true, or this call throws.
            if (_additionalProcessFlag)
            {
                Boolean result = MainFormEnableSet(false);
            }
        }

        /// <summary>
        /// CancelButtonクリック処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing rather than calling Cancel directly makes the button go through
            // Window_Closing, so cancel logic runs once for every way the window closes.
            this.Close();
        }

        /// <summary>
        /// Windowsクローズ処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// キャンセルボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_KeyUp(object sender, KeyEventArgs e)
        {
            // Handled on KeyUp, and CancelButton gets focus in the constructor, so Enter or Escape
            // cancel without a click.
            switch (e.Key)
            {
                case Key.Enter:
                case Key.Escape:
                    this.Close();
                    break;
            }
        }

    }
}
