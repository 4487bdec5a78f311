/*
 * Provides an attached IsNumeric property for a WPF TextBox. Setting it true hooks KeyDown to let
 * only digit and a few editing keys through, hooks TextChanged, and registers a paste handler that
 * cancels the paste. Setting it false removes the key and text handlers. All wiring happens in the
 * change callback, so it follows each change of the property on that TextBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvolin.FaceMatching.Utilitys
{
    internal class TextBoxIsNumeric
    {
        /// <summary>
        /// The default is false, so a TextBox without the property is left alone; the callback runs
        /// only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty IsNumericProperty =
            DependencyProperty.RegisterAttached("IsNumeric", typeof(bool), typeof(TextBoxIsNumeric), new UIPropertyMetadata(false,
                new PropertyChangedCallback(IsNumericChanged)));

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static bool GetIsNumeric(DependencyObject obj)
        {
            // Returns the default false for any object on which the property was never set.
            return (bool)obj.GetValue(IsNumericProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static void SetIsNumeric(DependencyObject obj, bool value)
        {
            // On an object that is not a TextBox the value is stored, but the callback returns
            // without hooking anything.
            obj.SetValue(IsNumericProperty, value);
        }

        private static void IsNumericChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox target = sender as TextBox;
            if (target == null)
            {
                return;
            }
            // Removing first means that repeated true settings never attach a second copy;
            // removing a handler that is not attached has no effect.
            target.KeyDown -= new KeyEventHandler(OnKeyDown);
            target.TextChanged -= new TextChangedEventHandler(OnTextChanged);

            bool newValue = (bool)e.NewValue;
            if (newValue)
            {
                // 半角数字以外をキーオファ
                target.KeyDown += new KeyEventHandler(OnKeyDown);

                // テキストの編集
                target.TextChanged += new TextChangedEventHandler(OnTextChanged);

                // クリップボードから貼り付け防止. ターゲットのAttachedProperty数値以外貼り付けできない
                DataObject.AddPastingHandler(target, TextBoxPastingEventHandler);
            }
        }

        /// <summary>
        /// キーオファ
        /// </summary>
        /// <param name="sender">TextBoxペイストイベントの発信元</param>
        /// <param name="e">キーイベント引数</param>
        public static void OnKeyDown(object sender, KeyEventArgs e)
        {
        // nullの場合はreturn
        var numeric = sender as TextBox;
            if (numeric == null)
            {
                return;
            }

            // 数値以外が入力された場合handleして値の更新を中止に変更する
            if ((Key.D0 <= e.Key && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) ||
                (Key.NumPad0 <= e.Key && e.Key <= Key.NumPad9) ||
                Key.Delete == e.Key || Key.Back == e.Key ||
                Key.Tab == e.Key)
            {
                // Passes top-row digits without Shift, number-pad digits, Delete, Backspace and
                // Tab; every other key, Shift with a digit included, is marked handled.
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// テキスト入力
        /// </summary>
        /// <param name="sender">TextBoxのテキスト変更イベントの発信元</param>
        /// <param name="e">TextBoxのチェンジ引数</param>
        private static void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // nullの場合はreturn
            var target = sender as TextBox;
            if (target == null)
            {
                return;
            }
        }

        /// <summary>
        /// クリップボードからの貼り付けの種類に対応する関連メソッド
        /// </summary>
        /// <param name="sender">TextBoxペイストイベントの発信元</param>
        /// <param name="e">貼り付けイベント引数</param>
        private static void TextBoxPastingEventHandler(object sender, DataObjectPastingEventArgs e)
        {
            // 貼り付け前のTextBox
            var target = sender as TextBox;
            // 貼り付けをしようとしているテキスト
            var s = e.DataObject.GetData(typeof(string)) as string;
            // 貼り付けをしようとしているテキストをValidate
            s = ValidateValue(s);
            // 値が１文字以上なら変更する
            if (target != null && !string.IsNullOrEmpty(s))
            {
                // ValidateValue always returns null, so this assignment never runs and each paste
                // ends cancelled with the text unchanged.
                target.Text = s;
            }

            // 貼り付けを中止
            e.CancelCommand();
            // キーのハンドルがが終わったことを登録
            e.Handled = true;
        }

        /// <summary>
        /// 貼り付けテキストを検証するスタティックメソッド
        /// </summary>
        /// <param name="text">コピーしたテキスト</param>
        /// <returns>常にnull（貼り付けは行わない）</returns>
        private static string ValidateValue(string text)
        {
            return null;
        }

        /// <summary>
        /// TextBoxに適用しているPreviewExecutedイベントのイベントハンドラ
        /// </summary>
        /// <param name="sender">PreviewExecutedイベントの発信元</param>
        /// <param name="e">PreviewExecutedイベントのイベント引数</param>
        private void textBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // コピー、Cut、貼り付けの場合はハンドル済みにする
            if (
                e.Command == ApplicationCommands.Copy
                    ||
                e.Command == ApplicationCommands.Cut
                    ||
                e.Command == ApplicationCommands.Paste
            )
            {
                // Only copy, cut and paste are marked handled, which stops them from running;
                // every other command passes through.
                e.Handled = true;
            }
        }
    }
}
