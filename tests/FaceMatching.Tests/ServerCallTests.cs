/*
 * Exercises CommonUtil, JsonUtil and CameraInfo calls against the fixture's Server. The
 * constructor takes the address, port and interface version from XmlConfig and CommonUtil after
 * InitialProcess.Initialize. Tests change the shared Store through forced answers, the interface
 * version, the encryption key, system info, alarms and detections. Dispose undoes those changes
 * and restores FMUnitVersion, because the next test reuses the same server. Calls whose results
 * CommonUtil keeps per address go to a second Server, on SecondAddress, with its own Store,
 * started by StartServer on a port from SecondUnit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lorvolin.FaceMatching;
using Lorvolin.FaceMatching.Utilitys;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// The client's calls to the face-matching server, against the stand-in server that the plug-in
    /// role's configuration points at (XmlConfig's broker once InitialProcess has run).
    /// </summary>
    [Collection("Foundation")]
    public class ServerCallTests : IDisposable
    {
        /// <summary>
        /// CommonUtil keeps node lists, camera lists and unit details per address, so the calls on a
        /// unit that must reach the server afresh go to a second server on another loopback address.
        /// </summary>
        private const string SecondAddress = "127.0.0.2";
        /// <summary>
        /// From and To are the search window sent in the alarm and face searches. The 257 alarms,
        /// one minute apart, span 256 minutes and fall inside this one-day window, as does the
        /// detection.
        /// </summary>
        private const string From = "2026/01/01 00:00:00";
        private const string To = "2026/01/02 00:00:00";

        private readonly PluginRoleFixture _role;
        private readonly string _ip;
        private readonly string _port;
        private readonly int _version;

        public ServerCallTests(PluginRoleFixture role)
        {
            _role = role;
            InitialProcess.Initialize(role.Engine);
            _ip = XmlConfig.GetBrokerNode().IpAddr;
            _port = XmlConfig.GetBrokerNode().Port;
            _version = CommonUtil.SettingNotifyItem.FMUnitVersion;
        }

        public void Dispose()
        {
            FaceMatchingServer.Store store = _role.Store;
            // Each test here may force an answer for one of these keys. Forcing null clears the
            // forced answer.
            foreach (string key in new[] { ParameterInfo.KEY2_GET_SERVER_INFO, ParameterInfo.KEY2_GET_AREA_INFO, ParameterInfo.KEY2_GET_FACIAL_CROSS_SEARCH, ParameterInfo.KEY2_REGISTER_CATEGORY })
            {
                store.Force(key, null);
            }
            // "6.1" puts back the fixture's version, which
            // ServerVersionIsReadFromTheInterfaceHeader changes.
            store.InterfaceVersion = "6.1";
            store.EncryptionKey = null;
            store.SystemInfo.Clear();
            store.Alarms.Clear();
            store.Detections.Clear();
            CommonUtil.SettingNotifyItem.FMUnitVersion = _version;
        }

        [Fact]
        public void ServerVersionIsReadFromTheInterfaceHeader()
        {
            // The server is set to "6.2", which comes back as 602. Its system info is also made to
            // report unregistered detection, which the out overload returns.
            _role.Store.InterfaceVersion = "6.2";
            _role.Store.SystemInfo["unregist.detection"] = "true";
            bool unregistered;

            Assert.Equal(602, CommonUtil.GetServerVersion(_ip, _port));
            Assert.Equal(602, CommonUtil.GetServerVersion(_ip, _port, out unregistered));
            Assert.True(unregistered);
            Assert.Equal(602, CommonUtil.CheckServerAuthAndGetVer(_ip, _port));
            // The last request is the auth check just made. It carries CommonUtil's session id and
            // JsonUtil's check key.
            FaceMatchingServer.ReceivedRequest request = _role.Store.Requests.Last();
            Assert.Equal(CommonUtil.GetSessionId(), request.SessionId);
            Assert.Equal(JsonUtil.GetCheckKey(), (string)request.Body["check_key"]);
        }

        /// <summary>The configuration page tells these results apart (CommonUtil.GetInt of each code).</summary>
        [Theory]
        [InlineData("-1", "0601", -1)]
        [InlineData("-1", "-0603", -603)]
        [InlineData("-1", "-0604", -604)]
        [InlineData("-1", "-0605", -605)]
        [InlineData("-9", null, 0)]
        public void AuthCheckTurnsTheErrorCodeIntoItsResult(string status, string errorCode, int result)
        {
            // Status -1 with code "0601" is expected to give -1, while codes "-0603" to "-0605"
            // give their own negative values. Status -9 with no code gives 0. In every case
            // GetServerVersion gives 0.
            _role.Store.Force(ParameterInfo.KEY2_GET_SERVER_INFO, status, errorCode);

            Assert.Equal(result, CommonUtil.CheckServerAuthAndGetVer(_ip, _port));
            Assert.Equal(0, CommonUtil.GetServerVersion(_ip, _port));
        }

        /// <summary>
        /// GetASFServerVersion reads the answer that GetMoreFmUnitInfo reads after its Mono-blocked step.
        /// </summary>
        [Fact]
        public void EncryptionIsReportedAndTheKeyCheckedByTheServer()
        {
            // With no key set on the Store, the server is expected to report no encryption. Once a
            // key is set, the server reports encryption and accepts only that key.
            Assert.False(CommonUtil.GetServerEncryptionValue(_ip, _port));
            _role.Store.EncryptionKey = "secret";

            Assert.True(CommonUtil.GetServerEncryptionValue(_ip, _port));
            Assert.True(CommonUtil.CheckEncryptionKey(_ip, _port, "secret"));
            Assert.False(CommonUtil.CheckEncryptionKey(_ip, _port, "other"));
            // "2.00" is the text after the space in the fixture's ServerVersion.
            Assert.Equal("2.00", CommonUtil.GetASFServerVersion(_ip, _port));
        }

        [Fact]
        public void PeopleSearchSupportIsReadFromTheSystemInfo()
        {
            // With no "face.person-search" entry in the system info, the support check is false.
            Assert.False(CommonUtil.GetPeopleServerSupport(_ip, _port));
            _role.Store.SystemInfo["face.person-search"] = "true";

            Assert.True(CommonUtil.GetPeopleServerSupport(_ip, _port));
        }

        [Fact]
        public void MaxRegistIsNotAskedOfServersBelowVersion5()
        {
            // The request count is the same before and after the call, which shows that no request
            // went to the server for a version-4 unit.
            int asked = _role.Store.Requests.Count;

            Assert.False(CommonUtil.GetServerMaxRegist(_ip, _port, CommonUtil.FMVER_INT_VER4_00));
            Assert.Equal(asked, _role.Store.Requests.Count);
        }

        [Fact]
        public void AreaListLinksTheServersCamerasToTheirAreas()
        {
            // The single area comes from the fixture's area 1. With its DetectStatus of 2, both
            // flags are expected to be true.
            var area = (Lorvolin.FMGenetec.Sdk.Entities.Area)CommonUtil.GetAreaList(_ip, _port).Single();

            Assert.Equal("Entrance", area.Name);
            Assert.Equal(1, area.LogicalId);
            Assert.True(area.RegFlag && area.UnregFlag);
            Assert.Equal(new[] { _role.CameraId }, area.HierarchicalChildren);

            // A busy answer yields an empty list rather than an exception.
            _role.Store.Force(ParameterInfo.KEY2_GET_AREA_INFO, FaceMatchingConst.RES_BUSY);
            Assert.Empty(CommonUtil.GetAreaList(_ip, _port));
        }

        /// <summary>
        /// Below interface 5.0 GetMoreFmUnitInfo stops after the version (the part that runs under Mono).
        /// </summary>
        [Fact]
        public void UnitDetailsOfAnOlderServerStopAtItsVersion()
        {
            // Interface "4.0" is expected to read as 400, with the version text left empty and the
            // 5.0 server-info request never sent.
            var store = new FaceMatchingServer.Store { InterfaceVersion = "4.0", ServerVersion = "WV-ASF900 V1.00" };
            FMUnit unit = SecondUnit();
            using (StartServer(store, unit))
            {
                bool encrypted;
                string mode, version;
                int interfaceVersion;

                Assert.True(CommonUtil.GetMoreFmUnitInfo(unit, out encrypted, out mode, out version, out interfaceVersion));
                Assert.Equal(400, interfaceVersion);
                // GetMoreFmUnitInfo also writes the shared FMUnitVersion, which is why Dispose
                // restores it.
                Assert.Equal(400, CommonUtil.SettingNotifyItem.FMUnitVersion);
                Assert.Equal("", version);
                Assert.DoesNotContain(store.Requests, r => r.Key == ParameterInfo.KEY2_GET_SERVER_INFO_5_0);
            }
        }

        /// <summary>
        /// GetServerCameraInfo shows a failure through MsgDisplayToOpe, whose texts are resources that
        /// cannot be read under Mono; the ErrResult it is given is made here from the same answer.
        /// </summary>
        [Fact]
        public void FailedNodeAndCameraListsAreAskedForAgain()
        {
            var store = new FaceMatchingServer.Store();
            store.Nodes.Add(SecondAddress);
            store.Cameras.Add(new FaceMatchingServer.Camera { Guid = _role.CameraId.ToString() });
            FMUnit unit = SecondUnit();
            using (StartServer(store, unit))
            {
                // Both lists fail at first, the node list with NG and the camera list with busy
                // plus code 0601.
                store.Force(ParameterInfo.KEY2_GET_SYSTEM_INFO, FaceMatchingConst.RES_NG);
                store.Force(ParameterInfo.KEY2_GET_CAMERA_CROSS_SERACH, FaceMatchingConst.RES_BUSY, "0601");
                List<string> nodes;
                List<Guid> cameras;

                // A failure returns false together with empty lists, not null lists.
                Assert.False(CommonUtil.GetFMNodeList(unit, out nodes));
                Assert.Empty(nodes);
                Assert.False(CameraInfo.GetServerCameraInfo(unit, out cameras));
                Assert.Empty(cameras);
                var header = new InterfaceHeader();
                // The camera request is repeated directly so an ErrResult can be built from its
                // header. Busy with code 0601 is expected to count as an auth error.
                new JsonUtil().PostJson(CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_CAMERA_CROSS_SERACH, unit.IPAddr, unit.Port), new JsonUtil().CreateJsonOnlyAuth(), header);
                var error = new ErrResult(unit.LogicalId, header);
                Assert.Equal(FaceMatchingConst.RES_BUSY, error.XStatus);
                Assert.True(error.IsXErrAuth);

                // After the forced answers are cleared, both lists succeed, and a second node-list
                // call returns the same node.
                store.Force(ParameterInfo.KEY2_GET_SYSTEM_INFO, null);
                store.Force(ParameterInfo.KEY2_GET_CAMERA_CROSS_SERACH, null);
                Assert.True(CommonUtil.GetFMNodeList(unit, out nodes));
                Assert.Equal(new[] { SecondAddress }, nodes);
                Assert.True(CameraInfo.GetServerCameraInfo(unit, out cameras));
                Assert.Equal(new[] { _role.CameraId }, cameras);
                Assert.True(CommonUtil.GetFMNodeList(unit, out nodes));
                Assert.Equal(new[] { SecondAddress }, nodes);
            }
        }

        /// <summary>The alarm history search as the event search page makes it, page by page.</summary>
        [Fact]
        public void AlarmHistoryPagesUnderTheSessionTheServerGave()
        {
            for (int i = 0; i < 257; i++)
            {
                _role.Store.Alarms.Add(new FaceMatchingServer.Alarm { Guid = _role.CameraId.ToString(), EventTime = new DateTime(2026, 1, 1).AddMinutes(i), ImgMatchingId = "a" + i });
            }
            var json = new JsonUtil();
            var cameras = new ArrayList { _role.CameraId.ToString() };
            string url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH, _ip, _port);
            var first = new InterfaceHeader();
            // Page "1" goes out with no search_info_id and no session. The server's session id
            // comes back in XMddbSessionId and the search_info_id in the body, and page "2" sends
            // both back.
            dynamic page1 = json.JsonToDynamicData(json.PostJsonStandardWaitTime(url, json.CreateJsonForRTAlarm("1", From, To, "", null, "", cameras), first, null, false));
            string session = first.XMddbSessionId[0];
            string searchInfoId = page1.search_info_id;

            var second = new InterfaceHeader();
            dynamic page2 = json.JsonToDynamicData(json.PostJsonStandardWaitTime(url, json.CreateJsonForRTAlarm("2", From, To, "", searchInfoId, "", cameras), second, session, false));
            Assert.Equal(FaceMatchingConst.RES_OK, second.XStatus[0]);
            // data_count counts all 257 alarms, and the first result, a0, is the earliest.
            Assert.Equal("257", (string)page2.data_count);
            Assert.Equal("a0", (string)page2.sect_result[0].img_matching_id);
            Assert.Equal(session, _role.Store.Requests.Last().SessionId);

            var stale = new InterfaceHeader();
            // A new session id from GetSessionId is not the one the server gave, so the page
            // request is answered with NG.
            json.PostJsonStandardWaitTime(url, json.CreateJsonForRTAlarm("2", From, To, "", searchInfoId, "", cameras), stale, CommonUtil.GetSessionId(), false);
            Assert.Equal(FaceMatchingConst.RES_NG, new ErrResult(0, stale).XStatus);
        }

        /// <summary>
        /// The face search page sends a long search again with continue_flag "1". Its request builder
        /// takes WPF images, so the body is written here as the builder writes it for a search without
        /// images.
        /// </summary>
        [Fact]
        public void LongFaceSearchIsAnsweredWhenSentAgainToContinue()
        {
            _role.Store.Detections.Add(new FaceMatchingServer.Detection { Guid = _role.CameraId.ToString(), ShotDate = new DateTime(2026, 1, 1), ImgMatchingId = "d1" });
            // With this answer forced, the continue_flag "0" request gets the long-search status
            // and the continue_flag "1" resend gets the detection.
            _role.Store.Force(ParameterInfo.KEY2_GET_FACIAL_CROSS_SEARCH, FaceMatchingConst.RES_LONG_SEARCH);
            var json = new JsonUtil();
            string url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_FACIAL_CROSS_SEARCH, _ip, _port);
            var header = new InterfaceHeader();

            json.PostJsonFaceSearch(url, FaceSearch("0"), header, null);
            Assert.Equal(FaceMatchingConst.RES_LONG_SEARCH, header.XStatus[0]);
            dynamic result = json.JsonToDynamicData(json.PostJsonFaceSearch(url, FaceSearch("1"), header, null));
            Assert.Equal(FaceMatchingConst.RES_OK, header.XStatus[0]);
            Assert.Equal("d1", (string)result.sect_result[0].img_matching_id);
            Assert.False(string.IsNullOrEmpty(header.XMddbSessionId[0]));
        }

        /// <summary>The configuration page's category sync: up to max categories go to each server; NG fails it.</summary>
        [Fact]
        public void CategorySyncSendsTheCategoriesToEachServer()
        {
            var servers = new SortedList<int, FaceMatchingConfigDetailV4>
            {
                { 0, new FaceMatchingConfigDetailV4 { ServerIPAddress = _ip, ServerPort = _port } },
            };
            var categories = new SortedList<int, FaceCategoryDetail>
            {
                { 1, new FaceCategoryDetail { CateID = "1", CateName = "VIP", CateColor = "-65536" } },
                { 2, new FaceCategoryDetail { CateID = "2", CateName = "Staff", CateColor = "-16776961" } },
            };

            // With a maximum of 1, only the first of the two categories reaches the server. With
            // 2, the forced NG answer makes the sync fail.
            Assert.True(CommonUtil.ExecSyncCategory(servers, categories, 1));
            Assert.Equal("VIP", _role.Store.Categories.Single().Name);

            _role.Store.Force(ParameterInfo.KEY2_REGISTER_CATEGORY, FaceMatchingConst.RES_NG);
            Assert.False(CommonUtil.ExecSyncCategory(servers, categories, 2));
        }

        /// <summary>
        /// The body holds the check key, page 0, sort 1, the search window, the given continue_flag
        /// and the fixture camera as the only camera.
        /// </summary>
        private string FaceSearch(string continueFlag)
        {
            return new JObject
            {
                ["check_key"] = JsonUtil.GetCheckKey(),
                ["page"] = "0",
                ["sort"] = "1",
                ["start_date"] = From,
                ["end_date"] = To,
                ["continue_flag"] = continueFlag,
                ["sect_camera"] = new JArray(new JObject { ["sect"] = _role.CameraId.ToString() }),
            }.ToString();
        }

        private static FMUnit SecondUnit()
        {
            // The port is looked up on SecondAddress itself, since that is where StartServer
            // binds.
            return new FMUnit { IPAddr = SecondAddress, Port = PluginRoleFixture.FreePort(SecondAddress).ToString() };
        }

        private static FaceMatchingServer.Server StartServer(FaceMatchingServer.Store store, FMUnit unit)
        {
            var server = new FaceMatchingServer.Server(store, PluginRoleFixture.IniPath);
            // Binding to the unit's address keeps this server apart from the fixture's server on
            // 127.0.0.1.
            server.Start(int.Parse(unit.Port), unit.IPAddr);
            return server;
        }
    }
}
