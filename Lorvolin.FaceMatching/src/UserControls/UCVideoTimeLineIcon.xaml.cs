/*
 * A WPF user control that shows one thumbnail on a video timeline. Most of its context-menu
 * handlers pass the click on to subscribers as a TimelineIconContextMenuEventArgs that carries
 * this control. The registration item instead opens a modal face-registration window and raises
 * OnFaceRegistWindowClosed afterwards. The mouse handlers record where the left button went down
 * and, once the pointer moves past the system drag threshold, start a drag that carries guid, the
 * parsed shotDate and the thumbnail image. Each handler sends an exception to
 * ExceptionAfterProc.AfterProc and marks the event handled.
 */
using System;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Utilitys;


namespace Lorvolin.FaceMatching.UserControls
{
    public class ThumbnailData
    {
        public string guId { get; set; }
        public string shotDate { get; set; }
        public BitmapImage thumbnailImage { get; set; }
    }

    /// <summary>
    /// UCVideoTimeLineIcon.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class UCVideoTimeLineIcon : UserControl
    {
        public delegate void ContextMenuSelection(object sender, TimelineIconContextMenuEventArgs e);
        public delegate void OnFaceRegistWindowClosedDelegate();
        public event ContextMenuSelection ThisFaceClickEvent;
        public event ContextMenuSelection ThisFaceTo1ClickEvent;
        public event ContextMenuSelection ThisFaceTo2ClickEvent;
        public event ContextMenuSelection ThisTimePlayClickEvent;
        public event OnFaceRegistWindowClosedDelegate OnFaceRegistWindowClosed;
        /// <summary>
        /// True only while DoDragDrop runs, so MouseMove events raised during that call cannot
        /// start a second drag.
        /// </summary>
        private bool m_isDragging = false;
        /// <summary>
        /// Window-relative point, because GetPosition(null) is used both here and in MouseMove, so
        /// the two positions share one reference.
        /// </summary>
        private Point m_lastMouseDown;
        public string guid { get; set; }
        /// <summary>
        /// Set by whoever creates the control; DateTime.Parse reads it when a drag starts, so an
        /// unparsable value stops the drag.
        /// </summary>
        public string shotDate { get; set; }
        public UCVideoTimeLineIcon()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 表情解析
        /// </summary>
        private void Menu1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no subscribers the menu click does nothing.
                if (ThisFaceClickEvent != null)
                {
                    ThisFaceClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, this));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// 類似人物検索１
        /// </summary>
        private void Menu2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ThisFaceTo1ClickEvent != null)
                {
                    ThisFaceTo1ClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, this));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 類似人物検索２
        /// </summary>
        private void Menu3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ThisFaceTo2ClickEvent != null)
                {
                    ThisFaceTo2ClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, this));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 登録
        /// </summary>
        private void Menu4_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string errorMsg = CommonUtil.IsRegistMaxOver();
                // Only the REG_MAX_CHK_INRANGE value lets registration go ahead; any other
                // returned string is shown as the error text and no window opens.
                if (errorMsg != FaceMatchingConst.REG_MAX_CHK_INRANGE)
                {
                    CommonUtil.ShowErrorDialog(new ErrResult(errorMsg));
                }
                else
                {
                    UCRegistFaceImage win = new UCRegistFaceImage();
                    win.screenClass = 0;
                    win.imgSrc = ThumbnailImage.Source;
                    win.initializeWindow();
                    // ShowDialog blocks until the window closes, so OnFaceRegistWindowClosed fires
                    // after it is dismissed, whatever the user did in it.
                    win.ShowDialog();
                    if (OnFaceRegistWindowClosed != null)
                    {
                        OnFaceRegistWindowClosed();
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
        /// 再生
        /// </summary>
        private void Menu5_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ThisTimePlayClickEvent != null)
                {
                    ThisTimePlayClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, this));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (!this.m_isDragging &&
            e.LeftButton == MouseButtonState.Pressed)
                {
                    Point position = e.GetPosition(null);

                    // Either axis is enough; for example, with a minimum horizontal distance of 4
                    // and the button pressed at X=100, moving to X=104 starts the drag even if Y
                    // is unchanged.
                    if ((Math.Abs(position.X - this.m_lastMouseDown.X) >=
                            SystemParameters.MinimumHorizontalDragDistance) ||
                        (Math.Abs(position.Y - this.m_lastMouseDown.Y) >=
                            SystemParameters.MinimumVerticalDragDistance))
                    {
                        try
                        {
                            m_isDragging = true;
                            DropInfo dragObj = new DropInfo();
                            VideoDropInfo v_info = new VideoDropInfo();
                            v_info.guid = this.guid;
                            // DateTime.Parse throws on a bad date; the finally block still clears
                            // the flag and the outer catch reports the error.
                            v_info.playDateTime = DateTime.Parse(this.shotDate);
                            PersonDropInfo p_info = new PersonDropInfo();
                            // The cast throws if Source holds some other ImageSource type, which
                            // is handled the same way as a parse failure.
                            p_info.faceImage = (BitmapImage)ThumbnailImage.Source;
                            dragObj.V_info = v_info;
                            dragObj.P_info = p_info;
                            // DoDragDrop blocks until the drop completes or is cancelled, which is
                            // why the flag can be cleared right after it.
                            DragDrop.DoDragDrop(this, dragObj, DragDropEffects.Copy | DragDropEffects.Link);
                        }
                        finally
                        {
                            m_isDragging = false;
                        }
                    }

                    // Marked handled whenever the left button is down and no drag is running, even
                    // when the threshold has not been reached yet.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }

        }

        private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The tunnelling Preview event records the point even if a child element handles
                // the button-down first.
                this.m_lastMouseDown = e.GetPosition(null);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
    }
}
