// Stand-in for the face-matching server (broker and search nodes), which cannot be had: an HTTP listener on
// loopback that answers each endpoint the client calls from the Store it is given, with no canned answers.
// The path of each endpoint comes from the [if_url] section of the client's own INI table (ParameterInfo.ini).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FaceMatchingServer
{
    /// <summary>
    /// Every call is a POST of UTF-8 JSON (image endpoints also answer GET with a query string). Replies carry
    /// X-Status, X-Error-Code, X-IFVersion and X-Mddb-Session-Id, and a JSON body or raw image bytes.
    /// </summary>
    public partial class Server : IDisposable
    {
        private readonly Store store;
        private readonly Dictionary<string, string> keyByPath = new Dictionary<string, string>();
        private readonly Dictionary<string, Func<JObject, string, Reply>> handlers;
        private readonly Dictionary<string, Search> searches = new Dictionary<string, Search>();
        private int searchCount;
        private HttpListener listener;

        /// <summary>"127.0.0.1:port" of the running server.</summary>
        public string Host { get; private set; }

        public Server(Store store, string iniPath)
        {
            this.store = store;
            string section = null;
            foreach (string raw in File.ReadAllLines(iniPath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#') continue;
                if (line[0] == '[') { section = line.Trim('[', ']').Trim(); continue; }
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(section, "if_url", StringComparison.OrdinalIgnoreCase))
                {
                    keyByPath[line.Substring(eq + 1).Trim()] = line.Substring(0, eq).Trim();
                }
            }
            handlers = Handlers();
        }

        /// <summary>Listens on <paramref name="address"/>, a loopback address (127.x.x.x).</summary>
        public void Start(int port, string address = "127.0.0.1")
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://" + address + ":" + port + "/");
            listener.Start();
            Host = address + ":" + port;
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            if (listener == null) return;
            listener.Close();
            listener = null;
        }

        private void Listen()
        {
            HttpListener own = listener;
            while (own.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = own.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                Answer(context.Request, context.Response);
            }
            catch (Exception)
            {
                try
                {
                    context.Response.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string key;
            if (!keyByPath.TryGetValue(request.Url.AbsolutePath, out key) || !handlers.ContainsKey(key))
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }
            string session = request.Headers["X-Mddb-Session-Id"];
            JObject body = new JObject();
            string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            if (text.Trim().Length > 0)
            {
                body = JObject.Parse(text);
            }
            foreach (string name in request.QueryString.AllKeys.Where(k => k != null))
            {
                body[name] = request.QueryString[name];
            }

            Reply reply;
            lock (store)
            {
                store.Requests.Add(new ReceivedRequest { Key = key, SessionId = session, Body = body });
                string[] forced;
                if (store.Forced.TryGetValue(key, out forced)
                    && !(forced[0] == "-4" && Text(body, "continue_flag") == "1"))
                {
                    reply = new Reply { Status = forced[0], ErrorCode = forced[1] };
                }
                else
                {
                    try
                    {
                        reply = handlers[key](body, session);
                    }
                    catch (Exception)
                    {
                        reply = Ng();
                    }
                }
            }

            response.KeepAlive = false;
            response.Headers["X-Status"] = reply.Status;
            if (reply.ErrorCode != null) response.Headers["X-Error-Code"] = reply.ErrorCode;
            if (store.InterfaceVersion != null) response.Headers["X-IFVersion"] = store.InterfaceVersion;
            string replySession = reply.Session ?? session;
            if (!string.IsNullOrEmpty(replySession)) response.Headers["X-Mddb-Session-Id"] = replySession;
            byte[] data = reply.Bytes
                ?? (reply.Json == null ? new byte[0] : Encoding.UTF8.GetBytes(reply.Json.ToString(Formatting.None)));
            response.ContentType = reply.Bytes != null ? "application/octet-stream" : "application/json; charset=UTF-8";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        private class Reply
        {
            public string Status = "0";
            public string ErrorCode;
            public string Session;
            public JObject Json;
            public byte[] Bytes;
        }

        private class Search
        {
            public string Kind;
            public string Session;
            public List<JObject> Rows;
        }

        private static Reply Ok(JObject json)
        {
            return new Reply { Json = json };
        }

        private static Reply Ng(string status = "-1")
        {
            return new Reply { Status = status };
        }

        /// <summary>
        /// One page of a search. A request with a search_info_id pages through that search's rows (it must carry
        /// the search's session id); one without starts a new search over the rows <paramref name="find"/> gives.
        /// page is a row offset.
        /// </summary>
        private Reply Paged(string kind, JObject req, string session, int size, Func<List<JObject>> find)
        {
            string id = Text(req, "search_info_id");
            Search search;
            if (!string.IsNullOrEmpty(id))
            {
                if (!searches.TryGetValue(id, out search) || search.Kind != kind || search.Session != session)
                {
                    return Ng();
                }
            }
            else
            {
                id = (++searchCount).ToString();
                search = new Search { Kind = kind, Session = string.IsNullOrEmpty(session) ? "session" + id : session, Rows = find() };
                searches[id] = search;
            }
            int offset = Number(Text(req, "page")) ?? 0;
            var json = new JObject
            {
                ["data_count"] = search.Rows.Count.ToString(),
                ["page_num"] = offset.ToString(),
                ["search_info_id"] = id,
                ["sect_result"] = new JArray(search.Rows.Skip(offset).Take(size)),
            };
            return new Reply { Json = json, Session = search.Session };
        }

        private Reply Cancel(string kind)
        {
            foreach (string id in searches.Where(s => s.Value.Kind == kind).Select(s => s.Key).ToList())
            {
                searches.Remove(id);
            }
            return Ok(new JObject());
        }

        private static string Text(JObject json, string name)
        {
            JToken token = json[name];
            return token == null || token.Type == JTokenType.Null ? null : (string)token;
        }

        private static int? Number(string text)
        {
            int value;
            return int.TryParse(text, out value) ? value : (int?)null;
        }

        private static DateTime? Date(string text)
        {
            DateTime value;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : (DateTime?)null;
        }

        private static bool Within(DateTime time, DateTime? from, DateTime? to)
        {
            return (from == null || time >= from) && (to == null || time <= to);
        }

        private static string Utc(DateTime time)
        {
            return time.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>The camera guids of sect_camera (each element's <paramref name="field"/>); null when none are given.</summary>
        private static HashSet<string> Cameras(JObject req, string field)
        {
            var list = req["sect_camera"] as JArray;
            return list == null ? null : new HashSet<string>(list.Select(c => (string)c[field]), StringComparer.OrdinalIgnoreCase);
        }

        private static bool Has(HashSet<string> cameras, string guid)
        {
            return cameras == null || cameras.Contains(guid);
        }

        private static void Put(JObject json, string name, string value)
        {
            if (value != null) json[name] = value;
        }

        /// <summary>URL of an image, answered by the get_thumbnail_broker endpoint (GET).</summary>
        private string ImageUrl(string imgMatchingId)
        {
            string path = keyByPath.Where(p => p.Value == "get_thumbnail_broker").Select(p => p.Key).FirstOrDefault();
            return "http://" + Host + path + "?img_matching_id=" + Uri.EscapeDataString(imgMatchingId ?? "");
        }

        private string AesKey()
        {
            if (string.IsNullOrEmpty(store.EncryptionKey)) return null;
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(store.EncryptionKey));
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }

        private static Aes NewAes(string key)
        {
            Aes aes = Aes.Create();
            aes.KeySize = 256;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Encoding.UTF8.GetBytes(key);
            return aes;
        }

        /// <summary>AES-256-CBC with the IV in front, when the server has a key; else the bytes as they are.</summary>
        private byte[] Encrypt(byte[] plain)
        {
            string key = AesKey();
            if (key == null || plain == null) return plain;
            using (Aes aes = NewAes(key))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                return aes.IV.Concat(encryptor.TransformFinalBlock(plain, 0, plain.Length)).ToArray();
            }
        }

        /// <summary>A personal text field: Base64 of the encrypted UTF-8 when the server has a key.</summary>
        private string Secret(string value)
        {
            value = value ?? "";
            return AesKey() == null ? value : Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(value)));
        }

        private string Decrypt(byte[] data)
        {
            using (Aes aes = NewAes(AesKey()))
            {
                aes.IV = data.Take(16).ToArray();
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
        }
    }
}
