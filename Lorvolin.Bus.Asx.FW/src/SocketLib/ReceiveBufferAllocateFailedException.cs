/*
 * Exception for a receive buffer that could not be enlarged. Alongside the usual message and inner
 * exception, it carries the requested size in AllocateSize and writes that size into serialized
 * data.
 */
using System;

namespace Lorvolin.Bus.Asx.FW.SocketLib
{
    /// <summary>
    /// サーバー間接続用Socket通信で受信バッファの領域を拡張する際に、
    /// メモリ不足等でメモリの領域が確保できなかったときに発生する例外です。
    /// </summary>
    [Serializable()]
    public class ReceiveBufferAllocateFailedException : Exception, System.Runtime.Serialization.ISerializable
    {
        // メンバ変数を定義します。
        private int _allocateSize = 0;

        // 引数なしのコンストラクタ
        public ReceiveBufferAllocateFailedException()
            : base()
        { }

        // エラー メッセージだけを指定するコンストラクタ
        public ReceiveBufferAllocateFailedException(string message)
            : base(message)
        { }

        // エラー メッセージと共に、内部例外を指定するコンストラクタ
        public ReceiveBufferAllocateFailedException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Only this constructor sets the size; the others leave AllocateSize at 0.
        /// </summary>
        public ReceiveBufferAllocateFailedException(int allocateSize, string message, Exception innerException)
            : base(message, innerException)
        {
            this._allocateSize = allocateSize;
        }

        // シリアライズのコンストラクタ
        protected ReceiveBufferAllocateFailedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {  }

        // メンバ変数を返すプロパティを定義します。
        public int AllocateSize
        {
            get { return this._allocateSize; }
        }

        /// <summary>
        /// パラメータ情報を指定し、この例外のオブジェクトデータを設定します。
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand,
            SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // With a null info nothing is written, not even the base exception data.
            if (info != null)
            {
                // シリアライズ要求の追加情報を保存
                info.AddValue("AllocateSize", this._allocateSize);

                // ベースクラスのメソッド
                base.GetObjectData(info, context);
            }
        }
    }
}
