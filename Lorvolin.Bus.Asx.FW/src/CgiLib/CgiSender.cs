/*
 * Sends configured CGI requests through an HttpConnection and hands each reply to an analyser type
 * named in the configuration. A singleton reads every cgi element of CgiLib.xml into a dictionary
 * keyed by id, holding URL, timeout, retry settings, crypt mode, params and an optional analyser.
 * The CallCgi overloads funnel into one method that validates input, turns the settings into
 * numbers with defaults, builds the query with MakeCgiString and sends it. It then loads the
 * analyser and returns its result, or null when none is configured. XmlPath must be set before
 * Instance is first read, because the constructor loads the file.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Threading;
using System.Text;
using System.Net;
using Lorvolin.Bus.Asx.FW.Common;

namespace Lorvolin.Bus.Asx.FW.CgiLib
{
    /// <summary>
    /// CGI送信用クラス。
    /// </summary>
    public class CgiSender
    {
        #region プライベートメンバ
        /// <summary>
        /// One param element of a cgi entry. An empty value marks a slot that MakeCgiString fills
        /// from the caller's args.
        /// </summary>
        private class ParamData
        {
            private string _name;
            private string _value;

            public ParamData(XmlElement elemParam)
            {
                // GetAttribute yields an empty string for a missing attribute, so a param without
                // a value behaves as an empty one.
                _name = elemParam.GetAttribute("name");
                _value = elemParam.GetAttribute("value");
            }

            public string Name
            {
                get
                {
                    return _name;
                }
            }

            public string Value
            {
                get
                {
                    return _value;
                }
            }
        }

        /// <summary>
        /// Assembly file name and type name of the analyser, resolved against the library's folder
        /// each time a call returns.
        /// </summary>
        private class AnalyzerData
        {
            private string _assembly;
            private string _className;

            public AnalyzerData(XmlElement elemAnalyser)
            {
                _assembly = elemAnalyser.GetAttribute("assembly");
                _className = elemAnalyser.GetAttribute("type");
            }
            public string Assembly
            {
                get
                {
                    return _assembly;
                }
            }
            public string ClassName
            {
                get
                {
                    return _className;
                }
            }
        }
        /// <summary>
        /// Settings of one cgi element kept as raw attribute text. Callers parse them and treat an
        /// empty string as not set.
        /// </summary>
        private class CgiData
        {
            private string _url;
            private string _timeOutValue;
            private string _retryFrequencyValue;
            private string _retryWaitingTimeValue;
            private string _notRetryAtStatusNGValue;
            private string _threadActionModeValue;		// スレッド動作モード.
            private AnalyzerData _analyzerData;

            private Collection<ParamData>  _paramDataCollection = new Collection<ParamData>();
            private string _crypt_mode = "";

            public CgiData(XmlElement elemCgi)
            {
                _url = elemCgi.GetAttribute("url");
                _timeOutValue = elemCgi.GetAttribute("timeout");
                _retryFrequencyValue = elemCgi.GetAttribute("retry_frequency");
                _retryWaitingTimeValue = elemCgi.GetAttribute("retry_waiting_time");
                _notRetryAtStatusNGValue = elemCgi.GetAttribute("not_retry_at_status_ng");
                _threadActionModeValue = elemCgi.GetAttribute("thread_action_mode");
                _crypt_mode = elemCgi.GetAttribute("crypt_mode");

                // GetElementsByTagName matches param elements at any depth under this element, in
                // document order. That order fixes the query order and which args fill which empty
                // slot.
                XmlNodeList paramNodeList = elemCgi.GetElementsByTagName("param");
                if (paramNodeList != null)
                {
                    for (int paramLp = 0; paramLp < paramNodeList.Count; paramLp++)
                    {
                        XmlElement elemParam = (XmlElement)paramNodeList.Item(paramLp);
                        _paramDataCollection.Add(new ParamData(elemParam));
                    }
                }

                XmlNodeList analyserNodeList = elemCgi.GetElementsByTagName("analyser");
                // Only the first analyser element is used; without one, the send methods return
                // null after sending.
                if ((analyserNodeList != null) && (0 < analyserNodeList.Count))
                {
                    XmlElement elemAnalyser = (XmlElement)analyserNodeList.Item(0);
                    _analyzerData = new AnalyzerData(elemAnalyser);
                }
            }

            public string Url
            {
                get
                {
                    return _url;
                }
            }

            public string TimeOutValue
            {
                get
                {
                    return _timeOutValue;
                }
            }
            public string RetryFrequencyValue
            {
                get
                {
                    return _retryFrequencyValue;
                }
            }
            public string RetryWaitingTimeValue
            {
                get
                {
                    return _retryWaitingTimeValue;
                }
            }
            public string NotRetryAtStatusNGValue
            {
                get
                {
                    return _notRetryAtStatusNGValue;
                }
            }
			// スレッド動作モード
			public string ThreadActionModeValue
			{
				get
				{
					return _threadActionModeValue;
				}
			}

            public Collection<ParamData> ParamDataCollection
            {
                get
                {
                    return _paramDataCollection;
                }
            }

            public AnalyzerData AnalyzerData
            {
                get
                {
                    return _analyzerData;
                }
            }

            public string CryptMode
            {
                get
                {
                    return _crypt_mode;
                }
            }
        }

        #endregion
        private static object _syncRoot = new object();
        private static CgiSender _cgiSender;
        
        /// <summary>
        /// Maps each cgi id to its settings, and Load replaces the whole map.
        /// </summary>
        private Dictionary<string, CgiData> _cgiDataDictionary;

        /// <summary>
        /// The default is aplxml\CgiLib.xml under the folder ConstantManager reports. A path set
        /// through XmlPath is read only by Loads that run after the change.
        /// </summary>
        private static string _fileName = ConstantManager.GetApplicationXmlPath() + "\\CgiLib.xml";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected CgiSender()
        {
            Load();
        }

        /// <summary>
        /// CGISenderのインスタンスを返します
        /// </summary>
        /// <returns>CGI送信のインスタンス</returns>
        public static CgiSender Instance
        {
            // Double-checked creation under _syncRoot. The constructor loads the XML, so a missing
            // or malformed file throws from this getter, and because the field stays null the next
            // read tries again.
            get
            {
                if (_cgiSender == null)
                {
                    lock (_syncRoot)
                    {
                        if (_cgiSender == null)
                        {
                            _cgiSender = new CgiSender();
                        }
                    }
                }
                return _cgiSender;
            }
        }

        /// <summary>
        /// CGIリストファイルパスを取得または設定する
        /// </summary>
        /// <value>
        /// xmlファイルパス
        /// </value>
        public static string XmlPath
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }

        /// <summary>
        /// リトライ回数を返します
        /// </summary>
        /// <param name="id">CGI ID</param>
        /// <returns>CGI問合せ毎のリトライ回数</returns>
        public int GetRetryFrequency(string id)
        {
            // An unknown id throws KeyNotFoundException. An empty or missing retry_frequency makes
            // Int32.Parse throw, whereas CallCgi falls back to 2.
            CgiData _cgiData = _cgiDataDictionary[id];

            string retryFrequency = _cgiData.RetryFrequencyValue;
            return Int32.Parse(retryFrequency);
        }

        /// <summary>
        /// リトライ待ち時間[ms]を返します
        /// </summary>
        /// <param name="id">CGI ID</param>
        /// <returns>待ち時間</returns>
        public int GetRetryWaitingTime(string id)
        {
            // Same rules as GetRetryFrequency: the configured text is parsed as is, with no 3000
            // ms default.
            CgiData _cgiData = _cgiDataDictionary[id];

            string retryWaitingTime = _cgiData.RetryWaitingTimeValue;
            return Int32.Parse(retryWaitingTime);
        }

        /// <summary>
        /// CGIリストファイルパスを読み直します。
        /// </summary>
        public void Load()
        {
            // The file is parsed before the dictionary is replaced, so a read or parse failure
            // leaves the previous entries in place.
            XmlDocument reader = new XmlDocument();
            reader.Load(_fileName);

            _cgiDataDictionary = new Dictionary<string, CgiData>();
            XmlNodeList nodeList = reader.GetElementsByTagName("cgi");
            if (nodeList != null)
            {
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlElement elemCgi = (XmlElement)nodeList[i];
                    string id = elemCgi.GetAttribute("id");
                    // A repeated id makes Add throw partway, leaving the new dictionary with only
                    // the entries read before it. A cgi element without an id is stored under the
                    // empty string.
                    _cgiDataDictionary.Add(id, new CgiData(elemCgi));
                }
            }
        }

        /// <summary>
        /// CGI送信を行います。
        /// </summary>
        /// <param name="httpConnection">HTTPコネクション</param>
        /// <param name="id">CGI ID</param>
        /// <returns>CGI問合せ結果</returns>
        /// <exception cref="ArgumentNullException">conn or idがnullならば</exception>
        /// <exception cref="ArgumentException">id or magnificationが無効な値ならば</exception>
        public object CallCgi(HttpConnection httpConnection, string id)
        {
            // The cast selects the params overload with args set to null, so empty configured
            // params stay empty.
            return CallCgi(httpConnection, id, (string[])null);
        }
        
        /// <summary>
        /// CGI送信を行います。
        /// </summary>
        /// <param name="httpConnection">HTTPConnectionクラスのインスタンス</param>
        /// <param name="id">CGI ID</param>
        /// <param name="args">CGIリストに定義されていないパラメータの値None不可、値省略不可</param>
        /// <returns>CGI問合せ結果</returns>
        /// <exception cref="ArgumentNullException">conn or idがnullならば</exception>
        /// <exception cref="ArgumentException">id or magnificationが無効な値ならば</exception>
        public object CallCgi(HttpConnection httpConnection, string id, params string[] args)
        {
            // Magnification 1 leaves the timeout as configured, and no override dictionary is
            // passed.
            return CallCgi(httpConnection, id, 1, null, args);
        }

        /// <summary>
        /// CGI送信を行います。
        /// </summary>
        /// <param name="httpConnection">HTTPConnectionクラスのインスタンス</param>
        /// <param name="id">CGI ID</param>
        /// <param name="magnification">タイムアウト、リトライ待ち時間[ms]の係数</param>
        /// <param name="args">CGIリストに定義されていないパラメータの値None不可、値省略不可</param>
        /// <returns>CGI問合せ結果</returns>
        /// <exception cref="ArgumentNullException">conn or idがnullならば</exception>
        /// <exception cref="ArgumentException">id or magnificationが無効な値ならば</exception>
        public object CallCgi(HttpConnection httpConnection,
                              string id,
                              float magnification,
                              params string[] args)
        {
            return CallCgi(httpConnection, id, magnification, null, args);
        }
        
        /// <summary>
        /// CGI送信を行います。
        /// パラメータオーバーライド用の辞書を含む。
        /// キー：CGIリストに定義されているパラメータ変数　値：CGIリストに定義されていないパラメータ変数の値
        /// </summary>
        /// <param name="httpConnection">HTTPConnectionクラスのインスタンス</param>
        /// <param name="id">CGI ID</param>
        /// <param name="magnification">タイムアウト、リトライ待ち時間[ms]の係数</param>
        /// <param name="parameters">
        /// CGIリストのパラメータをオーバーライドする辞書
        /// キー：CGIリストに定義されているパラメータ変数　値：CGIリストに定義されていないパラメータ変数の値
        /// </param>
        /// <param name="args">CGIリストに定義されていないパラメータの値None不可、値省略不可</param>
        /// <returns>CGI問合せ結果</returns>
        /// <exception cref="ArgumentNullException">conn or idがnullならば</exception>
        /// <exception cref="ArgumentException">id or magnificationが無効な値ならば</exception>
       public object CallCgi(HttpConnection httpConnection,
                             string id,
                             float magnification,
                             Dictionary<string, string> parameters,
                             params string[] args)
        {
            if (httpConnection == null)
            {
                throw new System.ArgumentNullException("conn");
            }
            else if (String.IsNullOrEmpty(id))
            {
                throw new System.ArgumentNullException("id");
            }

            if (magnification == 0)
            {
                throw new System.ArgumentException("無効な値が含まれています。");
            }

            // An id absent from CgiLib.xml is reported as ArgumentException, not
            // KeyNotFoundException.
            if (!_cgiDataDictionary.ContainsKey(id))
            {
                throw new System.ArgumentException("存在しないID:" + id + "が指定されています。");
            }
        
            CgiData _cgiData = _cgiDataDictionary[id];

            //CGIリストから値を持ってくる
            string url = _cgiData.Url;
            string timeout = _cgiData.TimeOutValue;
            string retry_frequency = _cgiData.RetryFrequencyValue;
            string retry_waiting_time = _cgiData.RetryWaitingTimeValue;
            string _notRetryAtStatusNG = _cgiData.NotRetryAtStatusNGValue;
			string _threadActionMode = _cgiData.ThreadActionModeValue;			// スレッド動作モード.
            httpConnection.CryptMode = _cgiData.CryptMode;

            // Defaults used when the matching attribute is empty: a 3000 ms timeout, 2 retries and
            // 3000 ms between them.
            int _timeout = 3000;
            int _retryFrequency = 2;
            int _retryWaitingTime = 3000;
            bool _retryFlg = false;

			// Any non-empty thread_action_mode turns thread mode on whatever its text says, and
			// not_retry_at_status_ng sets the retry flag the same way below.
			bool _threadMode = false;
			// スレッド動作モードの指定あり
			if (!(String.IsNullOrEmpty(_threadActionMode)))
			{
				_threadMode = true;
			}
				
            if (timeout.Length != 0)
            {
                // The configured timeout is multiplied by the magnification and truncated to whole
                // ms, for example timeout="5000" with 1.5 gives 7500 ms. The retry wait
                // is not scaled.
                _timeout = (int)(Int32.Parse(timeout, null) * (double)magnification);
            }
            if (retry_frequency.Length != 0)
            {
                // Non-numeric text here or in the other two settings makes Int32.Parse throw
                // FormatException out of this method.
                _retryFrequency = Int32.Parse(retry_frequency, null);
            }

            if (retry_waiting_time.Length != 0)
            {
                _retryWaitingTime = Int32.Parse(retry_waiting_time, null);
            }

            if (!(string.IsNullOrEmpty(_notRetryAtStatusNG)))
            {
                _retryFlg = true;
            }

            //CGIリストからパラメータを結合してCGI文字列を作る
            string resXml = "";
            HttpStatusCode resStatus;

            string param = "";
            // The version URL is sent bare, so its configured params, overrides and args are not
            // used.
            if (url == "/version.web")
            {
                param = url;
            }
            else
            {
                param = MakeCgiString(url, _cgiData.ParamDataCollection, parameters, args);
            }

            httpConnection.CryptMode = _cgiData.CryptMode;
            // Send fills in the status and the reply text. An exception from it passes through,
            // and the analyser is not reached.
            httpConnection.Send(param, _timeout, _retryFrequency, _retryWaitingTime, _retryFlg, out resStatus, out resXml, _threadMode);

            // 解析仕様オブジェクトを用意する。
			AnalyzerData anaData = _cgiData.AnalyzerData;
            if (anaData != null)
            {
                String assembly = anaData.Assembly;
                String classname = anaData.ClassName;

                // A new analyser is created on every call from the assembly file under the library
                // folder. The type must implement ICgiRetAnalyzer, or the cast throws
                // InvalidCastException.
                ICgiRetAnalyzer analyzer = (ICgiRetAnalyzer)InstanceCreator.FromName(
                                    ConstantManager.GetAssemblyPath() + "\\" + assembly,
                                    classname);

                return analyzer.Analyze(resXml, resStatus);
            }

            // Without an analyser the reply text is dropped and the caller gets null.
            return null;
        }

        /// <summary>
        /// CGI送信を行います。リトライを行いません。
        /// </summary>
        /// <param name="httpConnection">HTTPConnectionクラスのインスタンス</param>
        /// <param name="id">CGI ID</param>
        /// <param name="args">CGIリストに定義されていないパラメータの値None不可、値省略不可</param>
        /// <returns>CGI問合せ結果</returns>
        /// <exception cref="ArgumentNullException">conn or idがnullならば</exception>
        /// <exception cref="ArgumentException">idが無効な値ならば</exception>
        public object CallCgiNotRetry(HttpConnection httpConnection, string id, params string[] args)
        {
            if (httpConnection == null)
            {
                throw new System.ArgumentNullException("conn");
            }
            else if (String.IsNullOrEmpty(id))
            {
                throw new System.ArgumentNullException("id");
            }

            if (!_cgiDataDictionary.ContainsKey(id))
            {
                throw new System.ArgumentException("存在しないID:" + id + "が指定されています。");
            }

            CgiData _cgiData = _cgiDataDictionary[id];

            string _timeout_value = _cgiData.TimeOutValue;

            // The timeout is not scaled here, and Send gets 0 retries, a 0 ms wait, no retry flag
            // and thread mode off.
            int _timeout = 3000;

            if (_timeout_value.Length != 0)
            {
                _timeout = Int32.Parse(_timeout_value, null);
            }


            String url = _cgiData.Url;

            //CGIリストから値を持ってくる
            string resXml = "";
            HttpStatusCode resStatus;

            // Unlike CallCgi, the version URL is not sent bare here and no override dictionary is
            // used.
            string param = MakeCgiString(url, _cgiData.ParamDataCollection, null, args);

            httpConnection.CryptMode = _cgiData.CryptMode;
            httpConnection.Send(param, _timeout, 0, 0, false, out resStatus, out resXml, false);

            // 解析仕様オブジェクトを用意する。
            AnalyzerData anaData = _cgiData.AnalyzerData;
            if (anaData != null)
            {
                String assembly = anaData.Assembly;
                String classname = anaData.ClassName;

                ICgiRetAnalyzer analyzer = (ICgiRetAnalyzer)InstanceCreator.FromName(
                                    ConstantManager.GetAssemblyPath() + "\\" + assembly,
                                    classname);

                return analyzer.Analyze(resXml, resStatus);
            }

            return null;
        }

        /// <summary>
        /// CGI文字列作成
        /// </summary>
        /// <param name="url">CGI文字列</param>
        /// <param name="paramDataCollection">パラメータコレクション</param>
        /// <param name="parameters">
        /// CGIリストのパラメータをオーバーライドする辞書
        /// キー：CGIリストに定義されているパラメータ変数　値：CGIリストに定義されていないパラメータ変数の値
        /// </param>
        /// <param name="args">パラメータリスト</param>
        /// <returns>作成したCGI文字列</returns>
        private static string MakeCgiString(string url,
                                            Collection<ParamData> paramDataCollection,
                                            Dictionary<string, string> parameters,
                                            params string[] args)
        {
            // argsLp moves only when an empty slot takes an arg, so args fill the empty params in
            // their configured order.
            int argsLp = 0;
            StringBuilder strParam = new StringBuilder(url);
            if (0 < paramDataCollection.Count)
            {
                strParam.Append("?");

                for (int paramLp = 0; paramLp < paramDataCollection.Count; paramLp++)
                {
                    string name = paramDataCollection[paramLp].Name;
                    string value = paramDataCollection[paramLp].Value;
                    // 辞書に同名のパラメータがあれば、その値で上書きする
                    if ((parameters != null) && parameters.ContainsKey(name))
                    {
                        value = parameters[name];
                    }

                    // An override set to an empty string also lands here and takes the next arg.
                    // When args run out, the pair is written as name= with no value, and spare
                    // args are ignored.
                    if (value.Length == 0)
                    {
                        // 値未定の場合は、配列(args)の要素を順次取得し、パラメータの値とする
                        if ((args != null) && (argsLp < args.Length))
                        {
                            value = args[argsLp];
                            argsLp++;
                        }

                        strParam.Append(name);
                        strParam.Append("=");
                        // Names and values are appended as given, with no URL escaping.
                        strParam.Append(value);

                    }
                    else
                    {
                        // 値確定の場合は、取得した値をパラメータの値とする
                        strParam.Append(name);
                        strParam.Append("=");
                        strParam.Append(value);

                    }

                    if (paramLp < paramDataCollection.Count - 1)
                    {
                        // 最終パラメータ以外の場合は、区切り文字(&)を付加する
                        strParam.Append("&");
                    }
                }
            }

            // Example with params a=1, b empty and c empty, args [x], and overrides {c: 9, d: 4}.
            // The loop above gives url?a=1&b=x&c=9; c is skipped here as already configured, and d
            // is appended as &d=4.
            if (parameters != null)
            {
                //辞書の設定分も追加
                bool first = false;
                // The "?" is added here only when no configured params have started the query and
                // an override follows it (or args is null). An override of a configured param took
                // its place above; the other entries are appended as extra pairs.
                if ((paramDataCollection.Count == 0) && ((args == null) || (parameters.Count > 0)))
                {
                    //CGIのパラメータが一つもなかったら
                    first = true;
                    strParam.Append("?");
                }

                foreach (KeyValuePair<string, string> param in parameters)
                {
                    if (paramDataCollection.Any(data => data.Name == param.Key))
                    {
                        continue;
                    }
                    //パラメータを複数指定しているんでなかったら
                    if (first == false)
                    {
                        // first is true only for the entry right after a ? added above, so that
                        // entry gets no leading &. With no configured params, overrides {d: 4}
                        // give url?d=4.
                        strParam.Append("&");
                    }

                    string name = param.Key;
                    string value = param.Value;

                    strParam.Append(name);
                    strParam.Append("=");
                    strParam.Append(value);

                    first = false;
                }
            }

            return strParam.ToString();
        }

        /// <summary>
        /// Each read returns a number from 0 to 9999 as unpadded text. It adds a new Random draw
        /// below 10000, the current millisecond and the managed thread id, then takes the sum
        /// modulo 10000, so 9800 + 500 + 12 = 10312 gives 312.
        /// </summary>
        public static String GetRandomValue
        {
            get
            {
                Random rnd = new Random();
                int rndValue = rnd.Next(10000) + DateTime.Now.Millisecond + Thread.CurrentThread.ManagedThreadId;
                rndValue = rndValue % 10000;
                return rndValue.ToString();
            }
        }

        #region ダウンロード用
        /// <summary>
        /// CGI送信を行います(バイナリ取得用)
        /// パラメータオーバーライド用の辞書を含む。
        /// キー：CGIリストに定義されているパラメータ変数　値：CGIリストに定義されていないパラメータ変数の値
        /// </summary>
        /// <param name="httpConnection">HTTPConnectionクラスのインスタンス</param>
        /// <param name="id">CGI ID</param>
        /// <param name="magnification">タイムアウト、リトライ待ち時間[ms]の係数</param>
        /// <param name="readWriteTimeout">読取りタイムアウト[ms]</param>
        /// <param name="parameters">
        /// CGIリストのパラメータをオーバーライドする辞書
        /// キー：CGIリストに定義されているパラメータ変数　値：CGIリストに定義されていないパラメータ変数の値
        /// </param>
        /// <param name="args">CGIリストに定義されていないパラメータの値None不可、値省略不可</param>
        /// <returns>CGI問合せ結果</returns>
        /// <exception cref="ArgumentNullException">conn or idがnullならば</exception>
        /// <exception cref="ArgumentException">id or magnificationが無効な値ならば</exception>
        public object CallDlCgi(HttpConnection httpConnection,
                                string id, float magnification, int readWriteTimeout,
                                Dictionary<string, string> parameters,
                                params string[] args)
        {
            // Validation and the timeout, retry and wait settings match CallCgi, including scaling
            // the timeout by magnification.
            if (httpConnection == null)
            {
                throw new System.ArgumentNullException("conn");
            }
            else if (String.IsNullOrEmpty(id))
            {
                throw new System.ArgumentNullException("id");
            }

            if (magnification == 0)
            {
                throw new System.ArgumentException("無効な値が含まれています。");
            }

            if (!_cgiDataDictionary.ContainsKey(id))
            {
                throw new System.ArgumentException("存在しないID:" + id + "が指定されています。");
            }

            CgiData _cgiData = _cgiDataDictionary[id];

            //CGIリストから値を持ってくる
            string url = _cgiData.Url;
            string timeout = _cgiData.TimeOutValue;
            string retry_frequency = _cgiData.RetryFrequencyValue;
            string retry_waiting_time = _cgiData.RetryWaitingTimeValue;
            string _notRetryAtStatusNG = _cgiData.NotRetryAtStatusNGValue;
            httpConnection.CryptMode = _cgiData.CryptMode;

            int _timeout = 3000;
            int _retryFrequency = 2;
            int _retryWaitingTime = 3000;

            if (timeout.Length != 0)
            {
                _timeout = (int)(Int32.Parse(timeout, null) * (double)magnification);
            }
            if (retry_frequency.Length != 0)
            {
                _retryFrequency = Int32.Parse(retry_frequency, null);
            }

            if (retry_waiting_time.Length != 0)
            {
                _retryWaitingTime = Int32.Parse(retry_waiting_time, null);
            }

            string resXml = "";
            HttpStatusCode resStatus;

            string param = "";
            // As in CallCgi, the version URL is sent without params or args.
            if (url == "/version.web")
            {
                param = url;
            }
            else
            {
                param = MakeCgiString(url, _cgiData.ParamDataCollection, parameters, args);
            }

            httpConnection.CryptMode = _cgiData.CryptMode;

            // バイナリ取得対応版クラスで送信を行う
            Byte[] downloadBytes = new Byte[0];
            // This Send overload takes readWriteTimeout in place of the retry flag and thread
            // mode, and returns the reply body bytes through downloadBytes.
            httpConnection.Send(param, _timeout, _retryFrequency, _retryWaitingTime, readWriteTimeout,
                                out resStatus, out resXml, out downloadBytes);

            // 解析仕様オブジェクトを用意する。
            AnalyzerData anaData = _cgiData.AnalyzerData;
            if (anaData != null)
            {
                String assembly = anaData.Assembly;
                String classname = anaData.ClassName;

                // The analyser must implement ICgiDlRetAnalyzer and receives the reply text, the
                // downloaded bytes and the status.
                ICgiDlRetAnalyzer analyzer = (ICgiDlRetAnalyzer)InstanceCreator.FromName(
                                    ConstantManager.GetAssemblyPath() + "\\" + assembly,
                                    classname);

                return analyzer.Analyze(resXml, downloadBytes, resStatus);
            }

            return null;
        }
        #endregion

    }

}
