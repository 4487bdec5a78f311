/*
 * Fetches the node IP addresses for a face-matching unit and caches them in m_fmNodeList, keyed by
 * the unit's IP address. On a cache miss it posts a JSON request carrying node_type and check_key
 * to the system-info interface. It then reads ip_address from each entry of either sect_result or
 * svr_list and stores the list, so later calls for the same IP reuse it.
 */
using Codeplex.Data;
using Genetec.Sdk;
using Genetec.Sdk.Queries;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static Lorvolin.FaceMatching.Utilitys.ParameterInfo;
using System.Security.AccessControl;
using System.Drawing.Imaging;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// Common Utility
    /// </summary>
    public static partial class CommonUtil
    {
        /// <summary>
        /// fmNodeリスト取得
        /// </summary>
        public static bool GetFMNodeList(FMUnit fmunit, out List<string> fmNodeInfo)
        {
            // Stays false unless the cache hits or a non-empty response is read, so a caught
            // exception or an empty response reports failure.
            bool bReturn = false;
            fmNodeInfo = new List<string>();

            if (m_fmNodeList.ContainsKey(fmunit.IPAddr))
            {
                // The cached list instance itself is handed back, so changes made by the caller
                // also change the cache.
                fmNodeInfo = m_fmNodeList[fmunit.IPAddr];
                bReturn = true;
            }
            else
            {
                try
                {
                    fmNodeInfo = new List<string>();
                    JsonUtil jsonUtil = new JsonUtil();
                    InterfaceHeader iHeader = new InterfaceHeader();

                    //fmNode取得、Response JSONを作成
                    ParameterInfo.FixInitialize();
                    dynamic jsonDynamic = new DynamicJson();
                    jsonDynamic.node_type = "1";
                    jsonDynamic.check_key = JsonUtil.GetCheckKey();
                    string strInfoString = jsonDynamic.ToString();

                    string strInfoResponse = jsonUtil.PostJson(GetInterfaceUrl(KEY2_GET_SYSTEM_INFO, fmunit.IPAddr, fmunit.Port), strInfoString, iHeader);
                    // A non-OK first status returns false before anything is cached, so the next
                    // call for this unit sends the request again.
                    if (FaceMatchingConst.RES_OK != iHeader.XStatus[0])
                    {
                        return false;
                    }

                    //fmNodeリストに追加
                    if (!string.IsNullOrEmpty(strInfoResponse))
                    {
                        dynamic fmNodeRes = DynamicJson.Parse(strInfoResponse);
                        // sect_result is checked first; when both keys are present only
                        // sect_result is read.
                        if (fmNodeRes.IsDefined("sect_result"))
                        {
                            foreach (dynamic data in fmNodeRes.sect_result)
                            {
                                fmNodeInfo.Add(data.ip_address);
                            }
                            m_fmNodeList.Add(fmunit.IPAddr, fmNodeInfo);
                        }
                        else if (fmNodeRes.IsDefined("svr_list"))
                        {
                            foreach (dynamic data in fmNodeRes.svr_list)
                            {
                                fmNodeInfo.Add(data.ip_address);
                            }
                            m_fmNodeList.Add(fmunit.IPAddr, fmNodeInfo);
                        }
                        // Set even when neither key exists: the result is then true with an empty
                        // list, and nothing is cached, so the request repeats next time.
                        bReturn = true;
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and fall through with bReturn false; fmNodeInfo may
                    // still hold addresses added before the exception.
                    CommonUtil.Log("GetServerFMNodeInfo", CommonUtil.Level.Error, "GetServerFMNodeInfo ERROR:" + ex.ToString());
                }
            }

            // A cache hit returns true and hands back the cached list.
            return bReturn;
        }
    }
}
