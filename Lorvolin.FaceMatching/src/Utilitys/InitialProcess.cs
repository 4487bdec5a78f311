using System.Collections.Generic;
using Lorvolin.FaceMatching.AlarmPlugin.Utilitys;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// 初期化共通処理: run by each view's Initialize before it talks to the face-matching servers.
    /// </summary>
    public static class InitialProcess
    {
        public const string CONNECTION_NG_MESSAGE = "There is a connection NG server.";

        /// <summary>
        /// Reads the plug-in role's server list, makes the check key for the first server's network,
        /// asks every server for its details, builds the ASM-style SDK, and fills XmlConfig's server
        /// table and broker (the first server). Throws when a server could not be reached.
        /// First it loads the alarm plug-in settings into the flags the alarm delete window binds.
        /// </summary>
        public static void Initialize(Genetec.Sdk.IEngine sdk)
        {
            AlarmPluginSettings.LoadSetting();
            CommonUtil.SettingNotifyItem.IsAlarmDeleteCheckWindowNoDisp = AlarmPluginSettings.Data.AlarmDeleteCheckWindowNoDisp == 1;
            CommonUtil.SettingNotifyItem.IsAlarmDeletePerfectry = AlarmPluginSettings.Data.AlarmDeletePerfectry == 1;

            FaceMatchingConfigV6Xml config = CommonUtil.GetBrokerInfo(sdk);
            CommonUtil.SettingNotifyItem.IsCertValidation = config.CertValidation == "1";
            foreach (FaceMatchingConfigDetailV4 server in config.FaceMatchingConfigXmls)
            {
                if (!string.IsNullOrEmpty(server.ServerIPAddress))
                {
                    JsonUtil.SetCheckKey(server.ServerIPAddress);
                    break;
                }
            }

            List<FMUnit> units = CommonUtil.GetFMUnits(sdk);
            if (CommonUtil.NGBrokers.Count > 0)
            {
                throw new FaceMatchingException(CONNECTION_NG_MESSAGE);
            }
            CommonUtil.InitDummySDK(sdk);

            foreach (FMUnit unit in units)
            {
                XmlConfig.ServerInfo info = new XmlConfig.ServerInfo(unit.IPAddr, unit.Port, unit.SvrID.ToString());
                info.EncryptionKey = unit.EncryptionKey;
                info.FMNodeList = unit.FMNodeList;
                XmlConfig.SetServer(info);
            }
            if (units.Count > 0)
            {
                XmlConfig.SetBrokerNode(units[0].IPAddr, units[0].Port);
                CommonUtil.SettingNotifyItem.FMUnitVersion = units[0].InterfaceVersion;
            }
        }
    }
}
