/*
 * Asks a face-matching server at the given IP and port about its capabilities and reduces each
 * reply to a bool. Both methods load parameters first, post a JSON body with node_type and a check
 * key, and parse the response with DynamicJson. They differ in node_type, the endpoint key and the
 * field they read. Any exception inside either method is swallowed, so an unreachable server or a
 * malformed reply yields false.
 */
using System;
using System.Net.NetworkInformation;
using Codeplex.Data;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// CommonUtilクラス
    /// </summary>
    public static partial class CommonUtil
    {
        #region サーバー機能サポート情報取得

        /// <summary>
        /// サーバー機能サポート情報取得
        /// </summary>
        /// <param name="svIp">サーバーIP</param>
        /// <param name="port">ポート</param>
        /// <returns>サーバー機能サポート情報</returns>
        public static bool GetServerEncryptionValue(string svIp, string port)
        {
            bool retValue = false;
            try
            {
                JsonUtil jsonUtil = new JsonUtil();

                // PostJson receives this header, and its XStatus is read after the call to judge
                // the response status.
                InterfaceHeader header = new InterfaceHeader();

                // Runs before GetInterfaceUrl so the ParameterInfo values used to build the URL
                // are set.
                ParameterInfo.FixInitialize();//INIファイルよりパラメータ取得

                //リクエストストリームデータ作成
                dynamic sendData = new DynamicJson();
                sendData.node_type = "0";
                sendData.check_key = JsonUtil.GetCheckKey();

                string param = sendData.ToString();

                string resData =
                    jsonUtil.PostJson(GetInterfaceUrl(ParameterInfo.KEY2_GET_SERVER_INFO_5_0, svIp, port),
                        param, header);

                // Only the first XStatus entry is checked; any status other than RES_OK ends the
                // method with false before the body is parsed.
                if (FaceMatchingConst.RES_OK != header.XStatus[0])
                {
                    return retValue;
                }

                dynamic dynamicData = DynamicJson.Parse(resData);
                // If the reply lacks encrypt_value, the result stays false.
                if (dynamicData.IsDefined("encrypt_value"))
                {
                    // Only the value 1 counts as supported, so a reply with 0 or 2 gives false.
                    retValue = dynamicData.encrypt_value == 1;
                }
            }
            catch
            {
                // エラーはretValue = falseになる
                //サーバー情報が取得できなかった場合は、false
            }

            return retValue;
        }

        #endregion  サーバー機能サポート情報取得

        #region 利用可能な人物管理の特徴量生成機能の取得

        /// <summary>
        /// 利用可能な人物管理の特徴量生成機能の取得
        /// </summary>
        /// <param name="svIp">サーバーIP</param>
        /// <param name="port">ポート</param>
        /// <returns>利用可能な人物管理の特徴量生成機能</returns>
        public static bool GetPeopleServerSupport(string svIp, string port)
        {
            bool retValue = false;
            try
            {
                JsonUtil jsonUtil = new JsonUtil();

                InterfaceHeader header = new InterfaceHeader();

                ParameterInfo.FixInitialize(); //INIファイルよりパラメータ取得

                //リクエストストリームデータ作成
                dynamic sendData = new DynamicJson();
                sendData.node_type = "1";
                sendData.check_key = JsonUtil.GetCheckKey();
                string param = sendData.ToString();

                string resData =
                    jsonUtil.PostJson(GetInterfaceUrl(ParameterInfo.KEY2_GET_SYSTEM_INFO, svIp, port), param, header);

                if (FaceMatchingConst.RES_OK != header.XStatus[0])
                {
                    retValue = false;
                }

                dynamic dynamicData = DynamicJson.Parse(resData);
                // If the reply lacks system_info, the loop is skipped and the result stays false.
                if (dynamicData.IsDefined("system_info"))
                {
                    foreach (var systemInfo in dynamicData.system_info)
                    {
                        // Entries with other keys are ignored. A face.person-search entry whose
                        // val converts to false does not stop the loop, so a later entry with the
                        // same key and a true val still gives true.
                        if (systemInfo.key.ToString() == "face.person-search")
                        {
                            // A val that Convert.ToBoolean cannot convert throws, and the catch
                            // then returns false.
                            if (Convert.ToBoolean(systemInfo.val))
                            {
                                retValue = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                //サーバー情報が取得できなかった場合は、false
            }

            return retValue;
        }

        #endregion 利用可能な人物管理の特徴量生成機能の取得
    }
}
