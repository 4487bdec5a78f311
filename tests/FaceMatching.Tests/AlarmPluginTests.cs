/*
 * Tests of the alarm plug-in run against the shared role fixture. The first adds alarms to the
 * fixture's store and cameras under the system entity. It then repeats the list's fetch (units,
 * known cameras, one cross search per unit) and checks the reply. The second saves the
 * delete-window choices to the data folder's XML file and checks that InitialProcess.Initialize
 * reads them back into AlarmPluginSettings.Data and CommonUtil.SettingNotifyItem. Both change
 * shared fixture or static state and undo it in finally blocks; the Foundation collection keeps
 * them from running in parallel with the other classes in it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Lorvolin.FaceMatching;
using Lorvolin.FaceMatching.AlarmPlugin.Utilitys;
using Lorvolin.FaceMatching.Utilitys;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// The alarm plug-in (part 006). Its list (AlarmListControl) and delete window are WPF classes,
    /// which Mono cannot load: the fetch is run through the calls the list makes that run without
    /// WPF, against the server stand-in.
    /// </summary>
    [Collection("Foundation")]
    public class AlarmPluginTests
    {
        /// <summary>
        /// The fixture shared across the Foundation collection, giving the engine, the server's
        /// store, its port and the camera every unit knows.
        /// </summary>
        private readonly PluginRoleFixture _role;

        public AlarmPluginTests(PluginRoleFixture role)
        {
            _role = role;
        }

        [Fact]
        public void AlarmFetchAsksTheUnitForTheKnownCamerasAndGetsTheirAlarmsNewestFirst()
        {
            // This camera exists only in the engine: the assertion on the camera list expects
            // GetCameraInfoList to drop it, so its alarm must not come back.
            var hostOnly = new Camera { Name = "Lobby" };
            Entity system = _role.Engine.GetEntity(SdkGuids.SystemConfiguration);
            var time = new DateTime(2030, 1, 1, 9, 0, 0);
            // The known camera's alarms are 5 minutes apart, so their order shows newest-first.
            // The unknown camera's alarm is the latest, at 9:09, so it would head the rows if it
            // leaked in.
            var alarms = new[]
            {
                new FaceMatchingServer.Alarm { Guid = _role.CameraId.ToString(), EventTime = time, ImgMatchingId = "older" },
                new FaceMatchingServer.Alarm { Guid = _role.CameraId.ToString(), EventTime = time.AddMinutes(5), ImgMatchingId = "newer" },
                new FaceMatchingServer.Alarm { Guid = hostOnly.Guid.ToString(), EventTime = time.AddMinutes(9), ImgMatchingId = "unknown camera" },
            };
            // The entity is added before its Guid is listed under the system configuration, so the
            // lookup through the hierarchy can find it.
            _role.Engine.AddEntity(hostOnly);
            system.HierarchicalChildren.Add(_role.CameraId);
            system.HierarchicalChildren.Add(hostOnly.Guid);
            _role.Store.Alarms.AddRange(alarms);
            try
            {
                // as AlarmListControl.DispData: the units, the known cameras, one search per unit
                List<FMUnit> units = CommonUtil.GetFMUnits(_role.Engine);
                List<Entity> cameras = CommonUtil.GetCameraInfoList(_role.Engine, units);
                Assert.Equal(new[] { _role.CameraId }, cameras.Select(c => c.Guid));

                var json = new JsonUtil();
                var header = new InterfaceHeader();
                // Only the cameras that survived the filter are sent, as Guid strings in an
                // ArrayList.
                string request = json.CreateJsonForRTAlarm("1", "", null, null, null, null, new ArrayList(cameras.Select(c => c.Guid.ToString()).ToList()));
                dynamic reply = json.JsonToDynamicData(json.PostJsonFaceSearch(
                    CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH, units[0].IPAddr, units[0].Port), request, header, null));

                // XStatus[0] holds the result code the reply header carried.
                Assert.Equal(FaceMatchingConst.RES_OK, header.XStatus[0]);
                dynamic[] rows = ((object[])reply.sect_result).Cast<dynamic>().ToArray();
                // The 9:05 alarm must come before the 9:00 one.
                Assert.Equal(new[] { "newer", "older" }, rows.Take(2).Select(r => (string)r.img_matching_id));
                // Every row belongs to the fixture camera, so the newest alarm, from the unknown
                // camera, was left out.
                Assert.All(rows, r => Assert.Equal(_role.CameraId.ToString(), (string)r.guid));
                // the list sorts on this time, taken as UTC
                Assert.Equal(time.AddMinutes(5).ToLocalTime(), DateTimeUtil.ConvUTCToLocalDateTime((string)rows[0].event_timestamp));
            }
            finally
            {
                // Everything the test added is taken out again, so later tests in the collection
                // see the fixture as it was.
                system.HierarchicalChildren.Remove(_role.CameraId);
                system.HierarchicalChildren.Remove(hostOnly.Guid);
                _role.Store.Alarms.RemoveAll(a => alarms.Contains(a));
            }
        }

        [Fact]
        public void DeleteWindowChoicesAreSavedAndLoadedIntoItsFlagsAtStart()
        {
            string file = Path.Combine(FoundationFiles.DataDir, AlarmPluginSettings.XML_FILENAME_ALARM_PLUGIN_DATA);
            try
            {
                // Both choices are saved as 1, then reset in memory to 0, so only the read from
                // the file can bring them back.
                AlarmPluginSettings.Data.AlarmDeleteCheckWindowNoDisp = 1;
                AlarmPluginSettings.Data.AlarmDeletePerfectry = 1;
                AlarmPluginSettings.SaveSetting();
                AlarmPluginSettings.Data.AlarmDeleteCheckWindowNoDisp = 0;
                AlarmPluginSettings.Data.AlarmDeletePerfectry = 0;
                CommonUtil.SettingNotifyItem.IsAlarmDeleteCheckWindowNoDisp = false;

                InitialProcess.Initialize(_role.Engine);

                // The element name in the file differs from the property name, so this checks the
                // mapping SaveSetting writes.
                Assert.Contains("<NoDispDeleteConfirmWindow>1</NoDispDeleteConfirmWindow>", File.ReadAllText(file));
                Assert.Equal(1, AlarmPluginSettings.Data.AlarmDeleteCheckWindowNoDisp);
                Assert.True(CommonUtil.SettingNotifyItem.IsAlarmDeleteCheckWindowNoDisp);
                Assert.True(CommonUtil.SettingNotifyItem.IsAlarmDeletePerfectry);
            }
            finally
            {
                // Zeros are saved again so that the file on disk does not carry 1 into later tests
                // or runs.
                AlarmPluginSettings.Data.AlarmDeleteCheckWindowNoDisp = 0;
                AlarmPluginSettings.Data.AlarmDeletePerfectry = 0;
                AlarmPluginSettings.SaveSetting();
                CommonUtil.SettingNotifyItem.IsAlarmDeleteCheckWindowNoDisp = false;
                CommonUtil.SettingNotifyItem.IsAlarmDeletePerfectry = false;
            }
        }
    }
}
