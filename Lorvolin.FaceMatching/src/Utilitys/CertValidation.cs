/*
 * Decides whether an HTTPS server certificate is accepted, using a bit-mask policy built from
 * CommonUtil.GetCertValidation. The single instance, created by the static field, sets
 * process-wide TLS 1.1/1.2 protocols and registers ValidateServerCertificate as the
 * ServicePointManager callback, so connections made through ServicePointManager afterwards are
 * judged here. The callback runs chain, availability and host-name checks in that order, stops at
 * the first failure, and records the failing category in customSslPolicyError for callers to read.
 * UpdateSslPlocyMode rereads the policy without registering anything again.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// SSLサーバ証明書の利用
    /// </summary>
    partial class CertValidation
    {
        /// <summary>
        /// Bit flags: each member uses a distinct bit, so getSslPolicy can sum them into one mask
        /// and the callback can test each with an AND; the same values are what
        /// customSslPolicyError reports.
        /// </summary>
        public enum SslPolicyErrorsJsonCustom
        {
            None = 0x0000,
            CertificateErrors = 0x0001,
            ExpiredDate = 0x0002,
            NameMismatch = 0x0004,
            ExclusionIpAddressType = 0x0008,
            HttpsConnectionRefused = 0x0010  // 接続拒否の判定はHTTP通信以外で使用するため定義のみ
        }
        #region フィールド
        /// <summary>
        /// Policy mask built by getSslPolicy, either 0 or 15 (1+2+4+8), and read on every callback.
        /// </summary>
        private int SslPlocyMode;
        /// <summary>
        /// Initialising this field runs the private constructor, so the first use of the class is
        /// what installs the protocol settings and the validation callback.
        /// </summary>
        private static CertValidation instance = new CertValidation();
        #endregion

        #region プロパティ
        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        public static CertValidation Instanse
        {
            get { return instance; }
        }

        /// <summary>
        /// SSLポリシーエラーのステートを取得、または設定する
        /// </summary>
        public int customSslPolicyError { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private CertValidation()
        {
            // SslPolicyErrorsのカスタム定義を初期化する
            customSslPolicyError = 0;

            // サーバー証明書検証の追加のポリシーを取得
            SslPlocyMode = getSslPolicy();

            //SecurityProtocolType.Tls11,Ttl12が定義されていない場合はSecurityProtocolType.Tls, またはSecurityProtocolType.Ssl3を利用する.
            //https://msdn.microsoft.com/ja-jp/library/system.net.securityprotocoltype(v=vs.110).aspx
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11| SecurityProtocolType.Tls12;


            // サーバー証明書検証
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
        }
        #endregion

        #region メソッド
        /// <summary>
        /// コールバックメソッド： 検証エラー情報の取得
        /// </summary>
        /// <param name="sender">System.Object</param>
        /// <param name="certificate">System.Security.Cryptography.X509Certificates</param>
        /// <param name="chain">System.Security.Cryptography.X509Certificates</param>
        /// <param name="sslPolicyErrors">System.Net.Security.SslPolicyErrors</param>
        /// <returns>検証に成功した正常証明書の場合、True。否則、False。</returns>
        public bool ValidateServerCertificate(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Starts as accepted; each later check runs only while this is still true, so the
            // first failing check decides both the result and customSslPolicyError.
            bool retFlag = true;

            // ポリシーモードが「OFF」の場合は何もしない.
            if ((SslPlocyMode & (int)SslPolicyErrorsJsonCustom.CertificateErrors) == 
                    (int)SslPolicyErrorsJsonCustom.CertificateErrors)
            {
                // 証明書チェーンのチェック
                if (retFlag && (sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors)
                        == SslPolicyErrors.RemoteCertificateChainErrors)
                {
                    // With no chain elements the errors cannot be examined, so the else branch
                    // rejects the certificate outright.
                    if (chain.ChainElements.Count > 0)
                    {
                        // 証明書チェーンのエラーを解析
                        bool timeFlg = false;
                        bool OtherFlg = false;
                        // Classifies every status entry: an entry exactly equal to NotTimeValid
                        // marks an expiry problem, and anything else marks another chain fault.
                        for (int index = 0; index < chain.ChainStatus.Length; index++)
                        {
                            CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "Status : " + chain.ChainStatus[index].Status);
                            CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "StatusInformation : " + chain.ChainStatus[index].StatusInformation);
                            if (chain.ChainStatus[index].Status == X509ChainStatusFlags.NotTimeValid)
                            {
                                // 有効期限のエラー
                                timeFlg = true;
                            }
                            else
                            {
                                // その他のエラー
                                OtherFlg = true;
                            }
                        }

                        // Other chain faults take precedence over expiry, so a chain with both is
                        // reported as CertificateErrors.
                        if (OtherFlg == true)
                        { 
                            // 証明書チェーンのエラー
                            CommonUtil.Log("FaceMatching", CommonUtil.Level.Error, "CertValidation 証明書チェーン検証エラー。");
                            customSslPolicyError = (int)SslPolicyErrorsJsonCustom.CertificateErrors;
                            retFlag = false;
                        }
                        else if (((SslPlocyMode & (int)SslPolicyErrorsJsonCustom.ExpiredDate) == (int)SslPolicyErrorsJsonCustom.ExpiredDate)
                                & timeFlg == true)
                        { 
                            // 有効期限エラーで、チェック中のフラグが有指定の場合
                            CommonUtil.Log("FaceMatching", CommonUtil.Level.Error, "CertValidation 有効期限外です。");
                            // Reached only when every status entry was NotTimeValid; with the
                            // ExpiredDate bit off, the empty else branch lets the certificate go
                            // on to the later checks.
                            customSslPolicyError = (int)SslPolicyErrorsJsonCustom.ExpiredDate;
                            retFlag = false;
                        }
                        else
                        {
                            // 有効期限エラーだが、チェック中のフラグが無指定の場合はチェックしない。
                        }
                    }
                    else
                    {
                        // 証明書チェーンにエラーがあるが、サーバー証明書の情報が解析できない
                        // ->解析不可能な証明書を利用しているため処理しない。
                        CommonUtil.Log("FaceMatching", CommonUtil.Level.Error, "CertValidation 証明書チェーン検証エラー。");
                        customSslPolicyError = (int)SslPolicyErrorsJsonCustom.CertificateErrors;
                        retFlag = false;
                    }
                }

                // 証明書が取得できない
                if (retFlag && (sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable)
                        == SslPolicyErrors.RemoteCertificateNotAvailable)
                {
                    CommonUtil.Log("FaceMatching", CommonUtil.Level.Error, "CertValidation 証明書が無効です。");
                    customSslPolicyError = (int)SslPolicyErrorsJsonCustom.CertificateErrors;
                    retFlag = false;
                }

                // モードがNameMimatchに設定されている場合は、証明書名の不一致を解析する。
                if (retFlag && (SslPlocyMode & (int)SslPolicyErrorsJsonCustom.NameMismatch) ==
                    (int)SslPolicyErrorsJsonCustom.NameMismatch)
                {
                    // True when a host-name mismatch is to be enforced for this connection.
                    bool exFlag = false;

                    // 除外IPアドレスオプションが有効な場合は、IPアドレスのみ除外する。
                    if ((SslPlocyMode & (int)SslPolicyErrorsJsonCustom.ExclusionIpAddressType) ==
                           (int)SslPolicyErrorsJsonCustom.ExclusionIpAddressType)
                    {
                        exFlag = (Uri.CheckHostName((sender as HttpWebRequest).Address.Host) == UriHostNameType.IPv4)
                            ? false : true;
                    }
                    else
                    {
                        // Without the exclusion bit, every host is subject to the name check.
                        exFlag = true;
                    }

                    if (exFlag == true && (sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) ==
                        SslPolicyErrors.RemoteCertificateNameMismatch)
                    {
                        CommonUtil.Log("FaceMatching", CommonUtil.Level.Error, "証明書名が不一致です。");
                        customSslPolicyError = (int)SslPolicyErrorsJsonCustom.NameMismatch;
                        retFlag = false;
                    }
                }
            }

            // Also true whenever the CertificateErrors bit is off, since then no check runs;
            // nothing here resets customSslPolicyError on success, so it keeps the last failure
            // value.
            return retFlag;
            }

        /// <summary>
        /// サーバー証明書の検証ポリシーを取得する
        /// </summary>
        /// <returns>サーバー証明書の検証ポリシーを返却する</returns>
        private int getSslPolicy()
        {
            int retPolicy = 0;
            // When the setting is false the mask stays 0, which turns off every check in the
            // callback.
            if (CommonUtil.GetCertValidation() == true)
            {
                // The bits are distinct, so adding equals OR-ing; the full mask is 15.
                retPolicy += (int)SslPolicyErrorsJsonCustom.CertificateErrors;         // エラーをチェック
                retPolicy += (int)SslPolicyErrorsJsonCustom.ExpiredDate;               // 有効期限切れの判定を行う
                retPolicy += (int)SslPolicyErrorsJsonCustom.NameMismatch;              // ドメイン名が一致するかを判定を行う
                retPolicy += (int)SslPolicyErrorsJsonCustom.ExclusionIpAddressType;    // IPアドレス記載は、ドメイン名不一致の除外対象とする
            }
            return retPolicy;
        }

        /// <summary>
        /// サーバー証明書の検証ポリシーを更新する
        /// </summary>
        public void UpdateSslPlocyMode()
        {
            // Takes effect on the next callback; the registered callback and protocol settings
            // stay as they are.
            SslPlocyMode = getSslPolicy();
        }
        #endregion
    }
}
