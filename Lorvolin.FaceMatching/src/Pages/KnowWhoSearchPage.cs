using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Genetec.Sdk;
using Genetec.Sdk.Workspace.Pages;
using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.Pages;
using Lorvolin.FaceMatching.Properties;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// Custom page displaying the search view.
    /// </summary>
    [PageAttribute(typeof(KnowWhoSearchPageDescriptor))]
    public class KnowWhoSearchPage : Page
    {
        private const string PAGE_NAME = "KnowWhoSearchPageView"; //画面名称
        private KnowWhoSearchPageView mainView = new KnowWhoSearchPageView();
        /// <summary>
        /// Loads the page using the given binary data.
        /// </summary>
        /// <param name="data">The binary data.</param>
        protected override void Deserialize(byte[] data)
        {
        }

        /// <summary>
        /// Initializes the page content.
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                // The view is assigned before Initialize runs, so the page shows the view even if
                // its setup below throws and is handled.
                View = mainView;
                mainView.Initialize(Workspace);

                // The registered name is derived from PAGE_NAME, so changing that constant changes
                // the key the view is stored under.
                string pageName = CommonUtil.getPageName(PAGE_NAME);
                CommonUtil.setKnowWhoSearchPageView(pageName, this.mainView, Workspace);
            }
            catch (Exception ex)
            {
                // Any setup error is passed to the shared handler instead of propagating to the
                // workspace, leaving the page partly initialized.
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// Writes the page instance information as binary data to be restored later by Deserialize.
        /// </summary>
        /// <returns></returns>
        protected override byte[] Serialize()
        {
            // Returning null means no page state is saved, which matches the empty Deserialize.
            return null;
        }
    }

    /// <summary>
    /// The page descriptor class.
    /// </summary>
    public class KnowWhoSearchPageDescriptor : PageDescriptor
    {        /// <summary>
             /// Gets the category id.
             /// </summary>
        public override Guid CategoryId
        {
            get
            {
                return ClientModule.CustomCategoryId;
            }
        }

        /// <summary>
        /// Gets the page type text description.
        /// </summary>
        public override string Name
        {
            get
            {
                return Resources.STR_09_102;
            }
        }

        /// <summary>
        /// Gets the type of this page. Must be unique.
        /// </summary>
        public override Guid Type
        {
            get
            {
                // A new Guid is parsed from the returned string on every read; a malformed string
                // throws FormatException here.
                return new Guid(CommonUtil.GetKnowWhoSearchGuid());
            }
        }

        /// <summary>
        /// Gets the icon of the page.
        /// </summary>
        public override ImageSource Icon
        {
            get
            {
                // Component-relative URI resolved against the application; Thumbnail uses the full
                // pack form for the same assembly.
                return new BitmapImage(new Uri(@"/Lorvolin.FaceMatching;Component/Resources/13_tab.png", UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// Gets the image used for the page thumbnail.
        /// </summary>
        public override ImageSource Thumbnail
        {
            get
            {
                // A new BitmapImage is created on every read rather than cached.
                return new BitmapImage(new Uri(@"pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/13.png", UriKind.RelativeOrAbsolute));
            }
        }
    }
}
