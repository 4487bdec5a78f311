/*
 * Tests the people search against the fixture's server. The first test asks for one person's
 * details by ID and search ID and reads the reply into KnowWhoDtlData. The other tests feed
 * setting lists to KnowWhoSearchSetting and KnowWhoDtlDataSetting and check how each item's key,
 * text, visibility, values and type are read. The store change in the first test is undone in its
 * finally block.
 */
using System.Linq;
using FaceMatchingServer;
using Lorvolin.FaceMatching;
using Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch;
using Lorvolin.FaceMatching.Utilitys;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// People search: the detail request of one hit and its record, and the display settings that a server gives
    /// for the search panel, the result list and the details.
    /// </summary>
    [Collection("Foundation")]
    public class KnowWhoTests
    {
        private readonly PluginRoleFixture _role;

        public KnowWhoTests(PluginRoleFixture role)
        {
            _role = role;
            // The check key goes into every request body, so it is set before each test.
            JsonUtil.SetCheckKey("127.0.0.1");
        }

        [Fact]
        public void DetailsOfAHitAreAskedByIdAndSearchAndReadIntoTheDetailRecord()
        {
            var person = new KnownPerson { IdNo = "A-01" };
            // Details[0] and Details[12] come back as D1 and D13.
            person.Details[0] = "Tokyo";
            // 300 characters go in so that the record's 256-character cut can be seen.
            person.Details[12] = new string('x', 300);
            _role.Store.KnownPeople.Add(person);
            try
            {
                var json = new JsonUtil();
                var header = new InterfaceHeader();
                string reply = json.PostJson(CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_PERSON_ID_CROSS_SEARCH, "127.0.0.1", _role.Port),
                    json.CreateJsonForKnowWhoSearch_ByID("A-01", "search-7"), header);

                // The store records each request body, so the last one shows what the builder
                // sent.
                JObject sent = _role.Store.Requests.Last().Body;
                Assert.Equal("A-01", (string)sent["id_no"]);
                Assert.Equal("search-7", (string)sent["search_info_id"]);
                var details = new KnowWhoDtlData(json.JsonToDynamicData(reply));
                Assert.Equal("Tokyo", details.D1);
                // A detail the person lacks is read as empty text, not null.
                Assert.Equal("", details.D2);
                Assert.Equal(new string('x', 256), details.D13);
            }
            finally
            {
                _role.Store.KnownPeople.Remove(person);
            }
        }

        private static dynamic Items(string json)
        {
            return new JsonUtil().JsonToDynamicData(json);
        }

        [Fact]
        public void SearchSettingKeepsTheAllGenderChoiceApartAndListsTheOthers()
        {
            // Each value is split at its colon into the value sent and the text shown, with spaces
            // around the colon trimmed, as in "1 :Female". The "-1" choice is kept apart from the
            // others.
            var setting = new KnowWhoSearchSetting(Items(@"[
                {""key"":""gender"",""text"":""Gender"",""visible"":1,""values"":[""-1: All"",""0: Male"",""1 :Female""]},
                {""key"":""group"",""text"":""A group caption longer than twenty"",""visible"":1,""values"":[""10: Staff"",""20""]},
                {""key"":""name1"",""text"":""Family"",""visible"":0},
                {""text"":""no key""}]"));

            Assert.Equal("-1", setting.GenderAllDispValue.SendValue);
            Assert.Equal("All", setting.GenderAllDispValue.DispText);
            Assert.Equal(new[] { "0", "1" }, setting.GenderDispValues.Select(v => v.SendValue));
            Assert.Equal(new[] { "Male", "Female" }, setting.GenderDispValues.Select(v => v.DispText));
            // A value without a colon, "20", serves as its own display text.
            Assert.Equal(new[] { "Staff", "20" }, setting.GroupDispValues.Select(v => v.DispText));
            // Captions are cut to 20 characters: "A group caption long" is exactly 20.
            Assert.Equal("A group caption long", setting.GroupSetting.DispText);
            // visible 0 gives DISP_STATE_FALSE, but the text is still kept.
            Assert.Equal(KnowWhoDispSetting.DISP_STATE_FALSE, setting.Name1Setting.DispState);
            Assert.Equal("Family", setting.Name1Setting.DispText);

            // a server that lists no "all" choice still gets one, sending "-1"
            var noAll = new KnowWhoSearchSetting(Items(@"[{""key"":""gender"",""visible"":1,""values"":[""0: Male""]}]"));
            Assert.Equal("-1", noAll.GenderAllDispValue.SendValue);
            Assert.Single(noAll.GenderDispValues);
        }

        [Fact]
        public void DetailSettingsTakeTheTypeOfEachItem()
        {
            var setting = new KnowWhoDtlDataSetting(Items(@"[
                {""key"":""d1"",""text"":""Birthday"",""visible"":1,""type"":""date""},
                {""key"":""d2"",""text"":""Note"",""visible"":1}]"));

            // An item without a type gets "string", and items the list does not name, such as d3,
            // are hidden.
            Assert.Equal("date", setting.D1Setting.DispType);
            Assert.Equal("Birthday", setting.D1Setting.DispText);
            Assert.Equal("string", setting.D2Setting.DispType);
            Assert.Equal(KnowWhoDispSetting.DISP_STATE_FALSE, setting.D3Setting.DispState);
        }
    }
}
