/*
 * Describes the waiting-time report page to the workspace: the custom category it is listed under,
 * its display name from resources, its type identifier and its icon and thumbnail images.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Genetec.Sdk.Entities;
using Genetec.Sdk.Workspace;
using Genetec.Sdk.Workspace.Pages;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    public class WaitingTimeReportPageDescriptor : PageDescriptor
    {
        public override Guid CategoryId
        {
            get { return ClientModule.CustomCategoryId; }
        }

        public override string Name
        {
            get { return Properties.Resources.STR_07_038; }
        }

        public override Guid Type
        {
            // The identifier string is parsed on every read, so a badly formatted value throws
            // here.
            get { return new Guid(CommonUtil.GetWaitingTimeStatisticalReportGuid()); }
        }

        public override ImageSource Icon
        {
            // Each read builds a new BitmapImage; the icon uses a relative component URI, while
            // the thumbnail points to the same image through a full pack URI.
            get { return new BitmapImage(new Uri(@"/Lorvolin.FaceMatching;Component/Resources/StackedColumn.png", UriKind.RelativeOrAbsolute)); }
        }

        public override ImageSource Thumbnail
        {
            get { return new BitmapImage(new Uri(@"pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/StackedColumn.png", UriKind.RelativeOrAbsolute)); }
        }
    }
}
