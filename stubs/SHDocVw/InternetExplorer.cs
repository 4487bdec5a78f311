// Stand-in for the browser's COM interop (SHDocVw, "Microsoft Internet Controls"), which cannot be had here:
// a plain browser window that hands the URL to the system's default browser. Only the members the project calls.
using System.Diagnostics;

namespace SHDocVw
{
    public interface InternetExplorer
    {
        bool Visible { get; set; }

        void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
    }

    public class InternetExplorerClass : InternetExplorer
    {
        public bool Visible { get; set; }

        public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            if (Visible)
            {
                Process.Start(URL.ToString());
            }
        }
    }
}
