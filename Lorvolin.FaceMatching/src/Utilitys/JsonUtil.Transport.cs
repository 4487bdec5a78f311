/*
 * Sends JSON requests to the face-matching server by HTTP POST and copies the response headers
 * into an InterfaceHeader, so callers judge success by XStatus rather than by exceptions. Every
 * request is built by CreateWebClient, which sets the session header, the user agent and a timeout
 * taken from XmlConfig. The check key that CreateJsonOnlyAuth puts in a body is built once per
 * process: the MAC address of the network card nearest a given address, encrypted with Blowfish.
 * The image helpers download or POST for image bytes and turn them into frozen BitmapImage
 * objects, either on the calling thread or on a BackgroundWorker that reports through
 * CompGetImage.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Media.Imaging;
using Codeplex.Data;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// JsonUtil: the transport (POST of a JSON body, response headers into InterfaceHeader), the
    /// check key, the MAC address and host name, and the image helpers.
    /// </summary>
    public partial class JsonUtil
    {
        /// <summary>
        /// Raised by ConvUriToImage when a download or decode fails; with no handler attached the
        /// failure only shows as the empty image that comes back.
        /// </summary>
        public event EventHandler ImageLoadError;

        /// <summary>
        /// Raised when GetImageByJsonAsync ends; its Result is object[] { byte[] image, ErrResult }.
        /// </summary>
        public event RunWorkerCompletedEventHandler CompGetImage;

        /// <summary>
        /// Replaced on each GetImageByJsonAsync call, so it holds only the latest worker.
        /// </summary>
        public BackgroundWorker GetImageBGWorker { get; set; }

        /// <summary>
        /// Response-time settings read lazily from CommonUtil and shared by all instances; 0 means
        /// not read yet, so a configured 0 is read again on every call.
        /// </summary>
        private static int faceServerRspTime = 0;
        private static int faceServerLongRspTime = 0;
        /// <summary>
        /// Shared source of the cache-busting number in ConvUriToImage.
        /// </summary>
        private static Random rnd = new Random();

        /// <summary>
        /// Cached check key shared by every JsonUtil; null until GetCheckKey or SetCheckKey first
        /// builds it.
        /// </summary>
        private static string check_key = null;
        /// <summary>
        /// Its UTF-8 bytes are the Blowfish key used by EncryptCheckKey.
        /// </summary>
        private static string sKey = "BLOWFISH_KEY_PLACEHOLDER";

        public string CreateJsonOnlyAuth()
        {
            // The body holds only check_key, in the form {"check_key":"<hex>"}.
            dynamic request = new DynamicJson();
            request.check_key = GetCheckKey();
            return request.ToString();
        }

        public string PostJson(string strUri, string strJsonData, InterfaceHeader header)
        {
            try
            {
                // Uses the current session from CommonUtil and the normal, not the long, response
                // time.
                return PostJson(strUri, strJsonData, header, CommonUtil.GetSessionId(), false);
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        public string PostJsonFaceSearch(string strUri, string strJsonData, InterfaceHeader header, string x_mddb_id)
        {
            try
            {
                // The given id is sent as the session header, and the long search response time is
                // selected.
                return PostJson(strUri, strJsonData, header, x_mddb_id, true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception :JsonUtil PostJsonFaceSearch");
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// POST with the given session; isLong selects the long search response time.
        /// </summary>
        public string PostJsonStandardWaitTime(string strUri, string strJsonData, InterfaceHeader header, string x_mddb_id, bool isLong)
        {
            try
            {
                return PostJson(strUri, strJsonData, header, x_mddb_id, isLong);
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// A WebException does not propagate: XStatus is set to RES_NG and an empty string is
        /// returned, so callers check header.XStatus. Any other failure becomes a
        /// FaceMatchingException.
        /// </summary>
        private string PostJson(string strUri, string strJsonData, InterfaceHeader header, string sessionId, bool isLong)
        {
            try
            {
                // CreateWebClient sets the session header and the timeout from config.
                HttpWebRequest webClient = CreateWebClient(strUri, sessionId);
                if (isLong)
                {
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
                // 100000 ms (100 seconds) replaces the timeout that CreateWebClient took from
                // config.
                webClient.Timeout = 100000;

                // The body is sent as UTF-8, matching the charset in the Content-Type set by
                // CreateWebClient.
                byte[] postBuffer = Encoding.UTF8.GetBytes(strJsonData);
                string responseData = string.Empty;
                try
                {
                    // The request stream must be written and closed before GetResponse; closing it
                    // completes the body.
                    using (Stream request = webClient.GetRequestStream())
                    {
                        request.Write(postBuffer, 0, postBuffer.Length);
                    }
                    using (WebResponse res = webClient.GetResponse())
                    {
                        // GetValues returns null for a header the server did not send, so any of
                        // these fields can end up null.
                        WebHeaderCollection resHeader = res.Headers;
                        header.Connection = resHeader.GetValues(InterfaceHeader.KEY_CONNECTION);
                        header.ContentLength = resHeader.GetValues(InterfaceHeader.KEY_CONTENT_LENGTH);
                        header.ContentType = resHeader.GetValues(InterfaceHeader.KEY_CONTENT_TYPE);
                        header.XErrorCode = resHeader.GetValues(InterfaceHeader.KEY_X_ERROR_CODE);
                        header.XMddbSessionId = resHeader.GetValues(InterfaceHeader.KEY_X_MDDB_SESSION_ID);
                        header.XStatus = resHeader.GetValues(InterfaceHeader.KEY_X_STATUS);
                        header.XIFVersion = resHeader.GetValues(InterfaceHeader.KEY_X_IFVERSION);
                        // The body is read as UTF-8 whatever charset the server declares.
                        using (StreamReader responseReader = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                        {
                            responseData = responseReader.ReadToEnd();
                        }
                    }
                    // Abort after the response is disposed releases the request; the connection is
                    // not reused in any case, because KeepAlive is false.
                    webClient.Abort();

                    // A response without the status header leaves XStatus null, so this index
                    // throws and the outer catch wraps it as FaceMatchingException.
                    if (FaceMatchingConst.RES_OK != header.XStatus[0])
                    {
                        // The error code is optional in the log line; an absent header is logged
                        // as empty.
                        string xErrorCode = header.XErrorCode != null ? header.XErrorCode[0] : "";
                        CommonUtil.Log("", CommonUtil.Level.Error,
                            "FaceMatchingServer ResponseError Uri = " + strUri +
                            " ," + InterfaceHeader.KEY_X_STATUS + " = " + header.XStatus[0] +
                            " ," + InterfaceHeader.KEY_X_ERROR_CODE + " = " + xErrorCode);
                    }
                }
                catch (WebException wex)
                {
                    // HTTP error statuses, timeouts and connection failures all arrive here;
                    // marking RES_NG lets callers treat them like a server NG, and the returned
                    // body stays empty.
                    header.XStatus = new string[1] { FaceMatchingConst.RES_NG };
                    if (wex.Response != null)
                    {
                        // Closing the error response frees its connection.
                        wex.Response.Close();
                    }
                    CommonUtil.Log("", CommonUtil.Level.Error,
                        "FaceMatchingServer WebException Uri = " + strUri + " ,ErrorMessage = " + wex.Message);
                }
                return responseData;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        public dynamic JsonToDynamicData(string responseData)
        {
            try
            {
                // Empty or null text gives null instead of a parse error.
                if (string.IsNullOrEmpty(responseData))
                {
                    return null;
                }
                // A field sent as the quoted text "null" is read as an empty string.
                responseData = responseData.Replace("\"null\"", "\"\"");
                // Parse failures are logged with the full text and rethrown as
                // FaceMatchingException.
                return DynamicJson.Parse(responseData);
            }
            catch (Exception ex)
            {
                CommonUtil.Log("JsonUtil", CommonUtil.Level.Error,
                    "JsonToDynamicData() System error has occurred. :" + responseData);
                throw new FaceMatchingException(ex);
            }
        }

        private HttpWebRequest CreateWebClient(string url, string sessionId)
        {
            try
            {
                var wr = (HttpWebRequest)WebRequest.Create(url);
                // A null proxy sends straight to the server and ignores the system proxy settings.
                wr.Proxy = null;
                // Without this, a POST may wait for a 100-Continue reply before it sends the body.
                wr.ServicePoint.Expect100Continue = false;
                wr.Method = "POST";
                string strVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // The user agent is the configured name, a slash, and this assembly's version.
                wr.UserAgent = XmlConfig.GetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.REQ_USERAGENT) + "/" + strVersion;
                wr.ContentType = "application/json; charset=UTF-8";
                wr.KeepAlive = false;
                // A null session id is sent as an empty header value instead of being left out.
                wr.Headers.Add(InterfaceHeader.KEY_X_MDDB_SESSION_ID, sessionId ?? "");

                // 30 seconds, unless the config supplies a value in milliseconds.
                int timeout = 30000;
                string strTimeout = XmlConfig.GetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.REQ_TIMEOUT);
                if (!string.IsNullOrEmpty(strTimeout))
                {
                    // A non-numeric config value throws here and surfaces as
                    // FaceMatchingException.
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

        /// <summary>
        /// The key is built once and cached for the whole process.
        /// </summary>
        public static string GetCheckKey()
        {
            if (check_key == null)
            {
                // The client's own first IPv4 address is the match target, so the card that owns
                // that address wins with a full-length match.
                check_key = EncryptCheckKey(GetMacAddress(GetClientHost()));
            }
            return check_key;
        }

        /// <summary>
        /// Has no effect once a key exists: it must run before the first GetCheckKey call for the
        /// server address to decide which network card is used.
        /// </summary>
        public static void SetCheckKey(string sServerIpAddr)
        {
            if (check_key == null)
            {
                check_key = EncryptCheckKey(GetMacAddress(sServerIpAddr));
            }
        }

        /// <summary>
        /// Blowfish CBC of the MAC address (random IV in front), as hex.
        /// </summary>
        private static string EncryptCheckKey(string macAddress)
        {
            // A fresh 8-byte IV, the Blowfish block size, makes each built key differ even for the
            // same MAC address.
            byte[] iv = new byte[8];
            new Random().NextBytes(iv);
            // PaddedBufferedBlockCipher pads with PKCS7 by default, so a 12-character MAC (12
            // bytes) becomes 16 bytes of ciphertext.
            var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new BlowfishEngine()));
            cipher.Init(true, new ParametersWithIV(new KeyParameter(Encoding.UTF8.GetBytes(sKey)), iv));
            byte[] encrypted = cipher.DoFinal(Encoding.UTF8.GetBytes(macAddress));
            // The result is the IV hex followed by the ciphertext hex, with no dashes: 16 + 32 =
            // 48 characters for a 12-character MAC.
            return BitConverter.ToString(iv).Replace("-", "") + BitConverter.ToString(encrypted).Replace("-", "");
        }

        /// <summary>
        /// MAC address of the network card whose address shares the longest prefix with the server's.
        /// </summary>
        private static string GetMacAddress(string sServerIpAddr)
        {
            // Returned when no card's address shares even its first character with the target.
            string macAddress = "000000000000";
            int length = 0;
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Loopback and tunnel cards are never candidates.
                if ((networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    || (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Tunnel))
                {
                    continue;
                }
                var ipProperties = networkInterface.GetIPProperties();
                if (ipProperties == null)
                {
                    continue;
                }
                foreach (var ip in ipProperties.UnicastAddresses)
                {
                    string ipAddr = ip.Address.ToString();
                    int incPos = 0;
                    for (incPos = 0; incPos < sServerIpAddr.Length; incPos++)
                    {
                        if (incPos >= ipAddr.Length || sServerIpAddr[incPos] != ipAddr[incPos])
                        {
                            break;
                        }
                    }
                    // The comparison is strictly greater, so on a tie the card seen first keeps
                    // the choice; IPv6 addresses are compared the same way.
                    if (length < incPos)
                    {
                        length = incPos;
                        // PhysicalAddress.ToString gives 12 hex digits without separators.
                        macAddress = networkInterface.GetPhysicalAddress().ToString();
                    }
                }
            }
            return macAddress;
        }

        private static string GetClientHost()
        {
            // Takes the first IPv4 address in DNS order; gives null if the host has none.
            foreach (IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Downloads an image; on any failure ImageLoadError is raised and an empty image returned.
        /// </summary>
        public BitmapImage ConvUriToImage(string value)
        {
            try
            {
                // A throwaway parameter keeps caches from returning an old image.
                string paramString = (value.Contains("?") ? "&" : "?") + "thumb=" + DateTime.UtcNow.ToString("HHmmssfff") + rnd.Next(1000);
                using (WebClient cl = new WebClient())
                {
                    // A null proxy bypasses the system proxy, as in CreateWebClient.
                    cl.Proxy = null;
                    return ToBitmapImage(cl.DownloadData(value + paramString), 0);
                }
            }
            catch (Exception)
            {
                if (ImageLoadError != null)
                {
                    Trace.WriteLine("ImageLoadErrorRetry");
                    ImageLoadError(this, new EventArgs());
                }
                // An empty BitmapImage is returned, never null.
                return new BitmapImage();
            }
        }

        /// <summary>
        /// 画像をBase64文字列にする (PNG)
        /// </summary>
        public string ConvImageToBase64(BitmapImage bi)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // PNG keeps the pixels lossless, so the Base64 text decodes to the same image.
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bi));
                    encoder.Save(ms);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// URI(ファイルまたはURL)の内容をBase64文字列にする
        /// </summary>
        public string ConvUriToBase64(string uri)
        {
            try
            {
                // WebClient also reads local file paths and file URIs, so one method covers files
                // and URLs.
                using (WebClient cl = new WebClient())
                {
                    cl.Proxy = null;
                    // The raw bytes are encoded as they are, without decoding or re-encoding the
                    // image.
                    return Convert.ToBase64String(cl.DownloadData(uri));
                }
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// POSTしたJSONに対する画像を取得する (decoded to the given width); null and err set on NG.
        /// </summary>
        public BitmapImage GetImageByJson(string url, string body, string sessionId, int size, out ErrResult err)
        {
            // err is set only when data is null; a size of 0 keeps the image's own width.
            byte[] data = GetImageBytesByJson(url, body, sessionId, out err);
            return data == null ? null : ToBitmapImage(data, size);
        }

        /// <summary>
        /// GetImageByJson on a worker; CompGetImage gets object[] { byte[], ErrResult }.
        /// </summary>
        public void GetImageByJsonAsync(string url, string body, string sessionId, int size)
        {
            // Each call makes a new worker and wires new handlers; an earlier worker keeps running
            // and still raises CompGetImage.
            GetImageBGWorker = new BackgroundWorker();
            GetImageBGWorker.WorkerSupportsCancellation = true;
            GetImageBGWorker.DoWork += (s, e) =>
            {
                ErrResult err;
                byte[] data = GetImageBytesByJson(url, body, sessionId, out err);
                // Bytes rather than a BitmapImage cross threads; DoWork cannot throw because
                // GetImageBytesByJson catches every exception, so reading e.Result in the handler
                // does not throw.
                e.Result = new object[] { data, err };
            };
            // RunWorkerCompleted runs on the synchronization context of the thread that started
            // the worker, for example the UI thread when it was started there.
            GetImageBGWorker.RunWorkerCompleted += (s, e) => CompGetImage?.Invoke(this, e);
            GetImageBGWorker.RunWorkerAsync();
        }

        private byte[] GetImageBytesByJson(string url, string body, string sessionId, out ErrResult err)
        {
            // err stays null on success; every failure path sets it and returns null, so this
            // method does not throw.
            err = null;
            try
            {
                // The request is set up as in PostJson, but the config timeout is kept and not
                // replaced.
                HttpWebRequest req = CreateWebClient(url, sessionId);
                byte[] post = Encoding.UTF8.GetBytes(body);
                using (Stream newStream = req.GetRequestStream())
                {
                    newStream.Write(post, 0, post.Length);
                }
                using (WebResponse res = req.GetResponse())
                using (MemoryStream ms = new MemoryStream())
                {
                    InterfaceHeader header = new InterfaceHeader();
                    header.XStatus = res.Headers.GetValues(InterfaceHeader.KEY_X_STATUS);
                    header.XErrorCode = res.Headers.GetValues(InterfaceHeader.KEY_X_ERROR_CODE);
                    // Unlike PostJson, a missing status header counts as NG here instead of
                    // throwing.
                    if (header.XStatus == null || FaceMatchingConst.RES_OK != header.XStatus[0])
                    {
                        // The header passes the server's status and error code on to the caller.
                        err = new ErrResult(0, header);
                        return null;
                    }
                    // The whole image body is copied into memory before the response closes.
                    res.GetResponseStream().CopyTo(ms);
                    return ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                // Network failures, HTTP error statuses and config errors all become an RES_NG
                // ErrResult.
                Trace.WriteLine("Exception :JsonUtil GetImageByJson " + ex.Message);
                InterfaceHeader header = new InterfaceHeader();
                header.XStatus = new string[] { FaceMatchingConst.RES_NG };
                err = new ErrResult(0, header);
                return null;
            }
        }

        private static BitmapImage ToBitmapImage(byte[] data, int width)
        {
            BitmapImage img = new BitmapImage();
            using (MemoryStream ms = new MemoryStream(data))
            {
                img.BeginInit();
                // OnLoad decodes during EndInit, so the MemoryStream can be disposed right
                // afterwards.
                img.CacheOption = BitmapCacheOption.OnLoad;
                if (width > 0)
                {
                    // Only the width is set, so WPF keeps the aspect ratio; a width of 0 or less
                    // decodes at full size.
                    img.DecodePixelWidth = width;
                }
                img.StreamSource = ms;
                img.EndInit();
            }
            if (img.CanFreeze)
            {
                // A frozen image can be used from threads other than the one that created it.
                img.Freeze();
            }
            return img;
        }
    }

    /// <summary>
    /// One entry of a JSON list: {"group": value} (sect_group of the people search).
    /// </summary>
    public class GroupEntry<T>
    {
        /// <summary>
        /// The lower-case name becomes the JSON field name: with a serializer that uses property
        /// names, new GroupEntry&lt;int&gt;(3) is written as {"group":3}.
        /// </summary>
        public T group { get; set; }

        public GroupEntry(T value)
        {
            group = value;
        }
    }
}
