/*
 * Reads external device definitions from ExternalDevice.xml in the aplxml folder beside the
 * executing assembly, and exposes them through one lazily created instance. The first read of
 * Instance runs the private constructor, which calls Load to fill a list keyed by DeviceType. The
 * two lookup methods then search that list by key or by catalog name. The file path is fixed once,
 * when the type is initialized.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Lorvolin.Bus.Asx.FW.APLogLib;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    public class ExDeviceInfoManager
    {
        /// <summary>
        /// ロックオブジェクト
        /// </summary>
        private static object _syncRoot = new object();

        /// <summary>
        /// ファイル名
        /// </summary>
        private static string _fileName = GetApplicationXmlPath() + "\\" + "ExternalDevice.xml";

        /// <summary>
        /// データベースファイル
        /// </summary>
        private XmlDocument _reader;

        /// <summary>
        /// 自分自身をstatic保持
        /// </summary>
        private static ExDeviceInfoManager _instance;

        public static ExDeviceInfoManager Instance
        {
            get 
            {
                // The XML is read on the first access; if Load throws, _instance stays null and
                // the next access tries again.
                if (_instance == null)
                {
                    _instance = new ExDeviceInfoManager();
                }
                return _instance;
            }
        }


        /// <summary>
        /// Keyed by each element's DeviceType and kept in ascending key order.
        /// </summary>
        private SortedList<int, ExDeviceInfo> _exDeviceInfoList;

        public SortedList<int, ExDeviceInfo> ExDeviceInfoList
        {
            get { return _exDeviceInfoList; }
        }

        /// <summary>
        /// Value type, so entries read from the list are copies; changing one leaves the stored
        /// entry as it was.
        /// </summary>
        public struct ExDeviceInfo
        {
            private int _exDeviceID;
            private string _catalogName;
            private ExDeviceLevel _level;

            public int ExDeviceType
            {
                get { return _exDeviceID; }
                set { _exDeviceID = value; }
            }

            public string CatalogName
            {
                get { return _catalogName; }
                set { _catalogName = value; }
            }

            public ExDeviceLevel Level
            {
                get { return _level; }
                set { _level = value; }
            }
        }

        public enum ExDeviceLevel
        {
            Non = 0,
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4,
            Five = 5
        }

        private ExDeviceInfoManager()
        {
            Load();
        }

        /// <summary>
        /// 対応外部デバイス情報を返す
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ExDeviceInfoManager.ExDeviceInfo GetAsExDeviceInfo(int key)
        {
            // A missing key returns a default entry (ExDeviceType 0, CatalogName null, Level Non)
            // instead of throwing.
            if (_exDeviceInfoList.ContainsKey(key))
            {
                return _exDeviceInfoList[key];
            }
            else
            {
                return new ExDeviceInfoManager.ExDeviceInfo();
            }
        }

        /// <summary>
        /// カタログ名から拡張デバイスコードを返す
        /// </summary>
        /// <param name="catalogName"></param>
        /// <returns></returns>
        public int GetAsExDeviceType(string catalogName)
        {
            // Scans in ascending DeviceType order with case-sensitive equality, so when several
            // entries share a catalog name the smallest key is returned; -1 means no entry
            // matched.
            foreach (KeyValuePair<int, ExDeviceInfoManager.ExDeviceInfo> item in _exDeviceInfoList)
            {
                if (item.Value.CatalogName == catalogName)
                {
                    return item.Key;
                }
            }
            return -1;
        }

        private void Load()
        {
            APLog.Print("Fw", APLog.LogLevel.Debug,"ExDeviceInfoManager.Load()");
            _exDeviceInfoList
                = new SortedList<int, ExDeviceInfo>();

            _reader = new XmlDocument();
            // A missing or malformed file throws here.
            _reader.Load(_fileName);

            XmlDocument document = (XmlDocument)_reader.Clone();

            // XMLから取得
            XmlNodeList exDeviceNodes = document.GetElementsByTagName("ExDevice");

            // ループ
            for (int exIndex = 0; exIndex < exDeviceNodes.Count; exIndex++)
            {
                XmlElement exDeviceElement = (XmlElement)exDeviceNodes.Item(exIndex);
                // A non-numeric DeviceType or Level throws and ends the whole load.
                int deviceType = Convert.ToInt32(exDeviceElement.GetAttribute("DeviceType"));
                string catalogName = exDeviceElement.GetAttribute("CatalogName");
                // Any integer is accepted; values outside 0–5 become unnamed enum values instead
                // of failing.
                ExDeviceLevel level = (ExDeviceLevel)Convert.ToInt32(
                    Convert.ToInt32(exDeviceElement.GetAttribute("Level")));

                ExDeviceInfo item = new ExDeviceInfo();
                item.ExDeviceType = deviceType;
                item.CatalogName = catalogName;
                item.Level = level;

                // A repeated DeviceType makes Add throw and stops the load.
                _exDeviceInfoList.Add(item.ExDeviceType, item);
            }

        }

        public static string GetAssemblyPath()
        {
            Assembly assembly;
            assembly = Assembly.GetExecutingAssembly();
            string result = assembly.Location;
            // Keeps everything before the last separator, e.g. C:\app\fw.dll gives C:\app.
            int index = result.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            string directoryName = result.Substring(0, index);

            return directoryName;
        }

        public static string GetApplicationXmlPath()
        {
            // The result has no trailing separator; callers such as _fileName add their own.
            return GetAssemblyPath() + @"\aplxml";
        }
    }
}
