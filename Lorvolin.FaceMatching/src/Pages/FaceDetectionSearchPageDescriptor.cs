using Genetec.Sdk.Workspace.Pages;
using System;
using Lorvolin.FaceMatching.Properties;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// Defines your page info.
    /// </summary>
    public class FaceDetectionSearchPageDescriptor : PageDescriptor
    {
        #region Properties
        /// <summary>
        /// Get the category of the page
        /// </summary>
        public override Guid CategoryId
        {
            get { return ClientModule.CustomCategoryId; }
        }

        /// <summary>
        /// Get the name of the page
        /// </summary>
        public override string Name
        {
            get { return Resources.STR_01_001; }
        }

        /// <summary>
        /// Get a unique identifier for the page
        /// </summary>
        public override Guid Type
        {
            // The GUID string comes from CommonUtil; new Guid throws if it is malformed.
            get { return new Guid(CommonUtil.GetFaceDetectionSearchGuid()); }
        }

        /// <summary>
        /// Get the image used as page icon
        /// </summary>
        public override System.Windows.Media.ImageSource Icon
        {
            // The icon uses a relative pack path, while the thumbnail uses an absolute pack URI;
            // both point into this assembly's resources.
            get { return new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/11_tab.png", UriKind.RelativeOrAbsolute)); }
        }

        /// <summary>
        /// Get the image used for a page thumbnail
        /// </summary>
        public override System.Windows.Media.ImageSource Thumbnail
        {
            get { return new BitmapImage(new Uri("pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/11.png", UriKind.RelativeOrAbsolute)); }
        }
        #endregion Properties
    }
}
