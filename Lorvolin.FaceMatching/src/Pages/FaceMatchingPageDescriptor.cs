/*
 * Supplies the metadata the workspace uses to list the face matching page: its category from
 * ClientModule, a display name, a fixed type Guid and an icon loaded from this assembly's
 * resources.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Genetec.Sdk.Workspace;
using Genetec.Sdk.Workspace.Pages;


namespace Lorvolin.FaceMatching.Pages
{

    public class FaceMatchingPageDescriptor : PageDescriptor
    {
        public override Guid CategoryId
        {
            get
            {
                // The category Guid comes from ClientModule, so pages sharing that value are
                // grouped together.
                return ClientModule.CustomCategoryId;
            }
        }

        public override string Name
        {
            get
            {
                return "Face Matching";
            }
        }

        public override Guid Type
        {
            get
            {
                // The Guid is a literal, so every read returns the same identity for this page
                // type.
                return new Guid("{736872b0-3a8f-4aa5-b34e-86894dc7c46e}");
            }
        }

        public override ImageSource Icon
        {
            get
            {
                // Each read of Icon builds a new BitmapImage from a relative pack path into this
                // assembly.
                BitmapImage icon = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/onoff_switch_off.png", UriKind.Relative));
                return icon;
            }
        }

    }
}
