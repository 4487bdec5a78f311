/*
 * Drives PersonRegist's startup without its window. StartOptions.Parse turns a split command line
 * into options, and Apply writes them into XmlConfig's server table and CommonUtil's shared
 * settings, which the tests then read back. Later tests start loopback Server instances with
 * chosen interface versions and send one registration per version through RegistServers.Post. They
 * check which body each server stored and how a refusal is reported. The Foundation collection
 * shares CommonUtil's process-wide state with the other test classes, so the constructor clears
 * XmlConfig and Dispose puts back the categories, the user name and the category file that a test
 * may change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FaceMatchingServer;
using Lorvolin.FaceMatching.Utilitys;
using PersonRegist;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// PersonRegist.exe without its window (WPF): the options the plug-in starts it with, and the registration posted to
    /// every server by interface version, against server stand-ins.
    /// </summary>
    [Collection("Foundation")]
    public class PersonRegistTests : IDisposable
    {
        /// <summary>
        /// This is the -d value in the command lines. The first test expects 7, 85 and 0.8 from
        /// CommonUtil once the options built from it are applied.
        /// </summary>
        private const string Detail = "7,1600,25,1,0,20,1,85,1,80,1,1,256,256,24,0,0,1,1,1,1,1";
        /// <summary>The role's categories, which the options replace.</summary>
        private readonly SortedList<int, string> _categories = new SortedList<int, string>(CommonUtil.CategoryList);

        public PersonRegistTests()
        {
            // PersonRegist.exe starts with no servers
            XmlConfig.Clear();
        }

        public void Dispose()
        {
            // The next test in the collection sees the same statics, so this undoes the shared
            // settings these tests change. It also deletes the category file that SetCategoryFile
            // writes in the temp folder.
            XmlConfig.Clear();
            CommonUtil.OperationUserName = null;
            CommonUtil.CategoryList = _categories;
            File.Delete(Path.Combine(Path.GetTempPath(), "FaceMatchingCategory.txt"));
        }

        /// <summary>
        /// Empty entries are dropped, so doubled spaces do not become empty arguments. Tests that
        /// only need ScreenClass call Parse alone and leave XmlConfig untouched.
        /// </summary>
        private static StartOptions Start(string commandLine)
        {
            StartOptions options = StartOptions.Parse(commandLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            options.Apply();
            return options;
        }

        [Fact]
        public void RegistrationButtonOptionsSetServersKeysDetailAndUser()
        {
            // The file holds only 3/VIP, and the list is emptied afterwards. The VIP entry
            // asserted at the end can therefore only have come back from that file during Start.
            CommonUtil.CategoryList.Clear();
            CommonUtil.CategoryList.Add(3, "VIP");
            CommonUtil.SetCategoryFile();
            CommonUtil.CategoryList.Clear();

            // Addresses, ports and keys are paired by position. The second entry of each list
            // makes server "2", and the first address and port become the broker node.
            StartOptions options = Start("-a 127.0.0.1,127.0.0.12 -p 8080,81 -k key1,key2 -s -d " + Detail + " -x Night Operator");

            XmlConfig.ServerInfo second = (XmlConfig.ServerInfo)XmlConfig.GetServer("2");
            Assert.Equal(2, XmlConfig.GetAllServer().Count);
            Assert.Equal("127.0.0.12", second.IpAddr);
            Assert.Equal("81", second.Port);
            // no passphrase can be had, so the keys stay as the plug-in could send them
            Assert.Equal("key2", second.EncryptionKey);
            Assert.Equal("127.0.0.1", XmlConfig.GetBrokerNode().IpAddr);
            Assert.Equal("8080", XmlConfig.GetBrokerNode().Port);
            Assert.Equal(7, CommonUtil.GetAsInt("DisplayFaceMaxNum"));
            Assert.Equal(85, CommonUtil.GetAsInt("JpegQuality"));
            Assert.Equal(0.8f, CommonUtil.GetAsFloat("AlarmSensitivity"));
            Assert.True(CommonUtil.GetCertValidation());
            Assert.Equal("Night Operator", CommonUtil.OperationUserName);
            Assert.Equal("VIP", CommonUtil.CategoryList[3]);
            Assert.Equal(1, options.ScreenClass);
        }

        [Theory]
        [InlineData("-a 127.0.0.11 -p 80 -z -d " + Detail, 1)]
        [InlineData("-a 127.0.0.11 -p 80 -d " + Detail + " -u http://127.0.0.11/face.jpg -o result.txt -r 1,2,3,4", 0)]
        [InlineData("-a 127.0.0.11 -p 80 -d " + Detail + " -i 0011:20260101:0", 2)]
        [InlineData("-a 127.0.0.11 -p 80 -d " + Detail + " -f temp.bmp -i 0011:20260101:0 -e 1,2,3,4,5,6 -r 1,2,3,4", 3)]
        public void ImageAndPersonOptionsChooseTheRegistrationClass(string commandLine, int screenClass)
        {
            // Nothing is applied here; only the parsed ScreenClass and image file are checked.
            StartOptions options = StartOptions.Parse(commandLine.Split(' '));

            Assert.Equal(screenClass, options.ScreenClass);
            // Only the class-3 line names an image, and its bare name comes back inside the temp
            // folder, so "temp.bmp" becomes Path.GetTempPath() joined with temp.bmp. The other
            // cases expect null.
            Assert.Equal(screenClass == 3 ? Path.Combine(Path.GetTempPath(), "temp.bmp") : null, options.ImageFile);
        }

        [Fact]
        public void NoServersNodeOfAServerAndNoCategoryFile()
        {
            // Empty -a and -p values leave no servers. The category list is expected to be empty
            // as well, because Dispose deletes the category file.
            Start("-a -p -z -d " + Detail);
            Assert.Empty(XmlConfig.GetAllServer());
            Assert.Empty(CommonUtil.CategoryList);

            // The braced -n group starts with server 2's address, and only the address after it
            // ends up in server 2's node list. Server 1 appears in no group and keeps a null list.
            Start("-a 127.0.0.11,127.0.0.12 -p 80,80 -k k1,k2 -n {127.0.0.12,127.0.0.19}");
            Assert.Null(((XmlConfig.ServerInfo)XmlConfig.GetServer("1")).FMNodeList);
            Assert.Equal(new[] { "127.0.0.19" }, ((XmlConfig.ServerInfo)XmlConfig.GetServer("2")).FMNodeList);
        }

        /// <summary>
        /// Owns one loopback Server with its own Store on a freshly found port. Tests read Store to
        /// see what that server received, and Dispose stops the server.
        /// </summary>
        private sealed class StandIn : IDisposable
        {
            public readonly Store Store;
            public readonly Server Server;
            public readonly string Port;

            public StandIn(string interfaceVersion)
            {
                Port = PluginRoleFixture.FreePort("127.0.0.1").ToString();
                Store = new Store { InterfaceVersion = interfaceVersion };
                Server = new Server(Store, PluginRoleFixture.IniPath);
                Server.Start(int.Parse(Port));
            }

            public void Dispose()
            {
                Server.Dispose();
            }
        }

        /// <summary>
        /// A minimal registration body whose matching_list_id carries the given label, so a
        /// server's stored person shows which of the bodies reached it.
        /// </summary>
        private static string Regist(string id)
        {
            return "{\"data_count\":\"1\",\"check_key\":\"k\",\"sect_regist\":[{\"matching_list_id\":\"" + id +
                "\",\"last_name\":\"Doe\",\"registration_status\":\"0\",\"faces\":[]}]}";
        }

        private static string PostToAll(InterfaceHeader header, out bool error, params StandIn[] servers)
        {
            Start("-a " + string.Join(",", servers.Select(s => "127.0.0.1")) + " -p " + string.Join(",", servers.Select(s => s.Port)));
            // Four bodies are labelled v2, v4, v5 and v6, and Post picks one of them for each
            // server.
            return RegistServers.Post(Regist("v2"), Regist("v4"), Regist("v5"), Regist("v6"), header, out error);
        }

        [Fact]
        public void EachServerGetsTheRegistrationOfItsInterfaceVersion()
        {
            using (StandIn v3 = new StandIn("3.0"), v4 = new StandIn("4.0"), v5 = new StandIn("5.0"), v61 = new StandIn("6.1"))
            {
                // The value is saved to show that Post leaves the shared FMUnitVersion as it found
                // it, even though it talks to servers of four versions.
                int saved = CommonUtil.SettingNotifyItem.FMUnitVersion;
                string answer = PostToAll(new InterfaceHeader(), out bool error, v3, v4, v5, v61);

                // The 3.0 server is expected to store the "v2" body, 4.0 the "v4" body, 5.0 the
                // "v5" body and 6.1 the "v6" body.
                Assert.Equal("v2", v3.Store.People.Single().MatchingListId);
                Assert.Equal("v4", v4.Store.People.Single().MatchingListId);
                Assert.Equal("v5", v5.Store.People.Single().MatchingListId);
                Assert.Equal("v6", v61.Store.People.Single().MatchingListId);
                Assert.Contains("registration_date", answer);
                Assert.Equal(saved, CommonUtil.SettingNotifyItem.FMUnitVersion);
            }
        }

        [Fact]
        public void RefusingServerIsReportedAndUnreachableVersionIsSkipped()
        {
            using (StandIn refusing = new StandIn("6.1"), silent = new StandIn("6.1"), accepting = new StandIn("5.0"))
            {
                // The first server answers register_img2 with status -1 and code 0601. On the
                // second, get_server_info fails, so its version cannot be learned.
                refusing.Store.Force("register_img2", "-1", "0601");
                silent.Store.Force("get_server_info", "-1");
                var header = new InterfaceHeader();

                string answer = PostToAll(header, out bool error, refusing, silent, accepting);

                // The error flag is set and the first header slots hold the refusing server's
                // status and code. The answer still carries the v5 body that the third server
                // accepted, and the silent server never receives register_img2.
                Assert.True(error);
                Assert.Equal("-1", header.XStatus[0]);
                Assert.Equal("0601", header.XErrorCode[0]);
                Assert.Contains("\"v5\"", answer);
                Assert.Empty(refusing.Store.People);
                Assert.DoesNotContain(silent.Store.Requests, r => r.Key == "register_img2");
                Assert.Equal("v5", accepting.Store.People.Single().MatchingListId);
            }
        }
    }
}
