using System.Threading;
using System.Windows.Threading;
using System.Windows;
using Lorvolin.FMGenetec.Sdk.Entities;
using Lorvolin.FMGenetec.Sdk.Workspace.Pages;

namespace Lorvolin.FMGenetec.Sdk.Workspace.Monitors
{
    /// <summary>
    /// Represents a Monitor
    /// </summary>
    public class Monitor
    {

        /// <summary>
        /// Gets or Sets Pages
        /// </summary>
        public PageCollection Pages
        {
            // Pages and ActivePage are independent auto-properties; setting one does not change
            // the other, and ActivePage is not checked against Pages.
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets the ActivePage
        /// </summary>        
        public object ActivePage
        {
            get;
            set;
        }

    }
}
