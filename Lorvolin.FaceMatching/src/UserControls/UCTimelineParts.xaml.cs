/*
 * Keeps three list boxes of a timeline view in step: HeaderList follows the main List horizontally
 * and Title follows it vertically. Each list's ScrollViewer is found by a recursive search of its
 * visual tree. It is cached when the list loads and looked up again in the scroll handler when the
 * cache is empty or judged stale. Selection in Title and List is cancelled at once, so neither
 * keeps a selected item.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lorvolin.FaceMatching.UserControls
{   
    /// <summary>
    /// UCTimelineParts.xaml の相互作用ロジック
    /// </summary>
    public partial class UCTimelineParts : UserControl
    {
        public UCTimelineParts()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 項目のSelectionChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Title_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting to -1 raises SelectionChanged again, but then nothing is selected, so the
            // repeat call sets the same value and the chain ends.
            var lbox = (ListBox)sender;
            lbox.SelectedIndex = -1;
        }

        /// <summary>
        /// ListのSelectionChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lbox = (ListBox)sender;
            lbox.SelectedIndex = -1;
        }

        /// <summary>
        /// スクロールイベント一時保留
        /// </summary>
        public void SetScrollEvent()
        {
        }

        /// <summary>
        /// ScrollViewerを子要素から検索
        /// </summary>
        /// <param name="uiParent"></param>
        private ScrollViewer GetScrollViewer(UIElement uiParent)
        {
            // Searches depth-first: each child is tested, then its own subtree is searched before
            // the next sibling, so the first ScrollViewer in that order is returned, or null if
            // there is none. The type test is exact, so a subclass of ScrollViewer does not match.
            try
            {
                int childCount = VisualTreeHelper.GetChildrenCount(uiParent);
                for (int i = 0; i < childCount; i++)
                {
                    var obj = VisualTreeHelper.GetChild(uiParent, i) as UIElement;
                    if (obj.GetType() == typeof(ScrollViewer))
                    {
                        return (ScrollViewer)obj;
                    }

                    var sv = GetScrollViewer(obj);
                    if (sv != null)
                    {
                        return sv;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }

            return null;
        }

        /// <summary>
        /// List offsets seen at the previous scroll event; the start value of -1 ensures the first
        /// event never counts as unchanged.
        /// </summary>
        private double _vOffset = -1;
        private double _hOffset = -1;
        /// <summary>
        /// ListScrollChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void List_ScrollChangedEventHandler(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (listScroll != null)
                {
                    double vOffset = listScroll.VerticalOffset;
                    double hOffset = listScroll.HorizontalOffset;

                    // When the list's offsets have not moved since the last event, the cached
                    // viewers are treated as possibly stale. All three are dropped and searched
                    // for again below.
                    if ((vOffset == _vOffset) && (hOffset == _hOffset))
                    {
                        CommonUtil.Log("List_ScrollChangedEventHandler", CommonUtil.Level.Warning, "Same offset value. Refresh objects.");
                        headScroll = null;
                        titleScroll = null;
                        listScroll = null;
                    }
                }

                if (headScroll == null)
                {
                    headScroll = GetScrollViewer(HeaderList);
                }

                if (titleScroll == null)
                {
                    titleScroll = GetScrollViewer(Title);
                }

                if (listScroll == null)
                {
                    listScroll = GetScrollViewer(List);
                }

                // Example: with the list at vertical 120 and horizontal 40, Title scrolls to
                // vertical 120 and HeaderList to horizontal 40. The other axis of each is not
                // touched.
                if (listScroll != null)
                {
                    _vOffset = listScroll.VerticalOffset;
                    _hOffset = listScroll.HorizontalOffset;

                    if (titleScroll != null)
                    {
                        titleScroll.ScrollToVerticalOffset(listScroll.VerticalOffset);
                    }

                    if (headScroll != null)
                    {
                        headScroll.ScrollToHorizontalOffset(listScroll.HorizontalOffset);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// ScrollViewerのインスタンス生成
        /// </summary>
        private ScrollViewer headScroll;
        private ScrollViewer titleScroll;
        private ScrollViewer listScroll;
        private bool IsSetScroll = false;

        /// <summary>
        /// ヘッダーList読み込みイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeaderList_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Caches early so a scroll event can sync without a search; the scroll handler
                // refills any viewer that is still null.
                headScroll = GetScrollViewer(HeaderList);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// タイトルList読み込みイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Title_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                titleScroll = GetScrollViewer(Title);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// リスト読み込みイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void List_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                listScroll = GetScrollViewer(List);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
    }
}
