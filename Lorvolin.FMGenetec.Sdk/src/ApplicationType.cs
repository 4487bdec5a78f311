using System.Windows.Threading;
using System.Windows;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Media;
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
