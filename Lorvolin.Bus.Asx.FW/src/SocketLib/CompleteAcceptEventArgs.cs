using System;

namespace Lorvolin.Bus.Asx.FW.SocketLib
{
    /// <summary>
    /// 接続受付完了イベントのデータです。
    /// </summary>
    /// <remarks>A null SocketClient tells that the listener stopped accepting.</remarks>
    public class CompleteAcceptEventArgs : EventArgs
    {
        private AsyncSocketClient _socketClient;

        public CompleteAcceptEventArgs(AsyncSocketClient socketClient)
        {
            _socketClient = socketClient;
        }

        /// <summary>接続したクライアント</summary>
        public AsyncSocketClient SocketClient
        {
            get { return _socketClient; }
        }
    }
}
