/*
 * A password entry control that stacks a PasswordBox over a TextBox and uses the TextBox as the
 * store of the current value. Typed input goes through passwordboxFront_PreviewTextInput, which
 * drops text outside printable ASCII. It then reaches passwordboxFront_PasswordChanged, which
 * copies the password into textboxBack and raises PWTextChanged. Pressing and holding the mouse on
 * the border swaps which box is visible, so the plain text shows. Assigning a non-empty Password
 * puts a digit placeholder in the masked box and sets initvalue, so the first key press or change
 * empties the box before real input.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// PasswordTextBox.xaml の相互作用ロジック
    /// </summary>
    public partial class PasswordTextBox : UserControl
    {
        /// <summary>
        /// Raised with null event args each time a change passes through PasswordChanged to the
        /// text box, including the empty assignments that clear the placeholder.
        /// </summary>
        public event System.EventHandler PWTextChanged;

        // クリックで表示可能な標準機能を使うと初期値の処理が
        // 面倒なので、クリック表示機能は自前で実装した。
        // パスワードボックスの初期値が設定されているときだけ使う制御用変数。
        private bool initvalue = false;

        public PasswordTextBox()
        {
            InitializeComponent();
        }


        // 半角英数文字のみチェック
        public static bool IsAlphanumeric(string target)
        {
            try
            {
                // Because of the + quantifier an empty string fails. A null target makes IsMatch
                // throw, which is caught and returns false. For example "abc123" passes and "abc
                // 123" fails.
                return new Regex(@"^[0-9a-zA-Z]+$").IsMatch(target);
            }
            catch (Exception)
            {
                return false;
            }
        }

        // 半角ASCII(0x20～0x7E)のみチェック
        public static bool IsASCII(string target)
        {
            try
            {
                // The range runs from space to tilde, so "pass word" passes, but a tab, a newline
                // or a full-width character fails.
                return new Regex(@"^[\x20-\x7E]+$").IsMatch(target);
            }
            catch (Exception)
            {
                return false;
            }
        }

        // 平文表示制御
        public void ShowPlainText(bool show)
        {
            if (show)
            {
                // 入力データコントロールからはずすため、Visibilityを動的に調整。
                passwordboxFront.Visibility = System.Windows.Visibility.Collapsed;
                textboxBack.Visibility = System.Windows.Visibility.Visible;
                textboxBack.Focus();
                // Puts the caret after the last character, such as index 8 for an eight-character
                // password, so editing continues at the end.
                textboxBack.SelectionStart = textboxBack.Text.Length;
            }
            else
            {
                passwordboxFront.Visibility = System.Windows.Visibility.Visible;
                textboxBack.Visibility = System.Windows.Visibility.Collapsed;
                this.borderShowPlainText.Background = null;
                passwordboxFront.Focus();
            }
        }

        /// <summary>
        /// The getter reads textboxBack, so it returns the assigned value even while the masked box
        /// still shows the placeholder digits.
        /// </summary>
        public string Password
        {
            get
            {
                // 平文パスワード表示機能をもっているのは仕様なのでテキストボックスから取ってくる
                return textboxBack.Text;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    passwordboxFront.Password = value;
                    textboxBack.Text = value;
                }
                else
                {
                    // 一旦数字で埋めてしまう方法をとる。
                    passwordboxFront.Password = "0123456789";

                    // 先に平文テキストを設定する。この設定をしてから数字が書いてある
                    // パスワードボックスのkeydownを発火させるまではパスワードには
                    // 実際のパスワードは渡らない。
                    textboxBack.Text = value;

                    // この変数をonにしてからパスワードボックス変更イベントに触る時は変数の状態を見て動く。
                    initvalue = true;                    
                }
            }
        }

        public string Text
        {
            get
            {
                return Password;

            }
            set
            {
                Password = value;
            }
        }

        /// <summary>
        /// Only the password box is limited, so a longer value assigned through Password is still
        /// stored in full in textboxBack.
        /// </summary>
        public int MaxLength
        {
            get
            {
                return passwordboxFront.MaxLength;
            }
            set
            {
                passwordboxFront.MaxLength = value;
            }
        }


        /// <summary>
        /// 日本語なども含め、直接テキストが入力された場合のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void passwordboxFront_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is System.Windows.Controls.PasswordBox)
            {

                // Marking the event handled stops the whole composition from reaching the box, so
                // IME output that contains any non-ASCII character is dropped entirely.
                if (IsASCII(e.Text) == false)
                {
                    // 半角ASCIIでないと判断されたら入力イベントを処理中と判断してイベントから抜けてもらい、
                    // 入力データをセットせずにする
                    e.Handled = true;
                }
            }
        }


        /// <summary>
        /// 半角キーボード入力に対する文字変化イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void passwordboxFront_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.PasswordBox)
            {
                PasswordBox targetpasswordbox = (PasswordBox)sender;

                // This runs when the box changes while the placeholder is still in place. The flag
                // is cleared first so that the nested PasswordChanged raised by the empty
                // assignment takes the normal path, which empties textboxBack and raises
                // PWTextChanged.
                if (initvalue)
                {
                    // 動作中に困るので変数をオフに。
                    // 動かす場合、初期値代入もあるのでパスワードボックスの値を消す必要がある。
                    initvalue = false;
                    targetpasswordbox.Password = String.Empty;

                    e.Handled = true;
                    return;
                }

                // 中身のテキストボックスを入力内容と連動させる
                this.textboxBack.Text = targetpasswordbox.Password;

                // パスワード変更イベントを発火させる
                OnPasswordChanged(null);
            }
        }

        protected virtual void OnPasswordChanged(EventArgs e)
        {
            if (PWTextChanged != null)
                PWTextChanged(this, e);
        }


        /// <summary>
        /// 初期値が設定されている場合にパスワードボックスを空欄にする。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void passwordboxFront_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is System.Windows.Controls.PasswordBox)
            {
                PasswordBox targetpasswordbox = (PasswordBox)sender;

                // 初期値だったらパスワードボックスのデータを空欄にする
                if (initvalue)
                {
                    initvalue = false;
                    targetpasswordbox.Password = String.Empty;
                }
            }
        }


        private void borderShowPlainText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border)
            {
                Border border = (Border)sender;
                // The plain text stays shown only while the button is held, because
                // MouseLeftButtonUp calls ShowPlainText(false).
                ShowPlainText(true);
                // 目玉ボタンから指が離れてもイベントを取れるようにする。
                System.Windows.Input.Mouse.Capture(border);
            }
        }
        private void borderShowPlainText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border)
            {
                Border border = (Border)sender;
                ShowPlainText(false);
                
                // マウス離れイベントを受け取る制御を抜く。
                if (System.Windows.Input.Mouse.Captured == border)
                {
                    // Capture is released only if this border still holds it, which leaves any
                    // other element's capture untouched.
                    System.Windows.Input.Mouse.Capture(null);
                }
            }
        }
    }
}
