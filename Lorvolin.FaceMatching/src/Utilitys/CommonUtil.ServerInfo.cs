using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// CommonUtil: the server information, the registration limit and the temporary JPEG folder that the alarm list,
    /// registration and people-search controls call.
    /// </summary>
    public static partial class CommonUtil
    {
        /// <summary>
        /// サーバー情報を取得する: the interface version of the server (202, 400 ... 602, 0 when it does not
        /// answer) and whether it has the area function (interface 6.00 or later).
        /// </summary>
        public static void GetServerInfo(string ipAddr, string port, out int ifVersion, out bool installedArea)
        {
            ifVersion = GetServerVersion(ipAddr, port);
            installedArea = ifVersion >= FMVER_INT_VER6_00;
        }

        /// <summary>
        /// 顔照合SDKのサーバー情報: the lowest interface version of its FM units (0 without units) and
        /// whether the area function can be used (interface 6.00 or later).
        /// </summary>
        public static void GetServerInfo(Lorvolin.FMGenetec.Sdk.IEngine asmSdk, out int ifVersion, out bool installedArea)
        {
            var units = asmSdk == null ? null : asmSdk.GetEntity(Lorvolin.FMGenetec.Sdk.Entities.EntityType.FMUnit);
            ifVersion = units == null ? 0
                : units.OfType<Lorvolin.FMGenetec.Sdk.Entities.FMUnit>().Select(u => u.InterfaceVersion).DefaultIfEmpty(0).Min();
            installedArea = ifVersion >= FMVER_INT_VER6_00;
        }

        /// <summary>
        /// 登録者数が最大登録数 (MaxRegist) に達しているか: REG_MAX_CHK_INRANGE when another person can be
        /// registered, REG_MAX_CHK_OVER when not, REG_MAX_CHK_ERROR when the broker does not answer.
        /// </summary>
        public static string IsRegistMaxOver()
        {
            try
            {
                XmlConfig.ServerInfo broker = XmlConfig.GetBrokerNode();
                JsonUtil json = new JsonUtil();
                InterfaceHeader header = new InterfaceHeader();
                string res = json.PostJson(GetInterfaceUrl(ParameterInfo.KEY2_GET_REGISTERED_IMG2, broker.IpAddr, broker.Port),
                    json.CreateJsonForRegistFaceList(IsOverFMVer5_00() ? "3" : "1", 0), header);
                if (FaceMatchingConst.RES_OK != header.XStatus[0])
                {
                    return FaceMatchingConst.REG_MAX_CHK_ERROR;
                }
                int count = (int)JObject.Parse(res)["data_count"];
                return count < int.Parse(MaxRegist()) ? FaceMatchingConst.REG_MAX_CHK_INRANGE : FaceMatchingConst.REG_MAX_CHK_OVER;
            }
            catch (Exception ex)
            {
                Log("IsRegistMaxOver", Level.Error, ex.Message);
                return FaceMatchingConst.REG_MAX_CHK_ERROR;
            }
        }

        /// <summary>
        /// 一時JPEGファイルのフォルダ (区切り文字で終わる)
        /// </summary>
        public static string GetTempJpegFolder()
        {
            return Path.Combine(Path.GetTempPath(), "LorvolinASE231", "TempJpeg") + Path.DirectorySeparatorChar;
        }
    }
}
