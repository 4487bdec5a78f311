/*
 * Builds one fixture shared by every class in the Foundation collection. It installs the
 * foundation files and starts a loopback Server on a free port holding one node, one camera and
 * one area. It then adds that camera and two plug-in roles to the host Engine: a stopped role with
 * another address and a running role that points at the server. The test class checks what
 * CommonUtil, InitialProcess, LicenceKeyManage and XmlConfig derive from those roles. Those checks
 * depend on the fixture being built once, because that state lives for the whole process.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Lorvolin.FaceMatching;
using Lorvolin.FaceMatching.Utilitys;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// A host engine holding the plug-in's role (and a stopped one that must be passed over), and a
    /// face-matching server stand-in on loopback that the role's configuration points at.
    /// CommonUtil keeps the role's configuration for the whole process, so one fixture serves all.
    /// </summary>
    public class PluginRoleFixture : IDisposable
    {
        public readonly Engine Engine = new Engine();
        public readonly FaceMatchingServer.Server Server;
        public readonly FaceMatchingServer.Store Store;
        public readonly string Port;
        /// <summary>A camera of the host that the server lists and links to its area.</summary>
        public readonly Guid CameraId = Guid.NewGuid();

        public PluginRoleFixture()
        {
            // Install runs before the Server is given IniPath under FoundationFiles.OutputDir.
            FoundationFiles.Install();
            Port = FreePort("127.0.0.1").ToString();

            // The interface version "6.1" set here is what the tests later read as 601.
            var store = Store = new FaceMatchingServer.Store { InterfaceVersion = "6.1", ServerVersion = "WV-ASF950 V2.00" };
            store.Nodes.Add("127.0.0.1");
            store.Cameras.Add(new FaceMatchingServer.Camera { Guid = CameraId.ToString() });
            store.Areas.Add(new FaceMatchingServer.Area { Id = 1, Name = "Entrance", DetectStatus = 2 });
            // The area lists the camera by the same GUID string that the server's camera list and
            // the Engine's camera use, which lets GetAreaList link the camera to the area.
            store.Areas[0].Cameras.Add(CameraId.ToString());
            Engine.AddEntity(new Camera { Guid = CameraId, Name = "Gate" });
            Server = new FaceMatchingServer.Server(store, IniPath);
            Server.Start(int.Parse(Port));

            // The stopped role is added first; GetFMUnits is still expected to return a single
            // unit, built from the running role.
            Engine.AddEntity(new Role { SubType = FaceMatchingPluginDescriptor.PluginIdentifier, RunningState = State.Stopped, SpecificConfiguration = Config("stopped.invalid", "80") });
            Engine.AddEntity(new Role { SubType = FaceMatchingPluginDescriptor.PluginIdentifier, RunningState = State.Running, SpecificConfiguration = Config("127.0.0.1", Port) });
        }

        public static string IniPath
        {
            get { return Path.Combine(FoundationFiles.OutputDir, "ParameterInfo.ini"); }
        }

        /// <summary>A port that is free on the loopback address given.</summary>
        public static int FreePort(string address)
        {
            // Binding to port 0 makes the system choose a free port. The listener is stopped at
            // once so the caller can bind that port itself.
            var listener = new TcpListener(IPAddress.Parse(address), 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string Config(string ip, string port)
        {
            // Builds the role's SpecificConfiguration with one server under ServerID 1, one
            // category with ID 3 named VIP, and CertValidation set to 1. The tests read these
            // values back through CommonUtil.
            return "<ASE231ConfigV6><FDConfigs><FDConfig ServerID=\"1\"><ServerIPAddress>" + ip + "</ServerIPAddress><ServerPort>" + port +
                "</ServerPort><ServerName>Broker</ServerName><KnowWhoServerName>People</KnowWhoServerName></FDConfig></FDConfigs>" +
                "<FDCategories><FDCategory CateID=\"3\"><CateName>VIP</CateName><CateColor>-16776961</CateColor></FDCategory></FDCategories>" +
                "<CertValidation>1</CertValidation></ASE231ConfigV6>";
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>The tests that share CommonUtil's per-process state share one role fixture.</summary>
    [CollectionDefinition("Foundation")]
    public class FoundationCollection : ICollectionFixture<PluginRoleFixture>
    {
    }

    /// <summary>
    /// xUnit passes the shared PluginRoleFixture into the constructor because the class belongs to
    /// the Foundation collection.
    /// </summary>
    [Collection("Foundation")]
    public class PluginConfigurationTests
    {
        private readonly PluginRoleFixture _role;

        public PluginConfigurationTests(PluginRoleFixture role)
        {
            _role = role;
        }

        [Fact]
        public void RunningRoleConfigurationGivesTheFaceMatchingUnits()
        {
            // Single() also shows that the stopped role was passed over.
            FMUnit unit = CommonUtil.GetFMUnits(_role.Engine).Single();

            Assert.Equal("127.0.0.1", unit.IPAddr);
            Assert.Equal(_role.Port, unit.Port);
            Assert.Equal(1, unit.SvrID);
            // The expected Guid is all zeros except a final 1, matching SvrID 1.
            Assert.Equal(new Guid("00000000-0000-0000-0000-000000000001"), unit.Guid);
            Assert.Equal("People", unit.KnowWhoServerName);
            // The node list and the interface version come from the server rather than from the
            // role's XML. The fixture's single node is expected here, and its "6.1" is read as
            // 601.
            Assert.Equal(new[] { "127.0.0.1" }, unit.FMNodeList);
            Assert.Equal(601, unit.InterfaceVersion);
            Assert.Equal("VIP", CommonUtil.CategoryList[3]);
            Assert.Equal("-16776961", CommonUtil.GetCategory(_role.Engine).Single().CateColor);
            Assert.True(CommonUtil.IsKnowWhoServerEnabled);
        }

        [Fact]
        public void InitialProcessFillsTheServerTableAndTheBroker()
        {
            // RegistrationTests and ServerCallTests also call Initialize in their constructors, so
            // it runs more than once in a run. These asserts check only the state it leaves
            // behind.
            InitialProcess.Initialize(_role.Engine);

            XmlConfig.ServerInfo server = XmlConfig.GetAllServer().Single();
            Assert.Equal("127.0.0.1", server.IpAddr);
            Assert.Equal(_role.Port, server.Port);
            Assert.Equal(_role.Port, XmlConfig.GetBrokerNode().Port);
            Assert.Equal(601, CommonUtil.SettingNotifyItem.FMUnitVersion);
            Assert.True(CommonUtil.GetCertValidation());
            Assert.True(CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()));
            // After Initialize the SDK is expected to hold one area and the fixture's camera.
            Assert.Single(CommonUtil.GetAsmSDK().GetEntity(Lorvolin.FMGenetec.Sdk.Entities.EntityType.Area));
            Assert.Equal(_role.CameraId, CommonUtil.GetAsmSDK().GetEntity(Lorvolin.FMGenetec.Sdk.Entities.EntityType.Camera).Single().Guid);
        }

        [Fact]
        public void LicenceIsReportedUnregisteredWhenNothingIsRegistered()
        {
            RegistKeyInfoMain info = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;

            Assert.Equal(CompatModelCategory.Unregistered, info.Category);
            Assert.Equal(0, info.RegistrationExistence);
            Assert.True(string.IsNullOrEmpty(info.RegistKey));
        }

        [Fact]
        public void XmlConfigReadsConstantsAndWritesTheClientConfiguration()
        {
            Assert.Equal(90, CommonUtil.GetAsInt("JpegQuality"));
            Assert.Equal(1.0f, CommonUtil.GetAsFloat("SimSrhDefValue"));
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma, so reading the value under it checks that
                // the float is parsed without regard to the current culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(1.0f, CommonUtil.GetAsFloat("SimSrhDefValue"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // GetAsFloat reads SimSrhDefValue, yet CheckXMLInDataExist reports false for it. An
            // unknown constant key yields an empty string.
            Assert.False(CommonUtil.CheckXMLInDataExist("SimSrhDefValue"));
            Assert.Equal("", XmlConfig.GetConstantXmlInfo("NoSuchKey"));
            Assert.Equal("http", XmlConfig.GetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.SRV_PROTCOL));

            // The timeout is saved so the finally block can write it back and leave the file as it
            // was.
            string timeout = XmlConfig.GetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.REQ_TIMEOUT);
            try
            {
                XmlConfig.SetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.REQ_TIMEOUT, "5000");
                XmlConfig.XmlWrite();
                // Clear empties the loaded configuration, so the read that follows shows the
                // written timeout came back. SRV_PROTCOL still reading "http" shows the write kept
                // the other keys.
                XmlConfig.Clear();
                Assert.Equal("5000", XmlConfig.GetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.REQ_TIMEOUT));
                Assert.Equal("http", XmlConfig.GetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.SRV_PROTCOL));
            }
            finally
            {
                XmlConfig.SetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.REQ_TIMEOUT, timeout);
                XmlConfig.XmlWrite();
            }
        }
    }
}
