using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lorvolin.FaceMatching
{
    /// <summary>
    /// 初版の設定 (role SpecificConfiguration without a version tag): the server list only.
    /// </summary>
    [Serializable]
    [XmlRoot("ASE231Config")]
    public class FaceMatchingConfigXml
    {
        [XmlArray("FDConfigs")]
        [XmlArrayItem("FDConfig")]
        public List<FaceMatchingConfigDetail> FaceMatchingConfigXmls { get; set; }

        public FaceMatchingConfigXml()
        {
            FaceMatchingConfigXmls = new List<FaceMatchingConfigDetail>();
        }
    }

    /// <summary>
    /// V3の設定: servers with a KnowWho server name and an encryption key, and categories.
    /// </summary>
    [Serializable]
    [XmlRoot("ASE231ConfigV3")]
    public class FaceMatchingConfigV3Xml
    {
        [XmlArray("FDConfigs")]
        [XmlArrayItem("FDConfig")]
        public List<FaceMatchingConfigDetailV3> FaceMatchingConfigXmls { get; set; }

        [XmlArray("FDCategories")]
        [XmlArrayItem("FDCategory")]
        public List<FaceCategoryDetail> FaceCategoryXmls { get; set; }

        public FaceMatchingConfigV3Xml()
        {
            FaceMatchingConfigXmls = new List<FaceMatchingConfigDetailV3>();
            FaceCategoryXmls = new List<FaceCategoryDetail>();
        }
    }

    /// <summary>
    /// サーバー設定 (one face-matching server).
    /// </summary>
    [Serializable]
    public class FaceMatchingConfigDetail
    {
        [XmlAttribute("ServerID")]
        public string ServerID { get; set; }
        public string ServerIPAddress { get; set; }
        public string ServerPort { get; set; }
        public string ServerName { get; set; }

        public FaceMatchingConfigDetail()
        {
            ServerID = string.Empty;
            ServerIPAddress = string.Empty;
            ServerPort = string.Empty;
            ServerName = string.Empty;
        }
    }

    /// <summary>
    /// サーバー設定 V3: adds the KnowWho server name and the (encrypted) encryption key.
    /// </summary>
    [Serializable]
    public class FaceMatchingConfigDetailV3 : FaceMatchingConfigDetail
    {
        public string KnowWhoServerName { get; set; }
        public string ServerEncryptionKey { get; set; }

        public FaceMatchingConfigDetailV3()
        {
            KnowWhoServerName = string.Empty;
            ServerEncryptionKey = string.Empty;
        }
    }

    /// <summary>
    /// サーバー設定 V4 (used by V4-V6): adds the server model, version and operation mode.
    /// </summary>
    [Serializable]
    public class FaceMatchingConfigDetailV4 : FaceMatchingConfigDetailV3
    {
        public string ServerModel { get; set; }
        public string ServerVersion { get; set; }
        public string OperationMode { get; set; }

        public FaceMatchingConfigDetailV4()
        {
            ServerModel = string.Empty;
            ServerVersion = string.Empty;
            OperationMode = string.Empty;
        }
    }
}
