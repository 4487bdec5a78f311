/*
 * Gets the camera GUIDs that a face-matching server exposes and caches the list per server IP
 * address in a static dictionary whose entries are never removed. On the first request for an
 * address, it posts an auth-only JSON body to the camera cross-search interface, checks the
 * response status, and reads each guid in sect_result. Later requests for that address return the
 * cached list without contacting the server.
 */
using System;
using System.Collections.Generic;
using Codeplex.Data;

namespace Lorvolin.FaceMatching.AlarmPlugin.Utilitys
{
    public static class CameraInfo
    {
        /// <summary>
        /// Keyed by IP address alone, so units at the same address on different ports share one
        /// entry.
        /// </summary>
        private static Dictionary<string, List<Guid>> camInfo = new Dictionary<string, List<Guid>>();

        /// <summary>
        /// サーバが持つカメラ情報のを取得
        /// (key：サーバのIP、value：カメラ情報(Guidのリスト))
        /// </summary>
        /// <param name="fmunit">サーバー情報</param>
        /// <param name="cameraInfo">カメラリスト</param>
        public static bool GetServerCameraInfo(FMUnit fmunit, out List<Guid> cameraInfo)
        {
            var result = false;
            cameraInfo = new List<Guid>();

            if (camInfo.ContainsKey(fmunit.IPAddr))
            {
                // Returns the cached List instance itself, so every caller for this address shares
                // the same list object.
                cameraInfo = camInfo[fmunit.IPAddr];
                result = true;
            }
            else
            {
                try
                {
                    var jsonUtil = new JsonUtil();
                    var header = new InterfaceHeader();
                    var url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_CAMERA_CROSS_SERACH,
                        fmunit.IPAddr, fmunit.Port);

                    var jsonParam = jsonUtil.CreateJsonOnlyAuth();
                    var json = jsonUtil.PostJson(url, jsonParam, header);

                    cameraInfo = new List<Guid>();
                    // A status other than RES_OK returns false with an empty list and caches
                    // nothing, so the next call sends the request again.
                    if (FaceMatchingConst.RES_OK != header.XStatus[0])
                    {
                        return false;
                    }
                    // An empty response body leaves result false and adds nothing to the cache, so
                    // the next call also retries.
                    if (!string.IsNullOrEmpty(json))
                    {
                        var jsonObj = DynamicJson.Parse(json);
                        foreach (dynamic dObj in jsonObj.sect_result)
                        {
                            // モニタリング系サーバーではguidで返す仕様になっている
                            cameraInfo.Add(new Guid(dObj.guid.ToString()));
                        }
                        camInfo.Add(fmunit.IPAddr, cameraInfo);
                        result = true;
                    }
                }
                catch (Exception e)
                {
                    // Failures are logged rather than thrown, and the method then returns false.
                    CommonUtil.Log("CameraInfo", CommonUtil.Level.Error, "GetCameraInfo ERROR:" + e.StackTrace);
                }
            }
            return result;
        }
    }
}
