/*
 * Lists the report kinds the wrapper can name; it holds one member, EntityConfiguration, with
 * value zero.
 */
using System.Windows.Threading;
using System.Windows;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Media;
using Genetec.Sdk.Queries;

namespace Lorvolin.FMGenetec.Sdk.Queries
{
    public enum ReportType
    {
        /// <summary>
        /// Report configuration and logs.
        /// </summary>
        EntityConfiguration
    }
}
