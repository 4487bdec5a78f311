/*
 * Wraps a combo box so that a user's choice of one of three resource-defined labels is stored as
 * the code "0", "1" or "2" in the EthnicityCombo dependency property and then announced through
 * EthnicityChanged. The selection handler converts the item text, writes the property and only
 * then raises the event, so subscribers already see the new code. Failures are wrapped in
 * FaceMatchingException and, in the selection handler, passed to ExceptionAfterProc.
 */
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lorvolin.FaceMatching.UserControls
{
    public partial class UCEthnicity : UserControl
    {
        #region プロパティ

        /// <summary>
        /// 人種 デフォルト値
        /// </summary>
        public const string ETHNICITYDEFAULT = null;

        /// <summary>
        /// 人種
        /// </summary>
        public static readonly DependencyProperty EthnicityComboProperty =
        DependencyProperty.Register("EthnicityCombo", typeof(string), typeof(UCEthnicity),
        new UIPropertyMetadata("0"));


        #endregion

        #region イベント

        public delegate void MySelectedEthnicityChangedHandler(object sender, RoutedPropertyChangedEventArgs<object> e);
        public event MySelectedEthnicityChangedHandler EthnicityChanged;

        public string EthnicityCombo
        {
            get { return (string)GetValue(EthnicityComboProperty); }
            set { SetValue(EthnicityComboProperty, value); }
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCEthnicity()
        {
            InitializeComponent();

            // Replaces the registered metadata default "0", so a new control holds null until the
            // user picks an item.
            EthnicityCombo = ETHNICITYDEFAULT;
        }
        #endregion

        #region 非公開メソッド

        #region イベント系

        /// <summary>
        /// イベント起動
        /// </summary>
        /// <param name="e"></param>
        protected void EthnicityChangeThrow(RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Skipping the call when nobody has subscribed avoids a NullReferenceException.
                // Exceptions thrown by subscribers are rewrapped below.
                if (EthnicityChanged != null)
                {
                    EthnicityChanged(this, e);
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        private string ConvComboboxData(string param)
        {
            string ret = null;
            try
            {
                // Compares the item text with localized resource strings. For example, text equal
                // to STR_01_063 yields "1". Text matching none of the three leaves the result
                // null.
                if (Lorvolin.FaceMatching.Properties.Resources.STR_01_062 == param)
                {
                    ret = "0";
                }
                else if (Lorvolin.FaceMatching.Properties.Resources.STR_01_063 == param)
                {
                    ret = "1";
                }
                else if (Lorvolin.FaceMatching.Properties.Resources.STR_01_064 == param)
                {
                    ret = "2";
                }

            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            return ret;
        }
        private void EthnicityComboBox_SelectionChanged(object sender,System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                //利用者の操作によって、値が書き換わった場合のみ処理を行う。
                if (EthnicityComboBox.IsDropDownOpen)
                {
                    // Assumes the items are ComboBoxItem elements. Any other item type throws
                    // InvalidCastException, which the catch below handles.
                    EthnicityCombo = ConvComboboxData(((ComboBoxItem)(EthnicityComboBox.SelectedItem)).Content.ToString());
                    //イベント発生
                    EthnicityChangeThrow(new RoutedPropertyChangedEventArgs<object>(sender, sender));
                }
            }
            catch (Exception ex)
            {
                //トレースログ出力＋ダイアログ表示
                ExceptionAfterProc.AfterProc(ex);
                // Marks the routed event handled so that it stops bubbling to parent elements
                // after the error has been reported.
                e.Handled = true;
            }
        }
        #endregion

        #endregion
    }
}
