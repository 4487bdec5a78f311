#pragma warning disable CS0105
using System;
using System.Windows;
using System.Windows.Media;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Queries;
using Genetec.Sdk.Media;
using Genetec.Sdk.Workspace.Pages;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// FaceMatchingEventSearch page descriptor
    /// </summary>
    public class FaceMatchingEventSearchPageDescriptor : PageDescriptor
    {
        /// <summary>
        /// Identifier for the group this page belongs to
        /// </summary>
        public override Guid CategoryId
        {
            // Places this page in the plugin's own category, shared with the other pages of this
            // module.
            get { return ClientModule.CustomCategoryId; } //Gets the category of the page.
        }

        /// <summary>
        /// Page name that will be displayed on the button
        /// </summary>
        public override string Name
        {
            // Button label comes from the resource file, so it follows the client's display
            // language.
            get { return Lorvolin.FaceMatching.Properties.Resources.STR_05_001; }
        }

        /// <summary>
        /// Unique identifier for the page type
        /// </summary>
        public override Guid Type
        {
            // Built from a string on every read; the string must be a valid Guid and stay the
            // same, since this value identifies the page type to the client.
            get { return new Guid(Utilitys.CommonUtil.GetFaceMatchingEventSearchGuid()); }
        }

        /// <summary>
        /// Icon of the button
        /// </summary>
        public override ImageSource Icon
        {
            get
            {
                // Reload each time a window is requested in case theme changes.
                return new System.Windows.Media.Imaging.BitmapImage(
                    new Uri("/Lorvolin.FaceMatching;Component/Resources/12_tab.png",
                            UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// Page thumbnail image
        /// </summary>
        /// <returns>Big image</returns>
        public override System.Windows.Media.ImageSource Thumbnail
        {
            // Also a new bitmap on every read, using a full pack URI, unlike the relative URI used
            // for Icon.
            get { return new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/12.png", UriKind.RelativeOrAbsolute)); }
        }
    }
}
