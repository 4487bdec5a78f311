/*
 * Tests for the framework services against their shipped XML: logging levels, constants, time-zone
 * formatting, string converters, connection strings, the HTTP command listener, the socket server,
 * CGI sending, the command and equipment managers, and reloading the registry XML. Listeners and
 * servers start on their own threads, so tests poll through WaitFor instead of asserting at once.
 * Ports come from PluginRoleFixture.FreePort, and every listener or server is stopped in a finally
 * block so a failed assert leaves no port bound. Tests that change static state, such as
 * RegistryFolder.XmlPathName, put it back before they end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using Lorvolin.Bus.Asx.FW.APLogLib;
using Lorvolin.Bus.Asx.FW.CgiLib;
using Lorvolin.Bus.Asx.FW.Commands;
using Lorvolin.Bus.Asx.FW.Common;
using Lorvolin.Bus.Asx.FW.DateLib;
using Lorvolin.Bus.Asx.FW.DBConnectionLib;
using Lorvolin.Bus.Asx.FW.Equipments;
using Lorvolin.Bus.Asx.FW.HttpCommandLib;
using Lorvolin.Bus.Asx.FW.RegistryLib;
using Lorvolin.Bus.Asx.FW.SocketLib;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// Part 003's services, with the aplxml files the part ships. One class, so the singletons and
    /// the shared device list are used by one test at a time.
    /// </summary>
    public class FrameworkTests
    {
        /// <summary>
        /// Checks the condition up to 100 times with 50 ms sleeps, about 5 seconds, and then
        /// returns one last evaluation, so a condition that turns true during the final sleep still
        /// counts.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        [Fact]
        public void APLog_WritesLinesUpToTheLevelApLogXmlSets()
        {
            // ApLog.xml names no ApLogPath: the log folder beside the program
            string logFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "log",
                Process.GetCurrentProcess().ProcessName + ".log");
            // A fresh GUID lets the assertions find just this run's lines in a log file that other
            // runs also append to.
            string mark = Guid.NewGuid().ToString();

            APLog.Print("FrameworkTests", APLog.LogLevel.Information, "info " + mark);
            APLog.Print("FrameworkTests", APLog.LogLevel.Debug, "debug " + mark);

            // Only the Information line is expected; the Debug line must be filtered out by the
            // level in ApLog.xml, so finding two lines would mean the level is not applied.
            string[] lines = Array.FindAll(ReadShared(logFile).Split('\n'), l => l.Contains(mark));
            Assert.Single(lines);
            // Log fields are separated by '|': index 1 holds the level, 3 the id and 4 the
            // message; TrimEnd drops the '\r' left after splitting Windows line ends on '\n'.
            string[] fields = lines[0].TrimEnd('\r').Split('|');
            Assert.Equal(new[] { "Information", "FrameworkTests", "info " + mark }, new[] { fields[1], fields[3], fields[4] });
            // An id of 129 characters is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => APLog.Print(new string('x', 129), APLog.LogLevel.Error, "too long id"));
        }

        private static string ReadShared(string file)
        {
            // FileShare.ReadWrite lets this read succeed while the logger still has the file open
            // for writing.
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The constructor also reads the OS version through WMI, which Mono does not implement, so the
        /// test loads constants.xml through the same Load on an instance made without it.
        /// </summary>
        [Fact]
        public void ConstantManager_ReadsConstantsXmlWithItsFixedLimits()
        {
            ConstantManager constants = (ConstantManager)FormatterServices.GetUninitializedObject(typeof(ConstantManager));
            constants.Load();

            Assert.Equal(8, constants.GetAsInt("MinAllFontSize"));
            Assert.Equal(100, constants.GetAsInt("MaxRecorder"));
            Assert.Equal(10, constants.GetAsInt("MaxIndependenceDecoder"));
            Assert.Throws<ArgumentException>(() => constants.GetAsString("NoSuchKey"));
            Assert.Throws<ArgumentException>(() => constants.GetAsInt("CSVFilePath"));

            // no licence registered: the plain limits
            constants.ChangeMaxSequence();
            constants.ChangeMaxAlarmLog();
            Assert.Equal(10, constants.GetAsInt("MaxSequence"));
            Assert.Equal(30300, constants.GetAsInt("MaxAlarmLog"));
            Assert.Equal(30000, constants.GetAsInt("AfterDelAlarmLog"));
        }

        [Fact]
        public void AsDateFormatter_FormatsLocalTimeOfTheZone()
        {
            // An offset of 540 minutes is UTC+9, so 09:10:20 local is 00:10:20 GMT; the formatters
            // then show local time, in 12-hour form because of the true argument.
            AsDateTime gmtMorning = AsDateTime.FromLocalTime(new DateTime(2006, 3, 5, 9, 10, 20), 540, false);
            Assert.Equal("2006/03/05 00:10:20", gmtMorning.GetGmtString(true));
            Assert.Equal("2006/03/05 09:10:20 AM", new AsDateFormatter(AsDateFormat.Yyyymmdd, true).FormatDateTime(gmtMorning));
            Assert.Equal("Mar/05/2006 09:10 AM", new AsDateFormatter(AsDateFormat.Mmmddyyyy, true).FormatTimeWithoutSecond(gmtMorning));

            AsDateTime summerNight = new AsDateTime(new DateTime(2006, 7, 1, 22, 30, 0), 0, true);
            // GMT 22:30 with offset 0 and daylight saving on is 23:30 local; the '*' before the
            // time marks daylight saving, and the last two arguments replace the date and time
            // separators.
            Assert.Equal("01.07.2006 *23-30-00", new AsDateFormatter(AsDateFormat.Ddmmyyyy, false).FormatDateTime(summerNight, ".", "-"));
            Assert.Equal("01.07.2006 *11-30-00 PM", new AsDateFormatter(AsDateFormat.Ddmmyyyy, true).FormatDateTime(summerNight, ".", "-"));
            Assert.Equal(new DateTime(2006, 7, 1, 23, 30, 0), summerNight.LocalTime);

            // The string must carry milliseconds after a third colon (":005" gives 5 ms); the same
            // time without them is rejected.
            Assert.Equal(new DateTime(2006, 3, 5, 9, 10, 20, 5), AsDateTime.GetDateTimeFromString("2006/03/05 09:10:20:005", false));
            Assert.Throws<ArgumentException>(() => AsDateTime.GetDateTimeFromString("2006/03/05 09:10:20", false));
        }

        [Fact]
        public void Converters_RoundTrip()
        {
            string hex = TdesConverter.Encode("key-0123456789", "sa password");
            // The key and text round-trip, and the encoded form uses only lowercase hex digits.
            Assert.Matches("^[0-9a-f]+$", hex);
            Assert.Equal("sa password", TdesConverter.Decode("key-0123456789", hex));

            string query = "pos1=cam1&screen=4";
            string encoded = TripleDESCrypt.Encode(query);
            Assert.NotEqual(query, encoded);
            // TripleDESCrypt.Encode output is URL-encoded, so it has to be URL-decoded back to
            // bytes before Decode can read it.
            Assert.Equal(query, TripleDESCrypt.Decode(WebUtility.UrlDecodeToBytes(Encoding.ASCII.GetBytes(encoded), 0, encoded.Length)));

            Assert.Equal("Server=x;Password=p", SecureStringConverter.Decode(SecureStringConverter.Encode("Server=x;Password=p")));
        }

        [Fact]
        public void DBConnectString_BuildsTheConnectionStringFromConnectionXml()
        {
            // ConnectionString holds the encoded form, so it is passed through
            // SecureStringConverter.Decode before comparing with the "Default" entry.
            Assert.Equal(@"Server=localhost\ASM200;Initial Catalog=ASM200;Integrated Security=SSPI;",
                SecureStringConverter.Decode(new DBConnectString("Default").ConnectionString));
            Assert.Throws<ArgumentException>(() => new DBConnectString("NoSuchConnection"));
        }

        [Fact]
        public void HttpCommandListener_AnswersDispctlAndRaisesItsEvent()
        {
            HttpCommandListener listener = new HttpCommandListener();
            listener.ListeningUri = "http://127.0.0.1";
            listener.ListeningPort = PluginRoleFixture.FreePort("127.0.0.1");
            List<HttpCommandEventArgs> arrived = new List<HttpCommandEventArgs>();
            // a handler that fails on camera 5 (subscribed first, so nothing is recorded for it)
            listener.HttpCommandArrval += (sender, e) => { if (e.PosInfo[0].camereNo == 5) throw new InvalidOperationException("handler failed"); };
            // Handlers run in the order they were subscribed, so the one that throws on camera 5
            // stops this one from recording that request.
            listener.HttpCommandArrval += (sender, e) => arrived.Add(e);
            listener.Start();
            string url = "http://127.0.0.1:" + listener.ListeningPort;
            try
            {
                // the listener starts on its own thread
                Assert.True(WaitFor(() => Get(url + "/cgi-bin/dispctl.cgi?screen=1&pos1=cam2") == HttpStatusCode.OK));
                // the failing handler neither ends the listener nor keeps the reply back
                Assert.Equal(HttpStatusCode.OK, Get(url + "/cgi-bin/dispctl?pos1=cam5"));
                // Both the "dispctl.cgi" and "dispctl" paths are accepted; "off" becomes camera 0
                // in PosInfo.
                Assert.Equal(HttpStatusCode.OK, Get(url + "/cgi-bin/dispctl?pos1=cam3&pos2=off"));
                // positions above 16 need the MultiPicture licence; a camera may show in one position only
                Assert.Equal(HttpStatusCode.BadRequest, Get(url + "/cgi-bin/dispctl?pos17=cam1"));
                Assert.Equal(HttpStatusCode.BadRequest, Get(url + "/cgi-bin/dispctl?pos1=cam3&pos2=cam3"));
                // Refused requests and unknown CGIs get no OK and, as the index arithmetic below
                // relies on, raise no event.
                Assert.Equal(HttpStatusCode.NotFound, Get(url + "/cgi-bin/other?pos1=cam3"));
            }
            finally
            {
                listener.Stop();
            }

            // The last two events are the screen=1 request that ended the WaitFor and the cam3 /
            // off request; the cam5 request was never recorded.
            HttpCommandEventArgs screen = arrived[arrived.Count - 2];
            Assert.Equal(HttpCgiType.DisplayControl, screen.CgiType);
            Assert.Equal(1, screen.ScreenCount);
            Assert.Equal(new[] { new PosInfo(1, 2) }, screen.PosInfo.ToArray());
            HttpCommandEventArgs pos = arrived[arrived.Count - 1];
            Assert.Equal(HttpCommandType.Pos, pos.CommandType);
            Assert.Equal(new[] { new PosInfo(1, 3), new PosInfo(2, 0) }, pos.PosInfo.ToArray());
        }

        private static HttpStatusCode Get(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 5000;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode;
                }
            }
            catch (WebException e)
            {
                // With no response, for example a refused connection before the listener is up,
                // the status is 0, which makes WaitFor try again.
                if (e.Response == null)
                {
                    return 0;
                }
                return ((HttpWebResponse)e.Response).StatusCode;
            }
        }

        [Fact]
        public void SocketServerComponent_AcceptsAClientAndReceivesItsBytes()
        {
            SocketServerComponent server = new SocketServerComponent();
            server.ListenIPAddress = IPAddress.Loopback;
            server.ListenPort = PluginRoleFixture.FreePort("127.0.0.1");
            byte[] received = null;
            string clientAddress = null;
            // The receive handler is attached inside CompleteAccept, because the client object
            // exists only once the server has accepted the connection.
            server.CompleteAccept += (sender, e) =>
            {
                clientAddress = e.SocketClient.ClientIpAddress;
                e.SocketClient.CompleteReceive += (client, args) => received = ((AsyncSocketClient)client).ReceiveData;
            };
            server.Start();
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // the server starts listening on its own worker thread
                    Assert.True(WaitFor(() => TryConnect(client, server.ListenPort) && clientAddress != null));
                    // The value 250 checks that bytes above 127 come through unchanged.
                    client.GetStream().Write(new byte[] { 1, 2, 3, 250 }, 0, 4);
                    Assert.True(WaitFor(() => received != null));
                }
                Assert.Equal(new byte[] { 1, 2, 3, 250 }, received);
                Assert.Equal("127.0.0.1", clientAddress);
                // The port cannot be changed while the server runs; doing so throws
                // SocketSettingAccessViolateException.
                Assert.Throws<SocketSettingAccessViolateException>(() => server.ListenPort = 1);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void SocketServerComponent_StopEndsTheRetryOnAnAddressNotYetAssigned()
        {
            SocketServerComponent server = new SocketServerComponent();
            // a documentation address (TEST-NET-1) that no interface holds: the start is retried each second
            server.ListenIPAddress = IPAddress.Parse("192.0.2.1");
            server.ListenPort = PluginRoleFixture.FreePort("127.0.0.1");
            server.Start();
            // The private _listener and its _listenWorker are read by reflection to watch the
            // worker that keeps retrying the bind.
            object listener = typeof(SocketServerComponent).GetField("_listener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            System.ComponentModel.BackgroundWorker worker = (System.ComponentModel.BackgroundWorker)listener.GetType()
                .GetField("_listenWorker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(listener);
            Assert.True(worker.IsBusy);

            server.Stop();

            // Stop has to end the retry loop, so the worker must go idle within the WaitFor
            // window.
            Assert.True(WaitFor(() => !worker.IsBusy));
        }

        private static bool TryConnect(TcpClient client, int port)
        {
            try
            {
                // The client stays connected after its first success, so later WaitFor checks only
                // wait for the accept event to set clientAddress.
                if (!client.Connected)
                {
                    client.Connect(IPAddress.Loopback, port);
                }
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void CgiSender_SendsTheCgiOfCgiLibXmlToTheDevice()
        {
            HttpListener device = new HttpListener();
            int port = PluginRoleFixture.FreePort("127.0.0.1");
            device.Prefixes.Add("http://127.0.0.1:" + port + "/");
            device.Start();
            string requested = null;
            // Records the raw URL of one request and closes the reply; each BeginGetContext serves
            // one request only, so it is armed again before the second call.
            AsyncCallback answer = result =>
            {
                HttpListenerContext context = device.EndGetContext(result);
                requested = context.Request.RawUrl;
                context.Response.Close();
            };
            device.BeginGetContext(answer, null);
            try
            {
                Assert.Null(CgiSender.Instance.CallCgi(new HttpConnection("127.0.0.1", port), "DispCtl", "4", "cam1"));
                Assert.Equal("/cgi-bin/dispctl.cgi?screen=4&pos1=cam1", requested);
                // an override takes the place of the configured param of its name
                device.BeginGetContext(answer, null);
                // The dictionary entry "screen" = "9" replaces the configured screen value, and
                // the other params keep their order.
                CgiSender.Instance.CallCgi(new HttpConnection("127.0.0.1", port), "DispCtl", 1, new Dictionary<string, string> { { "screen", "9" } }, "cam1");
                Assert.Equal("/cgi-bin/dispctl.cgi?screen=9&pos1=cam1", requested);
                Assert.Throws<ArgumentException>(() => CgiSender.Instance.CallCgi(new HttpConnection("127.0.0.1", port), "NoSuchCgi"));
            }
            finally
            {
                device.Close();
            }

            // a host that wants its queries encrypted gets the query before the URL's fragment
            using (new Mutex(false, HsSecurity.MUTEX_NAME))
            using (MemoryMappedFile shared = MemoryMappedFile.CreateNew(HsSecurity.MMF_NAME, 4096))
            {
                using (Stream view = shared.CreateViewStream())
                {
                    // The shared table maps the host "device" to its settings, which CryptMode "1"
                    // then reads for this host; the mutex and the mapped file exist only inside
                    // this using block.
                    new BinaryFormatter().Serialize(view, new Hashtable { { "device", "\"98\"" } });
                }
                // The encrypted query replaces the plain one and is placed before "#top", which
                // stays as the fragment.
                Uri encrypted = new HsSecurity { CryptMode = "1" }.GetUri("http://device/cgi-bin/dispctl.cgi?screen=4#top");
                Assert.StartsWith("?ASPECIAL=", encrypted.Query);
                Assert.Equal("#top", encrypted.Fragment);
            }
        }

        [Fact]
        public void CommandAndEquipmentManagers_LoadTheirXml()
        {
            // The shipped command XML has the single category "Search", holding EventSearch and
            // VmdSearch.
            Collection<CommandCategory> categories = CommandManager.Instance.GetCommandCategoryList();
            Assert.Equal(new[] { "Search" }, new[] { categories[0].CommandCategoryName });
            Assert.Equal(new[] { "EventSearch", "VmdSearch" }, CommandManager.Instance.GetCommandList("Search"));
            Assert.Equal("Search", CommandManager.Instance.GetCategoryName("VmdSearch"));
            Assert.Throws<ArgumentException>(() => CommandManager.Instance.GetCategoryName("NoSuchCommand"));
            // a device command needs the device it is asked of
            Assert.Throws<ArgumentNullException>(() => CommandManager.Instance.QueryCommand("EventSearch", null));
            // A null parameter gives ArgumentNullException, and EquipmentId 1 is rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => CommandManager.Instance.QueryCommand("EventSearch", new QueryCommandParameter { EquipmentId = 1 }));

            EquipmentManager equipments = EquipmentManager.Instance;
            Assert.Equal("ASR500", equipments.FindEquipmentTypeCollection(EquipmentType.INFO_VALUE_TYPE_REC)[0].CatalogName);
            // The same catalog name is found with true and gives null with false.
            Assert.Equal("ASR500", equipments.FindCatalogName("ASR500", true));
            Assert.Null(equipments.FindCatalogName("ASR500", false));
            Assert.Equal("ASR500", equipments.GetEquipmentType("ASR500", "1.0B").GetInfo(EquipmentManager.ICON_TYPE));
            Assert.Throws<ArgumentException>(() => equipments.GetEquipmentType("ASR500", "0.9A"));
        }

        [Fact]
        public void RegistryFolder_LoadsItsXmlAgain()
        {
            string file = Path.Combine(Path.GetTempPath(), "RegistryLib-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(file, "<registry><key name=\"Test\" type=\"HKCU\" subkey=\"Software\\FaceMatchingTests\\None\" " +
                "subkey64=\"Software\\FaceMatchingTests\\None\"><int_value name=\"Count\" value=\"3\" /></key></registry>");
            string shipped = RegistryFolder.XmlPathName;
            try
            {
                // Points the static path at the temporary file; the finally block restores it so
                // later users of RegistryFolder read the shipped XML again.
                RegistryFolder.XmlPathName = file;
                RegistryFolder.Instance.Load();
                // a second load replaces the keys of the first
                RegistryFolder.Instance.Load();
                // Only one value remains after two loads, so the second load replaced the first
                // one's keys instead of adding to them or failing on a duplicate.
                Assert.Equal(3, RegistryFolder.Instance.GetKey("Test").GetIntValue("Count"));
            }
            finally
            {
                // Restores the path before deleting, so the file is removed whether or not the
                // asserts passed.
                RegistryFolder.XmlPathName = shipped;
                File.Delete(file);
            }
        }
    }
}
