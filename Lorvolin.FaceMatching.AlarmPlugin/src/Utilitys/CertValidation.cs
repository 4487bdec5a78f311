/*
 * Decides, for each HTTPS server certificate checked through ServicePointManager in the process,
 * whether the connection may go ahead, using a bit mask read from settings. The single instance's
 * constructor limits the process to TLS 1.1/1.2 and installs ValidateServerCertificate as the
 * global callback, so the callback is only in place once the instance exists. getSslPolicy builds
 * the mask, UpdateSslPlocyMode refreshes it, and the callback reads it on every call. On rejection
 * the callback records which rule failed in customSslPolicyError, which callers can read.
 */
using System;
using System.Net;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;


namespace Lorvolin.FaceMatching.AlarmPlugin.Utilitys
{
    /// <summary>
    /// サーバー証明書の検証を行うクラス
    /// </summary>
    class CertValidation
    {
        /// <summary>
        /// インスタンス
        /// </summary>
        private static CertValidation instance = new CertValidation();

        /// <summary>
        /// インスタンス取得
        /// </summary>
        public static CertValidation Instanse
        {
            // Reading this property guarantees the static initializer has run, so the global
            // callback and protocol settings are in place.
            get { return instance; }
        }

        /// <summary>
        /// サーバー証明書検証結果
        /// </summary>
        public int customSslPolicyError { get; set; }

        /// <summary>
        /// サーバー証明書検証結果値設定
        /// </summary>
        public enum SslPolicyErrorsJsonCustom : int
        {
            /// <summary>
            /// 無し
            /// </summary>
            None = 0,
            /// <summary>
            /// 証明書エラー
            /// </summary>
            CertificateErrors = 1,
            /// <summary>
            /// 有効期限切れ
            /// </summary>
            ExpiredDate = 2,
            /// <summary>
            /// 証明書名不一致
            /// </summary>
            NameMismatch = 4,
            /// <summary>
            /// IPアドレス形式を対象外とする
            /// </summary>
            ExclusionIpAddressType = 8,
            /// <summary>
            /// HTTPSの通信を拒否する
            /// </summary>
            HttpsConnectionRefused = 16
        }

        /// <summary>
        /// サーバー証明書検証のコールバック動作指示
        /// </summary>
        private int SslPlocyMode;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private CertValidation()
        {
            // カスタム証明書検証結果初期化
            customSslPolicyError = (int)SslPolicyErrorsJsonCustom.None;
            // サーバー証明書検証のコールバック動作指示取得
            SslPlocyMode = getSslPolicy();
            // セキュリティ プロトコルの指定
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12; // TLS1.1/1.2を使用
            // サービスポイントのSSL証明書の検証時に設定するコールバック処理
            // SSL(HTTPS)通信でサーバー証明書の検証を行うと、コールバック関数が呼ばれる
            System.Net.ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
        }

        /// <summary>
        /// サーバー証明書の検証を行うコールバック
        /// </summary>
        public bool ValidateServerCertificate(
             object sender,
             X509Certificate certificate,
             X509Chain chain,
             SslPolicyErrors sslPolicyErrors)
        {
            // Starts as accepted, and each later check runs only while bRet is still true, so the
            // first rule that fails decides the code left in customSslPolicyError.
            bool bRet = true;

            // With a mask of 0 (setting off) this block is skipped and every certificate is
            // accepted, whatever sslPolicyErrors reports.
            if ((SslPlocyMode & (int)SslPolicyErrorsJsonCustom.CertificateErrors) == (int)SslPolicyErrorsJsonCustom.CertificateErrors)
            {
                // サーバー証明書の検証中にエラーが発生した場合の処理
                // 有効性が確認できなければ、SSL通信を終了する
                // [証明書チェーン検証エラー]
                if (bRet && ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors))
                {
                    // 証明書チェーンリストがNGで有効期限外（他エラーなし）場合は、SslPlocyModeにより制御
                    if (chain.ChainElements.Count > 0)
                    {
                        // 強化版（有効期限外：あり他エラー：なし）
                        bool bExpiredDate = false;  // 有効期限外判定
                        // Each chain status counts either as NotTimeValid or as some other error.
                        // For example, [NotTimeValid] gives expired=true and other=false, while
                        // [NotTimeValid, UntrustedRoot] gives other=true.
                        bool bOtherError = false;   // その他エラー判定
                        for (int i = 0; i < chain.ChainStatus.Length; i++)
                        {
                            CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "Status : " + chain.ChainStatus[i].Status);
                            CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "StatusInformation : " + chain.ChainStatus[i].StatusInformation);
                            // 強化版は、「有効期限外」が対象
                            if (chain.ChainStatus[i].Status == X509ChainStatusFlags.NotTimeValid)
                            {
                                bExpiredDate = true;
                            }
                            else
                            {
                                bOtherError = true;
                            }
                        }
                        // A non-expiry status takes precedence over expiry. If ChainStatus is
                        // empty, both flags stay false and neither branch rejects.
                        if (bOtherError) 
                        {
                            CommonUtil.Log("FaceMatching", CommonUtil.Level.Error, "CertValidation 証明書チェーン検証エラー。");
                            customSslPolicyError = (int)SslPolicyErrorsJsonCustom.CertificateErrors;
                            // エラーを検出
                            bRet = false;
                        }
                        else if ((SslPlocyMode & (int)SslPolicyErrorsJsonCustom.ExpiredDate) == (int)SslPolicyErrorsJsonCustom.ExpiredDate & bExpiredDate)
                        {
                            // 有効期限外場合は、エラーにする
                            CommonUtil.Log("FaceMatching", CommonUtil.Level.Error, "CertValidation 有効期限外です。");
                            // This is reached only when expiry is the sole status and the
                            // ExpiredDate bit is set. With mask 15, an expired but otherwise valid
                            // chain is rejected with code 2.
                            customSslPolicyError = (int)SslPolicyErrorsJsonCustom.ExpiredDate;
                            // エラーを検出
                            bRet = false;
                        }
                    }
                    else
                    {
                        // A chain error reported with no chain elements cannot be inspected, so it
                        // is treated as a general certificate error.
                        CommonUtil.Log("FaceMatching", CommonUtil.Level.Error, "CertValidation 証明書チェーン検証エラー。");
                        customSslPolicyError = (int)SslPolicyErrorsJsonCustom.CertificateErrors;
                        // エラーを検出
                        bRet = false;
                    }
                }

                // [サーバー証明書の取得失敗]
                // サーバー証明書の取得失敗場合はエラーにする
                if (bRet && ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) == SslPolicyErrors.RemoteCertificateNotAvailable))
                {
                    //サーバー証明書の取得に失敗場合はエラーにする
                    CommonUtil.Log("FaceMatching", CommonUtil.Level.Error, "CertValidation 証明書が無効です。");
                    // This check is skipped once an earlier one has rejected, so a chain failure
                    // keeps its own code.
                    customSslPolicyError = (int)SslPolicyErrorsJsonCustom.CertificateErrors;
                    // エラーを検出
                    bRet = false;
                }

                // [証明書名不一致]
                // IPアドレス形式を対象外とする場合、接続先がIPv4アドレスなら証明書名チェックを行わない
                if (bRet && ((SslPlocyMode & (int)SslPolicyErrorsJsonCustom.NameMismatch) == (int)SslPolicyErrorsJsonCustom.NameMismatch))
                {
                    // 証明書名チェック
                    bool bChk = false;
                    // The host comes from the HttpWebRequest passed as sender. Only IPv4 literals
                    // are exempted, so IPv6 addresses and DNS names still get the name check.
                    if ((SslPlocyMode & (int)SslPolicyErrorsJsonCustom.ExclusionIpAddressType) == (int)SslPolicyErrorsJsonCustom.ExclusionIpAddressType)
                    {
                        // IPアドレス形式を対象外とする
                        if (Uri.CheckHostName((sender as HttpWebRequest).Address.Host) == UriHostNameType.IPv4)
                        { // IPアドレスの場合は対象外
                            bChk = false;
                        }
                        else
                        { // それ以外はチェック
                            bChk = true;
                        }
                    }
                    else
                    {
                        bChk = true;
                    }
                    // Example with mask 15: a request to an IPv4 address with a mismatching
                    // certificate passes, while the same certificate for a host name is rejected
                    // with code 4.
                    if (bChk && ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.RemoteCertificateNameMismatch))
                    {
                            //証明書のCNと通信先のサーバドメイン名またはIPアドレスの一致失敗になった場合はエラーにする
                            CommonUtil.Log("FaceMatching", CommonUtil.Level.Error, "証明書名が不一致です。");
                            customSslPolicyError = (int)SslPolicyErrorsJsonCustom.NameMismatch;
                            // エラーを検出
                            bRet = false;
                    }
                }
            }
            // customSslPolicyError is written only on rejection and never reset here, so after a
            // later success it still holds the last failure code.
            return bRet;
        }

        /// <summary>
        /// サーバー証明書検証のコールバック動作指示を取得する
        /// </summary>
        private int getSslPolicy()
        {
            int sslPlocyMode = 0;
            if (CommonUtil.GetCertValidation())
            {
                // With the setting on, the mask is 1+2+4+8 = 15; with it off, the mask is 0.
                // HttpsConnectionRefused (16) is not added here.
                sslPlocyMode += (int)SslPolicyErrorsJsonCustom.CertificateErrors;
                sslPlocyMode += (int)SslPolicyErrorsJsonCustom.ExpiredDate;
                sslPlocyMode += (int)SslPolicyErrorsJsonCustom.NameMismatch;
                sslPlocyMode += (int)SslPolicyErrorsJsonCustom.ExclusionIpAddressType;
            }
            return sslPlocyMode;
        }

        /// <summary>
        /// サーバー証明書検証のコールバックの設定を更新する
        /// </summary>
        public void UpdateSslPlocyMode()
        {
            // The callback reads SslPlocyMode on every validation, so a changed setting applies
            // from the next handshake without reinstalling the callback.
            SslPlocyMode = getSslPolicy();
        }
    }
}
