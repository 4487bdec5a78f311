using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// JSON用ユーティリティー: the registration requests of the later server interfaces, which the registration
    /// program (PersonRegist.exe) chooses by the server's interface version.
    /// </summary>
    public partial class JsonUtil
    {
        /// <summary>
        /// 画像登録時のJSONを作成する (interface 4.0): the request of CreateJsonForRegistImg2, each face sent under its
        /// own id (RegFaces.rtAlarmMatchingInfoId), with the person's areas (area_group).
        /// </summary>
        public string CreateJsonForRegistImg4(string dataCount, ArrayList regImagCondList)
        {
            return CreateJsonForRegistImg(dataCount, regImagCondList, CommonUtil.FMVER_INT_VER4_00);
        }

        /// <summary>
        /// 画像登録時のJSONを作成する (interface 5.0): that of 4.0 with the misinformation flag (misinfo_flg) when set.
        /// </summary>
        public string CreateJsonForRegistImg5(string dataCount, ArrayList regImagCondList)
        {
            return CreateJsonForRegistImg(dataCount, regImagCondList, CommonUtil.FMVER_INT_VER5_00);
        }

        /// <summary>
        /// 画像登録時のJSONを作成する (interface 6.0): that of 5.0 with the person's own id (rt_alarm_matching_info_id).
        /// </summary>
        public string CreateJsonForRegistImg6(string dataCount, ArrayList regImagCondList)
        {
            return CreateJsonForRegistImg(dataCount, regImagCondList, CommonUtil.FMVER_INT_VER6_00);
        }

        private string CreateJsonForRegistImg(string dataCount, ArrayList regImagCondList, int version)
        {
            try
            {
                JObject json = JObject.Parse(CreateJsonForRegistImg2(dataCount, regImagCondList, 0));
                int index = 0;
                foreach (RegImageCond cond in regImagCondList)
                {
                    JToken regist = json["sect_regist"][index++];
                    int face = 0;
                    foreach (RegFaces faceDetail in cond.faces)
                    {
                        if (faceDetail.rtAlarmMatchingInfoId != null)
                        {
                            regist["faces"][face]["img_matching_id"] = faceDetail.rtAlarmMatchingInfoId;
                        }
                        face++;
                    }
                    regist["area_group"] = new JArray((cond.areagroup ?? new List<int>()).Select(id => new JObject { ["area_id"] = id.ToString() }));
                    if (version >= CommonUtil.FMVER_INT_VER5_00 && cond.misinfo_flg != null)
                    {
                        regist["misinfo_flg"] = cond.misinfo_flg;
                    }
                    if (version >= CommonUtil.FMVER_INT_VER6_00)
                    {
                        regist["rt_alarm_matching_info_id"] = cond.rtAlearmMatchingInfoId;
                    }
                }
                return json.ToString(Formatting.None);
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }
    }
}
