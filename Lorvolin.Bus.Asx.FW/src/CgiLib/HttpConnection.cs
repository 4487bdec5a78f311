using System;
using System.Net;
using System.IO;
using System.Text;
using System.Security;
using Lorvolin.Bus.Asx.FW.APLogLib;

namespace Lorvolin.Bus.Asx.FW.CgiLib
{
    /// <summary>
    /// HTTPでCGIを送信する（プロキシをサポート）。
    /// </summary>
    public class HttpConnection
    {
        /// <summary>
        /// URLのプレフィックス（http://ホスト名:ポート番号）
        /// </summary>
        private string _urlPrefix = null;

        /// <summary>
        /// プロキシオブジェクト
        /// </summary>
        private IWebProxy _proxy = null;

        /// <summary>
        /// リモートサイトをアクセスするのに使われるドメイン（FQDN）またはホスト名
        /// </summary>
        private string _hostName = null;

        /// <summary>
        /// リモートサイトをアクセスするのに使われるポート番号
        /// </summary>
        private int _port = 0;

        /// <summary>
        /// 認証のユーザーID
        /// </summary>
        private string _userId = null;

        /// <summary>
        /// 認証のパスワード
        /// </summary>
        private SecureString _password;

        /// <summary>
        /// プロキシを使用するかどうかを指定するブール値
        /// </summary>
        private bool _useProxy = false;

        /// <summary>
        /// プロキシのホスト名
        /// </summary>
        private string _proxyHostName = null;

        /// <summary>
        /// プロキシのポート番号
        /// </summary>
        private int _proxyPort = 0;

        /// <summary>
        /// プロキシを使用しない接続を生成する。
        /// </summary>
        public HttpConnection(string hostName, int port) :
            this(hostName, port, null, 0, false, null, null)
        {
        }

        /// <summary>
        /// プロキシの設定を指定して接続を生成する。
        /// </summary>
        public HttpConnection(string hostName, int port, string proxyHostName, int proxyPort, bool useProxy) :
            this(hostName, port, proxyHostName, proxyPort, useProxy, null, null)
        {
        }

        /// <summary>
        /// プロキシの設定とユーザーIDを指定して接続を生成する。
        /// </summary>
        public HttpConnection(string hostName, int port, string proxyHostName, int proxyPort, bool useProxy, string userID) :
            this(hostName, port, proxyHostName, proxyPort, useProxy, userID, null)
        {
        }

        // HTTPメッセージボディ
        private byte[] _httpBody = null;
        // KH-004コード変換追加
        private string _crypt_mode = "";
        /// <summary>
        /// Carried from one Send to the next: each Send hands it to a fresh HsSecurity and, after a
        /// reply is read, stores back whatever HsSecurity holds, so a reply can change what the
        /// next call passes in.
        /// </summary>
        private string _as60_err = "\"99\"";

        // [ST][15/12/02 add for HC67]
        /// <summary>
        /// 受信タイムアウト情報を記憶する
        /// </summary>
        private int readWriteTimeout = -1;
        // [ED][15/12/02 add for HC67]

        /// <summary>
        /// プロキシの設定とユーザーID、パスワードを指定して接続を生成する。
        /// </summary>
        public HttpConnection(string hostName, int port, string proxyHostName, int proxyPort, bool useProxy, string userID, SecureString password)
        {
            // Settings are kept exactly as given; none are checked here, so a bad host or port
            // only surfaces when Send builds its URI.
            _hostName = hostName;
            _port = port;
            _userId = userID;
            _password = password;
            _useProxy = useProxy;
            _proxyHostName = proxyHostName;
            _proxyPort = proxyPort;

            // A proxy address that cannot form a URI is logged and swallowed, which leaves _proxy
            // null; Send then refuses to run while _useProxy is true.
            try
            {
                if (_useProxy)
                {
                    // Built only when a proxy is wanted, so _proxy stays null otherwise and
                    // requests then go out with no proxy at all.
                    _proxy = new WebProxy(proxyHostName, proxyPort);
                }
            }
            catch (System.UriFormatException uriEx)
            {
                APLog.Print("HttpConnection", APLog.LogLevel.Debug, "HttpConnection() ex=" + uriEx.Message);
                // Continue on.
            }

            _urlPrefix = "http://" + _hostName + ":" + _port;
        }

        /// <summary>
        /// プロキシオブジェクトを取得
        /// </summary>
        public IWebProxy Proxy
        {
            get
            {
                // Null when no proxy was requested or when its address could not be parsed.
                return _proxy;
            }
        }

        /// <summary>
        /// プロキシを使用するかどうかを示す値を取得
        /// </summary>
        public bool UseProxy
        {
            get
            {
                return _useProxy;
            }
        }

        /// <summary>
        /// CGIを送信するリモートサイトのドメインまたはホスト名を取得します。
        /// </summary>
        public string HostName
        {
            get
            {
                return _hostName;
            }
        }

        /// <summary>
        /// CGIを送信するリモートサイトのポート番号を取得します。
        /// </summary>
        public int Port
        {
            get
            {
                return _port;
            }
        }

        /// <summary>
        /// 認証のユーザーIDを取得
        /// </summary>
        public string UserId
        {
            get
            {
                return _userId;
            }
        }

        /// <summary>
        /// 認証のパスワードを取得
        /// </summary>
        public SecureString Password
        {
            get
            {
                return _password;
            }
        }

        /// <summary>
        /// プロキシのホスト名を取得
        /// </summary>
        public string ProxyHostName
        {
            get
            {
                return _proxyHostName;
            }
        }

        /// <summary>
        /// プロキシのポート番号を取得
        /// </summary>
        public int ProxyPort
        {
            get
            {
                return _proxyPort;
            }
        }

        /// <summary>
        /// KH-004コード変換追加
        /// 暗号化モード
        /// </summary>
        public string CryptMode
        {
            get
            {
                return _crypt_mode;
            }
            set
            {
                // Copied into a new HsSecurity at the start of each Send, so a change takes effect
                // from the next call.
                _crypt_mode = value;
            }
        }

        // [ST][15/12/02 add for HC67]
        /// <summary>
        /// CGIを送信します。
        /// </summary>
        /// <param name="cgiSentence">CGI送信文</param>
        /// <param name="timeout">タイムアウト値</param>
        /// <param name="retryFrequency">リトライ回数</param>
        /// <param name="retryWaitingTime">リトライ待ち時間</param>
        /// <param name="readWriteTimeout">受信タイムアウト値</param>
        /// <param name="statusCode">受信したHTTPステータスコード</param>
        /// <param name="cgiRetSentence">CGIの返信メッセージ</param>
        /// <param name="httpBody">HTTPメッセージボディ</param>
        public void Send(string cgiSentence, int timeout, int retryFrequency, int retryWaitingTime, int readWriteTimeout, out HttpStatusCode statusCode, out string cgiRetSentence, out byte[] httpBody)
        {
            // 受信タイムアウトを保存
            this.readWriteTimeout = readWriteTimeout;
            // CGI送信要求
            this.Send(cgiSentence, timeout, retryFrequency, retryWaitingTime, false, out statusCode, out cgiRetSentence, false);
            // _httpBody is not cleared before sending, so if this call reads no body it still
            // holds what an earlier call stored, or null.
            httpBody = this._httpBody;
            // 受信タイムアウトを戻す
            this.readWriteTimeout = -1;
        }
        // [ED][15/12/02 add for HC67]

        #region Send メソッド（標準CGI送信要求：同期）
        /// <summary>
        /// CGIを送信します。
        /// </summary>
        /// <param name="cgiSentence">CGI送信文</param>
        /// <param name="timeout">タイムアウト値</param>
        /// <param name="retryFrequency">リトライ回数</param>
        /// <param name="retryWaitingTime">リトライ待ち時間</param>
        /// <param name="statusCode">受信したHTTPステータスコード</param>
        /// <param name="cgiRetSentence">CGIの返信メッセージ</param>
        public void Send(string cgiSentence, int timeout, int retryFrequency, int retryWaitingTime, out HttpStatusCode statusCode, out string cgiRetSentence)
        {
            // Shares the retry and error behaviour of the full overload, with retries on every
            // failure, a synchronous reply and no read/write timeout unless one is still set.
            this.Send(cgiSentence, timeout, retryFrequency, retryWaitingTime, false, out statusCode, out cgiRetSentence, false);
        }
        #endregion

        #region Send メソッド（CGI送信要求：同期）
        /// <summary>
        /// CGIを送信します。
        /// </summary>
        /// <param name="cgiSentence">CGI送信文</param>
        /// <param name="timeout">タイムアウト値</param>
        /// <param name="retryFrequency">リトライ回数</param>
        /// <param name="retryWaitingTime">リトライ待ち時間</param>
        /// <param name="notRetryAtStatusNG">[SV46]ステータスNGリターンの再送無し指定(true:再送しない)</param>
        /// <param name="statusCode">受信したHTTPステータスコード</param>
        /// <param name="cgiRetSentence">CGIの返信メッセージ</param>
        /// <param name="threadActionMode">[KH-021]スレッドCGI区分(true:スレッドCGI)</param>
        /// <exception cref="System.ArgumentNullException">cgiSentenceがnullまたは空の場合</exception>
        /// <exception cref="System.ArgumentException">タイムアウト値またはリトライ回数が不正な場合</exception>
        /// <exception cref="System.Net.WebException">送信に失敗した場合</exception>
        public void Send(
            string cgiSentence,
            int timeout,
            int retryFrequency,
            int retryWaitingTime,
            // [SV46]ステータスNGリターンの再送無し指定
            bool notRetryAtStatusNG,
            out HttpStatusCode statusCode,
            out string cgiRetSentence,
            // [KH-021]スレッドCGI指定追加
            bool threadActionMode)
        {
            // An empty string is rejected the same way as null, with ArgumentNullException.
            if ((cgiSentence == null) || (cgiSentence.Length <= 0))
            {
                throw new ArgumentNullException("cgiSentence");
            }

            // Only zero is rejected here; -1 passes through and HttpWebRequest treats it as an
            // infinite timeout.
            if (timeout == 0)
            {
                throw new ArgumentException("タイムアウト値に無効な値が含まれています。");
            }

            // Zero means a single attempt; the loop below makes retryFrequency + 1 attempts.
            if (retryFrequency < 0)
            {
                throw new ArgumentException("リトライ回数に無効な値が含まれています。");
            }
            if (_useProxy)
            {
                //プロキシ設定が不正な場合は、タイムアウトエラーを返却する
                if (_proxy == null)
                {
                    // Reached when the constructor could not build the proxy; it is thrown before
                    // the loop, so it is never retried.
                    throw new WebException("Bad proxy", WebExceptionStatus.Timeout);
                }
            }

            // KH-004コード変換追加
            // CGIのURIを変換
            HsSecurity hsSec = new HsSecurity();
            // A new HsSecurity per call receives the current mode and error string, so nothing in
            // it survives between calls except what is copied back at the end.
            hsSec.CryptMode = CryptMode;
            hsSec.AS60ERR = _as60_err;
            Uri crypt_cgiuri = null;
            Uri cgiuri = null;

            // cgiuri is the plain address, used for logging, credentials, decoding and UidCtl;
            // crypt_cgiuri is the one actually requested.
            try
            {
                // 変換前のURIと変換後のURIを生成する
                cgiuri = new Uri(_urlPrefix + cgiSentence);
                crypt_cgiuri = hsSec.GetUri(_urlPrefix + cgiSentence);
            }
            catch (Exception mex)
            {
                APLog.Print("HttpConnection", APLog.LogLevel.Debug, "Send() ex=" + mex.ToString());
                // Any failure to form either URI becomes a WebException with status Timeout,
                // thrown before the loop and never retried.
                throw new WebException("Bad URI:" + _urlPrefix + cgiSentence, WebExceptionStatus.Timeout);
            }

            // These defaults are what the caller gets if no response arrives, and also in thread
            // mode.
            statusCode = HttpStatusCode.InternalServerError;
            cgiRetSentence = string.Empty;

            // Example with retryFrequency = 2: attempts run at i = 0, 1 and 2, with a sleep after
            // the first two failures only.
            for (int i = 0; i < (retryFrequency + 1); i++)
            {
                StreamReader sr = null;

                try
                {
                    // HttpWebRequestオブジェクトの作成
                    HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(crypt_cgiuri);
                    // HTTPのKeep-Alive機能は使用しない．
                    req.KeepAlive = false;
                    // 送信文ログ取得
                    APLog.Print("HttpConnection", APLog.LogLevel.Information, "Send() cgi:" + _urlPrefix + cgiSentence);

                    // Credentials are attached only when a user ID was given; the password alone
                    // is ignored.
                    if (_userId != null)
                    {
                        CredentialCache credentialCache = new CredentialCache();
                        // Without a stored password an empty SecureString is used; otherwise the
                        // stored instance itself is handed over, not a copy.
                        SecureString password_ = new SecureString();
                        if (_password != null)
                        {
                            password_ = _password;
                        }
                        // The Basic credential is registered under the plain URI, not under
                        // crypt_cgiuri, which is the one requested.
                        credentialCache.Add(new Uri(_urlPrefix + cgiSentence), "Basic", new NetworkCredential(_userId, password_));
                        req.PreAuthenticate = true;
                        req.Credentials = credentialCache;
                    }
                    // タイムアウトを設定する
                    req.Timeout = timeout;
                    req.Proxy = _proxy;
                    // [ST][15/12/02 add for HC67]
                    if (0 < readWriteTimeout)
                    {
                        // Only a positive value is applied; the field is -1 except while the
                        // body-returning overload is running.
                        req.ReadWriteTimeout = readWriteTimeout;
                    }
                    // [ED][15/12/02 add for HC67]

                    // HttpWebResponseオブジェクトを宣言
                    HttpWebResponse res = null;

                    //[KH-021]スレッドCGIはステータスNG判定処理を行わず、戻る。
                    if (threadActionMode)
                    {
                        // The request is started without waiting, and the method returns at once
                        // with the default status and empty reply; no retry follows, and a failure
                        // to start is only logged.
                        AsynchronousSend(req);
                        return;
                    }

                    try
                    {
                        //HTTPからのレスポンスを受け取る
                        res = (HttpWebResponse)req.GetResponse();

                        //HTTPのステータスを受けとる
                        statusCode = res.StatusCode;
                        //HTTPのステータスコードログ取得
                        APLog.Print("HttpConnection", APLog.LogLevel.Information, "Send() Http StatusCode:" + statusCode.ToString());

                        // Read(byte[]) returns raw bytes, so the UTF-8 encoding given here plays
                        // no part; text decoding happens later in DecodResponse.
                        BinaryReader reader = new BinaryReader(res.GetResponseStream(), Encoding.UTF8);
                        MemoryStream ms = new MemoryStream();
                        // The body is copied in 32 KB chunks until Read returns 0, so bodies of
                        // any length end up whole in ms.
                        byte[] buffer = new byte[32 * 1024];
                        int reader_len;
                        while (0 < (reader_len = reader.Read(buffer, 0, buffer.Length)))
                        {
                            ms.Write(buffer, 0, reader_len);
                        }
                        // 受信データをバイト配列で保持し、文字列に復号する
                        this._httpBody = ms.ToArray();
                        ms.Close();
                        // The host passed in is taken from the plain URI, not the requested one.
                        cgiRetSentence = hsSec.DecodResponse(this._httpBody, cgiuri.Host, Encoding.UTF8);
                        hsSec.UidCtl(cgiuri, cgiRetSentence);
                        // Stored back so the next Send starts from this value.
                        _as60_err = hsSec.AS60ERR;

                        //CGI返信メッセージをログで出力する
                        APLog.Print("HttpConnection", APLog.LogLevel.Information, "Send() " + cgiRetSentence);
                    }
                    catch (WebException wex)
                    {
                        // レスポンスがある場合はステータスを得ます。
                        if (wex.Response == null)
                        {
                            // With no response, such as a connection failure or timeout, the error
                            // goes to the outer catch and is retried even when notRetryAtStatusNG
                            // is set.
                            APLog.Print("HttpConnection", APLog.LogLevel.Information, "Send() ex.Response=null");
                            throw;
                        }
                        // The error response still carries the HTTP status, which becomes the
                        // caller's statusCode; it is closed to free the connection.
                        HttpWebResponse res2xx = (HttpWebResponse)wex.Response;
                        //HTTPのステータスを受けとる
                        statusCode = res2xx.StatusCode;
                        res2xx.Close();
                        //HTTPのステータスコードログ取得
                        APLog.Print("HttpConnection", APLog.LogLevel.Information, "Send() Http StatusCode:" + statusCode.ToString());
                        //[SV46]再送無し指定の場合は送信を終了します。
                        if (notRetryAtStatusNG)
                        {
                            // Ends at once with the error status, an empty reply and no exception.
                            break;
                        }
                        //最後のリトライでなければ例外を投げてリトライする
                        if (i != retryFrequency)
                        {
                            // Rethrown only to reach the outer catch, which sleeps and starts the
                            // next attempt.
                            throw;
                        }

                    }
                    finally
                    {
                        try
                        {
                            if (res != null)
                            {
                                res.Close();
                            }
                        }
                        catch
                        {
                            throw;
                        }
                    }


                    // Reached after a good reply or after an error status on the last attempt; in
                    // the latter case the caller gets that status with an empty reply and no
                    // exception.
                    break;
                }
                catch (Exception ex)
                {
                    APLog.Print("HttpConnection", APLog.LogLevel.Debug, "Send() ex=" + ex.ToString());
                    // The first test is false only when retryFrequency is 0, and the second skips
                    // the sleep after the final attempt, so waiting only ever happens between two
                    // attempts.
                    if (retryFrequency + 1 != 1 && i != retryFrequency)
                    {
                        //リトライを行うための実行待機時間を設定する
                        System.Threading.Thread.Sleep(retryWaitingTime);
                    }

                    //リトライが行われた回数が指定された回数を実行したら、例外を返す
                    if (i == retryFrequency)
                    {
                        // リトライ失敗
                        APLog.Print("HttpConnection", APLog.LogLevel.Debug, "Send() リトライ失敗");
                        // Any exception whose exact type is not WebException, subclasses included,
                        // is wrapped in a WebException with status Timeout; an exact WebException
                        // is rethrown unchanged.
                        if (ex.GetType() != typeof(WebException))
                        {
                            throw new WebException(ex.Message, ex, WebExceptionStatus.Timeout, null);
                        }
                        else
                        {
                            APLog.Print("HttpConnection", APLog.LogLevel.Debug, "Send() ★NotWebException ex=" + ex.ToString());
                            throw;
                        }
                    }
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
            }
        }
        #endregion

        #region Asynchronousメソッド（スレッドCGI送信要求：非同期)
        /// <summary>
        /// スレッドでCGIを送信する。
        /// </summary>
        /// <param name="webReq">WebRequestオブジェクト</param>
        private void AsynchronousSend(WebRequest webReq)
        {
            try
            {
                APLog.Print("HttpConnection", APLog.LogLevel.Information, "AsynchronousSend() ☆スレッドCGI送信開始 CGI:" + webReq.RequestUri.ToString());
                // The request is passed as the state object so the callback can call
                // EndGetResponse on it.
                AsyncCallback callbackResponce = new AsyncCallback(AsynchronousResponse);
                IAsyncResult responceResult = webReq.BeginGetResponse(callbackResponce, webReq);
            }
            catch (Exception ex)
            {
                APLog.Print("HttpConnection", APLog.LogLevel.Information, "AsynchronousSend() ★スレッドCGI送信開始失敗 ex=" + ex.ToString());
            }
        }
        #endregion

        #region Asynchronousメソッド（スレッドCGI送信応答：非同期)
        /// <summary>
        /// スレッドで送信したCGIの応答を受け取る。
        /// </summary>
        /// <param name="result">非同期操作の結果オブジェクト</param>
        private void AsynchronousResponse(IAsyncResult result)
        {
            try
            {
                HttpWebRequest webReq = (HttpWebRequest)result.AsyncState;
                // EndGetResponse throws WebException for error statuses; that case is handled in
                // the catch below.
                HttpWebResponse webResp = (HttpWebResponse)webReq.EndGetResponse(result);
                APLog.Print("HttpConnection", APLog.LogLevel.Information, "AsynchronousResponse() ☆スレッドCGI送信応答 Http StatusCode:" + webResp.StatusCode.ToString() + " 応答CGI:" + webResp.ResponseUri.ToString());
                // The reply is only logged and closed; nothing from it reaches the caller of Send.
                webResp.Close();
            }
            catch (Exception ex)
            {
                WebException wex = ex as WebException;
                if ((wex != null) && (wex.Response != null))
                {
                    // An error response is closed too, so its connection is released.
                    wex.Response.Close();
                }
                // Every failure is logged and kept inside the callback, so none escapes the thread
                // that runs it.
                APLog.Print("HttpConnection", APLog.LogLevel.Information, "AsynchronousResponse() ★スレッドCGI送信応答失敗 ex=" + ex.ToString());
            }
        }
        #endregion

    }
}
