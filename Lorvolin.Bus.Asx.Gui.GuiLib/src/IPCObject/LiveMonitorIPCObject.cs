/*
 * Instances derive from MarshalByRefObject, so another AppDomain reaches them by reference through
 * a proxy rather than by a copy. The nested LiveMonitorIPEventArg is an EventArgs carrying three
 * integers: a monitor screen type, a request type and an extra screen-state value.
 */
using System;

namespace Lorvolin.Bus.Asx.Gui.GuiLib.IPCObject
{
    /// <summary>
    /// リモートオブジェクトはAppDomainに存在する
    /// 生成したインスタンスはAppDomain自体がインスタンスポイントを持つ
    /// MarshalByRefObjectを継承し、AppDomain越しの呼び出しを実現する。
    /// </summary>
    public class LiveMonitorIPCObject : MarshalByRefObject
    {
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public LiveMonitorIPCObject()
        {
        }

        /// <summary>
        /// Each of the three backing fields starts at 0, and the properties read and write them
        /// directly with no range checks.
        /// </summary>
        public class LiveMonitorIPEventArg : EventArgs
        {
            /// <summary>
            /// 監視ビュワー画面種別
            /// </summary>
            private int _monitorType = 0;
            /// <summary>
            /// 要求処理種別
            /// </summary>
            private int _eventType = 0;
            /// <summary>
            /// 情報拡張（画面状態）
            /// </summary>
            private int _eventParam = 0;

            /// <summary>
            /// 監視ビュワー画面種別
            /// </summary>
            public int monitorType
            {
                get { return this._monitorType; }
                set { this._monitorType = value; }
            }

            /// <summary>
            /// 要求処理種別
            /// </summary>
            public int eventType
            {
                get { return this._eventType; }
                set { this._eventType = value; }
            }
            /// <summary>
            /// 情報拡張（画面状態）
            /// </summary>
            public int eventParam
            {
                get { return this._eventParam; }
                set { this._eventParam = value; }
            }

            /// <summary>
            /// The constructor sets nothing, so a sender fills the properties after construction.
            /// </summary>
            public LiveMonitorIPEventArg()
            {
            }
        }
    }
}
