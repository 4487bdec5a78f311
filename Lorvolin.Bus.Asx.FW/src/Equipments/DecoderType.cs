/*
 * Loads decoder type settings from Camera_H264DecodeType.xml, in the aplxml folder beside the
 * executing assembly, into a process-wide singleton. The first access to Instance creates it, and
 * its constructor calls Load. Load reads the default Range and Type from the first DefaultDecorder
 * element and builds one DecoderInfomation, a display name and type code, per DecorderInfo
 * element. XmlPathName changes the path, but the new path is read only by a later Load call, or by
 * the constructor if set before first access.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// デコーダータイプ情報 格納クラス
    /// </summary>
    public class DecoderInfomation
    {
        private string _dispCatalogName;
        /// <summary>
        /// Code value parsed from the element's Type attribute.
        /// </summary>
        private int _type;
        /// <summary>
        /// 表示名
        /// </summary>
        public string DispCatalogName
        {
            get { return _dispCatalogName; }
        }
        /// <summary>
        /// コード値
        /// </summary>
        public int Type
        {
            get { return _type; }
        }
        /// <summary>
        /// デフォルトインスタンス初期化情報
        /// </summary>
        /// <param name="format"></param>
        /// <param name="type"></param>
        public DecoderInfomation(string format, int type)
        {
            _dispCatalogName = format;
            _type = type;
        }
    }
    /// <summary>
    /// H.264デコードタイプの定義を管理するクラス
    /// </summary>
    public class DecoderTypeManager
    {
        private int _defRange = 0;
        private int _defDec = 0;
        private static DecoderTypeManager _instance;
        private static object _syncRoot = new Object();
        private XmlDocument _reader;
        /// <summary>
        /// Computed at type initialization from the executing assembly's location.
        /// </summary>
        private static string _fileName = GetApplicationXmlPath() + @"\Camera_H264DecodeType.xml";
        /// <summary>
        /// Static, so the list is shared. Each Load replaces it with a new list before the file is
        /// read, so a failed read leaves it empty or partly filled.
        /// </summary>
        private static List<DecoderInfomation> _decList;
        /// <summary>
        /// インスタンスを返します。
        /// </summary>
        public static DecoderTypeManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        // The outer test skips the lock once the instance exists; this inner test
                        // stops a second instance when two threads pass the outer test together.
                        if (_instance == null)
                        {
                            _instance = new DecoderTypeManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// ファイルパスを取得または設定します。
        /// </summary>
        public static string XmlPathName { get { return _fileName; } set { _fileName = value; } }
        /// <summary>
        /// デフォルト値（Range）
        /// </summary>
        public int DefaultRange { get { return _defRange; } }
        /// <summary>
        /// デフォルト値（Type）
        /// </summary>
        public int DefaultDecorder { get { return _defDec; } }
        /// <summary>
        /// デコーダタイプリストを返します。
        /// </summary>
        public List<DecoderInfomation> DecoderInfoList { get { return _decList; } }

        /// <summary>
        /// ファイルを読み込みます。
        /// </summary>
        public void Load()
        {
            _reader = new XmlDocument();
            _decList = new List<DecoderInfomation>();
            _reader.Load(_fileName);
            XmlDocument myData = (XmlDocument)_reader.Clone();
            XmlNodeList nodeList = myData.GetElementsByTagName("DefaultDecorder");
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlElement elem;
                elem = (XmlElement)nodeList.Item(i);
                // Only the first DefaultDecorder element is used; without one, DefaultRange and
                // DefaultDecorder keep their previous values, which are 0 on first load. A missing
                // attribute gives an empty string, and int.Parse then throws FormatException.
                _defRange = int.Parse(elem.GetAttribute("Range"));
                _defDec = int.Parse(elem.GetAttribute("Type"));
                break;
            }
            nodeList = myData.GetElementsByTagName("DecorderInfo");
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlElement elem;
                elem = (XmlElement)nodeList.Item(i);
                // Entries are added in document order, one per DecorderInfo element.
                DecoderInfomation di = new DecoderInfomation(elem.GetAttribute("DispCatalogName"), int.Parse(elem.GetAttribute("Type")));
                _decList.Add(di);
            }
        }

        private DecoderTypeManager()
        {
            Load();
        }

        /// <summary>
        /// カレントアセンブリパスを取得します。
        /// </summary>
        /// <returns></returns>
        public static string GetAssemblyPath()
        {
            System.Reflection.Assembly myAssemblyInfo =
                System.Reflection.Assembly.GetExecutingAssembly();

            //実行中のアセンブリのパスを取得
            string assyPath = myAssemblyInfo.Location;

            // フォルダを取得する
            int indexassyPathSplit = assyPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            // Cuts at the last directory separator, so dir\Lib.dll gives dir.
            string propertiesFileFolder = assyPath.Substring(0, indexassyPathSplit);
            return propertiesFileFolder;
        }

        /// <summary>
        /// XMLファイルパスを取得します。
        /// </summary>
        /// <returns></returns>
        public static string GetApplicationXmlPath()
        {
            // Appends \aplxml with a backslash separator on every platform.
            return GetAssemblyPath() + @"\aplxml";
        }
    }
}
