/*
 * Runs a receive loop for one accepted TCP connection on a BackgroundWorker: each cycle blocks for
 * data, collects it into a single array and then, on the completion thread, raises CompleteReceive
 * and starts the next cycle. The loop ends when the peer disconnects, when Close is called, when
 * the parent listener is closing or when a receive fails. At that point SocketClosed reports
 * either a plain close or the captured exception. StartAsyncReceive must be called after
 * construction to begin, and _isOpen is the flag that every step checks to decide whether to
 * continue.
 */
namespace Lorvolin.Bus.Asx.FW.SocketLib
{
    using System;
    using System.Net.Sockets;
    using System.ComponentModel;
    using Lorvolin.Bus.Asx.FW.APLogLib;

    /// <summary>
    /// 非同期通信を行うSocketクラスです。
    /// </summary>
    public class AsyncSocketClient : IDisposable
    {
        /// <summary>
        /// This is the size of the first blocking read in each cycle and also the smallest nonzero
        /// value that MaxReceiveBytes accepts.
        /// </summary>
        internal static int RECEIVE_BUFFER_SIZE = 1024;

        /// <summary>
        /// This is the listener that created this client; it supplies the server defaults and the
        /// IsClosing flag that is checked after each read.
        /// </summary>
        private AsyncTcpListener _parentListener;
        /// <summary>
        /// The worker runs one receive per cycle, and RunWorkerCompleted restarts it, so together
        /// they form the receive loop.
        /// </summary>
        private BackgroundWorker _receiveWorker;
        /// <summary>
        /// Each cycle replaces this with a new array under _receiveDataLock rather than appending
        /// to it.
        /// </summary>
        private byte[] _receiveData;
        private object _tag;

        /// <summary>
        /// Raised after each nonempty receive and before the next receive starts, so handlers can
        /// read ReceiveData for that message.
        /// </summary>
        public event EventHandler CompleteReceive;

        internal event EventHandler SocketClosing;

        /// <summary>
        /// Carries a null error when the connection closes normally, or the captured exception with
        /// Cancelled set to true when a receive fails.
        /// </summary>
        public event AsyncCompletedEventHandler SocketClosed;

        /// <summary>
        /// Receiving does not begin here; StartAsyncReceive must be called first.
        /// </summary>
        internal AsyncSocketClient(AsyncTcpListener parentListener, TcpClient client)
        {
            _receiveWorker = new BackgroundWorker();
            _receiveWorker.WorkerReportsProgress = true;
            _receiveWorker.WorkerSupportsCancellation = true;
            _receiveWorker.DoWork +=
                new DoWorkEventHandler(receiveWorker_DoWork);
            _receiveWorker.RunWorkerCompleted +=
                new RunWorkerCompletedEventHandler(receiveWorker_RunWorkerCompleted);

            _parentListener = parentListener;
            _client = client;
            // The server default is copied once, so later changes to it do not affect this client.
            _maxReceiveBytes = _parentListener.Server.DefaultMaxReceiveBytes;
            // The remote address is stored as a string while the socket is still connected.
            _clientIpAddress = ((System.Net.IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
        }

        #region IDisposable メンバ

        /// <summary>
        /// Close runs only when the connection is still open, and the worker is disposed in either
        /// case.
        /// </summary>
        public void Dispose()
        {
            if (_isOpen)
            {
                Close();
                _isOpen = false;
            }

            _receiveWorker.Dispose();
        }

        #endregion

        public override string ToString()
        {
            // Appends the hash code to the type name so that instances can be told apart in logs.
            return base.ToString() + "_" + base.GetHashCode().ToString();
        }

        /// <summary>
        /// 受信バイト数の上限値を取得または設定します。
        /// </summary>
        public int MaxReceiveBytes
        {
            get
            {
                return _maxReceiveBytes;
            }
            set
            {
                // This uses the same lock as the DoWork assembly step, so the limit cannot change
                // while a message is being collected.
                lock (_receiveDataLock)
                {
                    // Zero means no limit; for example, 512 throws, while 0 or 1024 is accepted.
                    if (value != 0 && value < RECEIVE_BUFFER_SIZE)
                    {
                        String errMsg =
                                    String.Format(
                                    "指定できる範囲は0、または{0}から{1}の範囲です。",
                                    RECEIVE_BUFFER_SIZE,
                                    Int32.MaxValue);
                        throw
                            new ArgumentOutOfRangeException(
                                            "MaxReceiveBytes",
                                            value,
                                            errMsg);
                    }
                    _maxReceiveBytes = value;
                }
            }
        }

        #region 変数定義
        private int _maxReceiveBytes = 0;

        /// <summary>
        /// The scratch buffer is reused by each cycle's first read, and its bytes are copied out,
        /// so ReceiveData does not change when later reads overwrite it.
        /// </summary>
        private byte[] _receiveBuffer = new byte[RECEIVE_BUFFER_SIZE];

        #endregion

        /// <summary>
        /// 受信したデータを取得します。
        /// </summary>
        public byte[] ReceiveData
        {
            get
            {
                lock (_receiveDataLock)
                {
                    return _receiveData;
                }
            }
        }

        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        private TcpClient _client = null;

        public SocketServerComponent Server
        {
            get
            {
                return _parentListener.Server;
            }
        }

        /// <summary>
        /// 接続元クライアントのIPアドレスを返します。
        /// </summary>
        public string ClientIpAddress
        {
            get
            {
                return _clientIpAddress;
            }
        }
        
        /// <summary>
        /// 対象のインスタンスが通信可能な状態にあるかどうかを返します。
        /// </summary>
        public Boolean IsOpen
        {
            get
            {
                return _isOpen;
            }
        }

        private Boolean _isOpen = false;

        private object _receiveDataLock = new object();


        /// <summary>
        /// Clears _isOpen, raises SocketClosing and, if a receive is running, requests cancellation
        /// and closes the TcpClient so that the blocked Read returns.
        /// </summary>
        public void Close()
        {
            _isOpen = false;
            SocketClosing(this, new EventArgs());

            if (_receiveWorker.IsBusy)
            {
                _receiveWorker.CancelAsync();

                // ブロック中の受信を解除するため、TcpClientを手動で閉じる
                _client.Close();
            }
        }

        #region 内部子プロパティ
        private Exception _asyncException = null;
        private string _clientIpAddress = null;
        #endregion

        /// <summary>
        /// Sets _isOpen before starting the worker, because DoWork returns at once when the flag is
        /// false.
        /// </summary>
        internal void StartAsyncReceive()
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncSocketClient.StartAsyncReceive()");
            _isOpen = true;
            _receiveWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Collects one message per run; RunWorkerCompleted decides from _isOpen and
        /// _asyncException whether to raise CompleteReceive and loop or to raise SocketClosed.
        /// </summary>
        private void receiveWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncSocketClient.receiveWorker_DoWork()");

            if (!_isOpen)
            {
                return;
            }

            NetworkStream stream = _client.GetStream();

            int receiveBytes = 0;

            try
            {
                // Blocks until at least one byte arrives, until the peer closes (which returns 0)
                // or until Close shuts the client and the call throws.
                receiveBytes = stream.Read(_receiveBuffer, 0, RECEIVE_BUFFER_SIZE);
            }
            catch (Exception ex)
            {
                // バックグラウンドスレッドでの例外はアプリケーションの正常終了を妨げるため、
                // 一度キャッチしてメインスレッドへ再スローする

                // ただし、ワーカースレッドからの要求によってスレッドの停止が試みられたときは、
                // 例外処理せずにスレッドを終了させる。
                // ここでスレッドの停止要求をチェックするのは、メインスレッドの停止要求を
                // 出す際にはスレッドがブロックされているはずであるため。
                if (!_receiveWorker.CancellationPending)
                {
                    _asyncException = ex;
                }

                // When Close caused the exception, _isOpen is already false and nothing is stored,
                // so completion reports a normal close.
                return;
            }

            // サーバーが閉じる場合はデータを読み込まず、この子スレッドも終了
            if (_parentListener.IsClosing)
            {
                // Nothing that was read is kept, and clearing _isOpen makes the completion handler
                // raise SocketClosed instead of looping.
                _isOpen = false;
                _client.Close();
                return;
            }

            // Close may have run while Read was returning data; in that case the data is dropped.
            if (!_isOpen)
            {
                return;
            }


            if (receiveBytes > 0)
            {
                try
                {
                    lock (_receiveDataLock)
                    {
                        byte[] receiveBeforeData;
                        int available;
                        try
                        {
                            receiveBeforeData = new Byte[receiveBytes];
                        }
                        catch (Exception resizeArrayException)
                        {
                            throw new ReceiveBufferAllocateFailedException(
                                receiveBytes,
                                "受信データ格納領域の確保に失敗しました。",
                                resizeArrayException);
                        }

                        Array.Copy(_receiveBuffer, receiveBeforeData, receiveBytes);

                        //利用可能バイト数
                        available = _client.Available;
                        // This keeps the total within the limit; for example, with a limit of
                        // 2048, a first read of 1024 and 3000 bytes available, available becomes
                        // 1024.
                        if (_maxReceiveBytes != 0 &&
                            (receiveBytes + available) > _maxReceiveBytes)
                        {
                            available = _maxReceiveBytes - receiveBytes;
                        }

                        while (available > 0)
                        {
                            try
                            {
                                // The array is grown to hold the next chunk, and an allocation
                                // failure is wrapped together with the size that was requested.
                                Array.Resize(ref receiveBeforeData, receiveBytes + available);
                            }
                            catch (Exception resizeArrayException)
                            {
                                throw new ReceiveBufferAllocateFailedException(
                                    receiveBytes + available,
                                    "受信データ格納領域の確保に失敗しました。",
                                    resizeArrayException);
                            }

                            // The read may return fewer bytes than were requested, so the count is
                            // advanced by readBytes and Available is read again; the loop ends
                            // when the limit leaves 0 bytes or when nothing more is waiting.
                            int readBytes = stream.Read(receiveBeforeData, receiveBytes, available);
                            if (readBytes <= 0)
                            {
                                break;
                            }

                            receiveBytes += readBytes;
                            available = _client.Available;
                            if (_maxReceiveBytes != 0 &&
                                (receiveBytes + available) > _maxReceiveBytes)
                            {
                                available = _maxReceiveBytes - receiveBytes;
                            }
                        }

                        // This trims the array when a short or failed read left unused space at
                        // its end.
                        if (receiveBeforeData.Length != receiveBytes)
                        {
                            Array.Resize(ref receiveBeforeData, receiveBytes);
                        }

                        _receiveData = receiveBeforeData;
                    }
                }
                catch (Exception ex)
                {
                    // The connection is closed before the exception is stored, so completion takes
                    // the error path with _isOpen false.
                    if (IsOpen)
                    {
                        Close();
                    }

                    // メインスレッドへ再スローするために保存する
                    _asyncException = ex;
                }
            }
            else
            {
                // データが受信できていない場合クライアント側で切断された場合のみデータが空になるのでそのまま切断
                _isOpen = false;
                // A zero-byte read means the peer closed the connection, so it is handled as a
                // normal close without any data.
                SocketClosing(this, new EventArgs());
                _client.Close();
            }
        }

        private void receiveWorker_RunWorkerCompleted(
            object sender, RunWorkerCompletedEventArgs e)
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug, "AsyncSocketClient.receiveWorker_RunWorkerCompleted()");

            // This catches exceptions thrown outside DoWork's own catch blocks, such as from
            // GetStream, so that they are reported the same way.
            if (_asyncException == null && e.Error != null)
            {
                _asyncException = e.Error;
            }

            if (_asyncException == null)
            {
                // The connection is still open, so this cycle received data and the loop continues
                // by starting the worker again.
                if (_isOpen)
                {
                    if (CompleteReceive != null)
                    {
                        CompleteReceive(this, new EventArgs());
                    }

                    // 再度自分自身でデータ受信に回る
                    _receiveWorker.RunWorkerAsync();
                }
                else
                {
                    if (SocketClosed != null)
                    {
                        SocketClosed(this, new AsyncCompletedEventArgs(null, false, null));
                    }
                }
            }
            else
            {
                // 子スレッドから返ってきた例外を、メインスレッドで
                // ハンドルしてもらうように通知する。

                String msg =
                    String.Format(
                        "AsyncSocketClient.receiveWorker_RunWorkerCompleted() - Catch a {0} ({1}) in DoWork event handler.",
                        _asyncException.GetType().Name,
                        _asyncException.Message);
                APLog.Print("TRACE", APLog.LogLevel.Debug, msg);

                // Closing here ends the connection before SocketClosed hands the exception to the
                // handlers.
                Close();
                if (SocketClosed != null)
                {
                    // メインスレッドへ例外を再スローさせるため、
                    // 例外のオブジェクトをAsyncCompletedEventArgsオブジェクトに格納して
                    // クライアントへ通知する
                    SocketClosed(this, new AsyncCompletedEventArgs(_asyncException, true, null));
                }
            }
        }
    }
}
