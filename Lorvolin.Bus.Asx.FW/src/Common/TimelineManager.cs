/*
 * Loads name/value pairs from Timeline.xml in the aplxml folder next to the executing assembly and
 * serves them as strings, or converted to int, bool, DateTime or TimeSpan. A lazily created single
 * instance loads the file in its constructor. Every getter goes through GetAsString, which throws
 * for an unknown name. The typed getters, apart from GetAsBool, throw ArgumentException when the
 * text does not convert.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// 定数管理クラス
    /// </summary>
    public class TimelineManager
    {
        /// <summary>
        /// 定数XML
        /// </summary>
        private XmlDocument _reader = null;

        /// <summary>
        /// 定数辞書
        /// </summary>
        private Dictionary<string, string> _timelineTable = null;

        /// <summary>
        /// ファイル名
        /// </summary>
        private static string _fileName = GetApplicationXmlPath() + @"\" + @"Timeline.xml";

        //===========================================================
        //Singleton
        //===========================================================
        private static TimelineManager _timelineManager = null;
        /// <summary>
        /// This lock guards only the creation of the instance; Load and the getters take no lock.
        /// </summary>
        private static object _syncRoot = new object();

        /// <summary>
        /// 定数管理
        /// </summary>
        private TimelineManager()
        {
            // An exception from Load, such as a missing or malformed file, leaves the instance
            // null, so the next Instance call tries again.
            Load();
        }

        /// <summary>
        /// 読込
        /// </summary>
        public void Load()
        {
            // The table is replaced before the file is read, so a later Load that fails leaves it
            // empty.
            _timelineTable = new Dictionary<string, string>();
            _reader = new XmlDocument();
            // A null resolver keeps the document from fetching external resources such as DTDs
            // while it loads.
            _reader.XmlResolver = null;
            _reader.Load(_fileName);

            XmlDocument xmlDocument = (XmlDocument)_reader.Clone();

            // Every element named constant is read, at any depth in the document.
            XmlNodeList nodelist = xmlDocument.GetElementsByTagName("constant");
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlElement node = (XmlElement)nodelist.Item(i);
                string key = node.GetAttribute("name");
                string value = node.GetAttribute("value");
                // A name that appears twice makes Add throw and ends the load part-way; a missing
                // attribute gives an empty string for the name or the value.
                _timelineTable.Add(key, value);
            }
        }

        /// <summary>
        /// 定数を取得
        /// </summary>
        /// <param name="key">キー名</param>
        /// <returns>対応する値</returns>
        public string GetAsString(string key)
        {
            if (_timelineTable.ContainsKey(key))
            {
                return _timelineTable[key];
            }
            else
            {
                throw new ArgumentException("キー名:" + key + "は定数定義xmlに存在しない");
            }
        }

        /// <summary>
        /// 定数を取得
        /// </summary>
        /// <param name="key">キー名</param>
        /// <returns>対応する値を整数へ変換したもの</returns>
        public int GetAsInt(string key)
        {
            string target = GetAsString(key);

            int result;
            if (int.TryParse(target, out result))
            {
                return result;
            }
            else
            {
                throw new ArgumentException("キー名:" + key + " 値:" + target + "はint型へ変換できない");
            }
        }

        /// <summary>
        /// 定数を取得
        /// </summary>
        /// <param name="key">キー名</param>
        /// <returns>対応する値を真偽値へ変換したもの</returns>
        public bool GetAsBool(string key)
        {
            string target = GetAsString(key);

            // Only the exact text "1" counts as true; "true", "0" or an empty value all give
            // false, and no conversion error is raised.
            if (target == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 定数を取得
        /// </summary>
        /// <param name="key">キー名</param>
        /// <returns>対応する値を日時へ変換したもの</returns>
        public DateTime GetAsDateTime(string key)
        {
            string target = GetAsString(key);

            DateTime result;
            // Parsing follows the current culture, so the same text can give different results on
            // differently configured machines.
            if (DateTime.TryParse(target, out result))
            {
                return result;
            }
            else
            {
                throw new ArgumentException("キー名:" + key + " 値:" + target + "はDateTime型へ変換できない");
            }
        }

        /// <summary>
        /// 定数を取得
        /// </summary>
        /// <param name="key">キー名</param>
        /// <returns>対応する値をTimeSpanへ変換したもの</returns>
        public TimeSpan GetAsTimeSpan(string key)
        {
            string target = GetAsString(key);

            TimeSpan result;
            // For example, "00:05:00" parses as five minutes and "1.02:00:00" as one day and two
            // hours.
            if (TimeSpan.TryParse(target, out result))
            {
                return result;
            }
            else
            {
                throw new ArgumentException("キー名:" + key + " 値:" + target + "はTimeSpan型へ変換できない");
            }
        }

        /// <summary>
        /// 定数管理のインスタンスを返す
        /// </summary>
        public static TimelineManager Instance
        {
            get
            {
                // The outer null check skips the lock once the instance exists; the inner check
                // handles two threads racing to create it.
                if (_timelineManager == null)
                {
                    lock (_syncRoot)
                    {
                        if (_timelineManager == null)
                            _timelineManager = new TimelineManager();
                    }
                }
                return _timelineManager;
            }
        }

        /// <summary> 
        /// アセンブリのパス取得(エクスプローラー形式) 
        /// </summary> 						 
        /// <returns>アセンブリのパス（例：c:dddd</returns> 											
        public static string GetAssemblyPath()
        {
            Assembly assemocly = Assembly.GetExecutingAssembly();		// 現在のアセンブリを取得
            string fileDir = assemocly.Location;						// ファイル名部分を含めたカレントのアセンブリにあるディレクトリを取得

            // ファイル名部分を除くファイルディレクトリパス
            int param = fileDir.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            // Keeps everything before the last separator, so a Location ending in "\bin\app.dll"
            // becomes the path ending in "\bin".
            string formPath = fileDir.Substring(0, param);

            return formPath;					// 値を返す
        }

        /// <summary> 
        /// APL-XMLフォルダのパスを取得
        /// </summary> 
        /// <returns>APL-XMLフォルダパス</returns> 												
        public static string GetApplicationXmlPath()
        {
            // Joins with a literal backslash rather than the platform separator that
            // GetAssemblyPath splits on.
            return TimelineManager.GetAssemblyPath() + @"\" + @"aplxml";
        }
    }
}
