/*
 * Checks the JSON bodies JsonUtil builds for the face-matching server: alarm history, alarm update
 * and statistics. Also checks how JsonToDynamicData reads answers, including the quoted "null",
 * empty input and broken JSON.
 */
using System.Collections;
using Lorvolin.FaceMatching.Utilitys;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// The JSON bodies that JsonUtil builds for the face-matching server, and the parsing of its
    /// answers.
    /// </summary>
    [Collection("Foundation")]
    public class JsonRequestTests
    {
        public JsonRequestTests()
        {
            // xUnit makes a new instance per test, so the static check key is set before each one.
            JsonUtil.SetCheckKey("127.0.0.1");
        }

        [Fact]
        public void RealtimeAlarmHistoryRequestCarriesPageOffsetFiltersAndCameras()
        {
            var cameras = new ArrayList { "cam-1", "cam-2" };
            JObject json = JObject.Parse(new JsonUtil().CreateJsonForRTAlarm("3", "2026/01/01 00:00:00", "2026/01/02 00:00:00", "u1", "sid", "4", true, "1", cameras));

            // Page numbers become row offsets of 256: page "3" gives (3−1)×256 = 512, and page "1"
            // in the next test gives 0.
            Assert.Equal("512", (string)json["page"]);
            Assert.Equal("4", (string)json["category_id"]);
            Assert.Equal("sid", (string)json["search_info_id"]);
            // true for the deleted-alarm flag sends "2"; null in the next test sends "0".
            Assert.Equal("2", (string)json["notification_status"]);
            Assert.Equal("1", (string)json["detect_status"]);
            // Each camera becomes one object in sect_camera, in list order.
            Assert.Equal("cam-2", (string)json["sect_camera"][1]["sect_uuid"]);
            Assert.Equal(JsonUtil.GetCheckKey(), (string)json["check_key"]);
        }

        [Fact]
        public void RealtimeAlarmRequestLeavesOutEmptyConditionsAndDeletedAlarms()
        {
            JObject json = JObject.Parse(new JsonUtil().CreateJsonForRTAlarm("1", "", null, "", "", "", null));

            Assert.Equal("0", (string)json["page"]);
            Assert.Equal("0", (string)json["notification_status"]);
            // Null or empty conditions leave their keys out entirely rather than sending empty
            // values.
            Assert.Null(json["start_date"]);
            Assert.Null(json["category_id"]);
            Assert.Null(json["detect_status"]);
            Assert.Null(json["sect_camera"]);
        }

        [Fact]
        public void AlarmUpdateRequestMarksOneAlarm()
        {
            JObject json = JObject.Parse(new JsonUtil().CreateJsonForRTAlarmUpdate("img-1", "2", "1", true));

            // One alarm is sent as a one-item sect_data with data_count "1".
            Assert.Equal("1", (string)json["data_count"]);
            Assert.Equal("img-1", (string)json["sect_data"][0]["img_matching_id"]);
            Assert.Equal("1", (string)json["sect_data"][0]["proc_kind"]);
        }

        [Fact]
        public void StatisticsRequestCarriesMonthsAndCameras()
        {
            JObject json = JObject.Parse(new JsonUtil().CreateJsonForWaitTime("2026/01/01", "3", new ArrayList { "cam-1" }));

            Assert.Equal("3", (string)json["range"]);
            // Statistics requests name cameras under camera_guid instead of sect_uuid.
            Assert.Equal("cam-1", (string)json["sect_camera"][0]["camera_guid"]);
        }

        [Fact]
        public void ServerAnswerIsReadWithQuotedNullAsEmpty()
        {
            dynamic data = new JsonUtil().JsonToDynamicData("{\"last_name\":\"null\",\"data_count\":2,\"sect_result\":[{\"guid\":\"g\"}]}");

            // A quoted "null" string is read as empty text, while numbers stay numbers.
            Assert.Equal("", (string)data.last_name);
            Assert.Equal(2, (int)data.data_count);
            Assert.True(data.IsDefined("sect_result"));
            // Empty input gives null; malformed JSON raises FaceMatchingException.
            Assert.Null(new JsonUtil().JsonToDynamicData(""));
            Assert.Throws<FaceMatchingException>(() => new JsonUtil().JsonToDynamicData("{broken"));
        }
    }
}
