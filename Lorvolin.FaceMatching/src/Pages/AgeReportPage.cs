/*
 * Plugs the age report view into the workspace as a page. Initialize shows a single view instance
 * created with the page, hands it the workspace, and registers it through a shared utility under a
 * derived name; any exception goes to a common handler.
 */
using System;
using Genetec.Sdk.Workspace.Pages;

using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    [Page(typeof(AgeReportPageDescriptor))]
    public class AgeReportPage : Genetec.Sdk.Workspace.Pages.Page
    {
        private const string PAGE_NAME = "AgeReportPageView";
        private AgeReportPageView mainView = new AgeReportPageView();
        protected override void Deserialize(byte[] data)
        {

        }

        protected override void Initialize()
        {
            try
            {
                View = mainView;
                mainView.Initialize(Workspace);
                string pageName = CommonUtil.getPageName(PAGE_NAME);
                CommonUtil.setAgeReportPageView(pageName, mainView, Workspace);
            } catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        protected override byte[] Serialize()
        {
            // Returning null means no page state is saved, matching the empty Deserialize.
            return null;
        }
    }
}
