/*
 * Asks a face-matching server over HTTP for its interface version by posting a JSON body with
 * node_type "0" and a check key. The version comes from the response header and is converted by
 * GetFMVerFromVerString. GetServerVersion calls the system-info interface, stores any positive
 * version per IP address in the shared _dicIFVerByIPAddr dictionary, and reports whether the body
 * enables "unregist.detection". CheckServerAuthAndGetVer calls the server-info interface and, on a
 * non-OK status, returns -1 or an error-derived number instead of a version.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Windows;
using System.Runtime.Serialization.Json;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Codeplex.Data;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using Genetec.Sdk;
using Lorvolin.FaceMatching;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// Common Utility
    /// </summary>
    public static partial class CommonUtil
    {

        /// <summary>
        /// サーババージョン取得(HTTP通信を伴うため、UIスレッド内では禁止)
        /// </summary>
        /// <param name="svIp"></param>
        /// <param name="port"></param>
        /// <returns>サーババージョン</returns>
        public static int GetServerVersion(string svIp, string port, out bool unreg)
        {
            // unreg is set before the try, so every exit, including the catch, leaves it assigned;
            // it turns true only on a parsed, enabled flag.
            unreg = false;

            try
            {
                JsonUtil jsonUtil = new JsonUtil();
                InterfaceHeader interfaceHeader = new InterfaceHeader();
                ParameterInfo.FixInitialize();

                dynamic obj = new DynamicJson();
                obj.node_type = "0";
                obj.check_key = JsonUtil.GetCheckKey();
                string serializedData = obj.ToString();

                // PostJson fills interfaceHeader, and the status and version below are read from
                // that header rather than from the response body.
                string resData = jsonUtil.PostJson(GetInterfaceUrl(ParameterInfo.KEY2_GET_SYSTEM_INFO, svIp, port), serializedData, interfaceHeader);
                // A non-OK status returns 0, which callers cannot tell apart from an exception or
                // a missing version.
                if (FaceMatchingConst.RES_OK != interfaceHeader.XStatus[0])
                {
                    return 0;
                }

                // ifVer stays 0 when the header has no version, so nothing is cached and 0 is
                // returned even with an OK status.
                int ifVer = 0;
                if (interfaceHeader.XIFVersion != null)
                {
                    ifVer = GetFMVerFromVerString(interfaceHeader.XIFVersion[0]);
                }

                // IPアドレスをキーにバージョンを保持
                if (ifVer > 0)
                {
                    // AddOrUpdate overwrites any earlier value for the same IP, so the dictionary
                    // keeps the latest positive version.
                    _dicIFVerByIPAddr.AddOrUpdate(svIp, ifVer, (key,oldval) => ifVer);
                }

                // The body is parsed after caching, so a malformed body throws into the catch and
                // returns 0 while the version stays stored.
                dynamic dynObj = DynamicJson.Parse(resData);
                if (dynObj.IsDefined("system_info"))
                {
                    foreach (dynamic sysInfo in dynObj.system_info)
                    {
                        // Only the first "unregist.detection" entry is examined; the loop breaks
                        // whether its value is true or false, and an unparsable value throws into
                        // the catch.
                        if(sysInfo.key.ToString() == "unregist.detection")
                        {
                            if (Convert.ToBoolean(sysInfo.val))
                            {
                                unreg = true;
                            }
                            break;
                        }
                    }
                }
                return ifVer;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// サーババージョン取得(HTTP通信を伴うため、UIスレッド内では禁止)
        /// 認証エラーが設定される場合があるが、res_okが返ってくれば正常なバージョンはとれているので無視する
        /// </summary>
        /// <param name="svIp"></param>
        /// <param name="port"></param>
        /// <returns>サーババージョン(他サーバ処理中は-1、認証エラー時はエラーコード値)</returns>
        public static int CheckServerAuthAndGetVer(string svIp, string port)
        {
            // There is no try/catch here, so exceptions from the post or header access reach the
            // caller, and no version is cached.
            JsonUtil jsonUtil = new JsonUtil();
            InterfaceHeader interfaceHeader = new InterfaceHeader();
            ParameterInfo.FixInitialize();

            dynamic obj = new DynamicJson();
            obj.node_type = "0";
            obj.check_key = JsonUtil.GetCheckKey();
            string serializedData = obj.ToString();

            string resData = jsonUtil.PostJson(GetInterfaceUrl(ParameterInfo.KEY2_GET_SERVER_INFO, svIp, port), serializedData, interfaceHeader);
            if (FaceMatchingConst.RES_OK != interfaceHeader.XStatus[0])
            {
                if (interfaceHeader.XErrorCode != null) {
                    // The first error code is matched by substring in this order, so a code
                    // containing "0601" returns -1 even if it also contains a later constant.
                    if (interfaceHeader.XErrorCode[0].Contains("0601"))
                    {
                        // 0601: 他サーバ処理中
                        return -1;
                    }
                    else if (interfaceHeader.XErrorCode[0].Contains(FaceMatchingConst.REG_FACE_CERTIFICATION_ERROS))
                    {
                        // The value comes from GetInt applied to the constant, not to the server's
                        // code, so every code containing this constant yields the same result.
                        return GetInt(FaceMatchingConst.REG_FACE_CERTIFICATION_ERROS, 0);
                    }
                    else if (interfaceHeader.XErrorCode[0].Contains(FaceMatchingConst.REG_FACE_EXPIRED_DATE))
                    {
                        return GetInt(FaceMatchingConst.REG_FACE_EXPIRED_DATE, 0);
                    }
                    else if (interfaceHeader.XErrorCode[0].Contains(FaceMatchingConst.REG_FACE_NAME_MISMATCH))
                    {
                        return GetInt(FaceMatchingConst.REG_FACE_NAME_MISMATCH, 0);
                    }
                    else
                    {
                        // An unrecognized code, like a missing one below, yields 0, the same as a
                        // server that sent no version.
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }

            }

            // With an OK status XErrorCode is never read, so an accompanying authentication error
            // does not change the result.
            int ifVer = 0;
            if (interfaceHeader.XIFVersion != null)
            {
                ifVer = GetFMVerFromVerString(interfaceHeader.XIFVersion[0]);
            }

            return ifVer;
        }
    }
}
