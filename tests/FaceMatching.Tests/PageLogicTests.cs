using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lorvolin.FaceMatching;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// The search pages' logic that runs without WPF, made as the pages' ExecProcess makes it (the
    /// page views are WPF elements and cannot load here).
    /// </summary>
    [Collection("Foundation")]
    public class PageLogicTests : IDisposable
    {
        private readonly PluginRoleFixture _role;

        public PageLogicTests(PluginRoleFixture role)
        {
            _role = role;
        }

        static PageLogicTests()
        {
            MonoResources.Install();
        }

        public void Dispose()
        {
            _role.Store.AgeStatistics.Clear();
            _role.Store.TimeStatistics.Clear();
        }

        /// <summary>
        /// The age/gender report and the waiting-time report ask the selected unit for the chosen
        /// cameras' statistics from the calendar's day for the chosen months, and split the reply
        /// by camera for the charts.
        /// </summary>
        [Theory]
        [InlineData(ParameterInfo.KEY2_GET_STATISTICS_CROSS_SEARCH, GraphUtil.KIND_AGE_GENDER)]
        [InlineData(ParameterInfo.KEY2_GET_TIME_STATISTICS, GraphUtil.KIND_ELAPSED_TIME)]
        public void ReportSearchGivesEachChosenCameraItsRecordsOfTheChosenMonths(string key, string kind)
        {
            string camera = _role.CameraId.ToString();
            List<FaceMatchingServer.StatRecord> records = key == ParameterInfo.KEY2_GET_TIME_STATISTICS ? _role.Store.TimeStatistics : _role.Store.AgeStatistics;
            foreach (string[] row in new[] { new[] { camera, "2024/06/30", "3" }, new[] { camera, "2024/07/01", "9" }, new[] { Guid.NewGuid().ToString(), "2024/05/17", "9" } })
            {
                records.Add(new FaceMatchingServer.StatRecord { Guid = row[0], AggregationDate = row[1], ClassCode = "1", SexCode = "0", AgeCode = "2", HHMM = "0915", Headcount = row[2] });
            }
            FMUnit unit = CommonUtil.GetFMUnits(_role.Engine).Single();
            string calendarDate = "2024-05-01T00:00:00.000";
            var json = new JsonUtil();
            var header = new InterfaceHeader();

            dynamic reply = json.JsonToDynamicData(json.PostJson(CommonUtil.GetInterfaceUrl(key, unit.IPAddr, unit.Port),
                json.CreateJsonForWaitTime(calendarDate.Substring(0, 10), "2", new ArrayList { camera }), header));
            Dictionary<string, object[]> divided = new GraphUtil().DivideGuidData(kind, reply, new ArrayList { new TreeInfo { guid = camera } }, calendarDate, "2", null);

            Assert.Equal(FaceMatchingConst.RES_OK, header.XStatus[0]);
            Assert.Equal("3", (string)((dynamic)divided[camera].Single()).headcount);
        }
    }
}
