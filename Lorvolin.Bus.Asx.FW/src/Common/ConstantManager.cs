/*
 * Builds one process-wide store of named string settings and turns them into typed values and
 * image file paths. The single object comes from Instance. Its constructor fills a dictionary from
 * the "constant" elements of constants.xml and then forces or defaults several device limits. It
 * also reads camera titles from a CSV file in the same aplxml folder and stores the OS version
 * read through WMI. The static edition, lineup, destination and option-list fields are set by
 * outside code, and OptionList must be filled before ChangeMaxSequence or ChangeMaxAlarmLog runs,
 * because both pick their defaults from it. Non-empty image paths built here join the assembly
 * folder, the IconBmpDir value and a stored file name with no separator added between them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Lorvolin.Bus.Asx.FW.Common.LicenceKeyManage;
using System.Windows.Forms;
using System.IO;
namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// The constructor is private, so Instance is the only way to get an object. The constants
    /// dictionary and camera titles live on that object, while the edition, lineup, destination and
    /// option list are static and shared by every caller in the process.
    /// </summary>
    public class ConstantManager {
        #region 定数生成関連

        /// <summary>
        /// 定数xmlのシーケンス保持最大数のキー名
        /// </summary>
        private const string MaxSequenceKey = "MaxSequence";

        /// <summary>
        /// 定数xmlのアラームログ保持最大数のキー名
        /// </summary>
        private const string MaxAlarmLogKey = "MaxAlarmLog";

        /// <summary>
        /// 定数xmlのアラームログ削除時保持数のキー名
        /// </summary>
        private const string AfterDelAlarmLogKey = "AfterDelAlarmLog";

        /// <summary>
        /// X10i Professional契約時のシーケンスの保持最大数
        /// </summary>
        private const string maxSequenceNormalString = "10";

        /// <summary>
        /// X10i Professional契約時のアラームログの保持最大数
        /// </summary>
        private const string maxAlarmLog = "30300";

        /// <summary>
        /// X10i Professional契約時のアラームログの削除時保持数
        /// </summary>
        private const string afterDelAlarmLog = "30000";

        /// <summary>
        /// X10i Reporting契約時のシーケンスの保持最大数
        /// </summary>
        private const string maxSequenceReportingString = "20";

        /// <summary>
        /// X10i Reporting契約時のアラームログの保持最大数
        /// </summary>
        private const string maxAlarmLogReporting = "60600";

        /// <summary>
        /// X10i Reporting契約時のアラームログの削除時保持数
        /// </summary>
        private const string afterDelAlarmLogReporting = "60000";

        #endregion

        /// <summary>
        /// カメラタイトル定義ファイルからタイトルを取得した情報
        /// </summary>
        private struct CameraTitleInfo
        {
            /// <summary>
            /// xml格納タイトル１
            /// </summary>
            public string title1;

            /// <summary>
            /// xml格納タイトル２
            /// </summary>
            public string title2;
        }

        #region エディションタイプ

        /// <summary>
        /// エディションタイプ
        /// </summary>
        public enum EditionType
        {
            /// <summary>
            /// 未使用(初期値)
            /// </summary>
            None,

            /// <summary>
            /// デモ版
            /// </summary>
            Demo,

            /// <summary>
            /// 製品デモ版
            /// </summary>
            ProductDemo,

            /// <summary>
            /// 製品版
            /// </summary>
            Product,

            /// <summary>
            /// ASR500デモ版
            /// </summary>
            ProductASR500Demo,

            /// <summary>
            /// ASR500製品版
            /// </summary>
            ProductASR500
        }

        /// <summary>
        /// エディションタイプ
        /// </summary>
        private static EditionType _editionType = EditionType.None;

        #region プロパティ

        /// <summary>
        /// エディションタイプ
        /// </summary>
        public static EditionType Edition
        {
            get
            {
                return _editionType;
            }
            set
            {
                // The value is stored without a check, and any EditionType, including None, is
                // read back by every caller. The image name methods below take the edition as an
                // int matching these implicit numbers: None 0, Demo 1, ProductDemo 2, Product 3,
                // ProductASR500Demo 4 and ProductASR500 5.
                _editionType = value;
            }
        }
        #endregion

        #endregion

        #region ラインナップ

        /// <summary>
        /// 定数xmlに記載されているASM20の値
        /// </summary>
        public const string LINEUP_ASM20_VALUE = "190";
        /// <summary>
        /// 表示文字列ASM20
        /// </summary>
        public const string LINEUP_ASM20_STRING = "ASM20";
        /// <summary>
        /// 定数xmlに記載されているASM200PROの値
        /// </summary>
        public const string LINEUP_ASM200_VALUE = "200";
        /// <summary>
        /// 表示文字列ASM200PRO
        /// </summary>
        public const string LINEUP_ASM200_STRING = "ASM200";
        /// <summary>
        /// ラインナップ種別
        /// </summary>
        public enum LineupValue
        {
            /// <summary>
            /// ラインナップ未設定
            /// </summary>
            None = 0,
            /// <summary>
            /// ASM20
            /// </summary>
            ASM20 = 190,
            /// <summary>
            /// ASM200PRO
            /// </summary>
            ASM200 = 200,
        }

        /// <summary>
        /// ラインナップタイプ
        /// </summary>
        private static LineupValue _lineup = LineupValue.None;

        #region プロパティ

        /// <summary>
        /// ライセンスCD抽出情報 ラインナップタイプ
        /// </summary>
        public static LineupValue Lineup
        {
            get
            {
                return _lineup;
            }
            set
            {
                // Nothing is validated. A cast from any int is stored as is, because enum casts
                // are not range-checked. The numbers 190 and 200 equal the text of
                // LINEUP_ASM20_VALUE and LINEUP_ASM200_VALUE, so parsing one of those strings and
                // casting the result gives the matching member.
                _lineup = value;
            }
        }
        #endregion

        #endregion

        #region オプションライセンス

        /// <summary>
        /// ASM100L1の値
        /// </summary>
        public const string LINEUP_ASM100_L1_VALUE = "1";

        /// <summary>
        /// ASM100L2の値
        /// </summary>
        public const string LINEUP_ASM100_L2_VALUE = "2";

        /// <summary>
        /// ASM100L3の値
        /// </summary>
        public const string LINEUP_ASM100_L3_VALUE = "3";

        /// <summary>
        /// ASM100L4の値
        /// </summary>
        public const string LINEUP_ASM100_L4_VALUE = "4";

        /// <summary>
        /// ASM100E1の値
        /// </summary>
        public const string LINEUP_ASM100_E1_VALUE = "10";

        /// <summary>
        /// ASM100E2の値
        /// </summary>
        public const string LINEUP_ASM100_E2_VALUE = "20";

        /// <summary>
        /// ASM10-E101の値
        /// </summary>
        public const string LINEUP_ASM10_E101_VALUE = "110";

        /// <summary>
        /// ASM10-L103の値
        /// </summary>
        public const string LINEUP_ASM10_L103_VALUE = "103";

        /// <summary>
        /// ASM10-L103Aの値
        /// </summary>
        public const string LINEUP_ASM10_L103A_VALUE = "1031";

        /// <summary>
        /// オプションライセンスリスト
        /// </summary>
        private static List<LicenceKeyManage.OptionFunction> _optionList = new List<LicenceKeyManage.OptionFunction>();

        #region プロパティ

        /// <summary>
        /// ライセンスCD抽出情報 入手したオプションライセンスリスト
        /// </summary>
        public static List<LicenceKeyManage.OptionFunction> OptionList
        {
            get
            {
                return _optionList;
            }
            set
            {
                // The setter replaces the list object itself. ChangeMaxSequence and
                // ChangeMaxAlarmLog call Contains on whichever list is current when they run, so
                // the list must be non-null and already filled at that point.
                _optionList = value;
            }
        }

        #endregion
        #endregion
        #region 販売先別定義

        /// <summary>
        /// 販売先
        /// </summary>
        public enum DestinationType
        {
            /// <summary>
            /// 未使用(初期値)
            /// </summary>
            None,

            /// <summary>
            /// 国内向け
            /// </summary>
            Japan,

            /// <summary>
            /// 海外向け
            /// </summary>
            Foreign
        }

        /// <summary>
        /// 販売先
        /// </summary>
        private static DestinationType _destination = DestinationType.None;

        #region プロパティ

        /// <summary>
        /// 販売先(海外向けかそれ以外か)
        /// </summary>
        public static DestinationType Destination
        {
            get
            {
                return _destination;
            }
            set
            {
                _destination = value;
            }
        }
        #endregion

        #endregion

        #region コンストラクタ

        /// <summary>
        /// ConstantManagerDataを生成し、
        /// constants.xmlを読み込みます。
        /// </summary>
        private ConstantManager() { 
            // Load runs first. If constants.xml is missing or malformed, its exception leaves the
            // constructor before GetOSVersion is reached, and no object is created.
            Load();
            GetOSVersion();
        }

        #endregion
        #region ConstantManager初期化

        /// <summary>
        /// スレッドセーフ用ロックオブジェクト
        /// </summary>
        private static Object _syncRoot = new Object();

        /// <summary>
        /// ConstantManagerのインスタンス
        /// </summary>
        private static ConstantManager _constantManager;

        /// <summary>
        /// 各プロパティを初期化します。    
        /// </summary>
        public static ConstantManager Instance {
            get {
                // The unlocked null test lets later calls skip the lock once the object exists.
                // The second test inside the lock stops two threads that both saw null from each
                // creating an object.
                if (_constantManager == null) {
                    lock (_syncRoot) {
                        if (_constantManager == null) {
                            // If the constructor throws, the field stays null. The exception goes
                            // to the caller of Instance, and the next access tries to create the
                            // object again.
                            _constantManager = new ConstantManager();
                        }
                    }
                }
                // Every later call returns the same object, so the Change methods and any repeated
                // Load act on the one dictionary that all callers read.
                return _constantManager;
            }
        }
        #endregion

        #region xml読み込み

        #region xmlファイル名及びパス

        /// <summary>
        /// 定数xmlへのパス
        /// <example>C:\MyApp\aplxml\constants.xml</example>
        /// </summary>
        private static string _fileName = ConstantManager.GetApplicationXmlPath() + "\\constants.xml";
        #region プロパティ

        /// <summary>
        /// 使用するXMLファイルパスを格納するプロパティ。
        /// </summary>
        public static string XmlPathName {
            get {
                return _fileName;
            }
            set {
                // Changing the path after the object exists has no effect until Load is called
                // again. The camera title CSV path is a separate static field and does not follow
                // this one.
                _fileName = value;
            }
        }
        #endregion

        #endregion

        #region xml生成およびデリゲート、コレクション生成

        /// <summary>
        /// constants.xmlを
        /// 読み込みます。
        /// </summary>
        public void Load() {
            // A fresh dictionary is made on every call. A second Load therefore drops the entries
            // added by ChangeMaxSequence and ChangeMaxAlarmLog until those methods run again. The
            // camera title dictionary is not recreated here.
            _constants = new Dictionary<string, string>();

            _reader = new XmlDocument();
            // With no resolver, external resources the file refers to, such as a DTD, are not
            // fetched while it loads.
            _reader.XmlResolver = null;
            // This throws if the file is missing or not well-formed XML. Nothing here catches the
            // error, so it reaches the caller, and when called from the constructor it stops
            // Instance.
            _reader.Load(_fileName);

            // The walk below runs over a deep copy, so _reader keeps the document exactly as it
            // was loaded.
            XmlDocument doc = (XmlDocument)_reader.Clone();

            // GetElementsByTagName matches "constant" elements at any depth, in document order,
            // whatever their parent element.
            XmlNodeList nodeList = doc.GetElementsByTagName("constant");
            for (int ii = 0; ii < nodeList.Count; ii++) {
                XmlElement element = (XmlElement)nodeList.Item(ii);

                // A missing attribute reads as an empty string, not null. An element without a
                // name is stored under the empty key, and one without a value stores an empty
                // string.
                string name = element.GetAttribute("name");
                string value = element.GetAttribute("value");
                // Add throws ArgumentException when two elements share a name. That stops Load
                // before any of the limits below are applied.
                _constants.Add(name, value);
            }

            // These literals are the values written into the dictionary below. Some of them
            // replace whatever the file says, and others only fill a missing key, as each block
            // shows.
            int maxRecorder = 100;
            int maxIndependenceEncoder = 64;
            int maxIndependenceCamera = 256;
            int maxIndependenceDecoder = 10;
            int maxCameraGroup = 2000;
            int maxFaceServer = 10;
            int maxIndependenceNetworkMic = 256;
            int maxAlarmLinkage = 512;
            int maxExDeviceLinkage = 65535;
            int maxCategory = 10;

            //録画装置最大接続台数
            string maxRecorderString = maxRecorder.ToString();
            // MaxRecorder is always set to "100", whatever constants.xml holds. The next three
            // blocks do the same for encoders ("64"), cameras ("256") and network microphones
            // ("256"), so the file cannot change these four limits.
            if ( _constants.ContainsKey("MaxRecorder")) {
                _constants["MaxRecorder"] = maxRecorderString;
            } else {
                _constants.Add("MaxRecorder", maxRecorderString);
            }

            //独立エンコーダ最大数
            string maxIndependenceEncoderString = maxIndependenceEncoder.ToString();
            if (_constants.ContainsKey("MaxIndependenceEncoder")) {
                _constants["MaxIndependenceEncoder"] = maxIndependenceEncoderString;
            } else {
                _constants.Add("MaxIndependenceEncoder", maxIndependenceEncoderString);
            }

            //独立カメラ最大数
            string maxIndependenceCameraString = maxIndependenceCamera.ToString();
            if (_constants.ContainsKey("MaxIndependenceCamera")) {
                _constants["MaxIndependenceCamera"] = maxIndependenceCameraString;
            } else {
                _constants.Add("MaxIndependenceCamera", maxIndependenceCameraString);
            }

            //独立ネットワークマイク最大数
            string maxIndependenceNetworkMicString = maxIndependenceNetworkMic.ToString();
            if (_constants.ContainsKey("MaxIndependenceNetworkMic"))
            {
                _constants["MaxIndependenceNetworkMic"] = maxIndependenceNetworkMicString;
            }
            else
            {
                _constants.Add("MaxIndependenceNetworkMic", maxIndependenceNetworkMicString);
            }

            //独立デコーダ最大数
            string maxIndependenceDecoderString = maxIndependenceDecoder.ToString();
            int defaultMaxIndependenceDecoder;
            // The file's decoder limit is kept only if it parses as an integer from 1 to 100. For
            // example, "50" stays, while "0", "150" or "ten" become "10". A missing key is added
            // as "10".
            if (_constants.ContainsKey("MaxIndependenceDecoder"))
            {
                if (Int32.TryParse(_constants["MaxIndependenceDecoder"], out defaultMaxIndependenceDecoder))
                {
                    if (defaultMaxIndependenceDecoder < 1 || defaultMaxIndependenceDecoder > 100)
                    {
                        _constants["MaxIndependenceDecoder"] = maxIndependenceDecoderString;
                    }
                }
                else
                {
                    _constants["MaxIndependenceDecoder"] = maxIndependenceDecoderString;
                }
            }
            else
            {
                _constants.Add("MaxIndependenceDecoder", maxIndependenceDecoderString);
            }
            //独立カメラグループ
            string maxCameraGroupString = maxCameraGroup.ToString();
            string groupSearch;
            // When GroupSearch is absent, TryGetValue leaves groupSearch null, and the comparison
            // below is false.
            _constants.TryGetValue("GroupSearch", out groupSearch);
            // MaxCameraGroup is forced to "2000" only when GroupSearch is exactly "1". Otherwise
            // the file's value, or no entry at all, is left in place, so
            // GetAsInt("MaxCameraGroup") can throw in that case.
            if (groupSearch == "1")
            {
               _constants["MaxCameraGroup"] = maxCameraGroupString;
            }
            //顔認証機器群
            string maxFaceServerString = maxFaceServer.ToString();
            // From here on the file value wins. MaxFaceServer "10", MaxAlarmLinkage "512",
            // MaxExDeviceLinkage "65535" and MaxCategory "10" are added only when their key is
            // missing, and a value present in the file is not checked.
            if (!_constants.ContainsKey("MaxFaceServer"))
            {
                _constants.Add("MaxFaceServer", maxFaceServerString);
            }
            //アラーム連動設定数
            string maxAlarmLinkageString = maxAlarmLinkage.ToString();
            if (!_constants.ContainsKey("MaxAlarmLinkage"))
            {
                _constants.Add("MaxAlarmLinkage", maxAlarmLinkageString);
            }
            //外部アラーム種別数
            string maxExDeviceLinkageString = maxExDeviceLinkage.ToString();
            if (!_constants.ContainsKey("MaxExDeviceLinkage"))
            {
                _constants.Add("MaxExDeviceLinkage", maxExDeviceLinkageString);
            }
            //アラームカテゴリ数
            string maxCategoryString = maxCategory.ToString();
            if (!_constants.ContainsKey("MaxCategory"))
            {
                _constants.Add("MaxCategory", maxCategoryString);
            }

            //カメラタイトル
            string _equipmentUrl = "";
            int _channel = 0;
            string _camtitle1 = "";
            string _camtitle2 = "";
            string _lineBuffer = "";
            // Any exception while reading the CSV, including a missing file, is caught by the
            // empty handler below. Titles are therefore optional: Load still finishes with the
            // constants in place and keeps whatever titles were stored before the failure.
            try
            {
                // The path comes from _CameraTitlefileName. The StreamReader reads the file as
                // UTF-8 unless a byte order mark names another encoding.
                using (var reader = new System.IO.StreamReader(_CameraTitlefileName))
                {
                    while (!reader.EndOfStream)
                    {
                        _lineBuffer = reader.ReadLine();
                        // Each line must have exactly four comma-separated fields: URL, channel,
                        // title 1 and title 2. Blank lines, lines with more or fewer fields, and
                        // titles that contain a comma are all skipped without an error.
                        var values = _lineBuffer.Split(',');
                        if (values.Length != 4)
                        {
                            continue;
                        }
                        // The URL is kept exactly as written. Surrounding spaces stay part of the
                        // key, and GetCameraTitle must be given the same text.
                        _equipmentUrl = values[0];
                        // int.Parse throws on a non-numeric or space-padded channel. The catch
                        // then ends reading, keeping the lines stored before it and dropping the
                        // rest of the file.
                        _channel = int.Parse( values[1]);
                        // Channel 0 is stored as channel 1, so a line "url,0,A,B" answers
                        // GetCameraTitle(url, 1, n). If the file also has "url,1,..." for the same
                        // URL, whichever line comes first is the one kept.
                        if (_channel == 0)
                        {
                            _channel = 1;
                        }
                        _camtitle1 = values[2];
                        _camtitle2 = values[3];
                        // Titles are grouped per equipment URL, compared exactly and
                        // case-sensitively, and then per channel number.
                        if (!_cameraTitleList.ContainsKey(_equipmentUrl))
                        {
                            var _chList = new Dictionary<int, CameraTitleInfo>();
                            _cameraTitleList.Add(_equipmentUrl, _chList);
                        }
                        // The first line for a URL and channel wins, and later duplicates are
                        // ignored. Because this dictionary is never cleared, calling Load again
                        // cannot change titles already stored.
                        if (!_cameraTitleList[_equipmentUrl].ContainsKey(_channel))
                        {
                            var _camTitle = new CameraTitleInfo();
                            _camTitle.title1 = _camtitle1;
                            _camTitle.title2 = _camtitle2;
                            _cameraTitleList[_equipmentUrl].Add(_channel, _camTitle);
                        }

                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 定数xmlに格納されているキーが
        /// 格納されているかどうか
        /// 確認します。
        /// </summary>
        /// <param name="key">
        /// 格納されているか確認するキー
        /// </param>
        /// <returns>
        /// 引数で渡したキーが格納されているかを格納した値。
        /// </returns>
        public bool CheckKey(string key) {
            // This lets callers treat an absent key as a default instead of catching the
            // ArgumentException from GetAsString. The image name methods below use it this way
            // with DemoLicenceLogoVisible.
            return _constants.ContainsKey(key);
        }


        /// <summary>
        /// 定数xml xmlキー配列
        /// </summary>
        private XmlDocument _reader;

        /// <summary>
        /// 定数xml ディクショナリ配列
        /// </summary>
        private Dictionary<string, string> _constants;

        /// <summary>
        /// カメラタイトルリスト
        /// </summary>
        private Dictionary<string, Dictionary<int, CameraTitleInfo>> _cameraTitleList = new Dictionary<string, Dictionary<int, CameraTitleInfo>>();

        #endregion

        #endregion

        #region 値置き換え

        /// <summary>
        /// 指定されたキーの値を取得します。
        /// </summary>
        /// <param name="key">取得するキー</param>
        /// <returns>指定したキーの値（string）</returns>
        /// <exception cref="System.ArgumentException">キー存在エラー</exception>
        public string GetAsString(string key) {
            // This looks only in the dictionary built by Load and the Change methods, not in the
            // XML document. An unknown key raises ArgumentException with the key in its message,
            // and a null key makes the dictionary throw ArgumentNullException.
            if (_constants.ContainsKey(key)) {
                return _constants[key];
            } else
                throw new ArgumentException("キー名:" + key + "は定数定義xmlに存在しない");
        }

        /// <summary>
        /// 指定されたキーの値を取得します。
        /// </summary>
        /// <param name="key">取得するキー</param>
        /// <returns>指定したキーの値（int）</returns>
        /// <exception cref="System.ArgumentException">キー存在エラー</exception>
        /// <exception cref="System.ArgumentException">数値型変換エラー</exception>
        public int GetAsInt(string key) {
            // A missing key passes on the ArgumentException from GetAsString. Parsing uses the
            // integer number style of the current culture, so "42" returns 42, while "4.2", "" or
            // a value beyond Int32 throws ArgumentException.
            string str = GetAsString(key);
            int value;
            if (Int32.TryParse(str, out value)) {
                return value;
            } else
                throw new ArgumentException(
                    "キー名:" + key +
                    " 値:" + str +
                    "はint型へ変換できない");
        }

        /// <summary>
        /// 指定されたキーの値を取得します。
        /// </summary>
        /// <param name="key">取得するキー</param>
        /// <returns>指定したキーの値（DateTime）</returns>
        /// <exception cref="System.ArgumentException">キー存在エラー</exception>
        /// <exception cref="System.ArgumentException">数値型変換エラー</exception>
        public DateTime GetAsDateTime(string key) {
            // DateTime.TryParse reads the text using the current culture. The same stored value
            // can therefore parse to different dates on machines with different regional settings,
            // and text that fails becomes ArgumentException.
            string str = GetAsString(key);
            DateTime value;
            if (DateTime.TryParse(str, out value)) {
                return value;
            } else
                throw new ArgumentException(
                    "キー名:" + key +
                    " 値:" + str +
                    "はDateTime型へ変換できない");
        }

        /// <summary>
        /// 指定されたキーの値を取得します。
        /// </summary>
        /// <param name="key">取得するキー</param>
        /// <returns>指定したキーの値（TimeSpan）</returns>
        /// <exception cref="System.ArgumentException">キー存在エラー</exception>
        /// <exception cref="System.ArgumentException">数値型変換エラー</exception>
        public TimeSpan GetAsTimeSpan(string key) {
            // Text such as "00:05:00" gives five minutes. A bare number such as "5" is read by
            // TimeSpan.TryParse as five days.
            string str = GetAsString(key);
            TimeSpan value;
            if (TimeSpan.TryParse(str, out value)) {
                return value;
            } else
                throw new ArgumentException(
                    "キー名:" + key +
                    " 値:" + str +
                    "はTimeSpan型へ変換できない");
        }

        /// <summary>
        /// 指定されたキーの値を取得します。
        /// </summary>
        /// <param name="key">取得するキー</param>
        /// <returns>指定したキーの値（float）</returns>
        /// <exception cref="System.ArgumentException">キー存在エラー</exception>
        /// <exception cref="System.ArgumentException">数値型変換エラー</exception>
        public float GetAsFloat(string key) {
            // float.TryParse uses the current culture's separators. Where the comma is the decimal
            // mark, "1.5" may fail or be read as 15, so stored values must suit the machine's
            // settings.
            string str = GetAsString(key);
            float value;
            if (float.TryParse(str, out value)) {
                return value;
            } else
                throw new ArgumentException(
                    "キー名:" + key +
                    " 値:" + str +
                    "はfloat型へ変換できない");
        }
        #endregion

        #region xmlファイル名・キー格納配列

        #region アップロード・ダウンロードおよびバックアップページ

        #region パス名

        #region アプリケーションxmlパス

        /// <summary>
        /// アプリケーションxmlパスの取得
        /// </summary>
        /// <returns>アプリケーションxmlパス</returns>
        public static string GetApplicationXmlPath() {
            // The folder is formed by adding a backslash to GetAssemblyPath. The default
            // constants.xml path is built from it, and GetCameraTitlePath returns the same string.
            return GetAssemblyPath() + "\\aplxml";
        }

        #endregion

        #region ユーザxmlパス
        /// <summary>
        /// ユーザxmlパスの取得
        /// </summary>
        /// <returns>ユーザxmlパス</returns>
        public static string GetUserXmlPath() {
            // This is the usrxml folder beside the assembly, built the same way. This class only
            // builds the path and never reads or writes files there.
            return GetAssemblyPath() + "\\usrxml";
        }

        #endregion

        #region バックアップパス

        /// <summary>
        /// バックアップパスの取得
        /// </summary>
        /// <returns>バックアップパス</returns>
        public static string GetBackupPath() {
            // This is the backup folder beside the assembly. Like the user folder, it is only a
            // string here, and nothing checks whether the folder exists.
            return GetAssemblyPath() + "\\backup";
        }

        #endregion
        #endregion
        #endregion

        #region 地図アイコン

        #region サブメソッド

        /// <summary>
        /// 地図アイコンに表示するカメラ方向を示すアイコンのファイル名を返します。
        /// </summary>
        /// <param name="id">カメラ姿勢</param>
        /// <param name="pantilttype">表示している地図にあるカメラのパン・チルト情報</param>
        /// <param name="state">カメラステート情報</param>
        /// <param name="_selectFileName">変更されたアイコンファイル名</param>
        /// <returns>ファイル名</returns>
        public string GetFileNameOfCameraIconOnMap(int id, int pantilttype, int state, string _selectFileName) {
            // The valid ranges are id 0 to 8, state 0 to 2, and pantilttype 1 to 20, 24, 200 or
            // 201. Any other value throws ArgumentException before the override name is looked at.
            // The key rows hold ids 0 to 7 only, so id 8 without an override name throws it too.
            if (0 > id || id > 8)
                throw new ArgumentException("id不正:" + id);
            if (0 > state || state > 2)
                throw new ArgumentException("state不正:" + state);
            if ((( 1 > pantilttype || pantilttype > 20) && ( 200 != pantilttype) 
                && (201 != pantilttype) && (24 > pantilttype || pantilttype > 24)))
                throw new ArgumentException("pantilttype不正:" + pantilttype);

            // A non-empty override name is returned as given, without the assembly folder or
            // IconBmpDir prefix, so it must already be a usable path. It must not be null, because
            // its Length is read.
            if (_selectFileName.Length > 0)
            {
                return _selectFileName;
            }
            if (id > 7)
                throw new ArgumentException("id不正:" + id);

            // Rows are the state (0 Normal, 1 Error, 2 Alarm) and columns are the direction id in
            // the order U, D, L, R, UL, UR, DL, DR. Each entry is a key into the constants
            // dictionary, not a file name.
            string[][] cameraKeyIconArrayArray;
            //ドーム42倍
            if (pantilttype == 9) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"domecam02IconNormalU"
					    ,"domecam02IconNormalD"
					    ,"domecam02IconNormalL"
					    ,"domecam02IconNormalR"
					    ,"domecam02IconNormalUL"
					    ,"domecam02IconNormalUR"
					    ,"domecam02IconNormalDL"
					    ,"domecam02IconNormalDR"}
				    ,new string[]
					    {"domecam02IconErrorU"
					    ,"domecam02IconErrorD"
					    ,"domecam02IconErrorL"
					    ,"domecam02IconErrorR"
					    ,"domecam02IconErrorUL"
					    ,"domecam02IconErrorUR"
					    ,"domecam02IconErrorDL"
					    ,"domecam02IconErrorDR"}
				    ,new string[]
					    { "domecam02IconAlarmU"
					    ,"domecam02IconAlarmD"
					    ,"domecam02IconAlarmL"
					    ,"domecam02IconAlarmR"
					    ,"domecam02IconAlarmUL"
					    ,"domecam02IconAlarmUR"
					    ,"domecam02IconAlarmDL"
					    ,"domecam02IconAlarmDR"} };
            //ドーム12倍
            }else if (pantilttype == 10) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"domecam03IconNormalU"
					    ,"domecam03IconNormalD"
					    ,"domecam03IconNormalL"
					    ,"domecam03IconNormalR"
					    ,"domecam03IconNormalUL"
					    ,"domecam03IconNormalUR"
					    ,"domecam03IconNormalDL"
					    ,"domecam03IconNormalDR"}
				    ,new string[]
					    {"domecam03IconErrorU"
					    ,"domecam03IconErrorD"
					    ,"domecam03IconErrorL"
					    ,"domecam03IconErrorR"
					    ,"domecam03IconErrorUL"
					    ,"domecam03IconErrorUR"
					    ,"domecam03IconErrorDL"
					    ,"domecam03IconErrorDR"}
				    ,new string[]
					    { "domecam03IconAlarmU"
					    ,"domecam03IconAlarmD"
					    ,"domecam03IconAlarmL"
					    ,"domecam03IconAlarmR"
					    ,"domecam03IconAlarmUL"
					    ,"domecam03IconAlarmUR"
					    ,"domecam03IconAlarmDL"
					    ,"domecam03IconAlarmDR"} };
            //ドーム
            }else if (pantilttype == 11) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"domecam04IconNormalU"
					    ,"domecam04IconNormalD"
					    ,"domecam04IconNormalL"
					    ,"domecam04IconNormalR"
					    ,"domecam04IconNormalUL"
					    ,"domecam04IconNormalUR"
					    ,"domecam04IconNormalDL"
					    ,"domecam04IconNormalDR"}
				    ,new string[]
					    {"domecam04IconErrorU"
					    ,"domecam04IconErrorD"
					    ,"domecam04IconErrorL"
					    ,"domecam04IconErrorR"
					    ,"domecam04IconErrorUL"
					    ,"domecam04IconErrorUR"
					    ,"domecam04IconErrorDL"
					    ,"domecam04IconErrorDR"}
				    ,new string[]
					    { "domecam04IconAlarmU"
					    ,"domecam04IconAlarmD"
					    ,"domecam04IconAlarmL"
					    ,"domecam04IconAlarmR"
					    ,"domecam04IconAlarmUL"
					    ,"domecam04IconAlarmUR"
					    ,"domecam04IconAlarmDL"
					    ,"domecam04IconAlarmDR"} };
            //ドーム12倍固定型
            }else if (pantilttype == 6) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"domecam05IconNormalU"
					    ,"domecam05IconNormalD"
					    ,"domecam05IconNormalL"
					    ,"domecam05IconNormalR"
					    ,"domecam05IconNormalUL"
					    ,"domecam05IconNormalUR"
					    ,"domecam05IconNormalDL"
					    ,"domecam05IconNormalDR"}
				    ,new string[]
					    {"domecam05IconErrorU"
					    ,"domecam05IconErrorD"
					    ,"domecam05IconErrorL"
					    ,"domecam05IconErrorR"
					    ,"domecam05IconErrorUL"
					    ,"domecam05IconErrorUR"
					    ,"domecam05IconErrorDL"
					    ,"domecam05IconErrorDR"}
				    ,new string[]
					    { "domecam05IconAlarmU"
					    ,"domecam05IconAlarmD"
					    ,"domecam05IconAlarmL"
					    ,"domecam05IconAlarmR"
					    ,"domecam05IconAlarmUL"
					    ,"domecam05IconAlarmUR"
					    ,"domecam05IconAlarmDL"
					    ,"domecam05IconAlarmDR"} };
            //ドーム12倍
            }else if (pantilttype == 8) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"domecam06IconNormalU"
					    ,"domecam06IconNormalD"
					    ,"domecam06IconNormalL"
					    ,"domecam06IconNormalR"
					    ,"domecam06IconNormalUL"
					    ,"domecam06IconNormalUR"
					    ,"domecam06IconNormalDL"
					    ,"domecam06IconNormalDR"}
				    ,new string[]
					    {"domecam06IconErrorU"
					    ,"domecam06IconErrorD"
					    ,"domecam06IconErrorL"
					    ,"domecam06IconErrorR"
					    ,"domecam06IconErrorUL"
					    ,"domecam06IconErrorUR"
					    ,"domecam06IconErrorDL"
					    ,"domecam06IconErrorDR"}
				    ,new string[]
					    { "domecam06IconAlarmU"
					    ,"domecam06IconAlarmD"
					    ,"domecam06IconAlarmL"
					    ,"domecam06IconAlarmR"
					    ,"domecam06IconAlarmUL"
					    ,"domecam06IconAlarmUR"
					    ,"domecam06IconAlarmDL"
					    ,"domecam06IconAlarmDR"} };
            //ドーム36倍
            }else if (pantilttype == 13) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"domecam07IconNormalU"
					    ,"domecam07IconNormalD"
					    ,"domecam07IconNormalL"
					    ,"domecam07IconNormalR"
					    ,"domecam07IconNormalUL"
					    ,"domecam07IconNormalUR"
					    ,"domecam07IconNormalDL"
					    ,"domecam07IconNormalDR"}
				    ,new string[]
					    {"domecam07IconErrorU"
					    ,"domecam07IconErrorD"
					    ,"domecam07IconErrorL"
					    ,"domecam07IconErrorR"
					    ,"domecam07IconErrorUL"
					    ,"domecam07IconErrorUR"
					    ,"domecam07IconErrorDL"
					    ,"domecam07IconErrorDR"}
				    ,new string[]
					    { "domecam07IconAlarmU"
					    ,"domecam07IconAlarmD"
					    ,"domecam07IconAlarmL"
					    ,"domecam07IconAlarmR"
					    ,"domecam07IconAlarmUL"
					    ,"domecam07IconAlarmUR"
					    ,"domecam07IconAlarmDL"
					    ,"domecam07IconAlarmDR"} };
            //ドーム18倍
            }else if (pantilttype == 12) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"domecam08IconNormalU"
					    ,"domecam08IconNormalD"
					    ,"domecam08IconNormalL"
					    ,"domecam08IconNormalR"
					    ,"domecam08IconNormalUL"
					    ,"domecam08IconNormalUR"
					    ,"domecam08IconNormalDL"
					    ,"domecam08IconNormalDR"}
				    ,new string[]
					    {"domecam08IconErrorU"
					    ,"domecam08IconErrorD"
					    ,"domecam08IconErrorL"
					    ,"domecam08IconErrorR"
					    ,"domecam08IconErrorUL"
					    ,"domecam08IconErrorUR"
					    ,"domecam08IconErrorDL"
					    ,"domecam08IconErrorDR"}
				    ,new string[]
					    { "domecam08IconAlarmU"
					    ,"domecam08IconAlarmD"
					    ,"domecam08IconAlarmL"
					    ,"domecam08IconAlarmR"
					    ,"domecam08IconAlarmUL"
					    ,"domecam08IconAlarmUR"
					    ,"domecam08IconAlarmDL"
					    ,"domecam08IconAlarmDR"} };
            //小型ドーム10倍
            }else if (pantilttype == 17) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"domecam09IconNormalU"
					    ,"domecam09IconNormalD"
					    ,"domecam09IconNormalL"
					    ,"domecam09IconNormalR"
					    ,"domecam09IconNormalUL"
					    ,"domecam09IconNormalUR"
					    ,"domecam09IconNormalDL"
					    ,"domecam09IconNormalDR"}
				    ,new string[]
					    {"domecam09IconErrorU"
					    ,"domecam09IconErrorD"
					    ,"domecam09IconErrorL"
					    ,"domecam09IconErrorR"
					    ,"domecam09IconErrorUL"
					    ,"domecam09IconErrorUR"
					    ,"domecam09IconErrorDL"
					    ,"domecam09IconErrorDR"}
				    ,new string[]
					    { "domecam09IconAlarmU"
					    ,"domecam09IconAlarmD"
					    ,"domecam09IconAlarmL"
					    ,"domecam09IconAlarmR"
					    ,"domecam09IconAlarmUL"
					    ,"domecam09IconAlarmUR"
					    ,"domecam09IconAlarmDL"
					    ,"domecam09IconAlarmDR"} };
            //小型ドーム22倍
            }else if (pantilttype == 18) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"domecam10IconNormalU"
					    ,"domecam10IconNormalD"
					    ,"domecam10IconNormalL"
					    ,"domecam10IconNormalR"
					    ,"domecam10IconNormalUL"
					    ,"domecam10IconNormalUR"
					    ,"domecam10IconNormalDL"
					    ,"domecam10IconNormalDR"}
				    ,new string[]
					    {"domecam10IconErrorU"
					    ,"domecam10IconErrorD"
					    ,"domecam10IconErrorL"
					    ,"domecam10IconErrorR"
					    ,"domecam10IconErrorUL"
					    ,"domecam10IconErrorUR"
					    ,"domecam10IconErrorDL"
					    ,"domecam10IconErrorDR"}
				    ,new string[]
					    { "domecam10IconAlarmU"
					    ,"domecam10IconAlarmD"
					    ,"domecam10IconAlarmL"
					    ,"domecam10IconAlarmR"
					    ,"domecam10IconAlarmUL"
					    ,"domecam10IconAlarmUR"
					    ,"domecam10IconAlarmDL"
					    ,"domecam10IconAlarmDR"} };
            //小型ドーム10倍夜間
            }else if (pantilttype == 24) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"domecam11IconNormalU"
					    ,"domecam11IconNormalD"
					    ,"domecam11IconNormalL"
					    ,"domecam11IconNormalR"
					    ,"domecam11IconNormalUL"
					    ,"domecam11IconNormalUR"
					    ,"domecam11IconNormalDL"
					    ,"domecam11IconNormalDR"}
				    ,new string[]
					    {"domecam11IconErrorU"
					    ,"domecam11IconErrorD"
					    ,"domecam11IconErrorL"
					    ,"domecam11IconErrorR"
					    ,"domecam11IconErrorUL"
					    ,"domecam11IconErrorUR"
					    ,"domecam11IconErrorDL"
					    ,"domecam11IconErrorDR"}
				    ,new string[]
					    { "domecam11IconAlarmU"
					    ,"domecam11IconAlarmD"
					    ,"domecam11IconAlarmL"
					    ,"domecam11IconAlarmR"
					    ,"domecam11IconAlarmUL"
					    ,"domecam11IconAlarmUR"
					    ,"domecam11IconAlarmDL"
					    ,"domecam11IconAlarmDR"} };
            //カメラケース帯2
            }else if (pantilttype == 2) {
                // The values 2, 4, 5 and 19 use boxcam tables, while 20, 200 and 201 use
                // fisheyecam tables. Every table has the same three-by-eight shape, so indexing
                // with state and id cannot go out of range once validation has passed.
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"boxcam01IconNormalU"
					    ,"boxcam01IconNormalD"
					    ,"boxcam01IconNormalL"
					    ,"boxcam01IconNormalR"
					    ,"boxcam01IconNormalUL"
					    ,"boxcam01IconNormalUR"
					    ,"boxcam01IconNormalDL"
					    ,"boxcam01IconNormalDR"}
				    ,new string[]
					    {"boxcam01IconErrorU"
					    ,"boxcam01IconErrorD"
					    ,"boxcam01IconErrorL"
					    ,"boxcam01IconErrorR"
					    ,"boxcam01IconErrorUL"
					    ,"boxcam01IconErrorUR"
					    ,"boxcam01IconErrorDL"
					    ,"boxcam01IconErrorDR"}
				    ,new string[]
					    { "boxcam01IconAlarmU"
					    ,"boxcam01IconAlarmD"
					    ,"boxcam01IconAlarmL"
					    ,"boxcam01IconAlarmR"
					    ,"boxcam01IconAlarmUL"
					    ,"boxcam01IconAlarmUR"
					    ,"boxcam01IconAlarmDL"
					    ,"boxcam01IconAlarmDR"} };
            //カメラケース帯4
            }else if (pantilttype == 4) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"boxcam02IconNormalU"
					    ,"boxcam02IconNormalD"
					    ,"boxcam02IconNormalL"
					    ,"boxcam02IconNormalR"
					    ,"boxcam02IconNormalUL"
					    ,"boxcam02IconNormalUR"
					    ,"boxcam02IconNormalDL"
					    ,"boxcam02IconNormalDR"}
				    ,new string[]
					    {"boxcam02IconErrorU"
					    ,"boxcam02IconErrorD"
					    ,"boxcam02IconErrorL"
					    ,"boxcam02IconErrorR"
					    ,"boxcam02IconErrorUL"
					    ,"boxcam02IconErrorUR"
					    ,"boxcam02IconErrorDL"
					    ,"boxcam02IconErrorDR"}
				    ,new string[]
					    { "boxcam02IconAlarmU"
					    ,"boxcam02IconAlarmD"
					    ,"boxcam02IconAlarmL"
					    ,"boxcam02IconAlarmR"
					    ,"boxcam02IconAlarmUL"
					    ,"boxcam02IconAlarmUR"
					    ,"boxcam02IconAlarmDL"
					    ,"boxcam02IconAlarmDR"} };
            //カメラケース帯5
            }else if (pantilttype == 5) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"boxcam03IconNormalU"
					    ,"boxcam03IconNormalD"
					    ,"boxcam03IconNormalL"
					    ,"boxcam03IconNormalR"
					    ,"boxcam03IconNormalUL"
					    ,"boxcam03IconNormalUR"
					    ,"boxcam03IconNormalDL"
					    ,"boxcam03IconNormalDR"}
				    ,new string[]
					    {"boxcam03IconErrorU"
					    ,"boxcam03IconErrorD"
					    ,"boxcam03IconErrorL"
					    ,"boxcam03IconErrorR"
					    ,"boxcam03IconErrorUL"
					    ,"boxcam03IconErrorUR"
					    ,"boxcam03IconErrorDL"
					    ,"boxcam03IconErrorDR"}
				    ,new string[]
					    { "boxcam03IconAlarmU"
					    ,"boxcam03IconAlarmD"
					    ,"boxcam03IconAlarmL"
					    ,"boxcam03IconAlarmR"
					    ,"boxcam03IconAlarmUL"
					    ,"boxcam03IconAlarmUR"
					    ,"boxcam03IconAlarmDL"
					    ,"boxcam03IconAlarmDR"} };
            //カメラケース帯4夜画
            }else if (pantilttype == 19) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"boxcam04IconNormalU"
					    ,"boxcam04IconNormalD"
					    ,"boxcam04IconNormalL"
					    ,"boxcam04IconNormalR"
					    ,"boxcam04IconNormalUL"
					    ,"boxcam04IconNormalUR"
					    ,"boxcam04IconNormalDL"
					    ,"boxcam04IconNormalDR"}
				    ,new string[]
					    {"boxcam04IconErrorU"
					    ,"boxcam04IconErrorD"
					    ,"boxcam04IconErrorL"
					    ,"boxcam04IconErrorR"
					    ,"boxcam04IconErrorUL"
					    ,"boxcam04IconErrorUR"
					    ,"boxcam04IconErrorDL"
					    ,"boxcam04IconErrorDR"}
				    ,new string[]
					    { "boxcam04IconAlarmU"
					    ,"boxcam04IconAlarmD"
					    ,"boxcam04IconAlarmL"
					    ,"boxcam04IconAlarmR"
					    ,"boxcam04IconAlarmUL"
					    ,"boxcam04IconAlarmUR"
					    ,"boxcam04IconAlarmDL"
					    ,"boxcam04IconAlarmDR"} };
            //PMコーンカメラ生活防水/赤外線レンズ搭載
            }else if (pantilttype == 20) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"fisheyecam01IconNormalU"
					    ,"fisheyecam01IconNormalD"
					    ,"fisheyecam01IconNormalL"
					    ,"fisheyecam01IconNormalR"
					    ,"fisheyecam01IconNormalUL"
					    ,"fisheyecam01IconNormalUR"
					    ,"fisheyecam01IconNormalDL"
					    ,"fisheyecam01IconNormalDR"}
				    ,new string[]
					    {"fisheyecam01IconErrorU"
					    ,"fisheyecam01IconErrorD"
					    ,"fisheyecam01IconErrorL"
					    ,"fisheyecam01IconErrorR"
					    ,"fisheyecam01IconErrorUL"
					    ,"fisheyecam01IconErrorUR"
					    ,"fisheyecam01IconErrorDL"
					    ,"fisheyecam01IconErrorDR"}
				    ,new string[]
					    { "fisheyecam01IconAlarmU"
					    ,"fisheyecam01IconAlarmD"
					    ,"fisheyecam01IconAlarmL"
					    ,"fisheyecam01IconAlarmR"
					    ,"fisheyecam01IconAlarmUL"
					    ,"fisheyecam01IconAlarmUR"
					    ,"fisheyecam01IconAlarmDL"
					    ,"fisheyecam01IconAlarmDR"} };
            //INSTACAM
             }else if (pantilttype == 200)
             {
                 // The values 200 and 201 are the only ones above 24 that the range check lets
                 // through. Each has its own fisheyecam prefix.
                 cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"fisheyecam02IconNormalU"
					    ,"fisheyecam02IconNormalD"
					    ,"fisheyecam02IconNormalL"
					    ,"fisheyecam02IconNormalR"
					    ,"fisheyecam02IconNormalUL"
					    ,"fisheyecam02IconNormalUR"
					    ,"fisheyecam02IconNormalDL"
					    ,"fisheyecam02IconNormalDR"}
				    ,new string[]
					    {"fisheyecam02IconErrorU"
					    ,"fisheyecam02IconErrorD"
					    ,"fisheyecam02IconErrorL"
					    ,"fisheyecam02IconErrorR"
					    ,"fisheyecam02IconErrorUL"
					    ,"fisheyecam02IconErrorUR"
					    ,"fisheyecam02IconErrorDL"
					    ,"fisheyecam02IconErrorDR"}
				    ,new string[]
					    { "fisheyecam02IconAlarmU"
					    ,"fisheyecam02IconAlarmD"
					    ,"fisheyecam02IconAlarmL"
					    ,"fisheyecam02IconAlarmR"
					    ,"fisheyecam02IconAlarmUL"
					    ,"fisheyecam02IconAlarmUR"
					    ,"fisheyecam02IconAlarmDL"
					    ,"fisheyecam02IconAlarmDR"} };
            }else if (pantilttype == 201) {
                cameraKeyIconArrayArray = new string[3][] { 
                    new string[]
					    {"fisheyecam03IconNormalU"
					    ,"fisheyecam03IconNormalD"
					    ,"fisheyecam03IconNormalL"
					    ,"fisheyecam03IconNormalR"
					    ,"fisheyecam03IconNormalUL"
					    ,"fisheyecam03IconNormalUR"
					    ,"fisheyecam03IconNormalDL"
					    ,"fisheyecam03IconNormalDR"}
				    ,new string[]
					    {"fisheyecam03IconErrorU"
					    ,"fisheyecam03IconErrorD"
					    ,"fisheyecam03IconErrorL"
					    ,"fisheyecam03IconErrorR"
					    ,"fisheyecam03IconErrorUL"
					    ,"fisheyecam03IconErrorUR"
					    ,"fisheyecam03IconErrorDL"
					    ,"fisheyecam03IconErrorDR"}
				    ,new string[]
					    { "fisheyecam03IconAlarmU"
					    ,"fisheyecam03IconAlarmD"
					    ,"fisheyecam03IconAlarmL"
					    ,"fisheyecam03IconAlarmR"
					    ,"fisheyecam03IconAlarmUL"
					    ,"fisheyecam03IconAlarmUR"
					    ,"fisheyecam03IconAlarmDL"
					    ,"fisheyecam03IconAlarmDR"} };
            //ドーム31倍
            } else {
                // This is the fallback for every valid pantilttype not matched above.
                cameraKeyIconArrayArray = new string[3][] { 
			    new string[]
				    {"domecam01IconNormalU"
				    ,"domecam01IconNormalD"
				    ,"domecam01IconNormalL"
				    ,"domecam01IconNormalR"
				    ,"domecam01IconNormalUL"
				    ,"domecam01IconNormalUR"
				    ,"domecam01IconNormalDL"
				    ,"domecam01IconNormalDR"}
			    ,new string[]
				    {"domecam01IconErrorU"
				    ,"domecam01IconErrorD"
				    ,"domecam01IconErrorL"
				    ,"domecam01IconErrorR"
				    ,"domecam01IconErrorUL"
				    ,"domecam01IconErrorUR"
				    ,"domecam01IconErrorDL"
				    ,"domecam01IconErrorDR"}
			    ,new string[]
				    { "domecam01IconAlarmU"
				    ,"domecam01IconAlarmD"
				    ,"domecam01IconAlarmL"
				    ,"domecam01IconAlarmR"
				    ,"domecam01IconAlarmUL"
				    ,"domecam01IconAlarmUR"
				    ,"domecam01IconAlarmDL"
				    ,"domecam01IconAlarmDR"} };
            }

            // For example, state 1, id 4 and pantilttype 9 pick "domecam02IconErrorUL". The value
            // stored under that key is appended to the assembly folder and the IconBmpDir value,
            // so IconBmpDir must carry its own separators. A key absent from constants.xml throws
            // ArgumentException.
            return GetAssemblyPath() + GetAsString("IconBmpDir") + GetAsString(cameraKeyIconArrayArray[state][id]);
        }

        #endregion

        #endregion

        #region 地図アイコンパス
        #region サブメソッド

        /// <summary>
        /// 地図アイコンファイル名を返します。
        /// </summary>
        /// <returns>ファイル名</returns>
        public string GetFileNameOfMapIconOnMap() {
            // The same path rule applies as for the camera icons, using the single MapIcon key.
            // ArgumentException is thrown if either IconBmpDir or MapIcon is missing from the
            // dictionary.
            return GetAssemblyPath() + GetAsString("IconBmpDir") + GetAsString("MapIcon");
        }
        #endregion


        #endregion
        #endregion

        #region パス文字列取得

        /// <summary>
        /// 実行アセンブリのフルパスをStringで返します。
        /// </summary>
        /// <returns>実行パス(string)</returns>
        public static string GetAssemblyPath() {
            // This is the folder of the assembly holding this class, not the process working
            // directory. The text after the last separator is dropped, for example
            // "C:\MyApp\fw.dll" becomes "C:\MyApp".
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            string buf = myAssembly.Location;
            int index = buf.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            string result = buf.Substring(0, index);
            return result;
        }
        #endregion
        #region MainForm スプラッシュ画像およびタイトル画像の生成パス

        #region サブメソッド

        /// <summary>
        /// エディションタイプ毎にMainFormスプラッシュ画像名を返します。
        /// </summary>
        /// <param name="type">エディションタイプ情報</param>
        /// <returns>画像ファイル名</returns>
        public string GetFileNameOfMainFormSplash(int type) {
            string value = "";
            string fileName = "";
            // Only values above 5 are rejected. Negative numbers and 0 (None) reach the default
            // case and yield an empty string rather than an exception.
            if (type > 5)
                throw new ArgumentException("type不正:" + type);
            switch (type)
            {
                //デモライセンス(クリアライン契約)
                case (int)ConstantManager.EditionType.Demo:
                    // The demo splash is used when DemoLicenceLogoVisible is absent or equals 1.
                    // Any other integer selects the ordinary splash, and a non-integer value makes
                    // GetAsInt throw. The same test recurs in every demo case below, and Instance
                    // names the same object as this once the singleton exists.
                    if (!Instance.CheckKey("DemoLicenceLogoVisible") || Instance.GetAsInt("DemoLicenceLogoVisible") == 1) {
                        value = ConstantManager.Instance.GetAsString("MainFormSplashDemo");
                    } else {
                        value = ConstantManager.Instance.GetAsString("MainFormSplash");
                    }
                    break;
                //製品デモライセンス
                case (int)ConstantManager.EditionType.ProductDemo:
                    if (!Instance.CheckKey("DemoLicenceLogoVisible") || Instance.GetAsInt("DemoLicenceLogoVisible") == 1) {
                        value = ConstantManager.Instance.GetAsString("MainFormSplashDemoOption"); 		
                    } else {
                        value = ConstantManager.Instance.GetAsString("MainFormSplash");
                    }
                    break;
                //製品ライセンス
                case (int)ConstantManager.EditionType.Product:
                    // Product uses the ordinary splash key with no visibility test, so a product
                    // licence never shows a demo image.
                    value = ConstantManager.Instance.GetAsString("MainFormSplash");
                    break;
                //デモライセンス(ASR500)
                case(int)ConstantManager.EditionType.ProductASR500Demo:
                    if (!Instance.CheckKey("DemoLicenceLogoVisible") || Instance.GetAsInt("DemoLicenceLogoVisible") == 1) {
                           value = ConstantManager.Instance.GetAsString("MainFormASR500SplashDemoOption"); 		
                        } else {
                            value = ConstantManager.Instance.GetAsString("MainFormASR500Splash");
                        }
                    break;
                //製品ライセンス(ASR500)
                case(int)ConstantManager.EditionType.ProductASR500:
                    // The ASR500 editions use their own key family in every image method.
                    // ProductASR500Demo falls back to the ASR500 product key, not the general one,
                    // when the demo logo is turned off.
                    value = ConstantManager.Instance.GetAsString("MainFormASR500Splash");
                    break;
                default:
                    value = "";
                    break; 
            }
            // An empty result is returned as "" without the folder prefix, so callers can test for
            // "no image". This happens for the default case, and also when the matched constant's
            // value is empty.
            if (value == "") {
                fileName = "";
            } else {
                fileName = GetAssemblyPath() + GetAsString("IconBmpDir") + value;
            }
            return fileName;
        }

        /// <summary>
        /// エディションタイプ毎にMainFormタイトル画像名を返します。
        /// </summary>
        /// <param name="type">エディションタイプ情報</param>
        /// <param name="logo">ロゴ表示の設定</param>
        /// <returns>画像ファイル名</returns>
        public string GetFileNameOfMainFormTitle(int type,int logo) {
            string value = "";
            string fileName = "";
            if (type > 5)
                throw new ArgumentException("type不正:" + type);
            // A logo value of 1 selects the keys ending in Logo. Every other value, not only 0,
            // selects the plain title keys in the second switch.
            if (logo == 1) {
                
                switch (type)
                {
                    //デモライセンス(クリアライン契約)
                    case (int)ConstantManager.EditionType.Demo:
                        if (!Instance.CheckKey("DemoLicenceLogoVisible") || Instance.GetAsInt("DemoLicenceLogoVisible") == 1) {
                            // Demo editions swap in their own title image under the same
                            // DemoLicenceLogoVisible rule as the splash, so the splash and the
                            // title agree for one setting.
                            value = ConstantManager.Instance.GetAsString("MainFormTitleDemoLogo"); 		
                        } else {
                            value = ConstantManager.Instance.GetAsString("MainFormTitleLogo");
                        }
                        break;                                              
                    //製品デモライセンス
                    case (int)ConstantManager.EditionType.ProductDemo:
                        if (!Instance.CheckKey("DemoLicenceLogoVisible") || Instance.GetAsInt("DemoLicenceLogoVisible") == 1) {
                            value = ConstantManager.Instance.GetAsString("MainFormTitleDemoOptionLogo"); 		
                        } else {
                            value = ConstantManager.Instance.GetAsString("MainFormTitleLogo");
                        }
                        break;
                    //製品ライセンス
                    case (int)ConstantManager.EditionType.Product:
                        value = ConstantManager.Instance.GetAsString("MainFormTitleLogo");
                        break;
                    //デモライセンス(ASR500)
                    case(int)ConstantManager.EditionType.ProductASR500Demo:
                        if (!Instance.CheckKey("DemoLicenceLogoVisible") || Instance.GetAsInt("DemoLicenceLogoVisible") == 1) {
                            value = ConstantManager.Instance.GetAsString("MainFormASR500TitleDemoOptionLogo"); 		
                        } else {
                            value = ConstantManager.Instance.GetAsString("MainFormASR500TitleLogo");
                        }
                        break;
                    //製品ライセンス(ASR500)
                    case(int)ConstantManager.EditionType.ProductASR500:
                        value = ConstantManager.Instance.GetAsString("MainFormASR500TitleLogo");
                        break;
                    default:
                        value = "";
                        break;
                }
                
            } else {
                // This is the same edition mapping as the logo branch, but it reads the keys
                // without the Logo suffix. Each edition needs both key sets in constants.xml for
                // both logo settings to work.
                switch (type)
                {
                    //デモライセンス
                    case (int)ConstantManager.EditionType.Demo:
                        if (!Instance.CheckKey("DemoLicenceLogoVisible") || Instance.GetAsInt("DemoLicenceLogoVisible") == 1) {
                            value = ConstantManager.Instance.GetAsString("MainFormTitleDemo");
                        } else {
                            value = ConstantManager.Instance.GetAsString("MainFormTitle");
                        }
                        break;
                    //製品デモライセンス
                    case (int)ConstantManager.EditionType.ProductDemo:
                        if (!Instance.CheckKey("DemoLicenceLogoVisible") || Instance.GetAsInt("DemoLicenceLogoVisible") == 1) {
                            value = ConstantManager.Instance.GetAsString("MainFormTitleDemoOption");
                        } else {
                            value = ConstantManager.Instance.GetAsString("MainFormTitle");
                        }
                        break;
                    //製品ライセンス
                    case (int)ConstantManager.EditionType.Product:
                        value = ConstantManager.Instance.GetAsString("MainFormTitle");
                        break;
                    //デモライセンス(ASR500)
                    case(int)ConstantManager.EditionType.ProductASR500Demo:
                        if (!Instance.CheckKey("DemoLicenceLogoVisible") || Instance.GetAsInt("DemoLicenceLogoVisible") == 1) {
                            value = ConstantManager.Instance.GetAsString("MainFormASR500TitleDemoOption");
                        } else {
                            value = ConstantManager.Instance.GetAsString("MainFormASR500Title");
                        }
                        break;
                    //製品ライセンス(ASR500)
                    case(int)ConstantManager.EditionType.ProductASR500:
                        value = ConstantManager.Instance.GetAsString("MainFormASR500Title");
                        break;
                    default:
                        value = "";
                        break;
                }
            }
            if (value == "") {
                fileName = "";
            } else {
                // The prefix is added only after a non-empty name is found.
                // GetAsString("IconBmpDir") can still throw here even though the first lookup
                // succeeded.
                fileName = GetAssemblyPath() + GetAsString("IconBmpDir") + value;
            }
            return fileName;
        }
        #endregion
        #endregion
        #region SetupForm 画像を生成するパス

        #region サブメソッド

        /// <summary>
        /// エディションタイプ毎にSetupFormタイトル画像名を返します。
        /// </summary>
        /// <param name="type">エディションタイプ情報</param>
        /// <returns>画像ファイル名</returns>
        public string GetFileNameOfSetupFormTitle(int type) {
            string value = "";
            string fileName = "";
            if (type > 5)
                throw new ArgumentException("type不正:" + type);
            // Unlike the MainForm title, this method has no logo variant: the edition alone picks
            // the SetupForm key, with the same demo visibility test.
            switch (type)
            {
                //デモライセンス(クリアライン契約)
                case (int)ConstantManager.EditionType.Demo:
                    if (!Instance.CheckKey("DemoLicenceLogoVisible") || Instance.GetAsInt("DemoLicenceLogoVisible") == 1) {
                        value = ConstantManager.Instance.GetAsString("SetupFormTitleDemo"); 		
                    } else {
                        value = ConstantManager.Instance.GetAsString("SetupFormTitle");
                    }
                    break;
                //製品デモライセンス
                case (int)ConstantManager.EditionType.ProductDemo:
                    if (!Instance.CheckKey("DemoLicenceLogoVisible") || Instance.GetAsInt("DemoLicenceLogoVisible") == 1) {
                        value = ConstantManager.Instance.GetAsString("SetupFormTitleDemoOption");		
                    } else {
                        value = ConstantManager.Instance.GetAsString("SetupFormTitle");
                    }
                    break;
                //製品ライセンス
                case (int)ConstantManager.EditionType.Product:
                    value = ConstantManager.Instance.GetAsString("SetupFormTitle");
                    break;
                //デモライセンス(ASR500)
                case(int)ConstantManager.EditionType.ProductASR500Demo:
                    if (!Instance.CheckKey("DemoLicenceLogoVisible") || Instance.GetAsInt("DemoLicenceLogoVisible") == 1) {
                        value = ConstantManager.Instance.GetAsString("SetupFormASR500TitleDemoOption"); 		
                    } else {
                        value = ConstantManager.Instance.GetAsString("SetupFormASR500Title");
                    }
                    break;
                //製品ライセンス(ASR500)
                case(int)ConstantManager.EditionType.ProductASR500:
                    value = ConstantManager.Instance.GetAsString("SetupFormASR500Title");
                    break;
                default:
                    value = "";
                    break;
            }
            if (value == "") {
                fileName = "";
            } else {
                fileName = GetAssemblyPath() + GetAsString("IconBmpDir") + value;
            }
           
            return fileName;
        }

        #endregion
        #endregion

        #region FMForm タイトル画像

        #region サブメソッド
        /// <summary>
        /// FMFormタイトル画像名を返します。
        /// </summary>
        /// <param name="type"> エディションタイプ情報</param>
        /// <param name="logo">ロゴ表示の設定</param>
        /// <returns>画像ファイル名</returns>
        public string GetFileNameOfFMFormTitle(int type, int logo) {
            string value = "";
            string fileName = "";
            if (type > 5)
                throw new ArgumentException("type不正:" + type);
            // Only the Product edition has an FM form title. Every other type, including the demos
            // and both ASR500 editions, returns an empty string whatever the logo value.
            if (logo == 1) {
                switch (type)
                {
                    //製品ライセンス
                    case (int)ConstantManager.EditionType.Product:
                        value = ConstantManager.Instance.GetAsString("FMFormTitleLogo");
                        break;
                    default:
                        value = "";
                        break;
                }
            } else {
                switch (type)
                {
                    //製品ライセンス
                    case (int)ConstantManager.EditionType.Product:
                        value = ConstantManager.Instance.GetAsString("FMFormTitle");
                        break;
                    default:
                        value = "";
                        break;
                }
            }
            if (value == "") {
                fileName = "";
            } else {
                fileName = GetAssemblyPath() + GetAsString("IconBmpDir") + value;
            }
 
            return fileName;
        }
        #endregion
        #endregion

        #region シーケンスの保持最大数

        /// <summary>
        /// constants.xmlに記載されている
        /// (X10iデフォルト)シーケンスの保持最大数を10に設定（上限値）
        /// (X10i Reporting 契約時は20に設定)
        /// </summary>
        public void ChangeMaxSequence()
        {
            // The value from constants.xml wins, and the default is added only when the key is
            // absent. Once added it stays, so later changes to OptionList do not alter it until
            // Load runs again. For example, with Reporting in the list and no key, MaxSequence
            // becomes "20"; otherwise it becomes "10".
            if (!_constants.ContainsKey(MaxSequenceKey))
            {
                // Contains tests for the Reporting member, so OptionList must already hold the
                // licence's options when this runs, or the smaller default is chosen.
                if(_optionList.Contains(OptionFunction.Reporting))
                {
                    _constants.Add(MaxSequenceKey , maxSequenceReportingString);
                }
                else
                {
                    _constants.Add(MaxSequenceKey, maxSequenceNormalString);
                }
            }
        }

        #endregion

        #region アラームログの保持最大数

        /// <summary>
        /// constants.xmlに記載されている
        /// (X10iデフォルト)アラームログの保持最大数を30300に設定（上限値）
        /// (X10iデフォルト)アラームログの削除時保持数を30000に設定
        /// </summary>
        public void ChangeMaxAlarmLog() {
            // The two alarm log keys are treated as a pair. If either is missing, both are removed
            // and replaced: a file giving MaxAlarmLog 40000 without AfterDelAlarmLog ends with
            // 30300 and 30000, or 60600 and 60000 with Reporting. If both are present, the file
            // values stay unchecked.
            if (!_constants.ContainsKey(MaxAlarmLogKey)||!_constants.ContainsKey(AfterDelAlarmLogKey))
            {
                //xmlから読み込んだアラームログの保持最大数、アラームログの削除時保持数を削除
                _constants.Remove(MaxAlarmLogKey);
                // Remove returns false without throwing when the key is absent. Clearing both keys
                // first keeps the Add calls below from meeting a duplicate key.
                _constants.Remove(AfterDelAlarmLogKey);

                    //Reporting契約の場合、アラームログの保持最大数を60600、アラームログの削除時保持数を60000
                    if (_optionList.Contains(LicenceKeyManage.OptionFunction.Reporting))
                    {
                        // The maximum and the count kept after deletion differ by 600 here and by
                        // 300 in the default case.
                        _constants.Add(MaxAlarmLogKey, maxAlarmLogReporting);
                        _constants.Add(AfterDelAlarmLogKey, afterDelAlarmLogReporting);
                    }
                    //デフォルト(Reporting以外)の場合、アラームログの保持最大数を30300、アラームログの削除時保持数を30000
                    else
                    {
                        _constants.Add(MaxAlarmLogKey, maxAlarmLog);
                        _constants.Add(AfterDelAlarmLogKey, afterDelAlarmLog);
                    }
                }
            }
        #endregion

        /// <summary>
        /// カメラタイトル取得
        /// </summary>
        /// <param name="equipmentUrl">接続機器URL</param>
        /// <param name="ch">チャンネル番号</param>
        /// <param name="titleIdx">取得タイトルNo(1,2)</param>
        /// <returns>カメラタイトル</returns>
        public string GetCameraTitle(string equipmentUrl, int ch , int titleIdx ){
            string value = "";
            // Lookups are exact: equipmentUrl must match the CSV text, and a null URL makes
            // ContainsKey throw ArgumentNullException. Channel 0 finds nothing, because the loader
            // stored channel 0 as 1.
            if (_cameraTitleList.ContainsKey(equipmentUrl))
            {
                var _chList = _cameraTitleList[equipmentUrl];
                if (_chList.ContainsKey(ch))
                {
                    // CameraTitleInfo is a struct, so this is a copy, and reading from it cannot
                    // change the stored titles.
                    var _titleList = _chList[ch];
                    switch (titleIdx)
                    {
                        case 1:
                             value = _titleList.title1;
                            break;
                        case 2:
                             value = _titleList.title2;
                            break;
                        // A titleIdx other than 1 or 2 returns an empty string. Every kind of miss
                        // gives "" rather than null, so callers cannot tell a missing entry from a
                        // blank title.
                        default:
                            value = "";
                            break;
                    }
                }
            }
            return value;
        }


        #region
        /// <summary>
        /// OSバージョン
        /// </summary>
        private int[] _osVersion = new int[3];

        /// <summary>
        /// OSバージョン取得
        /// </summary>
        private void GetOSVersion(){
            // The version starts as {0, 0, 0}. It stays that way unless WMI reports a dotted
            // version with exactly three parts.
            int[] _version = new int[3];
            System.Management.ManagementClass _mc 
                = new System.Management.ManagementClass("Win32_OperatingSystem");
            // GetInstances queries WMI for Win32_OperatingSystem. The loop keeps the Version of
            // the last instance that has one.
            System.Management.ManagementObjectCollection _moc= _mc.GetInstances();
            try{
                string[] _split =  { "0", "0", "0", "0" };
                foreach (System.Management.ManagementObject _mo in _moc){
                    if (_mo["Version"] != null){
                        _split = _mo["Version"].ToString().Split('.');
                    }
                }
                // For example, "6.0.6001" gives {6, 0, 6001}. A version with two or four parts
                // leaves {0, 0, 0}. A non-numeric part makes int.Parse throw out of the
                // constructor after the finally block disposes the WMI objects.
                if (_split.Length == 3)
                {
                    int _j = 0;
                    foreach (string _s in _split)
                    {
                        _version[_j] = int.Parse(_s);
                        _j++;
                        if (_j >= 3)
                        {
                            break;
                        }
                    }
                }
                // _osVersion is replaced only when no exception occurred. CheckOSVersion compares
                // against this array, so a failed read leaves {0, 0, 0}, and any non-zero argument
                // then compares as higher.
                _osVersion = _version;
            }
            finally{
                _moc.Dispose();
                _mc.Dispose();
            }
        }

        /// <summary>
        /// OSバージョン比較
        /// </summary>
        /// <param name="osVersion">osバージョン「6.0.6001」など</param>
        /// <returns>0:対象が登録以上 1:同一バージョン 2:対象が登録以下 -1:不正</returns>
        public int CheckOSVersion(string osVersion)
        {
            // The argument must have exactly three dot-separated parts, or -1 is returned before
            // any parsing. A part that is not a plain integer makes int.Parse throw
            // FormatException instead.
            string[] _version = osVersion.Split('.');
            int[] _tmp = new int[3];
            if (_version.Length == 3)
            {
                int _i = 0;
                foreach (string _s in _version)
                {
                    _tmp[_i] = int.Parse(_s);
                    _i++;
                    if (_i >= 3)
                    {
                        break;
                    }
                }
            } else {
                return -1;
            }
            // Parts are compared from major to minor, and the first difference decides. For
            // example, with {6, 1, 7601} stored, "6.0.6001" is equal at 6 and then below at 0, so
            // 2 is returned. "6.1.7601" returns 1 and "10.0.0" returns 0.
            for (int _i = 0; _i < 3; _i++)
            {
                if (_tmp[_i] > _osVersion[_i])
                {//対象が登録以上
                    return 0;
                }
                else if (_tmp[_i] == _osVersion[_i])
                {
                    if (_i == 2)
                    {
                        return 1;//同一バージョン
                    }
                }
                else if (_tmp[_i] < _osVersion[_i])
                {//対象が登録以下
                    return 2;
                }
            }
            return -1;
        }
        #endregion


        #region カメラタイトル定義

        /// <summary>
        /// カメラタイトル定義ファイル名
        /// </summary>
        private static string _CameraTitlefileName = GetCameraTitlePath() + "\\CameraTitle.csv";

        /// <summary>
        /// カメラタイトル定義ファイルパスの取得
        /// </summary>
        /// <returns>カメラタイトル定義ファイルパス</returns>
        public static string GetCameraTitlePath()
        {
            // This returns the same folder as GetApplicationXmlPath. _CameraTitlefileName is fixed
            // from it when the class is first used, so setting XmlPathName does not move the CSV.
            return GetAssemblyPath() + "\\aplxml";
        }
        #endregion
    }
    
}
