/*
 * Loads configuration from XML files under the common application data folder and caches it in
 * static tables, next to in-memory server and broker node records that callers set themselves.
 * FaceMatchingConfig.xml is read lazily into a flat name-to-text table by the first get or set
 * that finds the table empty. SetXmlConfigInfo changes only that table, and XmlWrite rewrites the
 * file from it. constants.xml is read lazily into a dictionary of name/value attributes, while
 * RegistryLib.xml is parsed again on every call. Clear empties the caches so the next lookup
 * rereads from disk, and file and parse errors are rethrown wrapped in FaceMatchingException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Lorvolin.FaceMatching.Utilitys
{
    public static class XmlConfig
    {
        /// <summary>
        /// Maps each element's local name to its text and is filled by Initialize. Keys are
        /// case-sensitive. The root element's name is stored too, mapped to whatever text comes
        /// before its first child.
        /// </summary>
        private static Hashtable xmlConfig = new Hashtable();
        // サーバリストメモリ (キー：サーバID、値：サーバ情報)
        private static Hashtable m_hstServer = new Hashtable();
        // プロパティ
        private static string m_BrokerNodeAddr = null;
        /// <summary>
        /// Used until SetBrokerNode supplies another value; the broker address stays null until
        /// then.
        /// </summary>
        private static string m_BrokerNodePort = "80";

        /// <summary>
        /// 定数読み込みxmlにて参照することがあるのでstatic
        /// </summary>
        private static Dictionary<string, string> _constants;

        public static class XmlFileName
        {
            /// <summary>
            /// Paths relative to the common application data folder; each reader combines them with
            /// that folder at call time.
            /// </summary>
            public static readonly string XML_PATH = @"LorvolinASE231/FaceMatchingConfig.xml";
            public static readonly string CONSTANT_XML_PATH = @"LorvolinASE231/constants.xml";
            public static readonly string REGISTRY_XML_PATH = @"LorvolinASE231/RegistryLib.xml";
        }

        public static class FaceMatchingConfigXmlConst
        {
            /// <summary>
            /// The table is keyed by element local name, so each of these must match an element
            /// name in FaceMatchingConfig.xml exactly, case included.
            /// </summary>
            public static readonly string SRV_PROTCOL = @"server-protocol";
            public static readonly string SRV_RepresentationHOST = @"server-host";
            public static readonly string SRV_RepresentationPORT = @"server-port";
            public static readonly string REQ_USERAGENT = @"request-useragent";
            public static readonly string REQ_TIMEOUT = @"request-timeout";
            public static readonly string SETTING_SIMILARITYVISIBLE = @"similarity_visible";
            public static readonly string SETTING_DATETIMEAUTOCHANGE = @"datetime_auto_change";
        }

        public static class ConstantsXmlConst
        {
            /// <summary>
            /// Matched against the name attribute of a constant element in constants.xml.
            /// </summary>
            public static readonly string SETTING_SIMILARITYVISIBLE = @"SimilarityVisible";
        }

        public static class RegistryLibXmlConst
        {
            public static readonly string INSTALL_INFO_ENCRYPTEDVERSION_KEY_NAME = @"EncryptedVersion";
            public static readonly string INSTALL_INFO_PRODUCTCATEGORY_KEY_NAME = @"ProductCategory";
            public static readonly string PRODUCT_VALUE = @"product";
        }

        /// <summary>
        /// A value type, so the table and returned lists hold copies: changing a field on a
        /// returned record does not change the stored one, though FMNodeList is a shared list
        /// reference.
        /// </summary>
        public struct ServerInfo
        {
            /// <summary>サーバIP</summary>
            public string IpAddr;
            /// <summary>ポート番号</summary>
            public string Port;
            /// <summary>サーバID</summary>
            public string ServerId;
            /// <summary>暗号化キー</summary>
            public string EncryptionKey;
            /// <summary>FMノード一覧</summary>
            public List<string> FMNodeList;

            public ServerInfo(string ip, string port, string svId)
            {
                this.IpAddr = ip;
                this.Port = port;
                this.ServerId = svId;
                // The constructor leaves the key and node list null; callers fill them in
                // afterwards if needed.
                this.EncryptionKey = null;
                this.FMNodeList = null;
            }
        }

        /// <summary>
        /// ブローカーノード情報を取得
        /// </summary>
        public static ServerInfo GetBrokerNode()
        {
            // Builds a new record on each call with the server ID fixed at "1"; the address is
            // null if SetBrokerNode was never called.
            ServerInfo svInfo = new ServerInfo(m_BrokerNodeAddr, m_BrokerNodePort, "1");
            return svInfo;
        }

        /// <summary>
        /// ブローカーノード情報を設定
        /// </summary>
        public static void SetBrokerNode(string addr, string port = "80")
        {
            m_BrokerNodeAddr = addr;
            m_BrokerNodePort = port;
        }

        /// <summary>
        /// サーバー情報を設定 (キー：サーバID)
        /// </summary>
        public static void SetServer(ServerInfo svInfo)
        {
            // Keyed by ServerId, so a second record with the same ID replaces the first; a null
            // ServerId makes the Hashtable indexer throw.
            m_hstServer[svInfo.ServerId] = svInfo;
        }

        /// <summary>
        /// サーバー情報一覧を取得
        /// Xmlから情報取得済み前提
        /// </summary>
        public static List<ServerInfo> GetAllServer()
        {
            List<ServerInfo> hstAllServerInfo = new List<ServerInfo>();

            try
            {
                // Hashtable enumeration order is unspecified, so the list order can differ from
                // the order of SetServer calls.
                foreach (ServerInfo svInfo in m_hstServer.Values)
                {
                    hstAllServerInfo.Add(svInfo);
                }
            }
            catch
            {

            }
            return hstAllServerInfo;
        }

        /// <summary>
        /// 指定したサーバIDのサーバー情報を取得
        /// Xmlから情報取得済み前提
        /// </summary>
        public static ServerInfo? GetServer(String svId)
        {
            ServerInfo? ret = null;
            try
            {
                // Compares each stored ServerId by string equality instead of indexing by key; the
                // result stays null when nothing matches, for example before any SetServer call.
                foreach (ServerInfo svInfo in m_hstServer.Values)
                {
                    if (svInfo.ServerId == svId)
                    {
                        ret = svInfo;
                    }
                }
            }
            catch
            {

            }
            return ret;
        }

        public static string GetXmlConfigInfo(string target)
        {
            try
            {
                string config_str = String.Empty;
                // An empty table means nothing has been loaded yet, so the file is read here. If
                // the file yields no elements, every later call reads it again. A missing key
                // returns an empty string, not null.
                if (xmlConfig != null && xmlConfig.Count != 0)
                {
                    if (xmlConfig.ContainsKey(target))
                    {
                        config_str = (string)xmlConfig[target];
                    }
                }
                else
                {
                    XmlConfig.Initialize();
                    if (xmlConfig != null && xmlConfig.Count != 0)
                    {
                        if (xmlConfig.ContainsKey(target))
                        {
                            config_str = (string)xmlConfig[target];
                        }
                    }
                }
                return config_str;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
        private static void Initialize()
        {
            XmlReader reader = null;
            try
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), XmlFileName.XML_PATH);
                reader = XmlReader.Create(path);
                string last_key = string.Empty;
                while (reader.Read())
                {
                    //要素を取得
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        last_key = reader.LocalName;
                        // Hashtable.Add throws on a repeated element name, which surfaces as a
                        // FaceMatchingException. ReadString on a leaf element leaves the reader on
                        // its end tag, which the next Read skips.
                        xmlConfig.Add(reader.LocalName, reader.ReadString());
                    }
                    //読み取り後に位置した子要素を取得
                    if (reader.NodeType == XmlNodeType.Element && last_key != reader.LocalName)
                    {
                        // ReadString on a parent such as config stops at its first child element
                        // and leaves the reader there, so the next Read would skip that child; it
                        // is recorded here instead. For
                        // <config><server-host>h</server-host><server-port>80</server-port></config>,
                        // config is added first, then server-host with "h" here, then server-port
                        // through the branch above.
                        xmlConfig.Add(reader.LocalName, reader.ReadString());
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            finally
            {
                // The reader is closed on failure too, but any entries added before the failure
                // stay in the table.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 指定したkeyに対するvalueをconstants.xmlから取得する。
        /// </summary>
        public static string GetConstantXmlInfo(string target)
        {
            try
            {
                string config_str = String.Empty;
                // Same lazy load as the config table: an empty dictionary triggers a read, and a
                // missing key gives an empty string.
                if (_constants != null && _constants.Count != 0)
                {
                    if (_constants.ContainsKey(target))
                    {
                        config_str = _constants[target];
                    }
                }
                else
                {
                    readConstantXmlFile();
                    if (_constants != null && _constants.Count != 0)
                    {
                        if (_constants.ContainsKey(target))
                        {
                            config_str = _constants[target];
                        }
                    }
                }

                return config_str;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// constants.xmlの全キーと値を取得する。
        /// </summary>
        public static Dictionary<string, string> GetConstantsDic()
        {
            if (_constants == null || _constants.Count == 0)
            {
                readConstantXmlFile();
            }
            // Returns the cached dictionary itself, so changes a caller makes to it alter later
            // lookups.
            return _constants;
        }

        private static void readConstantXmlFile()
        {
            // Replaced before loading, so a failed load leaves an empty dictionary and the next
            // lookup tries the file again.
            _constants = new Dictionary<string, string>();
            XmlDocument xdoc = null;
            try
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), XmlFileName.CONSTANT_XML_PATH);
                xdoc = new XmlDocument();
                // With no resolver, external DTDs and entities that the file refers to are not
                // fetched.
                xdoc.XmlResolver = null;
                xdoc.Load(path);
                XmlDocument clonedXdoc = (XmlDocument)xdoc.Clone();
                XmlNodeList nodelist = clonedXdoc.GetElementsByTagName("constant");
                for (int i = 0; i < nodelist.Count; i++)
                {
                    XmlElement xe = (XmlElement)nodelist.Item(i);
                    // GetAttribute returns an empty string for a missing attribute. A name that
                    // appears twice makes Dictionary.Add throw.
                    string key_word = xe.GetAttribute("name");
                    string value = xe.GetAttribute("value");
                    _constants.Add(key_word, value);
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// RegistryLib.xmlのkey要素一覧を読み込む。
        /// </summary>
        public static XmlNodeList readRegistryXmlFile()
        {
            XmlDocument xdoc = null;
            XmlNodeList nodelist = null;
            try
            {
                // Not cached: the file is parsed again on every call, and the returned node list
                // belongs to the cloned document.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), XmlFileName.REGISTRY_XML_PATH);
                xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.Load(path);
                XmlDocument clonedXdoc = (XmlDocument)xdoc.Clone();
                nodelist = clonedXdoc.GetElementsByTagName("key");
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            return nodelist;
        }

        public static void Clear()
        {
            // The broker node fields are left as they are; the next config or constant lookup
            // reloads from the files.
            XmlConfig.xmlConfig.Clear();
            m_hstServer.Clear();
            if (_constants != null)
            {
                _constants.Clear();
            }
        }

        public static void SetXmlConfigInfo(string target, string new_config)
        {
            try
            {
                // Changes stay in memory until XmlWrite runs. If loading produces an empty table,
                // the new value is not stored at all.
                if (xmlConfig != null && xmlConfig.Count != 0)
                {
                    if (xmlConfig.ContainsKey(target))
                    {
                        xmlConfig[target] = new_config;
                    }
                    else
                    {
                        xmlConfig.Add(target, new_config);
                    }
                }
                else
                {
                    XmlConfig.Initialize();
                    if (xmlConfig != null && xmlConfig.Count != 0)
                    {
                        if (xmlConfig.ContainsKey(target))
                        {
                            xmlConfig[target] = new_config;
                        }
                        else
                        {
                            xmlConfig.Add(target, new_config);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        public static void XmlWrite()
        {
            try
            {
                string configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), XmlFileName.XML_PATH);
                XmlDocument xd = new XmlDocument();
                // Declares utf-8, so the saved file starts with a utf-8 XML declaration.
                XmlDeclaration xmlDec = (XmlDeclaration)xd.CreateNode(XmlNodeType.XmlDeclaration, "", null);
                xmlDec.Encoding = "utf-8";
                xd.AppendChild(xmlDec);
                XmlElement xeRoot = xd.CreateElement("config");
                // Hashtable order is unspecified, so child elements can be written in a different
                // order than in the file that was read. Attributes and nesting, which Initialize
                // never recorded, are not written back.
                foreach (string key in xmlConfig.Keys)
                {
                    // Initialize also records the root element; it is the root here, not a child.
                    if (key == xeRoot.Name) continue;
                    string value = (string)xmlConfig[key];
                    XmlElement xeFirst = xd.CreateElement(key);
                    xeFirst.InnerText = value;
                    xeRoot.AppendChild(xeFirst);
                }
                xd.AppendChild(xeRoot);
                // Overwrites the file at the same path Initialize reads; if nothing was loaded,
                // only an empty config root is saved.
                xd.Save(configPath);
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
    }
}
