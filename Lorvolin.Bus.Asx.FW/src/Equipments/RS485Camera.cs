/*
 * Builds the list of RS-485 camera product names from RS485target.xml in the application XML
 * folder, taking the product attribute of each name element. Instance gives a shared, lazily
 * created object, and the public constructor allows separate ones. In both cases the list stays
 * null until Load is called, and each Load call replaces it with a fresh one.
 */
using System.Collections.ObjectModel;
using System.Xml;
using Lorvolin.Bus.Asx.FW.Common;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// RS485カメラの一覧を管理するクラス.
    /// </summary>
    public class RS485Camera
    {
        /// <summary>管理XMLパス</summary>
        private static string _fileName = ConstantManager.GetApplicationXmlPath() + @"\RS485target.xml";

        /// <summary>製品名保持</summary>
        private Collection<string> _rs485Cams;

        private XmlDocument _reader;

        private static object _syncRoot = new object();
        private static RS485Camera _RS485Camera;

        /// <summary>コンストラクタ</summary>
        public RS485Camera()
        {
        }

        /// <summary>
        /// 扱う全てのRS485カメラ情報をリストに追加する。
        /// </summary>
        public void Load()
        {
            _rs485Cams = new Collection<string>();
            _reader = new XmlDocument();
            // External references in the file are not resolved, because the resolver is removed
            // before loading.
            _reader.XmlResolver = null;

            _reader.Load(_fileName);

            // Names are read from this clone, while _reader keeps the document as loaded.
            XmlDocument copy = (XmlDocument)_reader.Clone();

            XmlNodeList nodes;
            string value;
            nodes = copy.GetElementsByTagName("name");

            for (int count = 0; count < nodes.Count; count++)
            {
                XmlElement element = (XmlElement)nodes.Item(count);

                // ノードから読み取り
                value = element.GetAttribute("product");

                _rs485Cams.Add(value);
            }

        }

        /// <summary>
        /// RS485カメラのリストを返す。
        /// </summary>
        public Collection<string> RS485CameraCollection()
        {
            // Returns the live collection, not a copy. A later Load assigns a new collection,
            // leaving lists returned earlier unchanged.
            return _rs485Cams;
        }

        /// <summary>INSTANCE</summary>
        public static RS485Camera Instance
        {
            get
            {
                if (_RS485Camera == null)
                {
                    lock (_syncRoot)
                    {
                        if (_RS485Camera == null)
                        {
                            _RS485Camera = new RS485Camera();
                        }
                    }
                }

                return _RS485Camera;
            }
        }
    }
}
