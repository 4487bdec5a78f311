/*
 * Tests the statistics report path from end to end. A fake server reply is built as JSON and split
 * per camera by GraphUtil.DivideGuidData. The rows for one camera are then summed into chart
 * series per time slot, day, weekday or month. ChartController turns those series into the totals,
 * pie values and percent labels. CsvExport writes the rows as text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// The statistics reports: the server's reply (as the report page parses it) split by camera into
    /// chart series, summed per 15 min / 30 min / hour / day / weekday / month, the chart figures and
    /// the CSV export.
    /// </summary>
    public class StatisticsTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets a fresh GraphUtil.
        /// </summary>
        private readonly GraphUtil _graph = new GraphUtil();

        /// <summary>
        /// A static constructor runs once, before the first test of this class touches any member,
        /// so MonoResources.Install is done before any chart or CSV code runs.
        /// </summary>
        static StatisticsTests()
        {
            MonoResources.Install();
        }

        /// <summary>
        /// The reply of the statistics search; each row "guid,aggregation_date,class_code,sex_code,age_code,HHMM,headcount".
        /// </summary>
        private static object Reply(params string[] rows)
        {
            // The field order of each row follows this array, so a row with more than seven comma
            // fields would index past it and throw.
            string[] names = { "guid", "aggregation_date", "class_code", "sex_code", "age_code", "HHMM", "headcount" };
            // Each row becomes a JSON object with every value as a string; an empty field stays
            // "", so "a,2024/05/17,,0,2,0915,3" gives a class_code of "".
            IEnumerable<string> items = rows.Select(row => "{" + string.Join(",", row.Split(',').Select((value, i) => "\"" + names[i] + "\":\"" + value + "\"")) + "}");
            // data_count is set to the number of rows, so it always matches the length of
            // sect_result.
            return new JsonUtil().JsonToDynamicData("{\"data_count\":\"" + rows.Length + "\",\"sect_result\":[" + string.Join(",", items) + "]}");
        }

        private Dictionary<string, object[]> Divide(string kind, params string[] rows)
        {
            // The cameras a, b and c are the only keys the result can have. The asserts below show
            // that with this start and "12", rows dated 2024/04/30 and 2025/05/01 are dropped
            // while 2025/04/30 is kept.
            ArrayList cameras = new ArrayList { new TreeInfo { guid = "a" }, new TreeInfo { guid = "b" }, new TreeInfo { guid = "c" } };
            return _graph.DivideGuidData(kind, Reply(rows), cameras, "2024-05-01T00:00:00.000", "12", null);
        }

        [Fact]
        public void ReplyIsDividedByCameraForTheSearchedPeriod()
        {
            // "B" is still matched to camera b, and guid "x" matches no camera, so its row is
            // dropped.
            Dictionary<string, object[]> divided = Divide(GraphUtil.KIND_AGE_GENDER,
                "a,2024/05/17,,0,2,0915,3", "B,2024/05/31,,1,1,1000,1", "a,2024/04/30,,0,2,0915,9", "a,2025/05/01,,0,2,0915,9",
                "x,2024/05/17,,0,2,0915,4");

            Assert.Equal(new[] { "a", "b", "c" }, divided.Keys);
            // Camera a keeps only its row inside the period, with headcount 3; the 2024/04/30 and
            // 2025/05/01 rows are gone.
            Assert.Equal("3", (string)((dynamic)divided["a"].Single()).headcount);
            Assert.Single(divided["b"]);
            Assert.Empty(divided["c"]);
            // One row from a plus one from b gives 2; empty camera c adds nothing.
            Assert.Equal(2, _graph.ConcatDivideArray(divided).Length);
        }

        [Theory]
        [InlineData("0", "6", "Male 60s+")]
        [InlineData("1", "1", "Female 10s")]
        [InlineData("-1", "3", "Unknown")]
        public void SexAndAgeGiveTheSeriesOfTheirChartLabel(string sex, string age, string label)
        {
            // For this kind the reply's class_code is empty, yet the row read back has one, filled
            // in from the sex and age codes.
            dynamic row = Divide(GraphUtil.KIND_AGE_GENDER, "a,2024/05/17,," + sex + "," + age + ",0915,1")["a"].Single();

            // The class code indexes the age column parts, so sex 0 with age 6 lands on "Male
            // 60s+", and sex -1 on "Unknown" whatever the age.
            Assert.Equal(label, new ChartParts().GetAgeColumnParts()[int.Parse((string)row.class_code)].Item2);
        }

        [Theory]
        [InlineData("6", "6:30 min-")]
        [InlineData("-1", null)]
        public void WaitingClassGivesTheSeriesOfItsChartLabel(string classCode, string label)
        {
            // For elapsed time the reply's class_code is used as is; a row with class -1 is
            // dropped, so the row list is empty and the label is null.
            object[] rows = Divide(GraphUtil.KIND_ELAPSED_TIME, "a,2024/05/17," + classCode + ",,,0915,1")["a"];

            Assert.Equal(label, rows.Select(row => new ChartParts().GetWaitingColumnParts()[int.Parse((string)((dynamic)row).class_code)].Item2).SingleOrDefault());
        }

        [Theory]
        [InlineData(15, 96, "09:15", 5)]
        [InlineData(30, 48, "09:00", 6)]
        [InlineData(60, 24, "09:00", 6)]
        public void DayIsSummedPerTimeSlot(int minutes, int slots, string slot, double men20s)
        {
            // On 2024/05/17, men in their 20s have 1 at 0900, 3 at 0915 and 2 at 0929, and women
            // have 4 at 0915; the 7 on 2024/05/18 is outside the searched day.
            object[] rows = Divide(GraphUtil.KIND_AGE_GENDER, "a,2024/05/17,,0,2,0900,1", "a,2024/05/17,,0,2,0915,3",
                "a,2024/05/17,,0,2,0929,2", "a,2024/05/18,,0,2,0915,7", "a,2024/05/17,,1,2,0915,4")["a"];

            Dictionary<int, Dictionary<string, double>> chart = minutes == 15 ? _graph.Get15minData("1", "2024/05/17", rows)
                : minutes == 30 ? _graph.Get30minData("1", "2024/05/17", rows) : _graph.Get1hourData("1", "2024/05/17", rows);

            // Thirteen series, keys 0 to 12, exist even when most of them are empty.
            Assert.Equal(Enumerable.Range(0, 13), chart.Keys);
            // Every series carries all slots of the day (96, 48 or 24), with zeros where there is
            // no data.
            Assert.All(chart.Values, series => Assert.Equal(slots, series.Count));
            // Series 11 holds the men in their 20s. At 15 minutes, 0929 falls into 09:15, giving
            // 3+2=5; at 30 or 60 minutes, 09:00 gets 1+3+2=6.
            Assert.Equal(men20s, chart[11][slot]);
            // The day total is 1+3+2+4=10; the next day's 7 is left out.
            Assert.Equal(10, chart.Values.Sum(series => series.Values.Sum()));
        }

        [Fact]
        public void MonthIsSummedPerDay()
        {
            // Both class-1 rows fall on the 17th (3+2), and the class-2 row falls on the 31st.
            object[] rows = Divide(GraphUtil.KIND_ELAPSED_TIME, "a,2024/05/17,1,,,0900,3", "a,2024/05/17,1,,,1800,2", "a,2024/05/31,2,,,0900,1")["a"];

            Dictionary<int, Dictionary<string, double>> chart = _graph.Get1dayData("2", "2024/05/17", rows);

            // The month chart has one key per day of May, starting at 2024/05/01.
            Assert.Equal(31, chart[0].Count);
            Assert.Equal("2024/05/01", chart[0].Keys.First());
            // The times 0900 and 1800 are summed into the same day, giving 5 in series 5; the
            // class-2 row shows up in series 4.
            Assert.Equal(5, chart[5]["2024/05/17"]);
            Assert.Equal(1, chart[4]["2024/05/31"]);
        }

        [Fact]
        public void WeekdayChartHasTheMonthsDaysOfTheSelectedWeekday()
        {
            // 2024/05/17 is a Friday; the 10th is a Friday too, the 16th a Thursday.
            object[] rows = Divide(GraphUtil.KIND_ELAPSED_TIME, "a,2024/05/10,1,,,0900,3", "a,2024/05/16,1,,,0900,2")["a"];

            Dictionary<int, Dictionary<string, double>> chart = _graph.GetDayOfTheWeekData("2", "2024/05/17", rows);

            // Only May's Fridays are keys, so the Thursday row is dropped and the total is 3.
            Assert.Equal(new[] { "2024/05/03", "2024/05/10", "2024/05/17", "2024/05/24", "2024/05/31" }, chart[5].Keys);
            Assert.Equal(3, chart.Values.Sum(series => series.Values.Sum()));
        }

        [Fact]
        public void YearIsSummedPerMonth()
        {
            // The two rows of May 2024 add up to 4; 2025/04/30 is still inside the twelve months
            // and gives 2.
            object[] rows = Divide(GraphUtil.KIND_ELAPSED_TIME, "a,2024/05/17,6,,,0900,3", "a,2024/05/20,6,,,0900,1", "a,2025/04/30,6,,,0900,2")["a"];

            Dictionary<int, Dictionary<string, double>> chart = _graph.Get1monthData("2", "2024/05/17", rows);

            // The year chart has one key per month, from 2024/05 to 2025/04.
            Assert.Equal(12, chart[0].Count);
            Assert.Equal(4, chart[0]["2024/05"]);
            Assert.Equal(2, chart[0]["2025/04"]);
            Assert.Equal(6, chart[0].Values.Sum());
        }

        [Fact]
        public void AHeadcountThatIsNoNumberFailsTheChart()
        {
            object[] rows = Divide(GraphUtil.KIND_AGE_GENDER, "a,2024/05/17,,0,2,0915,many")["a"];

            // A headcount that won't parse as a number comes out as a FaceMatchingException.
            Assert.Throws<FaceMatchingException>(() => _graph.Get1hourData("1", "2024/05/17", rows));
        }

        [Fact]
        public void PieAndTotalsCountOnlyVisibleSeries()
        {
            Dictionary<int, Dictionary<string, double>> chart = new Dictionary<int, Dictionary<string, double>>
            {
                [0] = new Dictionary<string, double> { ["09:00"] = 5, ["10:00"] = 0 },
                [1] = new Dictionary<string, double> { ["09:00"] = 1, ["10:00"] = 0 },
                [2] = new Dictionary<string, double> { ["09:00"] = 3, ["10:00"] = 2 },
            };
            // Series 0 is hidden, so its 5 at 09:00 counts nowhere below.
            Dictionary<int, bool> visible = new Dictionary<int, bool> { [0] = false, [1] = true, [2] = true };
            ChartController controller = new ChartController();

            // The totals per slot come from the visible series only: 09:00 is 1+3=4 and 10:00 is
            // 0+2=2.
            Assert.Equal(new double[] { 4, 2 }, controller.GetTotalYValue(chart, visible));
            // At slot index 0, the values come in descending key order: series 2 gives 3, series 1
            // gives 1, and hidden series 0 gives 0.
            double[] slot = controller.GetOuterSelectYValue(chart, visible, 0);
            Assert.Equal(new double[] { 3, 1, 0 }, slot);
            ChartParameter percent = new ChartParameter { RatioChartKind = ChartParameter.RATIO_CHART_KIND_PERCENT };
            // The percentages are taken over the slot's sum of 4: 3 is 75% and 1 is 25%, while a
            // zero value gets an empty label.
            Assert.Equal(new[] { "75%", "25%", "" }, controller.GetOuterXValue(percent, new ArrayList { "c", "b", "a" }, slot));
        }

        [Fact]
        public void InnerPieSumsTheSeriesPerSex()
        {
            // Men have 3 in their 20s and 1 in their 50s, women have 2, and sex -1 with an empty
            // age has 4.
            object[] rows = Divide(GraphUtil.KIND_AGE_GENDER, "a,2024/05/17,,0,2,0900,3", "a,2024/05/17,,0,5,0900,1",
                "a,2024/05/17,,1,2,0900,2", "a,2024/05/17,,-1,,0900,4")["a"];
            Dictionary<int, Dictionary<string, double>> chart = _graph.Get1hourData("1", "2024/05/17", rows);
            Dictionary<int, bool> visible = chart.Keys.ToDictionary(key => key, key => true);

            // The inner ring sums per sex: men 3+1=4, women 2, unknown 4.
            double[] inner = new ChartController().GetInnerSelectYValue(chart, new ChartParts().GetAgeColumnParts(), visible, null);

            Assert.Equal(new double[] { 4, 2, 4 }, inner);
        }

        [Fact]
        public void CsvHasTheHeaderAndOneLinePerRecordInColumnOrder()
        {
            object[] rows = Divide(GraphUtil.KIND_AGE_GENDER, "a,2024/05/17,,0,2,0915,3", "a,2024/05/18,,1,6,1200,1")["a"];
            MemoryStream stream = new MemoryStream();
            // Disposing the writer flushes it into the stream before ToArray reads it; ToArray
            // still works on a closed MemoryStream.
            using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8))
            {
                // StreamWrite is non-public, so reflection calls it with the writer and the rows.
                typeof(CsvExport).GetMethod("StreamWrite", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new CsvExport(), new object[] { writer, rows });
            }

            // A StreamWriter given Encoding.UTF8 writes a byte-order mark first, which is trimmed
            // here before the text is split into lines.
            string[] lines = Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF').Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // The header leaves out class_code; the columns keep the reply's order.
            Assert.Equal(new[] { "guid,aggregation_date,sex_code,age_code,HHMM,headcount", "a,2024/05/17,0,2,0915,3", "a,2024/05/18,1,6,1200,1" }, lines);
        }

        [Fact]
        public void CsvOfNoRecordsAsksForNoFile()
        {
            // With no records the test has no assert; it passes as long as the call returns
            // without throwing.
            new CsvExport().ReportCsvExport(new object[0], "Entrance", "240501", "240601");
        }
    }
}
