/*
 * Defines a workspace page, tied to its descriptor by the attribute, that shows a
 * FaceMatchingPageView. Initialize sets that view as the page's View and then passes it the
 * workspace. The page keeps no saved state: Serialize returns null and Deserialize ignores its
 * bytes.
 */
using Genetec.Sdk.Workspace;
using Genetec.Sdk.Workspace.Pages;
using Genetec.Sdk.Plugin;
using Genetec.Sdk;
using System.Windows;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    [Page(typeof(FaceMatchingPageDescriptor))]
    public class FaceMatchingPage : Page
    {
        #region Fields
        /// <summary>
        /// Built together with the page, so the view already exists when Initialize hands it over.
        /// </summary>
        private FaceMatchingPageView m_view = new FaceMatchingPageView();
        #endregion

        #region Overridden methods
        protected override void Deserialize(byte[] data)
        {
        }

        protected override void Initialize()
        {
            // The control you want to display here must be assigned to 
            // the View property.
            View = m_view;
            m_view.Initialize(Workspace);
        }

        protected override byte[] Serialize()
        {
            return null;
        }
        #endregion

    
    }
}
