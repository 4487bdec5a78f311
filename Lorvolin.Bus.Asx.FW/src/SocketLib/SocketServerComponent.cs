/*
 * Hosts a TCP server as a designer component. Its properties set the listening address, port,
 * client limit and default receive size, and Start turns them into a TcpListener driven by an
 * AsyncTcpListener. Each accepted client is forwarded to subscribers through CompleteAccept. A
 * failed accept, or an accepted client with no subscriber, disposes the listener and marks the
 * server stopped, with the cause in ListenError. The address, port and client limit can be changed
 * only while stopped, and Stop, the Disposed event and the failure path all dispose the listener,
 * which closes every connected client.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

using Lorvolin.Bus.Asx.FW.Common;
using Lorvolin.Bus.Asx.FW.APLogLib;

namespace Lorvolin.Bus.Asx.FW.SocketLib
{
    public class SocketServerComponent : System.ComponentModel.Component
    {
        #region 定数

        /// <summary>
        /// Matches the MaxClient check in AsyncTcpListener, where 0 disables the limit.
        /// </summary>
        public const int ClientUnlimited = 0; //クライアント接続数無限
        public const int MinListenPortNo = 1; //⇔ MAX_PORT
        public const int MaxListenPortNo = 65535; //⇔ MIN_PORT
        /// <summary>
        /// 1 * 1024 * 1024 = 1,048,576 bytes.
        /// </summary>
        private const int DEFAULT_MAX_RECIEVE_BYTES = 1 * 1024 * 1024;

        #endregion

        #region フィールド

        //クライアント接続待機用リスナ
        private AsyncTcpListener _listener;

        #endregion

        #region プロパティ

        //クライアントからの接続を待機するIPアドレス
        private System.Net.IPAddress _listenIPAddress = System.Net.IPAddress.Any;

        //クライアントからの接続を待機するポート番号
        private int _listenport = 1; 

        //接続可能なクライアント数(0は無制限)
        private int _maxClient = 0;

        private int _defaultMaxReceiveBytes = DEFAULT_MAX_RECIEVE_BYTES;

        /// <summary>
        /// 接続待機に接続者が発生したことを伝達するためのハンドラー(Callback用)
        /// </summary>
        public event EventHandler<CompleteAcceptEventArgs> CompleteAccept;

        /// <summary>
        /// 接続待機を開始しているかどうか
        /// </summary>
        private bool _isStarted = false;

        /// <summary>
        /// クライアント接続待機中に発生した最新のエラーを保持
        /// </summary>
        private Exception _listenError = null;
        #endregion

        #region 初期化

        /// <summary>
        /// CheckForIllegalCrossThreadCalls is a static Windows Forms setting, so creating any
        /// instance turns the check off for every control in the process.
        /// </summary>
        public SocketServerComponent()
        {
            //◆初期化
            InitializeComponent();

            //◆スレッド間の呼び出しチェックを無効化
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;

            //◆破棄イベント発生でイベントハンドラー起動
            this.Disposed += new EventHandler(SocketServerComponent_Disposed);
        }

        public SocketServerComponent(System.ComponentModel.IContainer container)
        {
            // Once added to the container, this component is disposed along with it, which raises
            // Disposed and stops the server.
            container.Add(this); //From Auto-generated
            InitializeComponent();

            //スレッド間の呼び出しチェックを無効化
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;

            //破棄イベント発生でイベントハンドラー起動
            Disposed += new EventHandler(SocketServerComponent_Disposed);
        }

        #endregion

        #region ソケットサーバー接続初期化＆起動

        #region ソケットサーバ接続タイプの選択

        [TypeConverter(typeof(IPAddressConverter))]
        [Description("クライアントからの接続を待機するIPアドレスを取得または設定します。")]
        [DefaultValue(null)]
        public System.Net.IPAddress ListenIPAddress
        {
            get {
                // In the designer the raw field is shown, so a null value stays null rather than
                // being resolved.
                if (DesignMode)
                    return _listenIPAddress;
                else
                {
                    // At runtime a null address resolves to the first address that DNS returns for
                    // the local host name. The default is IPAddress.Any, so this happens only
                    // after null has been assigned.
                    if (_listenIPAddress == null)
                        return System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName())[0];
                    else
                        return _listenIPAddress;
                }
            }
            set
            {
                if (_isStarted)
                    throw new SocketSettingAccessViolateException("ListenIpAddress");

                _listenIPAddress = value;
            }
        }

        #endregion

        #region ソケットサーバIPアドレスでPORT指定（ポートNo）

        [DefaultValue(MinListenPortNo)]
        [Description("クライアントからの接続を待機するポート番号を取得または設定します。")]
        public int ListenPort
        {
            get
            {
                return _listenport;
            }
            set
            {
                if (_isStarted)
                    throw new SocketSettingAccessViolateException("ListenPort");

                // For example, 0 or 65536 throws ArgumentOutOfRangeException, while 1 to 65535 is
                // accepted.
                if (value < MinListenPortNo || value > MaxListenPortNo)
                {
                    string message = string.Format("指定できる範囲は{0}から{1}の範囲です。", MinListenPortNo, MaxListenPortNo);
                    throw new ArgumentOutOfRangeException("ListenPort", value, message);
                }

                _listenport = value;
            }
        }

        #endregion

        #region クライアント最大値

        [Description("接続可能なクライアント数を取得または設定します（デフォルトは無制限）。")]
        [DefaultValue(0)]
        public int MaxClient
        {
            get
            {
                return _maxClient;
            }
            set
            {
                if (_isStarted)
                    throw new SocketSettingAccessViolateException("MaxClient");

                // Negative values are rejected; 0 keeps the unlimited default.
                if (value < 0)
                {
                    string message = string.Format("指定できる範囲は0、または{0}から{1}の範囲です。", ClientUnlimited, int.MaxValue);
                    throw new ArgumentOutOfRangeException("MaxClient", value, message);
                }

                _maxClient = value;
            }
        }

        #endregion

        #region 一度に受信出来る最大バイト数

        [Description("Socket毎の、一度に受信できる最大バイト数のデフォルトを指定します（デフォルトは1M）。")]
        [DefaultValue(DEFAULT_MAX_RECIEVE_BYTES)]
        public int DefaultMaxReceiveBytes
        {
            get
            {
                return _defaultMaxReceiveBytes;
            }
            set
            {
                // 0 is accepted; otherwise the value must be at least
                // AsyncSocketClient.RECEIVE_BUFFER_SIZE. Unlike the other settings, this one is
                // not locked while the server is started.
                if (value != 0 && value < AsyncSocketClient.RECEIVE_BUFFER_SIZE)
                {
                    string message = string.Format("指定できる範囲は0、または{0}から{1}の範囲です。", AsyncSocketClient.RECEIVE_BUFFER_SIZE, int.MaxValue);
                    throw new ArgumentOutOfRangeException("MaxReceiveBytes", value, message);
                }

                _defaultMaxReceiveBytes = value;
            }
        }

        #endregion

        [Browsable(false)]
        public bool IsStarted
        {
            get { return _isStarted; }
        }

        [Browsable(false)]
        public int ConnectingClientCount
        {
            get
            {
                // With no listener running, the count is 0.
                if (_isStarted)
                    return _listener.SocketCount;

                else
                    return 0;
            }
        }

        [Browsable(false)]
        public Exception ListenError
        {
            get { return _listenError; }
        }


        public void Start()
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "SocketServerComponent.Start()");

            if (_isStarted)
            {
                APLog.Print("TRACE", APLog.LogLevel.Debug, "SocketServerComponent.Start() - SocketServerComponent is started.");
            }
            else
            {
                try
                {
                    //発生エラーをクリア
                    _listenError = null;             
                    //IPアドレスとPortを指定してリスナを作成
                    TcpListener tcpls = new TcpListener(this.ListenIPAddress, _listenport);

                    //実際に待機するIPアドレスとポート番号を保持
                    _listenIPAddress = ((IPEndPoint)tcpls.LocalEndpoint).Address;
                    _listenport = ((IPEndPoint)tcpls.LocalEndpoint).Port;
                    
                    //非同期リスナの作成
                    _listener = new AsyncTcpListener(this, tcpls);

                    //接続受付完了イベントの登録
                    _listener.CompleteAccept += new EventHandler<CompleteAcceptEventArgs>(Listener_CompleteAccept);

                    //リスナの起動
                    lock (_listener)
                    {
                        // Locked on the same object that Listener_CompleteAccept locks when
                        // tearing down, so _isStarted is set true before a failure report can
                        // reset it.
                        _listener.Start();
                        _isStarted = true;
                    }
                }
                catch
                {
                    // Disposes a listener created before the failure and rethrows; _isStarted
                    // stays false.
                    if (_listener != null)
                        _listener.Dispose();
                    _listener = null;
                    throw;
                }
            }
        }

        #endregion

        #region ソケットサーバーの定常動作終了フローの動作

        public void Stop()
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "SocketServerComponent.Stop()");

            if (_isStarted)
            {
                // Disposing the listener stops accepting and disposes every connected client.
                _listener.Dispose();
                _listener = null;
                _isStarted = false;
            }
        }

        #endregion

        #region イベントハンドラー

        /// <summary>
        /// クライアントの接続受付完了時に、CompleteAcceptイベントを発生させます。
        /// 接続受付でエラーが発生した場合は、リスナを停止します。
        /// </summary>
        private void Listener_CompleteAccept(object sender, CompleteAcceptEventArgs e)
        {
            // Copied on every report, so ListenError is null after a successful accept and holds
            // the stored cause after a failure.
            _listenError = _listener.ListenError;

            // A null client means the accept failed. A client with no subscriber also reaches the
            // else branch, so it stops the server as well.
            if (e.SocketClient != null && CompleteAccept != null)
            {
                APLog.Print("TRACE", APLog.LogLevel.Debug, "SocketServerComponent.Listener_CompleteAccept() - Raise CompleteAccept event.");

                CompleteAccept(this, e);
            }
            else
            {
                lock (_listener)
                {
                    APLog.Print("TRACE", APLog.LogLevel.Debug, "SocketServerComponent.Listener_CompleteAccept() - Stop listener.");

                    // The listener's Dispose stops it and disposes every connected client.
                    _listener.Dispose();
                    _listener = null;
                    _isStarted = false;
                }
            }
        }

        /// <summary>
        /// Raised by the base Dispose, so disposing the component directly or through its container
        /// stops the server.
        /// </summary>
        private void SocketServerComponent_Disposed(object sender, EventArgs e)
        {
            this.Stop();
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion
    }
}
