/*
 * Lazily created singleton that loads name/value pairs from the constant elements of ApLog.xml
 * under the common application data folder and serves them as strings, ints, booleans, dates and
 * time spans. The constructor loads the file once, and Load can be called again to rebuild the
 * table from the file. Each typed getter goes through GetAsString, so a missing key always raises
 * ArgumentException; a value that cannot be parsed raises one too, except in GetAsBool.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Lorvolin.FaceMatching.Utilitys
{
    class LogManager
    {
        /// <summary>
        /// Computed once when the class is initialised, before any instance exists.
        /// </summary>
        private static string _fileName = GetApplicationXmlPath();

        private XmlDocument _reader;
        private Dictionary<string, string> _apLogTable;
        private static LogManager _logManager;
        private static object _syncRoot = new object();//排他制御用

        private LogManager()
        {
            Load();
        }

        //ファイル読込
        public void Load()
        {
            // A fresh dictionary on each load, so a reload drops keys that are no longer in the
            // file.
            _apLogTable = new Dictionary<string, string>();
            _reader = new XmlDocument();
            // With no resolver, external resources referenced from the document are not fetched
            // while loading.
            _reader.XmlResolver = null;
            // A missing or malformed file makes this throw; when called from the constructor, that
            // failure surfaces through Instance.
            _reader.Load(_fileName);

            // XMLから読み込んだ値をテーブルに格納
            XmlDocument document = (XmlDocument)_reader.Clone();
            // Every element named constant is read, wherever it is nested in the document.
            XmlNodeList constant_elements = document.GetElementsByTagName("constant");
            for (int j = 0; j < constant_elements.Count; ++j)
            {
                XmlElement current_element = (XmlElement)constant_elements.Item(j);
                string name = current_element.GetAttribute("name");
                string value = current_element.GetAttribute("value");
                // Dictionary.Add throws ArgumentException on a repeated name, so duplicate
                // constant names stop the load.
                _apLogTable.Add(name, value);
            }
        }

        //-------------------------------
        // データ取得ユーティリティ
        //-------------------------------

        public string GetAsString(string key)
        {
            if (_apLogTable.ContainsKey(key))
            {
                return _apLogTable[key];
            }
            else
            {
                throw new ArgumentException("キー名:" + key + "は定数定義xmlに存在しない");
            }
        }

        public int GetAsInt(string key)
        {
            string value = GetAsString(key);
            int retValue;
            if (int.TryParse(value, out retValue))
            {
                return retValue;
            }
            else
            {
                throw new ArgumentException("キー名:" + key + " 値:" + value + "はint型へ変換できない");
            }
        }

        public bool GetAsBool(string key)
        {
            string value = GetAsString(key);
            // Only the exact text "1" is true; "true", " 1" or any other value gives false rather
            // than an error.
            if (value == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public DateTime GetAsDateTime(string key)
        {
            string value = GetAsString(key);
            DateTime retValue;
            // Parsing follows the current culture's date formats.
            if (DateTime.TryParse(value, out retValue))
            {
                return retValue;
            }
            else
            {
                throw new ArgumentException("キー名:" + key + " 値:" + value + "はDateTime型へ変換できない");
            }
        }

        public TimeSpan GetAsTimeSpan(string key)
        {
            string value = GetAsString(key);
            TimeSpan retValue;
            if (TimeSpan.TryParse(value, out retValue))
            {
                return retValue;
            }
            else
            {
                throw new ArgumentException("キー名:" + key + " 値:" + value + "はTimeSpan型へ変換できない");
            }
        }

        /// <summary>
        /// インスタンス
        /// </summary>
        public static LogManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating an
                // instance.
                if (_logManager == null)
                {
                    lock (_syncRoot)
                    {
                        if (_logManager == null)
                        {
                            _logManager = new LogManager();
                        }
                    }
                }
                return _logManager;
            }
        }

        public static string GetApplicationXmlPath()
        {
            // Combine appends the folder-and-file part to the common application data folder.
            string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "LorvolinASE231/ApLog.xml");
            return path;
        }
    }
}
