/*
 * Accepts TCP clients for one SocketServerComponent using a BackgroundWorker that accepts a single
 * connection per run. Each run starts the TcpListener, retrying once a second while the address is
 * not available, blocks in AcceptTcpClient, wraps the connection in an AsyncSocketClient and
 * stores it in the socket table keyed by its hash code. The completion handler raises
 * CompleteAccept, starts receiving on the client and runs the worker again unless MaxClient is
 * reached, and a client that closes removes itself and restarts an idle worker. Failures are kept
 * in ListenError and reported as CompleteAccept with a null client. The table and the open and
 * closing flags are guarded by _threadLock, and worker restarts by a lock on the worker.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

using Lorvolin.Bus.Asx.FW.APLogLib;

namespace Lorvolin.Bus.Asx.FW.SocketLib
{
    //Design
    //①非同期でクライアントからの接続を受け入れ
    //②DoWorkイベントで1件の接続を受け入れ、RunWorkerCompletedイベントで
    //  次の接続待ちを再開する。
    internal class AsyncTcpListener : IDisposable
    {
        //非公開
        private SocketServerComponent _server;
        /// <summary>
        /// Built by the server with its address and port; started at the top of each worker run,
        /// and stopped by Stop or when the client limit is reached.
        /// </summary>
        private TcpListener _listener;
        private BackgroundWorker _listenWorker; 

        /// <summary>
        /// Invoked without a null check, so a handler must be attached before the first worker run
        /// completes; SocketServerComponent subscribes before it calls Start.
        /// </summary>
        internal event EventHandler<CompleteAcceptEventArgs> CompleteAccept;

        //接続中のsocket (ハッシュコードをキーとする)
        private Dictionary<int, AsyncSocketClient> _socketTable = new Dictionary<int, AsyncSocketClient>();
        
        //Flag
        private bool _isClosing = false;
        /// <summary>
        /// Set by Start and cleared by Stop; a worker run that finds it false returns at once with
        /// no result.
        /// </summary>
        private bool _isOpen = false;

        //Error
        private Exception _listenError = null;

        //スレッド同期用
        private object _threadLock = new object();

        #region 初期化

        internal AsyncTcpListener(SocketServerComponent server, TcpListener listener)
        {
            //Non-Block通信のためにBackgroundWorkerコンポーネントを使用する。
            this._listenWorker = new BackgroundWorker();
            this._listenWorker.WorkerReportsProgress = true;
            // Required for the CancelAsync call in Stop, which otherwise throws
            // InvalidOperationException.
            this._listenWorker.WorkerSupportsCancellation = true;
            this._listenWorker.DoWork += new DoWorkEventHandler(listenWorker_DoWork);
            this._listenWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(listenWorker_RunWorkerCompleted);

            this._server = server;
            this._listener = listener;
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
            // Stop disposes every connected client and stops the listener, so all connections are
            // closed before the worker is disposed.
            if (this._isOpen) this.Stop();
            
            //BackgroundWorker
            this._listenWorker.Dispose();
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// クライアント接続待機での発生した最新のエラーを取得します。
        /// </summary>
        public Exception ListenError
        {
            // Written only by the worker and completion handlers and never reset here; the server
            // builds a new listener for each Start.
            get { return _listenError; }
        }

        /// <summary>
        /// ソケット通信の待ちをするサーバ毎にAsyncTcpListenerコンポーネントはインスタンスを作成する。
        /// </summary>
        internal SocketServerComponent Server
        {
            get { return _server; }
        }
        /// <summary>
        /// 接続中のsocket (ハッシュコードをキーとする)
        /// </summary>
        internal Dictionary<int, AsyncSocketClient> SocketTable
        {
            get { return _socketTable; }
        }
        /// <summary>
        /// 接続中のsocket個数
        /// </summary>
        internal int SocketCount
        {
            get
            {
                int count = 0;
                // Locked so that the count does not race an add in the worker or a removal in
                // SocketClient_Closing.
                lock (_threadLock)
                {
                    count = _socketTable.Count;
                }
                return count;
            }
        }
        /// <summary>
        /// Listenerの停止処理中かどうか
        /// </summary>
        internal bool IsClosing
        {
            get { return _isClosing; }
        }

        internal int MaxClient
        {
            get { return _server.MaxClient; }
        }
        #endregion

        #region メソッド

        internal void Start()
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncTcpListener.Start()");

            // DoWork begins by taking this same lock, so the new run cannot test _isOpen before it
            // is set true below; a second Start while open only logs.
            lock (_threadLock)
            {
                if (this._isOpen == false)
                {
                    //WorkerThread
                    this._listenWorker.RunWorkerAsync();

                    //開局状態にする
                    this._isOpen = true;
                }
                else
                {
                    APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncTcpListener.Start() - Listener was already started.");
                }
            }
        }

        /// <summary>
        /// Listenerの停止用
        /// </summary>
        internal void Stop()
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncTcpListener.Stop()");

            if (this._isOpen)
            {
                lock (_threadLock)
                {
                    // While this is true, SocketClient_Closing leaves the table alone, so a
                    // closing event raised during the loop below does not remove entries from the
                    // dictionary being enumerated.
                    this._isClosing = true;
                    try
                    {
                        //Socket通信をすべて閉局
                        foreach (var socket in _socketTable.Values)
                            socket.Dispose();
                    }
                    catch
                    {
                        // The rethrow still lets the finally block clear the table, cancel the
                        // worker and stop the listener.
                        throw;
                    }
                    finally
                    {
                        //TABLEクリア
                        _socketTable.Clear();
                        //Socket通信の停止
                        _listenWorker.CancelAsync();
                        //Socket通信を停止
                        _listener.Stop();
                        //終了状態にする
                        _isOpen = false;
                        //閉局状態の無効
                        _isClosing = false;
                    }
                }
            }
            else
            {
                APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncTcpListener.Stop() - Listener was already stopped.");
            }
        }

        #endregion

        #region SocketClientイベント発生でのイベントハンドラー

        private void SocketClient_Closing(object sender, EventArgs e)
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncTcpListener.SocketClient_Closing()");

            if (!_isClosing) //通常はまだListenは停止していない。
            { 
                // Clients are keyed by their hash code when DoWork adds them, so the same value
                // removes them.
                lock (_threadLock) { _socketTable.Remove(sender.GetHashCode()); }
                ((AsyncSocketClient)sender).Dispose();
                // Shares the worker lock with the completion handler so that only one path calls
                // RunWorkerAsync, which throws if the worker is busy. This restart also resumes
                // accepting after the client limit stopped the listener: with MaxClient 2 and two
                // clients, one closing leaves a count of 1, and the new run starts the listener
                // again.
                lock (_listenWorker)
                {
                    if (!_listenWorker.IsBusy)
                    {
                        APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncTcpListener.SocketClient_Closing() - Listener restart.");
                        _listenWorker.RunWorkerAsync();
                    }
                }
            }
        }

        #endregion

        #region パブリックリスナー用バックグラウンドワーカーイベントハンドラー

        private void listenWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncTcpListener.listenWorker_DoWork()");

            lock (_threadLock)
            {
                //ワーカーの起動判定。
                //Listenerが停止済み、または停止中なら何もしない
                if (_isOpen == false || _isClosing == true) { return; }
            }

            //Listen開始済みかどうか
            bool started = false;
            while (!started && !e.Cancel) //動作中
            {
                try
                {
                    // Setting e.Cancel makes RunWorkerCompleted see Cancelled and return without
                    // starting another run.
                    if (_listenWorker.CancellationPending)
                    {
                        //キャンセルされた時
                        e.Cancel = true;
                        return;
                    }
                    _listener.Start();
                    started = true;
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    //(10049,到達不能)に該当するエラー
                    if (ex.NativeErrorCode == 10049 && ex.SocketErrorCode == SocketError.AddressNotAvailable)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    else
                    {
                        //ポートを開けないならエラーとする。
                        Stop();
                        // Stop does not set e.Cancel, so the completion handler finds this stored
                        // error and reports it through CompleteAccept with a null client.
                        _listenError = ex;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Stop();
                    _listenError = ex;
                    return;
                }
            }
            try //接続待ちWait
            {
                // Blocks until a client connects; stopping the listener makes this call throw,
                // which the catch below handles.
                TcpClient acceptSocket = _listener.AcceptTcpClient();
                AsyncSocketClient socketClient;

                lock (_threadLock)
                {
                    int i;
                    // Up to 10 wrappers are tried because Add throws when another client already
                    // holds the same hash code key; each rejected wrapper is disposed and a new
                    // one is built.
                    for (i = 0; i < 10; i++)
                    {
                        socketClient = new AsyncSocketClient(this, acceptSocket);
                        //Client側でDisposeを行うと呼び出される
                        socketClient.SocketClosing += new EventHandler(SocketClient_Closing);
                        try
                        {
                            SocketTable.Add(socketClient.GetHashCode(), socketClient);
                        }
                        catch (Exception ex)
                        {
                            APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncTcpListener.listenWorker_DoWork() Exception in Dictionary.Add (" + ex.Message + ") /GetHashCode=" + socketClient.GetHashCode() + " /SocketTable.Count=" + SocketTable.Count.ToString());
                            socketClient.Dispose();
                            continue;
                        }
                        //WorkerコンポーネントのRunWorkerCompletedイベントの第2引数Eに返す情報
                        e.Result = socketClient;
                        break;
                    }
                    // i reaches 10 only when every attempt failed, since a successful add breaks
                    // out earlier; e.Result then stays null, and the completion handler just
                    // starts the next run.
                    if (i == 10)
                    { 
                        APLog.Print("Lorvolin.Bus.Asx.FW.SocketLib.AsyncTcpListener.listenWorker_DoWork", APLog.LogLevel.Error, "SocketTable.Add Error"); 
                    }
                }
            }
            catch (Exception ex)
            {
                lock (_threadLock)
                {
                    // Stop, whether called here or from another thread, clears _isOpen before
                    // releasing this lock, so the exception that stopping the listener causes in
                    // AcceptTcpClient is ignored and no error is stored. Only a failure while
                    // still open stops the listener and is reported. Stop can be called while this
                    // lock is held because C# locks are re-entrant.
                    if (_isOpen && !_isClosing) //ソケットがopen状態で、停止中でない時の例外
                    {
                        //Listenに停止信号を送る。
                        Stop();
                        //エラー保存
                        _listenError = ex;
                    }
                    else
                    {
                        //停止処理に伴う例外なので無視する
                        return;
                    }
                }
            }
        }

        private void listenWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncTcpListener.listenWorker_RunWorkerCompleted()");

            //キャンセルされた時は何もしない
            if (e.Cancelled == true)
            {
                return;
            }
            lock (_listenWorker)
            {
                //エラーの発生
                if (_listenError == null)
                {
                    try
                    {
                        //ソケットがopen状態で、停止中でない時
                        if (_isOpen && !_isClosing)
                        {
                            //新規ソケットが取得できていたら
                            if (e.Result != null)
                            {
                                AsyncSocketClient socketClient = (AsyncSocketClient)e.Result;

                                //CompleteAccept呼出し。
                                this.CompleteAccept(this, new CompleteAcceptEventArgs(socketClient));
                                //BeginReceiveの呼出し
                                socketClient.StartAsyncReceive();

                                if (this.MaxClient != 0)
                                {
                                    int count = 0;
                                    lock (_threadLock)
                                    {
                                        count = SocketTable.Count;
                                    }
                                    // For example, with MaxClient 3 the third client makes the
                                    // count 3, so the listener stops and no new run starts until a
                                    // client closes.
                                    if (count >= this.MaxClient)
                                    {
                                        //接続数の上限に達したので接続待ちを停止
                                        _listener.Stop();
                                        return;
                                    }
                                }
                            }

                            //次の接続待ちを開始
                            if (!_listenWorker.IsBusy)
                            {
                                _listenWorker.RunWorkerAsync();
                            }
                            else
                            {
                                APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncTcpListener.listenWorker_RunWorkerCompleted() - listenWorker was started.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from a CompleteAccept handler or from StartAsyncReceive is
                        // stored and reported as a null-client CompleteAccept, which makes the
                        // server dispose this listener.
                        string trCode4Log3 = string.Format("AsyncTcpListener.listenWorker_RunWorkerCompleted() - Catch a {0} ({1}) in this method..", ex.GetType().Name, ex.Message);
                        APLog.Print("TRACE", APLog.LogLevel.Debug, trCode4Log3);
                        _listenError = ex;
                        this.CompleteAccept(this, new CompleteAcceptEventArgs(null));
                    }
                }
                else
                {
                    // An error stored by DoWork arrives here, and the null client tells the server
                    // to stop.
                    string trCode4Log1 = string.Format("AsyncTcpListener.listenWorker_RunWorkerCompleted() - Catch a {0} ({1}) in DoWork event handler.", _listenError.GetType().Name, _listenError.Message);
                    APLog.Print("TRACE", APLog.LogLevel.Debug, trCode4Log1);
                    //CompleteAcceptでエラーを通知する
                    this.CompleteAccept(this, new CompleteAcceptEventArgs(null));
                }
            }
        }


        #endregion

    }
}
