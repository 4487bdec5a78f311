/*
 * Describes the age report page to the workspace: it files the page under the module's custom
 * category, takes its display name from resources, builds its type identifier from a GUID string
 * supplied by the utility class, and loads its icon and thumbnail from images packed into the
 * assembly.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    public class AgeReportPageDescriptor : Genetec.Sdk.Workspace.Pages.PageDescriptor
    {
        public override Guid CategoryId
        {
            get { return ClientModule.CustomCategoryId; }
        }

        public override string Name
        {
            get
            {
                return Properties.Resources.STR_07_001;
            }
        }

        public override Guid Type
        {
            get
            {
                // A malformed string makes the Guid constructor throw.
                return new Guid(CommonUtil.GetAgeAndGenderStatisticalReportGuid());
            }
        }

        public override ImageSource Icon
        {
            get { return new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/2-1-3.png", UriKind.RelativeOrAbsolute)); }
        }

        public override ImageSource Thumbnail
        {
            get { return new BitmapImage(new Uri("pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/10.png", UriKind.RelativeOrAbsolute)); }
        }
    }
}
