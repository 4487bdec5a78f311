/*
 * Builds JSON request bodies for a face-matching server, posts them over HTTP, and turns the
 * replies into dynamic objects or WPF bitmaps. Each request body built here carries a check key:
 * the physical address of the local network interface whose IP best matches a given address,
 * encrypted with Blowfish and cached in static state for the process. Both public PostJson entry
 * points lead into one private sender, which creates the request through CreateWebClient, writes
 * the UTF-8 body, copies selected response headers into the caller's InterfaceHeader, and logs
 * non-OK statuses at Error or Debug level according to the constructor flag. Most failures are
 * rethrown wrapped in FaceMatchingException, but image download failures raise ImageLoadError and
 * yield an empty bitmap.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Media.Imaging;
using Codeplex.Data;
using BlowFishCS;
using Lorvolin.FaceMatching.AlarmPlugin.Const;
using Lorvolin.FaceMatching.AlarmPlugin.Robot;
using Lorvolin.FaceMatching.AlarmPlugin.Msg;

namespace Lorvolin.FaceMatching.AlarmPlugin.Utilitys
{
    public class JsonUtil
    {
        /// <summary>
        /// Chooses whether server errors in PostJson are logged at Error level (true) or Debug
        /// level (false); the parameterless constructor sets it to true.
        /// </summary>
        private bool _errLogEnable;

        public JsonUtil()
        {
            _errLogEnable = true;
        }

        public JsonUtil(bool errLogEnable)
        {
            _errLogEnable = errLogEnable;
        }

        /// <summary>
        /// Passes isDelAlmContain as false, so notification_status becomes "0".
        /// </summary>
        public string CreateJsonForRTAlarm(string page, string startDate, string endDate,
                                string userId, string searchInfo, string category, ArrayList guidList)
        {
            bool isDelAlmContain = false;
            return CreateJsonForRTAlarm(page, startDate, endDate,
                                userId, searchInfo, category, isDelAlmContain, guidList);
        }
        /// <summary>
        /// Builds the real-time alarm search body. page is 1-based and becomes an offset of 256
        /// records per page: page "1" gives "0", page "3" gives "512". Null or empty optional
        /// filters are left out of the JSON rather than sent empty. A page that is not an integer
        /// makes int.Parse throw, and that is rethrown as FaceMatchingException.
        /// </summary>
        public string CreateJsonForRTAlarm(string page, string startDate,
                                           string endDate, string userId, string searchInfo,
                                           string category, bool isDelAlmContain, ArrayList guidList)
        {
            try
            {
                dynamic request = new DynamicJson();
                request.page = (int.Parse(page) * 256 - 256).ToString();

                if (!string.IsNullOrEmpty(startDate))
                {
                    request.start_date = startDate;
                }
                if (!string.IsNullOrEmpty(endDate))
                {
                    request.end_date = endDate;
                }
                if (!string.IsNullOrEmpty(userId))
                {
                    request.user_id = userId;
                }
                // search_info_id is sent only for pages after the first; on page 1 it is dropped
                // even when supplied.
                if ((int.Parse(page) != 1) && (!string.IsNullOrEmpty(searchInfo)))
                {
                    request.search_info_id = searchInfo;
                }
                if (!string.IsNullOrEmpty(category))
                {
                    request.category = category;
                }

                request.check_key = GetCheckKey();
                // Each guidList entry must be a string, because the foreach casts it; each becomes
                // an object with a camera_id field in the sect_camera array. A null or empty list
                // leaves the key out entirely.
                if ((guidList != null) && (guidList.Count != 0))
                {
                    var listBuf = new ArrayList();
                    foreach (string buf in guidList)
                    {
                        listBuf.Add(new { camera_id = buf });
                    }
                    request.sect_camera = listBuf.ToArray();
                }

                // "2" when the caller asks to include the deleted-alarm case, "0" otherwise.
                request.notification_status = isDelAlmContain ? "2" : "0";

                string json = request.ToString();

                return json;

            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// Builds a body that holds only check_key. Unlike the alarm builder it has no try/catch,
        /// so a failure inside GetCheckKey reaches the caller unwrapped.
        /// </summary>
        public string CreateJsonOnlyAuth()
        {
            var checkKey = GetCheckKey();
            dynamic request = new DynamicJson();
            request.check_key = checkKey;

            string json = request.ToString();

            return json;
        }

        /// <summary>
        /// Sends with the session id from CommonUtil.GetSessionId and with isLong false.
        /// </summary>
        public string PostJson(string strUri, string strJsonData, InterfaceHeader header)
        {
            try
            {
                string sessionId = CommonUtil.GetSessionId();
                return PostJson(strUri, strJsonData, header, sessionId, false);

            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// Uses the caller's x_mddb_id as the session header and marks the call as long, which
        /// selects the FaceServerLongRspTime setting.
        /// </summary>
        public string PostJsonFaceSearch(string strUri, string strJsonData, InterfaceHeader header, string x_mddb_id)
        {
            try
            {
                string sessionId = x_mddb_id;
                return PostJson(strUri, strJsonData, header, sessionId, true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception :JsonUtil PostJsonFaceSearch");
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// Fills header in place from the response. On a WebException it sets XStatus to RES_NG and
        /// returns an empty string instead of throwing, so callers must check header.XStatus. A
        /// non-OK status with a body still returns that body and is only logged. Other exceptions
        /// are wrapped in FaceMatchingException.
        /// </summary>
        private string PostJson(string strUri, string strJsonData, InterfaceHeader header, string sessionId, bool isLong)
        {
            try
            {
                HttpWebRequest webClient = CreateWebClient(strUri, sessionId);
                if (isLong)
                {
                    // The two response-time settings are read once into static fields shared by
                    // all instances; while a field still holds 0, the next call reads the setting
                    // again.
                    if (faceServerLongRspTime == 0)
                    {
                        faceServerLongRspTime = CommonUtil.GetAsInt("FaceServerLongRspTime");
                    }
                }
                else
                {
                    if (faceServerRspTime == 0)
                    {
                        faceServerRspTime = CommonUtil.GetAsInt("FaceServerRspTime");
                    }
                }
                // Sets 100 seconds, replacing the configured timeout that CreateWebClient applied.
                webClient.Timeout = 100000;

                byte[] postBuffer = Encoding.UTF8.GetBytes(strJsonData);
                Stream request = null;
                Stream response = null;
                StreamReader responseReader = null;
                string responseData = string.Empty;
                try
                {
                    request = webClient.GetRequestStream();
                    request.Write(postBuffer, 0, postBuffer.Length);
                    request.Close();
                    // Nulled so that the catch block does not close the request stream a second
                    // time.
                    request = null;
                    WebResponse res = webClient.GetResponse();
                    response = res.GetResponseStream();
                    WebHeaderCollection resHeader = res.Headers;
                    // GetValues returns null for a header absent from the response, so any of
                    // these fields may be null.
                    header.Connection = resHeader.GetValues(InterfaceHeader.KEY_CONNECTION);
                    header.ContentLength = resHeader.GetValues(InterfaceHeader.KEY_CONTENT_LENGTH);
                    header.ContentType = resHeader.GetValues(InterfaceHeader.KEY_CONTENT_TYPE);
                    header.XErrorCode = resHeader.GetValues(InterfaceHeader.KEY_X_ERROR_CODE);
                    header.XMddbSessionId = resHeader.GetValues(InterfaceHeader.KEY_X_MDDB_SESSION_ID);
                    header.XStatus = resHeader.GetValues(InterfaceHeader.KEY_X_STATUS);
                    header.XIFVersion = resHeader.GetValues(InterfaceHeader.KEY_X_IFVERSION);

                    responseReader = new StreamReader(response, System.Text.Encoding.UTF8);
                    responseData = responseReader.ReadToEnd();
                    responseReader.Close();
                    response.Close();

                    responseReader = null;
                    response = null;
                    webClient.Abort();
                    webClient = null;


                    // If the reply has no status header, XStatus is null and indexing it throws.
                    // That exception is not a WebException, so it passes the inner handler and
                    // reaches the caller as FaceMatchingException.
                    if (FaceMatchingConst.RES_OK != header.XStatus[0])
                    {
                        string xErrorCode = "";
                        if (header.XErrorCode != null)
                        {
                            xErrorCode = header.XErrorCode[0];
                        }
                        if (_errLogEnable)
                        {
                            CommonUtil.Log("", CommonUtil.Level.Error,
                                "FaceMatchingServer ResponseError Uri = " + strUri +
                                " ," + InterfaceHeader.KEY_X_STATUS + " = " + header.XStatus[0] +
                                " ," + InterfaceHeader.KEY_X_ERROR_CODE + " = " + xErrorCode);
                        }
                        else
                        {
                            CommonUtil.Log("", CommonUtil.Level.Debug,
                                "FaceMatchingServer ResponseError Uri = " + strUri +
                                " ," + InterfaceHeader.KEY_X_STATUS + " = " + header.XStatus[0] +
                                " ," + InterfaceHeader.KEY_X_ERROR_CODE + " = " + xErrorCode);
                        }
                    }

                }
                catch (WebException wex)
                {
                    // Marks failure for the caller and leaves responseData empty. wex.Response is
                    // closed as well, because an HTTP error status also raises WebException and
                    // carries an open response.
                    header.XStatus = new string[1] { FaceMatchingConst.RES_NG };
                    if (request != null)
                    {
                        request.Close();
                    }
                    if (responseReader != null)
                    {
                        responseReader.Close();
                    }
                    if (response != null)
                    {
                        response.Close();
                    }
                    if (wex.Response != null)
                    {
                        wex.Response.Close();
                    }
                    if (_errLogEnable)
                    {
                        CommonUtil.Log("", CommonUtil.Level.Error,
                            "FaceMatchingServer WebException Uri = " + strUri +
                            " ,ErrorMessage = " + wex.Message);
                    }
                    else
                    {
                        CommonUtil.Log("", CommonUtil.Level.Debug,
                            "FaceMatchingServer WebException Uri = " + strUri +
                            " ,ErrorMessage = " + wex.Message);
                    }
                }
                finally
                {
                    // Closed here too, so a failure other than WebException while the body is
                    // read (e.g. IOException) does not keep the connection.
                    if (response != null)
                    {
                        response.Close();
                    }
                }
                return responseData;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// Raised by ConvUriToImage when the download or decode fails, before it returns an empty
        /// bitmap.
        /// </summary>
        public event EventHandler ImageLoadError;

        /// <summary>
        /// Returns null for null or empty input. Quoted "null" values become empty strings before
        /// parsing, so {"name":"null"} parses with name equal to "". On a parse failure the raw
        /// text is logged and the error is rethrown wrapped.
        /// </summary>
        public dynamic JsonToDynamicData(string responseData)
        {
            try
            {
                if (string.IsNullOrEmpty(responseData))
                {
                    return null;
                }
                responseData = responseData.Replace("\"null\"", "\"\"");
                dynamic dynData = DynamicJson.Parse(responseData);
                return dynData;
            }
            catch (Exception ex)
            {
                CommonUtil.Log("JsonUtil", CommonUtil.Level.Error,
                    "JsonToDynamicData() System error has occurred. :" + responseData);
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// Builds a POST request with no proxy, no Expect: 100-continue handshake and no
        /// keep-alive. The User-Agent is the configured prefix, then "/", then this assembly's
        /// version. The session header is sent even when no id is given, with an empty value. The
        /// timeout defaults to 30000 ms unless the configuration holds a value, which must parse as
        /// an integer.
        /// </summary>
        private HttpWebRequest CreateWebClient(string url, string sessionId)
        {
            try
            {
                var wr = (HttpWebRequest)WebRequest.Create(url);
                wr.Proxy = null;
                wr.ServicePoint.Expect100Continue = false;
                wr.Method = "POST";
                AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
                string strVersion = assemblyName.Version.ToString();
                wr.UserAgent = XmlConfig.GetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.REQ_USERAGENT) + "/" + strVersion;
                wr.ContentType = "application/json; charset=UTF-8";
                wr.KeepAlive = false;
                if (!string.IsNullOrEmpty(sessionId))
                {
                    wr.Headers.Add("X-Mddb-Session-Id", sessionId);
                }
                else
                {
                    wr.Headers.Add("X-Mddb-Session-Id", "");
                }

                int timeout = 30000;
                string strTimeout = XmlConfig.GetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.REQ_TIMEOUT);
                if (!string.IsNullOrEmpty(strTimeout))
                {
                    timeout = int.Parse(strTimeout);
                }
                wr.Timeout = timeout;

                return wr;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        private static int faceServerRspTime = 0;
        private static int faceServerLongRspTime = 0;
        /// <summary>
        /// Shared by ConvUriToImage to add a random suffix to its cache-busting parameter.
        /// </summary>
        private static Random rnd = new Random();

        /// <summary>
        /// Cached check key shared by all instances; once GetCheckKey or SetCheckKey has set it,
        /// neither recomputes it.
        /// </summary>
        private static string check_key = null;
        private static string sKey = "BLOWFISH_KEY_PLACEHOLDER";

        /// <summary>
        /// On first use, finds the interface that best matches this host's first IPv4 address and
        /// encrypts its physical address with Blowfish in CBC mode, keyed by sKey. The result is
        /// cached. There is no locking, so concurrent first calls may each compute it.
        /// </summary>
        public static string GetCheckKey()
        {
            if (check_key == null)
            {
                string macAddress = GetMacAddress(GetClientHost());
                BlowFish d = new BlowFish(sKey);
                string cipher = d.Encrypt_CBC(macAddress);
                check_key = cipher;
            }
            return check_key;
        }

        /// <summary>
        /// Same derivation, but it matches interfaces against the server's address instead. It has
        /// effect only when called before the key is first computed.
        /// </summary>
        public static void SetCheckKey(string sServerIpAddr)
        {
            if (check_key == null)
            {
                string macAddress = GetMacAddress(sServerIpAddr);
                BlowFish d = new BlowFish(sKey);
                string cipher = d.Encrypt_CBC(macAddress);
                check_key = cipher;
            }
            return;
        }

        private static string GetMacAddress(string sServerIpAddr)
        {
            string macAddress = "000000000000";
            var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            int length = 0;
            foreach (var networkInterface in networkInterfaces)
            {
                if ((networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    && (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel))
                {
                    var ipProperties = networkInterface.GetIPProperties();
                    if (ipProperties != null)
                    {
                        foreach (var ip in ipProperties.UnicastAddresses)
                        {
                            string ipAddr = ip.Address.ToString();
                            int incPos = 0;
                            // Compares character by character; when the loop ends, incPos holds
                            // the length of the shared prefix.
                            for (incPos = 0; incPos < sServerIpAddr.Length; incPos++)
                            {
                                if (incPos >= ipAddr.Length)
                                {
                                    break;
                                }
                                if (sServerIpAddr[incPos] != ipAddr[incPos])
                                {
                                    break;
                                }
                            }

                            if (length < incPos)
                            {
                                length = incPos;
                                macAddress = networkInterface.GetPhysicalAddress().ToString();
                            }
                        }
                    }
                }
            }

            return macAddress;
        }

        /// <summary>
        /// Returns the first IPv4 address that DNS lists for this host's name, or null if none is
        /// listed.
        /// </summary>
        private static string GetClientHost()
        {
            string ipAddress = null;
            string hostname = Dns.GetHostName();
            IPHostEntry ipEntry = Dns.GetHostEntry(hostname);
            foreach (IPAddress ip in ipEntry.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipAddress = ip.ToString();
                    break;
                }
            }
            return ipAddress;
        }

        /// <summary>
        /// Downloads the image with a thumb query parameter appended after "?", or after "&amp;" if
        /// the URL already has a query. Its value is the UTC time as HHmmssfff followed by a random
        /// number below 1000, so each request URL differs. OnLoad caching reads all pixels during
        /// EndInit, so the stream can be disposed afterwards. Freezing lets the image be used from
        /// other threads. On any failure ImageLoadError is raised if anyone subscribes, and an
        /// empty BitmapImage is returned instead of throwing.
        /// </summary>
        public BitmapImage ConvUriToImage(string value)
        {
            bool retFlag = false;

            BitmapImage img = new BitmapImage();

            try
            {
                string paramString = "?";

                if (value.Contains("?"))
                {
                    paramString = "&";
                }

                paramString = paramString + "thumb=" + DateTime.UtcNow.ToString("HHmmssfff") + rnd.Next(1000);

                using (System.Net.WebClient cl = new System.Net.WebClient())
                {
                    cl.Proxy = null;

                    using (MemoryStream imgStream = new MemoryStream(cl.DownloadData(value + paramString)))
                    {
                        try
                        {
                            imgStream.Seek(0, SeekOrigin.Begin);

                            img.BeginInit();
                            img.CacheOption = BitmapCacheOption.OnLoad;
                            img.StreamSource = imgStream;
                            img.EndInit();
                            if (img.CanFreeze)
                            {
                                img.Freeze();
                            }
                        }
                        catch (Exception)
                        {
                            retFlag = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                retFlag = true;
            }

            if (retFlag)
            {
                if (ImageLoadError != null)
                {
                    Trace.WriteLine("ImageLoadErrorRetry");

                    ImageLoadError(this, new EventArgs());
                }

                return new BitmapImage();
            }
            return img;
        }
    }
}
