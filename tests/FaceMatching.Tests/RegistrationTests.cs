/*
 * Adds four people to the fixture's Store for each test and removes them in Dispose, after
 * InitialProcess.Initialize has set the broker node. RegisteredList posts a JsonUtil-built body to
 * the broker's registered-image interface, requires status OK in the header and returns the parsed
 * reply. One test checks which conditions reach the server and how paging from an offset slices
 * the list. The other drives IsRegistMaxOver through in range, over and error by moving the
 * maximum around the stored count and forcing the server to fail.
 */
using System;
using System.Linq;
using FaceMatchingServer;
using Lorvolin.FaceMatching;
using Lorvolin.FaceMatching.Utilitys;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// The registered-person list that the registration windows page through, and the registration limit checked
    /// before a face is registered, against the server stand-in of the plug-in role.
    /// </summary>
    [Collection("Foundation")]
    public class RegistrationTests : IDisposable
    {
        private readonly PluginRoleFixture _role;
        /// <summary>
        /// p1 is the only Sato aged 25–60 with sex 0 and category 2. p3 is category 1, and p2's
        /// first name Satomi comes with sex 1, so the narrowed search is expected to find p1 alone.
        /// </summary>
        private readonly Person[] _people =
        {
            Person("p1", "Sato", "Ken", "30", "0", "2"), Person("p2", "Ito", "Satomi", "41", "1", "2"),
            Person("p3", "Sato", "Jun", "52", "0", "1"), Person("p4", "Kato", "Ai", "30", "0", "2"),
        };

        public RegistrationTests(PluginRoleFixture role)
        {
            _role = role;
            InitialProcess.Initialize(role.Engine);
            _role.Store.People.AddRange(_people);
        }

        public void Dispose()
        {
            // Only these four are removed, so people other tests add to the shared Store stay.
            _role.Store.People.RemoveAll(p => _people.Contains(p));
        }

        private static Person Person(string id, string last, string first, string age, string sex, string category)
        {
            return new Person { MatchingListId = id, LastName = last, FirstName = first, Age = age, Sex = sex, Category = category };
        }

        private JObject RegisteredList(string request)
        {
            XmlConfig.ServerInfo broker = XmlConfig.GetBrokerNode();
            var header = new InterfaceHeader();
            string reply = new JsonUtil().PostJson(
                CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_REGISTERED_IMG2, broker.IpAddr, broker.Port), request, header);
            Assert.Equal(FaceMatchingConst.RES_OK, header.XStatus[0]);
            return JObject.Parse(reply);
        }

        [Fact]
        public void RegisteredListIsNarrowedByTheConditionsAndPagedFromTheOffset()
        {
            var json = new JsonUtil();
            // the narrowing panel puts the name into both name fields; unset conditions are not sent
            var cond = new RegisteredImgCond { last_name = "Sato", first_name = "Sato", sex = 0, age_min = 25, age_max = 60, category = 2 };
            // Offset 0 asks for the list from its start.
            JObject narrowed = RegisteredList(json.CreateJsonForRegistFaceList("1", cond, 0));

            // The Store's last request is the one just sent, so its body shows which conditions
            // reached the server.
            JObject sent = _role.Store.Requests.Last().Body;
            Assert.Equal("1", (string)sent["kind"]);
            Assert.Equal("0", (string)sent["page"]);
            Assert.Equal("0", (string)sent["sex"]);
            Assert.Equal("25", (string)sent["age_min"]);
            Assert.Equal("2", (string)sent["category"]);
            Assert.Null(sent["remarks"]);
            Assert.Null(sent["matching_status"]);
            Assert.Equal("1", (string)narrowed["data_count"]);
            Assert.Equal("p1", (string)narrowed["sect_result"].Single()["rt_alarm_matching_info_id"]);

            int all = _role.Store.People.Count;
            // An offset two short of the stored count returns the last two people. With p1–p4
            // stored, that is p3 and p4, while data_count still reports the full count.
            JObject page = RegisteredList(json.CreateJsonForRegistFaceList("1", all - 2));
            Assert.Equal(all.ToString(), (string)page["data_count"]);
            Assert.Equal(new[] { "p3", "p4" }, page["sect_result"].Select(r => (string)r["rt_alarm_matching_info_id"]));

            // the count request (kind "3") lists nobody
            Assert.Null(RegisteredList(json.CreateJsonForRegistFaceList("3", cond, 0))["sect_result"]);
        }

        [Fact]
        public void RegisteringIsRefusedOnceTheServerHoldsTheMaximumNumberOfPeople()
        {
            // The current maximum is read as a string and restored in the finally block.
            string max = CommonUtil.MaxRegist();
            try
            {
                int count = _role.Store.People.Count;
                // A maximum one above the stored count is in range, while a maximum equal to it is
                // over, so registering is refused once the count reaches the maximum.
                CommonUtil.SetMaxRegist(count + 1);
                Assert.Equal(FaceMatchingConst.REG_MAX_CHK_INRANGE, CommonUtil.IsRegistMaxOver());
                CommonUtil.SetMaxRegist(count);
                Assert.Equal(FaceMatchingConst.REG_MAX_CHK_OVER, CommonUtil.IsRegistMaxOver());

                // When the server answers NG, the count cannot be had and the check returns the
                // error result. Forcing null in the finally block clears that answer.
                _role.Store.Force(ParameterInfo.KEY2_GET_REGISTERED_IMG2, FaceMatchingConst.RES_NG);
                Assert.Equal(FaceMatchingConst.REG_MAX_CHK_ERROR, CommonUtil.IsRegistMaxOver());
            }
            finally
            {
                _role.Store.Force(ParameterInfo.KEY2_GET_REGISTERED_IMG2, null);
                CommonUtil.SetMaxRegist(max);
            }
        }
    }
}
