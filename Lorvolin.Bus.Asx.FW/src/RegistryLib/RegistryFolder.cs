/*
 * Loads named registry keys from one XML settings file into a process-wide singleton and hands
 * them out by name. The first read of Instance builds the object, and its constructor parses the
 * file, so XmlPathName must be set before that first read to change which file is parsed. Load
 * rebuilds the whole name-to-key dictionary, Load(string) replaces it with only the entries for
 * one name, GetKey looks a name up, and Save asks each held RegistryKey to save itself. Parsing
 * the contents of each key element is left to RegistryKey.Load.
 */
using System.Collections.Generic;
using System.Xml;
using Lorvolin.Bus.Asx.FW.Common;

namespace Lorvolin.Bus.Asx.FW.RegistryLib
{
    /// <summary>
    /// Registryのフォルダの全体管理を行うシングルトンクラスです。
    /// </summary>
    public sealed class RegistryFolder
    {
        /// <summary>静的フィールド
        /// </summary>
        /// XMLファイル
        private static string _fileName = ConstantManager.GetApplicationXmlPath() + @"\RegistryLib.xml";
        private static RegistryFolder _registryFolder;
        //スレッド同期用
        private static object _syncRoot = new object();
        private XmlDocument _reader;
        //key群を保持する。
        //nameをキー値としてRegistryKeyを保存。
        private Dictionary<string, RegistryKey> _keys = new Dictionary<string, RegistryKey>();

        /// <summary>コンストラクタです。
        /// </summary>
        private RegistryFolder()
        {
            Load();
        }

        /// <summary>
        /// Registryのフォルダ管理クラスのインスタンスを取得します。(シングルトンパターン)
        /// </summary>
        public static RegistryFolder Instance
        {
            get {
                //初回アクセス時に設定ファイルをLoad
                if (RegistryFolder._registryFolder == null)
                {
                    lock (_syncRoot)
                    {
                        // Checked again inside the lock so that two threads which both saw null do
                        // not each build and load an instance.
                        if (RegistryFolder._registryFolder == null)
                        {
                            // If the constructor throws because the file is missing or malformed,
                            // the field stays null and the next read of Instance tries the load
                            // again.
                            RegistryFolder._registryFolder = new RegistryFolder();
                        }
                    }
                }
                return RegistryFolder._registryFolder;
            }
        }

        /// <summary>
        /// 指定されたフォルダ名に一致するキーのレジストリを取得します。
        /// </summary>
        /// <param name="name">キー名</param>
        /// <returns>レジストリ</returns>
        public RegistryKey GetKey(string name)
        {
            // Throws KeyNotFoundException for a name that is not held, for example any name other
            // than the one passed to the last Load(string) call.
            return this._keys[name];
        }

        /// <summary>
        /// 設定XMLファイルの名称
        /// </summary>
        public static string XmlPathName
        {
            get { return _fileName; }
            // Changes the path for every later Load call, including the one run by the singleton
            // constructor if it is set before Instance is first read.
            set { _fileName = value; }
        }

        /// <summary>
        /// 指定されたファイル名でXMLファイルを読み込み、レジストリを取得します。
        /// </summary>
        public void Load()
        {
            _reader = new XmlDocument();
            // With no resolver, the parser does not fetch external resources such as DTDs that the
            // file references.
            _reader.XmlResolver = null;
            _reader.Load(_fileName);
            XmlDocument reader = (XmlDocument)_reader.Clone();
            XmlNodeList keysXmlNodeList = reader.GetElementsByTagName("key");
            Dictionary<string, RegistryKey> keys = new Dictionary<string, RegistryKey>();

            for (int i = 0; i < keysXmlNodeList.Count; i++)
            {
                XmlElement keyXmlNode = (XmlElement)keysXmlNodeList.Item(i);
                string key = keyXmlNode.GetAttribute("name");
                RegistryKey rKey = new RegistryKey();
                rKey.Load(keyXmlNode, true);
                // A duplicate name attribute throws ArgumentException. The keys are collected in
                // a new dictionary that replaces _keys only after all of them have been read.
                keys.Add(key, rKey);
            }
            _keys = keys;
        }

        /// <summary>
        /// 指定されたファイル名でXMLファイルを読み込み、指定されたキーのレジストリを取得します。
        /// </summary>
        public void Load(string key)
        {
            _reader = new XmlDocument();
            XmlDocument reader = (XmlDocument)_reader.Clone();

            //保持しているレジストリを破棄し、指定されたキーのみを読み込む
            _keys = new Dictionary<string, RegistryKey>();
            reader.XmlResolver = null;
            reader.Load(_fileName);

            XmlNodeList keysXmlNodeList = reader.GetElementsByTagName("key");
            for (int i = 0; i < keysXmlNodeList.Count; i++)
            {
                XmlElement keyXmlNode = (XmlElement)keysXmlNodeList.Item(i);
                string name = keyXmlNode.GetAttribute("name");

                // Only elements whose name equals the argument are kept. For example, with keys A,
                // B and C in the file, Load("B") leaves only B, and GetKey("A") then throws; a
                // second element named B makes Add throw.
                if (name == key)
                {
                    RegistryKey rKey = new RegistryKey();
                    rKey.Load(keyXmlNode, false);
                    _keys.Add(name, rKey);
                }
            }
        }

        /// <summary>
        /// ファイルにレジストリを保存します。
        /// XmlPathNameで設定されたファイル名でファイルを作成/上書きします。
        /// </summary>
        public void Save()
        {
            // Writes nothing itself; each RegistryKey saves its own content, so after Load(string)
            // only the keys for that one name are saved.
            foreach (KeyValuePair<string, RegistryKey> Key in this._keys)
            {
                RegistryKey rKey = Key.Value;
                rKey.Save();
            }
        }
    }
}
