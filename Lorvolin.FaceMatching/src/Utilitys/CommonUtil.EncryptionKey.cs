/*
 * Two static helpers that call a server through a JSON POST interface. Each calls
 * ParameterInfo.FixInitialize, builds a request carrying a check key, and posts it to a URL built
 * from the server address and port. The reply body is read only when the first response status
 * header equals the OK constant. One helper tells whether a key the user entered produces
 * encrypted data the server accepts; the other pulls a version number out of the server's reported
 * version string. Both catch every exception and return their default value, false or an empty
 * string.
 */
using System;
using System.Linq;

using Lorvolin.FaceMatching;
using Codeplex.Data;
using System.Net.NetworkInformation;

using Genetec.Sdk.Entities;
using System.Windows;
using System.Windows.Media.Effects;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// コモン処理クラス
    /// </summary>
    public static partial class CommonUtil
    {
        /// <summary>
        /// Check encryption key
        /// </summary>
        /// <param name="svIp">svIp</param>
        /// <param name="port">port</param>
        /// <param name="encryptionKey">encryptionKey</param>
        /// <returns>true:正常  false:異常</returns>
        public static bool CheckEncryptionKey(string svIp, string port, string encryptionKey)
        {
            // Stays false unless the status is OK and the reply has a result field equal to 0.
            bool ret = false;

            try
            {
                JsonUtil json = new JsonUtil();
                InterfaceHeader header = new InterfaceHeader();

                ParameterInfo.FixInitialize();
                dynamic jsonParam = new DynamicJson();

                jsonParam.check_key = JsonUtil.GetCheckKey();

                //====暗号化Keyはコード固定ではなく、アプリの画面で入力されたKeyより====
                string key = json.createEncryptKey(encryptionKey);
                // A fixed plain text is AES-encrypted with the key derived from the user's entry,
                // so the request content depends on that entry.
                jsonParam.encrypt_data = CryptgraphyAES.Encrypt("Lorvolin Facial Features Search System", key);

                string jsonRequest = jsonParam.ToString();
                string jsonResult = json.PostJson(GetInterfaceUrl(ParameterInfo.KEY2_CHECK_ENCRYPT_VALUE_5_0, svIp, port), jsonRequest, header);
                // Only the first XStatus entry is compared; any other status returns false without
                // parsing the body.
                if (FaceMatchingConst.RES_OK != header.XStatus[0])
                {
                    return ret;
                }

                dynamic data = DynamicJson.Parse(jsonResult);
                // A reply without a result field, or with any nonzero result, leaves the answer
                // false.
                if (data.IsDefined("result") && (data.result == 0))
                {
                    ret = true;
                }

            }
            catch { }

            // Failures in key derivation, encryption, posting or parsing are caught above, so
            // callers get false, never an exception.
            return ret;

        }

        /// <summary>
        /// Get a version of ASF Server
        /// </summary>
        /// <param name="svIp">svIp</param>
        /// <param name="port">port</param>        
        /// <returns>version</returns>
        public static string GetASFServerVersion(string svIp, string port)
        {
            // Every failure path returns this empty string.
            string version = string.Empty;

            try
            {
                #region get from server
                JsonUtil json = new JsonUtil();
                InterfaceHeader header = new InterfaceHeader();

                ParameterInfo.FixInitialize();
                dynamic jsonParam = new DynamicJson();

                jsonParam.node_type = "0";
                jsonParam.check_key = JsonUtil.GetCheckKey();

                string jsonRequest = jsonParam.ToString();

                string jsonResult = json.PostJson(GetInterfaceUrl(ParameterInfo.KEY2_GET_SERVER_INFO_5_0, svIp, port), jsonRequest, header);
                if (FaceMatchingConst.RES_OK != header.XStatus[0])
                {
                    return version;
                }

                if (!string.IsNullOrEmpty(jsonResult))
                {
                    dynamic data = DynamicJson.Parse(jsonResult);

                    string ver = string.Empty;
                    if (data.IsDefined("svr_version"))
                    {
                        ver = data.svr_version;
                    }

                    if (!string.IsNullOrEmpty(ver))
                    {
                        // The version is the second space-separated token. For example, "Server
                        // V5.0.1" splits into ["Server", "V5.0.1"] and yields "5.0.1". A one-token
                        // value such as "5.0" leaves the version empty.
                        string[] tmp = ver.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                        if (tmp.Length > 1)
                        {
                            // TrimStart strips every leading V or v character, not just the first
                            // one.
                            ver = tmp[1].TrimStart(new char[] { 'V', 'v' });
                            version = ver;
                        }
                    }
                }
                #endregion

            }
            catch { }

            return version;
        }

    }

}
