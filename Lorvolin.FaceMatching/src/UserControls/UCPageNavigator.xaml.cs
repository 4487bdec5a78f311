/*
 * Keeps a one-based page position within a total page count and shows it as a "current/total"
 * label with previous and next buttons. The page changes through four routes: the prev/next
 * buttons, the text box on Enter or focus loss, and the public SetTotalPage and SetCurrentPage
 * calls. Every route clamps the page to 1..TotalPage, or to 0 when TotalPage is 0, before storing
 * it. Only the private CurrentPage setter, used by the button and text box routes, raises
 * CurrentPageChanged. The two public setters write the field directly and only redraw, so setting
 * the page from code raises no event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lorvolin.FaceMatching;
using Lorvolin.FaceMatching.Properties;

namespace Lorvolin.FaceMatching.UserControls
{
    public partial class UCPageNavigator : UserControl
    {
        //総ページ数
        private int _TotalPage = 0;
        /// <summary>
        /// Read-only from outside; the total changes only through SetTotalPage.
        /// </summary>
        public int TotalPage { get { return _TotalPage; } }

        //現在ページ
        private int _CurrentPage = 0;
        public int CurrentPage
        {
            get
            {
                return _CurrentPage;
            }
            // Clamps the value, and only on a real change redraws and then raises
            // CurrentPageChanged. For example, with TotalPage 5, setting 9 stores 5 and fires
            // once, and setting 5 again does nothing.
            private set
            {
                int tempNewValue = value;
                if (TotalPage == 0)
                {
                    tempNewValue = 0;
                }
                else
                {
                    if (tempNewValue > TotalPage)
                    {
                        tempNewValue = TotalPage;
                    }
                    else if (tempNewValue < 1)
                    {
                        tempNewValue = 1;
                    }
                }
                if (_CurrentPage != tempNewValue)
                {
                    _CurrentPage = tempNewValue;
                    // Refresh runs before the event, so handlers already see the updated label and
                    // button states.
                    this.Refresh();
                    this.RaiseEventCurrentPageChagned();
                }
            }
        }

        //ページが変更された時のイベント
        public event System.EventHandler<PageNavigatorChangePageEventArgs> CurrentPageChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        public UCPageNavigator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 画面表示を更新
        /// </summary>
        private void Refresh()
        {
            // Assigning through the property here goes back through the clamping setter, which
            // calls Refresh again and raises CurrentPageChanged.
            if (this.CurrentPage > this.TotalPage)
            {
                CurrentPage = this.TotalPage;
            }

            //ページラベルを更新
            this.labelCurrentTotalPage.Content = this.CurrentPage.ToString() + "/" + this.TotalPage.ToString() + " " + Properties.Resources.STR_PAGENAVI_PAGE;

            //ボタンの更新
            if (this.CurrentPage < this.TotalPage)
            {
                this.buttonJumpNextPage.IsEnabled = true;
            }
            else
            {
                this.buttonJumpNextPage.IsEnabled = false;
            }

            // Next is enabled only below the last page and Prev only above page 1, so on page 1 of
            // 1, or 0 of 0, both buttons are disabled.
            if (this.CurrentPage > 1)
            {
                this.buttonJumpPrevPage.IsEnabled = true;
            }
            else
            {
                this.buttonJumpPrevPage.IsEnabled = false;
            }
        }

        /// <summary>
        /// 入力中のページ番号の修正
        /// </summary>
        /// <param name="tb"></param>
        private void SetCurrentPageFromTextBox(TextBox tb)
        {
            int temp = 1;
            // Text that int.TryParse rejects, such as an empty box or a number too large for int,
            // falls back to page 1. Parsed values go through the clamping setter, so typing 12
            // with 5 pages stores 5 and typing 0 stores 1.
            if (int.TryParse(tb.Text, out temp))
            {
                this.CurrentPage = temp;
            }
            else
            {
                this.CurrentPage = 1;
            }
            // The box is rewritten even when the page did not change, so an out-of-range or
            // invalid entry is replaced by the page actually stored.
            tb.Text = this.CurrentPage.ToString();
        }

        /// <summary>
        /// CurrentPageChangedを呼び出す
        /// </summary>
        private void RaiseEventCurrentPageChagned()
        {
            // The null check skips raising the event when no handler is attached.
            if (this.CurrentPageChanged != null)
            {
                this.CurrentPageChanged(this, new PageNavigatorChangePageEventArgs(this.CurrentPage));
            }
        }

        /// <summary>
        /// UserControl表示イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// テキストボックス入力チェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textboxCurrentPage_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            bool check = false;

            if (e != null)
            {
                int temp = 0;
                // Marking the event handled blocks any typed text that int.TryParse rejects, such
                // as a letter or a lone minus sign; digits pass through.
                if (int.TryParse(e.Text, out temp))
                {
                    check = true;
                }

                if (!check)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// テキストボックスフォーカス喪失イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textboxCurrentPage_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box commits the typed page the same way Enter does.
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                SetCurrentPageFromTextBox(tb);
            }
        }

        /// <summary>
        /// Enterキー押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textboxCurrentPage_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                if (e != null)
                {
                    // Only Return commits; all other keys are left to the text box.
                    if (e.Key == Key.Return)
                    {
                        SetCurrentPageFromTextBox(tb);
                    }
                }
            }
        }

        /// <summary>
        /// 前へ、次へボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonPageJump_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                // The button steps by one through the clamping setter, so a step past either end
                // is clamped and, with no change, raises no event.
                if (btn == this.buttonJumpNextPage)
                {
                    this.CurrentPage += 1;
                }
                else if (btn == this.buttonJumpPrevPage)
                {
                    this.CurrentPage -= 1;
                }
            }
        }

        /// <summary>
        /// ページの設定
        /// </summary>
        /// <param name="total"></param>
        /// <param name="current"></param>
        public void SetTotalPage(int total, int current)
        {
            // Clamps current against the new total and redraws if either value changed, without
            // raising CurrentPageChanged. For example, SetTotalPage(3, 7) stores 3/3 and
            // SetTotalPage(0, 4) stores 0/0.
            bool IsChanged = false;
            if (_TotalPage != total)
            {
                _TotalPage = total;
                IsChanged = true;
            }

            if (_TotalPage == 0)
            {
                current = 0;
            }
            else
            {
                if (current < 1)
                {
                    current = 1;
                }
                else if (current > total)
                {
                    current = total;
                }
            }

            if (_CurrentPage != current)
            {
                _CurrentPage = current;
                IsChanged = true;
            }

            if (IsChanged)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// 現在のページを設定
        /// </summary>
        /// <param name="current"></param>
        public void SetCurrentPage(int current)
        {
            // Uses the same clamping as the CurrentPage setter, but writes the field directly, so
            // the view updates without raising CurrentPageChanged.
            bool IsChanged = false;
            if (TotalPage == 0)
            {
                current = 0;
            }
            else
            {
                if (current > TotalPage)
                {
                    current = TotalPage;
                }
                else if (current < 1)
                {
                    current = 1;
                }
            }

            if (_CurrentPage != current)
            {
                _CurrentPage = current;
                IsChanged = true;
            }

            if (IsChanged)
            {
                this.Refresh();
            }
        }
    }

    /// <summary>
    /// ページナビゲーションのページ変更イベントの情報
    /// </summary>
    public class PageNavigatorChangePageEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the page number after the change, already clamped by the CurrentPage setter.
        /// </summary>
        public PageNavigatorChangePageEventArgs(int page)
        {
            this.NewCurrentPage = page;
        }
        /// <summary>
        /// 変更後のページ
        /// </summary>
        public int NewCurrentPage { get; set; }
    }
}
