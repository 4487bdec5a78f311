using System.Windows.Threading;
using System.Windows;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Enums;
using Genetec.Sdk.Entities.Actions;
using Genetec.Sdk.Media;
using Genetec.Sdk.Diagnostics;
using Genetec.Sdk.Diagnostics.Filters;
using Genetec.Sdk.Workspace.Tasks;
using Genetec.Sdk.Queries;

namespace Lorvolin.FMGenetec.Sdk
{
    /// <summary>
    /// Used as the application type that is loading the PSIMPSDK.
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// Default PSIMPSDK application type.
        /// </summary>
        ConfigTool,
    }
}
