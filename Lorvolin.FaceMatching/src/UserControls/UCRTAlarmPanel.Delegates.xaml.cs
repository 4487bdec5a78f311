/*
 * Declares delegate types nested in the partial UCRTAlarmPanel control, defining callback
 * signatures for a context-menu selection, an image double-click and a face search.
 */
using System;
using System.Windows.Input;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// Interaction logic for UCRTAlarmPanel.xaml
    /// </summary>
    public partial class UCRTAlarmPanel : ucDateTimeContain
    {
        #region " Delegate "

        /// <summary>
        /// Follows the sender-plus-event-data handler shape, with TimelineIconContextMenuEventArgs
        /// as the event data.
        /// </summary>
        public delegate void ContextMenuSelection(object sender, TimelineIconContextMenuEventArgs e);

        public delegate void ImageDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e);

        /// <summary>
        /// Takes no arguments and returns nothing, so an invocation passes no context to its
        /// handlers.
        /// </summary>
        public delegate void CautionFaceSearchDelegate();

        #endregion
    }
}
