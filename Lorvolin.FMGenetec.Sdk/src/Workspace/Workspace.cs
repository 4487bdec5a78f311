using System.Windows;
using System.Windows.Controls;

using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Media;
using Genetec.Sdk.Queries;
using WForm = System.Windows.Forms;
using System.ComponentModel.Design;

using Lorvolin.FMGenetec.Sdk;
using Lorvolin.FMGenetec.Sdk.Entities;
using Lorvolin.FMGenetec.Sdk.Workspace.Monitors;


namespace Lorvolin.FMGenetec.Sdk.Workspace
{
    /// <summary>
    /// A workspace represents the hosting application. 
    /// </summary>
    public class Workspace
    {
        /// <summary>
        /// Gets and sets the type of Workspace application.
        /// </summary>
        public ApplicationType ApplicationType
        {
            // ApplicationType defines only ConfigTool, which is also the default when this is
            // never set.
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets the Sdk engine.
        /// </summary>
        /// <value>The Sdk Engine.</value>
        private IEngine m_ifEngine = null;
        /// <summary>
        /// Sdk is null until assigned; the setter accepts null and replaces any engine without
        /// unhooking its events.
        /// </summary>
        public IEngine Sdk
        {
            get
            {
                return m_ifEngine;
            }
            set
            {
                m_ifEngine = value;
            }
        }
    }
}
