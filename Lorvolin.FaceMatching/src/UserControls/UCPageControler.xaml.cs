/*
 * Implements a pager control that keeps a current page number and a maximum page, shows both as
 * three-digit text, and raises CurrentPageValueChanged when the page moves. The top, bottom, next
 * and previous buttons and the page text box all end by assigning CurrentPageValue. Its setter
 * checks the range and calls OnCurrentPageValueChanged, which refreshes the text, the button
 * states and the CurrentPage dependency property. A caller can set IsEvent to false before
 * assigning a page to suppress the next notification. Errors in properties and constructors are
 * wrapped in FaceMatchingException, while button and text box handlers pass them to
 * ExceptionAfterProc.AfterProc.
 */
using System;
using Lorvolin.FaceMatching.Utilitys;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCPageControler.xaml の相互作用ロジック
    /// </summary>
    public partial class UCPageControler : UserControl
    {
        /// <summary>
        /// When false, the next CurrentPageValue assignment updates the display without raising
        /// CurrentPageValueChanged; it is reset to true after every assignment, whether or not the
        /// page changed.
        /// </summary>
        public bool IsEvent = true;

        /// <summary>
        /// Lower bound checked by the CurrentPageValue setter; it is public, static and writable,
        /// so changing it affects every instance. The button and text box handlers use 1 as their
        /// own lower bound instead.
        /// </summary>
        public static decimal DefMinValue = 0;

        private decimal MaxValue = 0;
        /// <summary>
        /// Backing value for CurrentPageValue; it starts at DefMinValue, which is 0 unless it was
        /// changed before the instance is created.
        /// </summary>
        private decimal currentPageValue = DefMinValue;


        public UCPageControler()
        {
            InitializeComponent();
            // Goes through the property rather than the field, so textMaxPage shows "／ 000" from
            // the start.
            this.MaxPageValue = 0;
        }

        public UCPageControler(decimal pageMax, decimal dataCount)
        {
            try
            {
                InitializeComponent();
                this.MaxPageValue = pageMax; // インスタンス生成時のコンストラクタでの初期設定を考慮したプロパティ設定
                // The data count is zero-padded to at least three digits, e.g. 5 shows as "005"
                // and 1234 as "1234".
                this.textDataCount.Content = dataCount.ToString("000");
            }
            catch (Exception err)
            {
                throw new FaceMatchingException(err);
            }
        }

        /// <summary>
        /// 値クリア
        /// </summary>
        public void ClearPanel()
        {
            // Resets the fields directly rather than through CurrentPageValue, so no
            // CurrentPageValueChanged is raised and the button and read-only states stay as they
            // were; the data count shows "0" here, not "000".
            textDataCount.Content = "0";
            this.MaxPageValue = 0;
            this.currentPageValue = 0;
            this.textCurrentPage.Text = "000";
        }

        /// <summary>
        /// 最大ページ設定値
        /// </summary>
        public decimal MaxPageValue
        {
            get { return MaxValue; }
            set
            {
                try
                {
                    MaxValue = value;
                    // E.g. 12 shows as "／ 012". The current page is not clamped when the maximum
                    // is lowered.
                    textMaxPage.Text = "／ " + MaxValue.ToString("000"); // 現在ページを更新
                }
                catch (Exception err)
                {
                    throw new FaceMatchingException(err);
                }
            }
        }

        /// <summary>
        /// The default "1" differs from the initial currentPageValue of 0; the string only follows
        /// the numeric page once OnCurrentPageValueChanged runs.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register(
            "CurrentPage", typeof(string), typeof(UCPageControler), new UIPropertyMetadata("1"));

        public string CurrentPage
        {
            get { return (string)GetValue(CurrentPageProperty); }
            set
            {
                SetValue(CurrentPageProperty, value);
                // 変更通知
                FirePropertyChanged("CurrentPage");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name if anyone has subscribed; an exception from a
        /// handler is wrapped in FaceMatchingException.
        /// </summary>
        protected void FirePropertyChanged(string propertyName)
        {
            try
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception err)
            {
                throw new FaceMatchingException(err);
            }
        }

        /// <summary>
        /// 現在ページ設定値
        /// </summary>
        public decimal CurrentPageValue
        {
            get { return currentPageValue; }
            set
            {
                try
                {
                    // Assigning the current value, or one outside DefMinValue..MaxValue, is
                    // silently ignored with no event and no display update, e.g. with MaxValue 10,
                    // setting 11 leaves the page as it was.
                    if (value != this.currentPageValue)
                    {
                        if (DefMinValue <= value && value <= MaxValue)
                        {
                            currentPageValue = value;
                            this.OnCurrentPageValueChanged(EventArgs.Empty);
                        }
                    }
                    IsEvent = true;
                }
                catch (Exception err)
                {
                    throw new FaceMatchingException(err);
                }
            }
        }

        // 現在ページが変更された場合のイベントハンドラデリゲート
        public event EventHandler<EventArgs> CurrentPageValueChanged;

        /// <summary>
        /// 現在ページが変更された場合のイベントハンドラ
        /// </summary>
        /// <param name="args">イベントパラメータ</param>
        protected virtual void OnCurrentPageValueChanged(EventArgs args)
        {
            try
            {
                // CurrentPage holds the plain string, e.g. "7", while the text box gets the padded
                // form "007".
                CurrentPage = currentPageValue.ToString();

                textCurrentPage.Text = currentPageValue.ToString("000"); // テキストボックスを書き換える

                // Page 0 disables both step buttons and locks the text box; any other page enables
                // them, even on the first or last page.
                if (CurrentPage == "0")
                {
                    btnPageNext.IsEnabled = false;
                    btnPagePrev.IsEnabled = false;
                    textCurrentPage.IsReadOnly = true;
                }
                else
                {
                    btnPageNext.IsEnabled = true;
                    btnPagePrev.IsEnabled = true;
                    textCurrentPage.IsReadOnly = false;
                }

                // Copying the delegate to a local before the null check keeps a handler removed
                // between the check and the call from causing a null invocation.
                EventHandler<EventArgs> handler = CurrentPageValueChanged;
                if (handler != null)
                {
                    if (IsEvent)
                    {
                        handler(this, args);
                    }
                    // Resetting here, and again in the setter, means IsEvent = false suppresses
                    // only one notification.
                    IsEvent = true;
                }
            }
            catch (Exception err)
            {
                throw new FaceMatchingException(err);
            }
        }

        /// <summary>
        /// 先頭ページへ移動
        /// </summary>
        /// <!--<param name="sender">イベントソース</param><param name="e">イベントパラメータ</param>
        private void btnPageTop_Click(object sender, EventArgs e)
        {
            try
            {
                // With no pages the button does nothing. If the page is already 1, the setter
                // ignores the assignment and no event is raised.
                if (MaxValue > 0)
                {
                    this.textCurrentPage.Text = "001";
                    CurrentPageValue = (decimal)1;
                }
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
            }
        }


        /// <summary>
        /// 最終ページへ移動
        /// </summary>
        /// <!--<param name="sender">イベントソース</param><param name="e">イベントパラメータ</param>
        private void btnPageBottom_Click(object sender, EventArgs e)
        {
            try
            {
                // With MaxValue 0 this moves the page to 0, which the setter accepts because 0 is
                // in range, and that disables the step buttons.
                this.textCurrentPage.Text = MaxValue.ToString("000");
                CurrentPageValue = MaxValue;
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
            }
        }

        /// <summary>
        /// 次ページを表示
        /// </summary>
        /// <!--<param name="sender">イベントソース</param><param name="e">イベントパラメータ</param>
        private void btnPageNext_Click(object sender, EventArgs e)
        {
            try
            {
                // The bound check and the new text come from the text box, while the assignment
                // increments the stored value; e.g. text "004" with MaxValue 10 becomes "005" and
                // the value goes from 4 to 5. Non-numeric text makes int.Parse throw, which goes
                // to AfterProc.
                if ((decimal)int.Parse(this.textCurrentPage.Text) < MaxValue)
                {
                    this.textCurrentPage.Text = (int.Parse(this.textCurrentPage.Text) + 1).ToString("000");
                    CurrentPageValue++;
                }
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
            }
        }

        /// <summary>
        /// 前ページを表示
        /// </summary>
        /// <!--<param name="sender">イベントソース</param><param name="e">イベントパラメータ</param>
        private void btnPagePrev_Click(object sender, EventArgs e)
        {
            try
            {
                // Stops at page 1, so the decrement never asks the setter for page 0; e.g. "002"
                // becomes "001".
                if (int.Parse(this.textCurrentPage.Text) > 1)
                {
                    this.textCurrentPage.Text = (int.Parse(this.textCurrentPage.Text) - 1).ToString("000");
                    CurrentPageValue--;
                }
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
            }
        }

        /// <summary>
        /// 現在ページ更新
        /// </summary>
        /// <!--<param name="sender">イベントソース</param><param name="e">イベントパラメータ</param>
        private void textCurrentPage_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // ページ入力項目のチェック
                StringUtil util = new StringUtil();
                // The text is replaced with what CleanNumericInput returns, before any parsing.
                this.textCurrentPage.Text = StringUtil.CleanNumericInput(this.textCurrentPage.Text);  // 入力された文字列が数字かどうかの判定
                if (string.IsNullOrEmpty(textCurrentPage.Text)
                 || string.IsNullOrWhiteSpace(textCurrentPage.Text))
                {
                    // Empty input restores the current page, e.g. "003", without raising an event.
                    textCurrentPage.Text = CurrentPageValue.ToString("000");
                    return;
                }
                // 数字の場合、ページ上下限チェック
                if (decimal.Parse(textCurrentPage.Text) != this.currentPageValue)
                {

                    // Accepts only 1..MaxPageValue, so typing 0 is rejected here even though the
                    // setter would allow it. E.g. with MaxPageValue 12 and page 3, "7" becomes
                    // "007" and page 7, while "15" restores "003".
                    if (1 <= int.Parse(textCurrentPage.Text)
                     && (decimal)int.Parse(textCurrentPage.Text) <= this.MaxPageValue)
                    {
                        textCurrentPage.Text = int.Parse(textCurrentPage.Text).ToString("000");

                        // カレントページを設定
                        this.CurrentPageValue = (decimal)int.Parse(textCurrentPage.Text);
                    }
                    else
                    {
                        textCurrentPage.Text = CurrentPageValue.ToString("000");
                    }

                }
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
                // Marking the routed event handled stops it from travelling further once the error
                // has been reported.
                e.Handled = true;
            }

        }


        /// <summary>
        /// テキスト入力時のイベントを行う
        /// </summary>
        /// <!--<param name="sender">イベントソース</param><param name="e">イベントパラメータ</param>
        private void textCurrentPage_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // Moving focus to another element makes the text box lose focus, which runs
                    // textCurrentPage_LostFocus and applies the typed page.
                    textMaxPage.Focus();  // エンターを押されたらフォーカスを消さなきゃ再度イベント発行されます
                }
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
                e.Handled = true;
            }

        }

    }
}
