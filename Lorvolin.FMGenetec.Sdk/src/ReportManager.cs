/*
 * Returns a new, empty EntityConfigurationQuery on each call and ignores the report type.
 */
using Lorvolin.FMGenetec.Sdk.Queries;

namespace Lorvolin.FMGenetec.Sdk
{
    public class ReportManager 
    {
        public  EntityConfigurationQuery CreateReportQuery(ReportType type)
        {
            return new EntityConfigurationQuery();
        }
    }
}
