using System.Xml.Serialization;

namespace Lorvolin.FaceMatching.AlarmPlugin.Utilitys
{
    /// <summary>
    /// マルチFMユニット向け サーバー情報
    /// </summary>
    public class MoreFmUnitInfo
    {
        /// <summary>
        /// API通信の暗号要否
        /// </summary>
        public bool NeedEncrypt { get; set; }

        /// <summary>
        /// 動作モード
        /// </summary>
        public string OperationMode { get; set; }

        /// <summary>
        /// サーバーAPIのバージョン
        /// </summary>
        public string ServerVersion { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        public MoreFmUnitInfo()
        {
            // Strings start empty rather than null, so an instance that is never filled has no
            // null properties.
            NeedEncrypt = false;
            OperationMode = string.Empty;
            ServerVersion = string.Empty;
        }
    }
}
