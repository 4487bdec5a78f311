/*
 * Shows the waiting-time report view as a workspace page tied to its descriptor; Initialize sets
 * the view and passes it the workspace, sending any exception to ExceptionAfterProc.
 */
using System;
using System.Windows;

using Genetec.Sdk.Workspace.Pages;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    [Page(typeof(WaitingTimeReportPageDescriptor))]
    public class WaitingTimeReportPage : Page
    {
        private WaitingTimeReportPageView mainView = new WaitingTimeReportPageView();

        protected override void Deserialize(byte[] data)
        {
        }

        protected override void Initialize()
        {
            try
            {
                this.View = mainView;
                mainView.Initialize(this.Workspace);
            }
            catch (Exception exception)
            {
                ExceptionAfterProc.AfterProc(exception);
            }
        }

        protected override byte[] Serialize()
        {
            // Returning null persists no page state, which matches the empty Deserialize.
            return null;
        }
    }
}
