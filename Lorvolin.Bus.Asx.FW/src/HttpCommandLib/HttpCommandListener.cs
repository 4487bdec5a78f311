/*
 * Listens for HTTP requests on a background thread and turns each one into a HttpCommandArrval
 * event. Start launches DoListener, which registers the prefix built from ListeningUri and
 * ListeningPort and then loops. Each pass takes one request and has HttpCommandoAnalyzer parse it.
 * When the status is OK, it raises the event with HttpCommandEventArgs built from the analyzer's
 * results, and it always replies with the status code. PosInfo and AlarmFrameInfo are value
 * records the event arguments carry in lists. Stop halts the HttpListener, which ends the loop;
 * CheckUsableListenePort separately tests whether a port can be bound.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.Net;
using System.ComponentModel;
using System.IO;
using Lorvolin.Bus.Asx.FW.APLogLib;

namespace Lorvolin.Bus.Asx.FW.HttpCommandLib
{
    /// <summary>
    /// 位置情報と、表示させるカメラNo情報
    /// </summary>
    public struct PosInfo
    {
        /// <summary>
        /// Being a struct, an element read from a List&lt;PosInfo&gt; is a copy; to change an
        /// entry, assign a new PosInfo back to its index.
        /// </summary>
        public int position;     // 位置情報
        public int camereNo;  // カメラNo情報

        public PosInfo(int positionParm, int camereNoParm)
        {
            position = positionParm;
            camereNo = camereNoParm;
        }
    }

    /// <summary>
    /// DO制御用HTTPレスポンスパケットからアラームフレームの色とエフェクトを抜き出した情報を格納する構造体
    /// </summary>
    public struct AlarmFrameInfo
    {
        public int position;     // 位置情報
        public uint color;  // アラームフレーム色
        public bool effect;    // アラームフレームエフェクト設定フラグ

        public AlarmFrameInfo(int positionParm, uint colorParm, bool effectParm)
        {
            position = positionParm;
            color = colorParm;
            effect = effectParm;
        }
    }

    /// <summary>
    /// HttpCommand受信イベント引数のクラス
    /// </summary>
    // 上映番号200084
    public class HttpCommandEventArgs : EventArgs
    {
        // HTTPコマンドによるCGIの種類
        private HttpCgiType _httpCgiType;
        // HTTPコマンドの種類
        private HttpCommandType _httpCommandType;
        // 位置情報とカメラNo情報
        private List<PosInfo> _posInfo;
        // アラームフレーム情報
         private List<AlarmFrameInfo> _alarmFrame;
        // 分割画面数
         private int _screenCount;
        // 一括静止画配信グループNo
         private int _groupNo;
        // 順次切替シーケンスNo
         private int _sequenceNo;
        // 順次切替インターバル
         private int _sequenceInterval;
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HttpCommandEventArgs( HttpCgiType httpCgiType, HttpCommandType httpCommandType, 
            List<PosInfo> posInfo, List<AlarmFrameInfo> alarmFrame, int screenCount, int groupNo, int sequenceNo, int sequenceInterval)
        {
            // Stores the given list references as they are, not copies, so the arguments expose
            // the same list objects the caller passed in.
            _httpCgiType = httpCgiType;
            _httpCommandType = httpCommandType;
            _posInfo = posInfo;
            _screenCount = screenCount;
            _groupNo = groupNo;
            _sequenceNo = sequenceNo;
            _sequenceInterval = sequenceInterval;
            _alarmFrame = alarmFrame;
        }
        /// <summary>
        /// CGIの種類プロパティ
        /// </summary>
        public HttpCgiType CgiType
        {
            get
            {
                return _httpCgiType;
            }
        }

        /// <summary>
        /// コマンドの種類プロパティ
        /// </summary>
        public HttpCommandType CommandType
        {
            get
            {
                return _httpCommandType;
            }
        }

        /// <summary>
        /// 位置情報と、表示させるカメラNo情報配列プロパティ
        /// </summary>
        public List<PosInfo> PosInfo
        {
            get
            {
                return _posInfo;
            }
        }

        /// <summary>
        /// 分割画面数プロパティ(SCREEN用)
        /// </summary>
        public int ScreenCount
        {
            get
            {
                return _screenCount;
            }
        }

        /// <summary>
        /// 一括静止画配信グループNo(BACKGROUND用)
        /// </summary>
        public int GroupNo
        {
            get
            {
                return _groupNo;
            }
        }

        /// <summary>
        /// 順次切替シーケンスNo(SEQUENCE用)
        /// </summary>
        public int SequenceNo
        {
            get
            {
                return _sequenceNo;
            }
        }

        /// <summary>
        /// 順次切替インターバル(SEQUENCE用)
        /// </summary>
        public int SequenceInterval
        {
            get
            {
                return _sequenceInterval;
            }
        }

        /// <summary>
        /// DO制御用HTTPレスポンスパケットのアラームフレーム色とエフェクト（DOパケットだけに存在何もしない場合はnullになる）配列プロパティ
        /// </summary>
        public List<AlarmFrameInfo> AlarmFrame
        {
            get
            {
                return _alarmFrame;
            }
        }
    }
    
    /// <summary>
    /// HTTP受信リスナークラス
    /// </summary>
    // 上映番号200084
    public class HttpCommandListener : Component
    {
        // リスナーが待つポート
        private int _listeningPort = 0;
        // リスナーが待つURL
        private string _listeningUri = "http://+";
        // リスニング用スレッド
        private Thread _threadDoListener;

        // HttpListenerのオブジェクト
        private HttpListener _httpListener = new HttpListener();

        /// <summary>
        /// HttpCommand受信リスナイベント定義
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void HttpCommandEventHandler( Object sender, HttpCommandEventArgs e );       
        /// <summary>
        /// HttpCommand受信イベント
        /// </summary>
        public event HttpCommandEventHandler HttpCommandArrval;

        /// <summary>
        /// コンポーネントが保持している他のオブジェクトすべてを格納している必須のDesigner変数
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// HttpCommand受信リスナのPort指定プロパティ
        /// </summary>
        public int ListeningPort
        {
            // Read only when DoListener starts, so set it before Start; a change made later has no
            // effect on the running loop.
            set
            {
                _listeningPort = value;
            }
            get
            {
                return _listeningPort;
            }
        }

        /// <summary>
        /// HttpCommand受信リスナのURL指定プロパティ
        /// </summary>
        public string ListeningUri
        {
            set
            {
                _listeningUri = value;
            }
            get
            {
                return _listeningUri;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HttpCommandListener()
        {
            // この呼び出しは、コンポーネント デザイナで必要です。
            InitializeComponent();
        }

        /// <summary>
        /// デザイナサポートに必要なコンストラクタです。
        /// </summary>
        public HttpCommandListener( System.ComponentModel.IContainer container )
        {
            ///
            /// この呼び出しは、コンポーネント デザイナで必要です。
            ///
            container.Add( this );
            // Adding itself to the container makes the container's Dispose also dispose this
            // component.
            InitializeComponent();
        }

        /// <summary>
        /// HttpCommand受信リスナを起動する
        /// </summary>
        public void Start()
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "HttpCommandListener.Start()");

            // リスニングスレッド起動
            _threadDoListener = new Thread(new ThreadStart(DoListener));
            _threadDoListener.IsBackground =  true;
            _threadDoListener.Start();
        }

        /// <summary>
        /// HttpCommand受信リスナを停止する
        /// </summary>
        public void Stop()
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "HttpCommandListener.Stop()");

            // Does nothing before Start. HttpListener.Stop makes the GetContext call blocked in
            // DoListener fail, and that is how the loop ends, through DoListener's outer catch.
            if (_threadDoListener != null)
            {
                // HttpListenerを停止
                if (_httpListener.IsListening)
                {
                    _httpListener.Stop();
                }
            }
        }

        /// <summary>
        /// インスタンス化されていて、リスナで使用できるかチェックする
        /// </summary>
        /// <param name="listeningPort">チェックすポート番号</param>
        /// <returns>true：チェック対象ポートが利用可  false：チェック対象ポートが利用不可</returns>
        public Boolean CheckUsableListenePort(int listeningPort)
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "HttpCommandListener.CheckUsableListenePort() port=" + listeningPort.ToString());

            // A separate listener is used so the probe leaves _httpListener untouched; it is
            // closed again right after a successful Start.
            HttpListener httpListener = new HttpListener();

            try
            {
                string listeningUri = "http://+:" + listeningPort + "/";
                if (!HttpListener.IsSupported)
                {
                    APLog.Print("TRACE", APLog.LogLevel.Debug, "HttpCommandListener.CheckUsableListenePort() 現在のOSではHttpListenerがサポートされていません");
                    throw new Exception("現在のOSではHttpListenerがサポートされていません");
                }

                httpListener.Prefixes.Add(listeningUri);

                // Start fails if the prefix is already registered, if the process lacks rights to
                // register it, or after the unsupported-OS throw above; every such case lands in
                // the catch and yields false.
                httpListener.Start();                
                httpListener.Close();

                return true;
            }
            catch (Exception ex)
            {
                APLog.Print("TRACE", APLog.LogLevel.Debug, "HttpCommandListener.CheckUsableListenePort() Error ポート番号重複可能性あり ★ex=" + ex.ToString());
                return false;
            }             
        }

        /// <summary>
        /// HTTP受信リスナースレッド
        /// </summary>
        private void DoListener()
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "HttpCommandListener.DoListener()");

            try
            {
                // The loop has no normal exit: it ends only when an exception escapes it, for
                // example from GetContext after Stop, and the thread then logs and finishes.
                Boolean continueFlag = true;

                // 待ちポート設定用URL
                string listeningUri = _listeningUri + ":" + _listeningPort + "/";

                // An unsupported OS, like any other setup failure here, ends the thread through
                // the outer catch with only a debug log, so Start reports nothing to its caller.
                if (!HttpListener.IsSupported)
                {
                    throw new Exception("listeningUri");
                }
                if (listeningUri == null || listeningUri.Length == 0)
                {
                    throw new ArgumentException("listeningUri");
                }
                _httpListener.Prefixes.Add(listeningUri);
                _httpListener.Start();

                while (continueFlag)
                {
                    // Blocks until a request arrives; requests are handled one at a time on this
                    // thread, so a slow event handler delays every later request.
                    HttpListenerContext httpContext = _httpListener.GetContext();
                    HttpListenerRequest httpReq = httpContext.Request;
                    HttpListenerResponse httpRes = httpContext.Response;

                    APLog.Print("TRACE", APLog.LogLevel.Debug, "HttpCommandListener.DoListener() Url = " + httpReq.Url.ToString());

                    // リクエストの中身を解析する
                    HttpCommandoAnalyzer httpCommandoAnalyzer = new HttpCommandoAnalyzer(httpReq);

                    // HTTPコマンドを受信した
                    if (httpCommandoAnalyzer.StatusCode == HttpStatusCode.OK)
                    {
                        // HTTPコマンド受信のイベント通知
                        if (HttpCommandArrval != null)
                        {
                            // Built only when there is a subscriber; the analyzer's values are
                            // passed in constructor order, with CommandoTyep becoming CommandType
                            // and Interval becoming SequenceInterval.
                            HttpCommandEventArgs httpCommandArrvalEventArgs = new HttpCommandEventArgs(
                                httpCommandoAnalyzer.CgiType, httpCommandoAnalyzer.CommandoTyep,
                                httpCommandoAnalyzer.PosInfos, httpCommandoAnalyzer.AlarmFrameInfos,
                                httpCommandoAnalyzer.ScreenCount, httpCommandoAnalyzer.GroupNo, httpCommandoAnalyzer.SequenceNo, httpCommandoAnalyzer.Interval);
                            // Handlers run on this listener thread, so UI work must be marshalled.
                            // The reply is sent only after the handler returns. If a handler
                            // throws, the exception is logged and the reply is still sent.
                            try
                            {
                                HttpCommandArrval(this, httpCommandArrvalEventArgs);
                            }
                            catch (Exception ex)
                            {
                                APLog.Print("TRACE", APLog.LogLevel.Debug, "HttpCommandListener.DoListener() Handler Exception = " + ex.ToString());
                            }
                        }
                    }

                    try
                    {
                        // 処理結果の返信
                        httpRes.StatusCode = (int)httpCommandoAnalyzer.StatusCode;
                        // The body is the enum name in UTF-8: OK gives status 200 with the 2-byte
                        // body "OK". If the analyzer reports BadRequest, the event is skipped and
                        // the reply is 400 with the body "BadRequest".
                        string response = httpCommandoAnalyzer.StatusCode.ToString();
                        byte[] buffer = System.Text.Encoding.UTF8.GetBytes(response);
                        // ContentLength64 must be set before anything is written to OutputStream;
                        // Close then completes the response.
                        httpRes.ContentLength64 = buffer.Length;
                        Stream st = httpRes.OutputStream;
                        st.Write(buffer, 0, buffer.Length);

                        httpRes.Close();
                    }
                    catch (Exception ex)
                    {
                        // A failed reply, for example after the client has disconnected, is logged
                        // and the loop goes on to the next request.
                        APLog.Print("TRACE", APLog.LogLevel.Debug, "HttpCommandListener.DoListener() Exception = " + ex.ToString());
                    }
                   
                }

                _httpListener.Stop();
            }
            catch (ThreadAbortException ex1)
            {
                APLog.Print("TRACE", APLog.LogLevel.Debug, "HttpCommandListener.DoListener() ThreadAbortException = " + ex1.ToString());
                // ResetAbort cancels the pending abort so the thread finishes normally after this
                // handler instead of having the abort raised again at the end of the catch.
                System.Threading.Thread.ResetAbort();
            }             
            catch (Exception ex)
            {
                // Reached when setup fails or when GetContext throws after Stop; the thread ends
                // here in both cases.
                APLog.Print("TRACE", APLog.LogLevel.Debug, "Catch HttpCommandListener.DoListener() Exception = " + ex.ToString());
            }
        }
        
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Releases only the designer container; the listener thread and HttpListener are ended
            // through Stop.
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region コンポーネント デザイナで生成されたコード 

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
   }
}
