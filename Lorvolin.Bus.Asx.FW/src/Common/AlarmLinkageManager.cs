/*
 * Reads the alarm linkage XML once into sorted lists keyed by alarm ID and hands them out through
 * a lazily created single instance. The first access to Instance runs the private constructor,
 * which calls Load; Load parses every alarm element and its equipment elements, drops the face
 * matching alarm when the FaceSearch option is not licensed, and fills both lists. The file path
 * is fixed when the type is first used, as the aplxml folder beside the running assembly, unless
 * XmlPathName is changed before Load runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Xml;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// グループ連動で使用するアラームイベント一覧の情報を受け渡すクラス
    /// </summary>
    public class AlarmLinkageManager
    {
        #region [private メンバ変数]

        /// <summary>
        /// Holds the document read by the latest Load; each Load replaces it.
        /// </summary>
        private XmlDocument _reader;

        /// <summary>
        /// ID to name of each alarm that passed the license filter in Load; GetAsString looks names
        /// up here.
        /// </summary>
        private SortedList<int, string> _alarmType;

        #endregion

        #region [static メンバ変数]

        private static object _syncRoot = new object();

        private static AlarmLinkageManager _alarmTypeManager;

        /// <summary>
        /// Computed once when the type is first used, from the folder of the executing assembly.
        /// </summary>
        private static string _fileName = GetApplicationXmlPath() + "\\AlarmLinkage.xml";

        /// <summary>
        /// Static, so it is shared by every caller and replaced as a whole by each Load; it holds
        /// the same IDs as _alarmType.
        /// </summary>
        private static SortedList<int, AlarmInfo> _alrarmLinkageInfoList;

        #endregion

        #region [メソッド]

        /// <summary>
        /// AlarmTypeManagerを取得する。
        /// </summary>
        public static AlarmLinkageManager Instance
        {
            get
            {
                // Checked again inside the lock so two threads arriving together create only one
                // instance.
                if (_alarmTypeManager == null)
                {
                    lock (_syncRoot)
                    {
                        if (_alarmTypeManager == null)
                        {
                            // The constructor runs Load, so the XML is read on first access; if
                            // Load throws, the assignment does not happen, the field stays null
                            // and the next access tries again.
                            _alarmTypeManager = new AlarmLinkageManager();
                        }
                    }
                }
                return _alarmTypeManager;
            }
        }

        #endregion

        /// <summary>
        /// XMLファイルパス(ファイル名を含む)
        /// </summary>
        public static string XmlPathName
        {
            get { return AlarmLinkageManager._fileName; }
            // Takes effect for the first load only if set before Instance is first read;
            // afterwards it matters only for later calls to Load.
            set { AlarmLinkageManager._fileName = value; }
        }

        /// <summary>
        /// グループ連動で使用可能アラームイベントリスト
        /// </summary>
        public SortedList<int, string> GroupLinkageAlarmList
        {
            get { return _alarmType; }
        }

        /// <summary>
        /// グループ連動で使用可能アラームイベントのIDと機器種別リスト
        /// </summary>
        public SortedList<int, AlarmInfo> AlrarmLinkageInfoList
        {
            get { return AlarmLinkageManager._alrarmLinkageInfoList; }
        }

        /// <summary>
        /// ロード処理
        /// </summary>
        public void Load()
        {
            // Both lists are replaced before the file is read, so a repeated Load discards earlier
            // content, and a failing file read leaves them empty.
            this._alarmType = new SortedList<int, string>();

            this._reader = new XmlDocument();

            _alrarmLinkageInfoList = new SortedList<int, AlarmInfo>();

            //XMLファイルを開く
            _reader.Load(_fileName);
            XmlDocument doc = (XmlDocument)_reader.Clone();

            // Matches alarm elements at any depth in the document, not only direct children of the
            // root.
            XmlNodeList xmlAlarmList = doc.GetElementsByTagName("alarm");
            for (int i = 0; i < xmlAlarmList.Count; i++)
            {
                XmlElement xmlAlarm = (XmlElement)xmlAlarmList.Item(i);
                String alarmName = xmlAlarm.GetAttribute("name");
                // GetAttribute returns an empty string for a missing attribute and Convert.ToInt32
                // throws on it, so every alarm needs a numeric id; the same holds for option here
                // and for type on each equipment.
                int alarmId = Convert.ToInt32(xmlAlarm.GetAttribute("id"));
                AlarmInfo linkagtInfo = new AlarmInfo();
                linkagtInfo.AlarmID = alarmId;
                linkagtInfo.AlarmName = alarmName;

                // Takes equipment elements at any depth under this alarm, in document order.
                XmlNodeList xmlEquipmentList = xmlAlarm.GetElementsByTagName("equipment");
                for (int j = 0; j < xmlEquipmentList.Count; j++)
                {
                    XmlElement xmlEquipment = (XmlElement)xmlEquipmentList.Item(j);
                    AlarmEquipmentInfo equipment = new AlarmEquipmentInfo();
                    int type = Convert.ToInt32(xmlEquipment.GetAttribute("type"));
                    bool disp = Convert.ToBoolean(xmlEquipment.GetAttribute("child"));
                    string catalog = xmlEquipment.GetAttribute("catalog");
                    equipment.EquipmentType = type;
                    equipment.DispChild = disp;
                    equipment.Catalog = catalog;
                    linkagtInfo.EquipmentTypeList.Add(equipment);
                }

                // Example: option="1", name exactly "FACE MATCHING" and no FaceSearch in the
                // option list, so the alarm is left out of both lists; with option="0" or any
                // other name it is kept whatever the license.
                if (Convert.ToInt32(xmlAlarm.GetAttribute("option")) != 0
                    && alarmName == "FACE MATCHING"
                    && ConstantManager.OptionList.Contains(LicenceKeyManage.OptionFunction.FaceSearch) == false)
                {
                    continue;//FaceSearchのコードがあり、FaceSearchのオプションライセンスがなかったら抜ける。
                }

                // A repeated id makes SortedList.Add throw, which ends Load with the alarms read
                // so far left in the lists.
                _alarmType.Add(alarmId, alarmName);
                _alrarmLinkageInfoList.Add(alarmId, linkagtInfo);
            }

        }

        /// <summary>
        /// 指定したIDに対応するイベントを取得する。
        /// </summary>
        /// <param name="key">アラームID</param>
        /// <returns>イベント名</returns>
        public String GetAsString(int key)
        {
            // Unknown IDs, including ones dropped by the license filter, give an empty string
            // rather than an exception.
            if (this._alarmType.ContainsKey(key))
            {
                return this._alarmType[key];
            }
            return "";
        }

        /// <summary>
        /// 実行中アセンブリのフォルダパスを取得する
        /// </summary>
        /// <returns>実行中アセンブリのフォルダパス</returns>
        public static string GetAssemblyPath()
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            String fileFullName = myAssembly.Location;
            // The path is cut at the platform's directory separator. With no separator the index is -1
            // and Substring throws.
            int index = fileFullName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            string filePath = fileFullName.Substring(0, index);

            return filePath;
        }

        /// <summary>
        /// 指定したフォルダをArchivesフォルダからの階層で、aplxmlフォルダを追加する
        /// </summary>
        /// <returns>指定したフォルダをArchivesフォルダからの階層で、aplxmlフォルダを追加したフォルダパス</returns>
        public static string GetApplicationXmlPath()
        {
            // Example: an assembly at folder\Lib.dll gives folder from GetAssemblyPath and
            // folder\aplxml here.
            return GetAssemblyPath() + @"\aplxml";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmLinkageManager"/> class.
        /// </summary>
        private AlarmLinkageManager()
            : base()
        {
            // The constructor is private, so Instance is the only way to create the object, and
            // creating it always loads the file.
            this.Load();
        }
    }
}
