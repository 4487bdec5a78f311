using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Lorvolin.FaceMatching.AlarmPlugin.Properties;

namespace Lorvolin.FaceMatching.AlarmPlugin.Utilitys
{
    /// <summary>
    /// SSL証明書エラーの種類
    /// [Note]SslPolicyErrorsと値をマッチさせています。
    /// </summary>
    public enum SslPolicyErrorsJsonCustom
    {
        /// <summary>
        /// エラーなし
        /// </summary>
        None = 0,

        /// <summary>
        /// 不正な証明書
        /// </summary>
        CertificateErrors = 1,

        /// <summary>
        /// 有効期限切れor有効期限前
        /// </summary>
        ExpiredDate = 2,

        /// <summary>
        /// 条件不一致
        /// </summary>
        NameMismatch = 4,

        /// <summary>
        /// 対象外IPアドレス種別（DNS名）
        /// </summary>
        ExclusionIpAddressType = 8,

        /// <summary>
        /// HttpSの検証に接続せずリターンしている。
        /// </summary>
        /// <remarks>SslPolicyErrorsにはない追加の独自エラー</remarks>
        HttpsConnectionRefused = 16,
    }
}
