/*
 * Fetches a face-matching server's cross-search camera list through a JSON POST and turns the
 * returned sect_result array into camera GUID lookups. Each public method builds an auth-only
 * request, posts it to the interface URL made from the server address and port, and checks the
 * first X-Status value of the response header before parsing the body. The int overload maps error
 * codes to negative result codes and wraps exceptions. The bool overload also reports the
 * interface version and logs exceptions. GetServerCameraInfo stores each server's GUID list in a
 * static dictionary so that later calls for the same IP skip the network.
 */
using System;
using System.Collections.Generic;
using Codeplex.Data;
using Genetec.Sdk;
using Genetec.Sdk.Entities;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// SE-20190940 #19399 SV間相互検索システムのカメラ情報取得と、カメラIDが相互検索システムで有効か判定するためのクラス
    /// </summary>
    public static class CameraInfo
    {
        /// <summary>
        /// SV間相互検索システムのカメラ情報取得と、カメラIDが相互検索システムで有効か判定するためのdictionary
        /// </summary>
        private static Dictionary<string, List<Guid>> camInfo = new Dictionary<string, List<Guid>>();
        /// <summary>
        /// カメラ情報を取得
        /// </summary>
        /// <param name="svIp">サーバ情報</param>
        /// <param name="port">ポート</param>
        /// <param name="cameraInfo">カメラ情報</param>
        /// <returns>成功フラグ</returns>
        public static int GetCameraInfo(string svIp, string port, out Dictionary<Guid, int> cameraInfo)
        {
            // -1 is returned both for an error status whose code matches none of the branches
            // below and for an OK status with an empty body.
            int resultCode = -1;
            try
            {
                // Assigned inside the try, before any return, so the out parameter is set on every
                // non-throwing path.
                cameraInfo = new Dictionary<Guid, int>();

                //#18298指摘対応
                int ifVer = 0;

                JsonUtil jsonUtil = new JsonUtil();
                InterfaceHeader header = new InterfaceHeader();

                string req = jsonUtil.CreateJsonOnlyAuth();
                // The header object is passed in and read afterwards, so the status and error
                // codes checked below come from this call's response.
                string resp = jsonUtil.PostJson(CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_CAMERA_CROSS_SERACH
                                                                                , svIp
                                                                                , port)
                                                                                , req
                                                                                , header);

                //SE-20190917 SV間相互検索
                if (FaceMatchingConst.RES_OK != header.XStatus[0])
                {
                    //resultCode = -1:システム系エラー
                    if (header.XErrorCode[0].Contains("0601"))
                    {
                        // The branches are tested in order and the first match wins; codes other
                        // than these four groups leave the default of -1.
                        resultCode = -2;
                    }
                    else if (header.XErrorCode[0] == FaceMatchingConst.REG_FACE_CERTIFICATION_ERROS
                        || header.XErrorCode[0].Contains("0603"))
                    {
                        resultCode = -3;
                    }
                    else if (header.XErrorCode[0] == FaceMatchingConst.REG_FACE_EXPIRED_DATE)
                    {
                        resultCode = -4;
                    }
                    else if (header.XErrorCode[0] == FaceMatchingConst.REG_FACE_NAME_MISMATCH)
                    {
                        resultCode = -5;
                    }

                    return resultCode;
                }

                //X-IFVersion
                //#18298指摘対応
                ifVer = (null != header.XIFVersion) ? CommonUtil.GetFMVerFromVerString(header.XIFVersion[0]) : 0;

                // An OK status with an empty body falls through with resultCode still -1 and an
                // empty dictionary.
                if (!string.IsNullOrEmpty(resp))
                {
                    //resultをパースする
                    dynamic dynamicObj = DynamicJson.Parse(resp);
                    foreach (var item in dynamicObj.sect_result)
                    {
                        // Duplicate GUIDs keep the first svr_id: items (G, "1") then (G, "2") give
                        // G→1.
                        if (!cameraInfo.ContainsKey(new Guid(item.guid.ToString())))
                        {
                            // A malformed GUID or a non-numeric svr_id throws here and reaches the
                            // caller as FaceMatchingException.
                            cameraInfo.Add(new Guid(item.guid.ToString()), int.Parse(item.svr_id.ToString()));
                        }
                    }

                    resultCode = 0;
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }

            return resultCode;
        }

        /// <summary>
        /// カメラ情報を取得
        /// </summary>
        /// <param name="svIp">サーバ情報</param>
        /// <param name="port">ポート</param>
        /// <param name="cameraInfo">カメラ情報</param>
        /// <param name="ifVer">IFバージョン</param>
        /// <returns>成功フラグ</returns>
        public static bool GetCameraInfo(string svIp, string port, out Dictionary<Guid, int> cameraInfo, out int ifVer)
        {
            // Unlike the int overload, every failure collapses to false and exceptions are logged
            // rather than thrown.
            bool ret = false;
            // Out values are set before the try, so failures return an empty dictionary and
            // version 0.
            cameraInfo = new Dictionary<Guid, int>();

            ifVer = 0;

            try
            {
                JsonUtil jsonUtil = new JsonUtil();
                InterfaceHeader header = new InterfaceHeader();

                string req = jsonUtil.CreateJsonOnlyAuth();
                string resp = jsonUtil.PostJson(CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_CAMERA_CROSS_SERACH
                                                                                , svIp
                                                                                , port)
                                                                                , req
                                                                                , header);

                //SE-20190917 SV間相互検索
                if (FaceMatchingConst.RES_OK != header.XStatus[0])
                {
                    // A non-OK status returns before the version is read, so ifVer stays 0.
                    return false;
                }

                //X-IFVersion
                ifVer = (null != header.XIFVersion) ? CommonUtil.GetFMVerFromVerString(header.XIFVersion[0]) : CommonUtil.GetFMVer2_00();

                // By this point ifVer is already set, so an OK response with an empty body returns
                // false but still reports the version.
                if (!string.IsNullOrEmpty(resp))
                {
                    //resultをパースする
                    dynamic dynamicObj = DynamicJson.Parse(resp);
                    foreach (var item in dynamicObj.sect_result)
                    {
                        // Same first-wins handling of duplicate GUIDs as the int overload.
                        if (!cameraInfo.ContainsKey(new Guid(item.guid.ToString())))
                        {
                            cameraInfo.Add(new Guid(item.guid.ToString()), int.Parse(item.svr_id.ToString()));
                        }
                    }

                    ret = true;
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged. Entries added before the exception stay in
                // cameraInfo even though false is returned.
                CommonUtil.Log("CameraInfo", CommonUtil.Level.Error, "GetCameraInfo ERROR:" + ex.StackTrace);
            }

            return ret;
        }

        /// <summary>
        /// カメラリストを取得
        /// </summary>
        /// <param name="fmunit">サーバ情報</param>
        /// <param name="cameraInfo">カメラ情報</param>
        /// <returns>成功フラグ</returns>
        public static bool GetServerCameraInfo(FMUnit fmunit, out List<Guid> cameraInfo)
        {
            bool ret = false;

            cameraInfo = new List<Guid>();

            // A cache hit hands back the same list instance that is stored in camInfo, so changes
            // a caller makes to it are seen by later calls.
            if (camInfo.ContainsKey(fmunit.IPAddr))
            {
                cameraInfo = camInfo[fmunit.IPAddr];
                ret = true;
            }
            else
            {
                try
                {
                    JsonUtil jsonUtil = new JsonUtil();
                    InterfaceHeader header = new InterfaceHeader();

                    string interfaceUrl = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_CAMERA_CROSS_SERACH, fmunit.IPAddr, fmunit.Port);
                    string req = jsonUtil.CreateJsonOnlyAuth();

                    string resp = jsonUtil.PostJson(interfaceUrl
                                                    , req
                                                    , header);
                    cameraInfo = new List<Guid>();

                    //SE-20190917 SV間相互検索
                    if (FaceMatchingConst.RES_OK != header.XStatus[0])
                    {
                        // The error is shown to the operator with the unit's logical id. Nothing
                        // is cached, so the next call retries the request.
                        CommonUtil.MsgDisplayToOpe(new ErrResult(fmunit.LogicalId, header));//エラー表示
                        return false;
                    }

                    if (!string.IsNullOrEmpty(resp))
                    {
                        //resultをパースする
                        dynamic dynamicObj = DynamicJson.Parse(resp);
                        foreach (var item in dynamicObj.sect_result)
                        {
                            // Unlike the GetCameraInfo overloads, svr_id is ignored here and
                            // duplicate GUIDs are kept.
                            cameraInfo.Add(new Guid(item.guid.ToString()));
                        }

                        // Only a successful, non-empty parse is cached. An empty body returns
                        // false and leaves no entry.
                        camInfo.Add(fmunit.IPAddr, cameraInfo);

                        ret = true;
                    }
                }
                catch (Exception ex)
                {
                    // On an exception nothing is cached and false is returned, though cameraInfo
                    // may hold GUIDs added before the failure.
                    CommonUtil.Log("CameraInfo", CommonUtil.Level.Error, "GetCameraInfo ERROR:" + ex.StackTrace);
                }
            }
            
            return ret;
        }

        /// <summary>
        /// サーバアドレス取得
        /// </summary>
        /// <param name="svIp">サーバ情報</param>
        /// <param name="port">ポート</param>
        /// <returns>サーバアドレス</returns>
        private static string GetServerAddress(string svIp, string port)
        {
            string url = "";

            try
            {
                string protocol = XmlConfig.GetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.SRV_PROTCOL);
                string ip = svIp;
                url = protocol + "://" + ip + ":" + port;
            }
            catch (Exception ex)
            {
                // Config read failures surface to the caller as FaceMatchingException.
                throw new FaceMatchingException(ex);
            }

            return url;
        }
    }
}
