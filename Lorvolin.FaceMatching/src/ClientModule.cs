using System;
using System.Windows.Media.Imaging;
using Genetec.Sdk;
using Lorvolin.FaceMatching.Pages;
using Lorvolin.FaceMatching.Pages.Configuration;
using Lorvolin.FMGenetec.Sdk.Workspace.Extensions;

namespace Lorvolin.FaceMatching
{
    /// <summary>
    /// The plug-in's start: the host loads this module, which registers the face matching pages
    /// under their own group and, in the Config Tool, the configuration page.
    /// </summary>
    public sealed class ClientModule : Genetec.Sdk.Workspace.Modules.Module
    {
        /// <summary>
        /// The page group every page descriptor of the plug-in names as its category.
        /// </summary>
        public static readonly Guid CustomCategoryId = new Guid("{2e3b5199-dce6-4c31-bb7f-9097768ba994}");

        /// <summary>
        /// The pages the group holds, in the order the host lists them.
        /// </summary>
        private static readonly Type[] PageTypes =
        {
            typeof(FaceDetectionSearchPage),
            typeof(FaceMatchingEventSearchPage),
            typeof(AgeReportPage),
            typeof(WaitingTimeReportPage),
            typeof(KnowWhoSearchPage),
            typeof(FaceMatchingPage),
        };

        public override void Load()
        {
            Workspace.Register(new PageGroupExtension(CustomCategoryId, Guid.Empty, "Face Matching",
                new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/fmServer.png", UriKind.Relative)), 0));
            foreach (Type pageType in PageTypes)
            {
                Workspace.Register(new CustomPageExtension(pageType));
            }

            // The configuration page edits the plug-in role, which only the Config Tool shows.
            if (Workspace.ApplicationType == ApplicationType.ConfigTool)
            {
                Workspace.Register(new ConfigPageFaceMatching());
            }
        }
    }
}
