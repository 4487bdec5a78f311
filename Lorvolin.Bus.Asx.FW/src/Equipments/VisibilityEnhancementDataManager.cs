/*
 * Keeps visibility-enhancement parameter sets in one shared instance that is created on first use.
 * It holds four template tables of seven entries each, filled from ConstantManager keys, and four
 * user slots stored as XML under the roaming application data folder. The constructor must load
 * the templates before the user file, because a missing or unreadable file makes every user slot
 * fall back to snow-and-rain template 4. Callers read slots through GetEnhancementInfoUser or the
 * User properties and rename them in memory with SetEnhancementInfoSettingName.
 * WriteVisibilityEnhancementData rewrites the whole file with all four slots, and five PrevSend
 * values are only stored here for callers to set and read.
 */
using System;
using System.Collections.Generic;
using Lorvolin.Bus.Asx.FW.APLogLib;
using Lorvolin.Bus.Asx.FW.Common;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// Only one instance is reachable, through Instance, because the constructor is private; every
    /// list, slot and PrevSend value below belongs to that single instance.
    /// </summary>
    public class VisibilityEnhancementDataManager
    {
        /// <summary>選択可能なデータ</summary>
        public enum EnhancementSelectMode
        {
            /// <summary>
            /// Each member has an explicit number, so code that stores or compares these values
            /// keeps the same meaning if the members are reordered.
            /// </summary>
            SnowAndRain = 0,
            Mist = 1,
            Backlight = 2,
            Darkness = 3,
            EnhancementUser1 = 4,
            EnhancementUser2 = 5,
            EnhancementUser3 = 6,
            EnhancementUser4 = 7,
            NoProcessing = 8,
        }

        /// <summary>
        /// Entries are keyed by level 1 to 7 and filled once by SetConstantTemplate from the
        /// SnowAndRain_* constants; the entry at key 4 is also the default for every user slot.
        /// </summary>
        private SortedList<int, EnhancementInfo> _enhancementInfoSnowAndRainTemplateList = new SortedList<int, EnhancementInfo>();
        /// <summary>
        /// Mist entries, keyed 1 to 7, filled once from the Mist_* constants.
        /// </summary>
        private SortedList<int, EnhancementInfo> _enhancementInfoMistTemplateList = new SortedList<int, EnhancementInfo>();
        /// <summary>
        /// Backlight entries, keyed 1 to 7, filled once from the Backlight_* constants.
        /// </summary>
        private SortedList<int, EnhancementInfo> _enhancementInfoBacklightTemplateList = new SortedList<int, EnhancementInfo>();
        /// <summary>
        /// Darkness entries, keyed 1 to 7, filled once from the Darkness_* constants.
        /// </summary>
        private SortedList<int, EnhancementInfo> _enhancementInfoDarknessTemplateList = new SortedList<int, EnhancementInfo>();
        /// <summary>
        /// Holds the four user slots. The constructor replaces this initial value with whatever
        /// ReadVisibilityEnhancementData returns. Because it is a struct, each assignment copies
        /// all four fields.
        /// </summary>
        private VisibilityEnhancementUserSetting _enhancementInfoUserSetting = new VisibilityEnhancementUserSetting();

        // メンバ変数
        private static VisibilityEnhancementDataManager _ieDataManager = null;                // This class
        /// <summary>
        /// The PrevSend fields are read by nothing else in this class; they only keep what callers
        /// assign through the PrevSend properties from one call to the next.
        /// </summary>
        private bool _prevSendEnhancementMode = false;
        private EnhancementInfo _prevSendEnhancementInfo = new EnhancementInfo();
        private bool _prevSendMaskMode = false;
        private System.Drawing.Point _prevSendMaskStartPos = new System.Drawing.Point();
        private System.Drawing.Point _prevSendMaskEndPos = new System.Drawing.Point();

        #region 定数定義

        /// <summary>
        /// Each key here is completed by appending a level number from 1 to 7. For example,
        /// "SnowAndRain_SnowEnable_Level" at level 3 reads the constant
        /// "SnowAndRain_SnowEnable_Level3". Each category has 16 prefixes: 3 snow, 6 Dtcc and 7
        /// Frmsyn.
        /// </summary>
        private const string SNOWANDRAIN_SNOWENABLE_LEVEL = "SnowAndRain_SnowEnable_Level";
        private const string SNOWANDRAIN_SNOWMODE_LEVEL = "SnowAndRain_SnowMode_Level";
        private const string SNOWANDRAIN_SNOWLEVEL_LEVEL = "SnowAndRain_SnowLevel_Level";
        private const string SNOWANDRAIN_DTCCENABLE_LEVEL = "SnowAndRain_DtccEnable_Level";
        private const string SNOWANDRAIN_DTCCMODE_LEVEL = "SnowAndRain_DtccMode_Level";
        private const string SNOWANDRAIN_DTCCLEVEL_LEVEL = "SnowAndRain_DtccLevel_Level";
        private const string SNOWANDRAIN_DTCCBRIGHTNESS_LEVEL = "SnowAndRain_DtccBrightness_Level";
        private const string SNOWANDRAIN_DTCCCOLORLEVEL_LEVEL = "SnowAndRain_DtccColorLevel_Level";
        private const string SNOWANDRAIN_DTCCSIZE_LEVEL = "SnowAndRain_DtccSize_Level";
        private const string SNOWANDRAIN_FRMSYNENABLE_LEVEL = "SnowAndRain_FrmsynEnable_Level";
        private const string SNOWANDRAIN_FRMSYNTYPE_LEVEL = "SnowAndRain_FrmsynType_Level";
        private const string SNOWANDRAIN_FRMSYNPRECISION_LEVEL = "SnowAndRain_FrmsynPrecision_Level";
        private const string SNOWANDRAIN_FRMSYNRANGE_LEVEL = "SnowAndRain_FrmsynRange_Level";
        private const string SNOWANDRAIN_FRMSYNDETECTMODE_LEVEL = "SnowAndRain_FrmsynDetectMode_Level";
        private const string SNOWANDRAIN_FRMSYNDETECTLEVEL_LEVEL = "SnowAndRain_FrmsynDetectLevel_Level";
        private const string SNOWANDRAIN_FRMSYNNOIZELEVEL_LEVEL = "SnowAndRain_FrmsynNoizeLevel_Level";
        /// <summary>
        /// Mist prefixes follow the same pattern, with the level number appended.
        /// </summary>
        private const string MIST_SNOWENABLE_LEVEL = "Mist_SnowEnable_Level";
        private const string MIST_SNOWMODE_LEVEL = "Mist_SnowMode_Level";
        private const string MIST_SNOWLEVEL_LEVEL = "Mist_SnowLevel_Level";
        private const string MIST_DTCCENABLE_LEVEL = "Mist_DtccEnable_Level";
        private const string MIST_DTCCMODE_LEVEL = "Mist_DtccMode_Level";
        private const string MIST_DTCCLEVEL_LEVEL = "Mist_DtccLevel_Level";
        private const string MIST_DTCCBRIGHTNESS_LEVEL = "Mist_DtccBrightness_Level";
        private const string MIST_DTCCCOLORLEVEL_LEVEL = "Mist_DtccColorLevel_Level";
        private const string MIST_DTCCSIZE_LEVEL = "Mist_DtccSize_Level";
        private const string MIST_FRMSYNENABLE_LEVEL = "Mist_FrmsynEnable_Level";
        private const string MIST_FRMSYNTYPE_LEVEL = "Mist_FrmsynType_Level";
        private const string MIST_FRMSYNPRECISION_LEVEL = "Mist_FrmsynPrecision_Level";
        private const string MIST_FRMSYNRANGE_LEVEL = "Mist_FrmsynRange_Level";
        private const string MIST_FRMSYNDETECTMODE_LEVEL = "Mist_FrmsynDetectMode_Level";
        private const string MIST_FRMSYNDETECTLEVEL_LEVEL = "Mist_FrmsynDetectLevel_Level";
        private const string MIST_FRMSYNNOIZELEVEL_LEVEL = "Mist_FrmsynNoizeLevel_Level";
        /// <summary>
        /// Backlight prefixes follow the same pattern, with the level number appended.
        /// </summary>
        private const string BACKLIGHT_SNOWENABLE_LEVEL = "Backlight_SnowEnable_Level";
        private const string BACKLIGHT_SNOWMODE_LEVEL = "Backlight_SnowMode_Level";
        private const string BACKLIGHT_SNOWLEVEL_LEVEL = "Backlight_SnowLevel_Level";
        private const string BACKLIGHT_DTCCENABLE_LEVEL = "Backlight_DtccEnable_Level";
        private const string BACKLIGHT_DTCCMODE_LEVEL = "Backlight_DtccMode_Level";
        private const string BACKLIGHT_DTCCLEVEL_LEVEL = "Backlight_DtccLevel_Level";
        private const string BACKLIGHT_DTCCBRIGHTNESS_LEVEL = "Backlight_DtccBrightness_Level";
        private const string BACKLIGHT_DTCCCOLORLEVEL_LEVEL = "Backlight_DtccColorLevel_Level";
        private const string BACKLIGHT_DTCCSIZE_LEVEL = "Backlight_DtccSize_Level";
        private const string BACKLIGHT_FRMSYNENABLE_LEVEL = "Backlight_FrmsynEnable_Level";
        private const string BACKLIGHT_FRMSYNTYPE_LEVEL = "Backlight_FrmsynType_Level";
        private const string BACKLIGHT_FRMSYNPRECISION_LEVEL = "Backlight_FrmsynPrecision_Level";
        private const string BACKLIGHT_FRMSYNRANGE_LEVEL = "Backlight_FrmsynRange_Level";
        private const string BACKLIGHT_FRMSYNDETECTMODE_LEVEL = "Backlight_FrmsynDetectMode_Level";
        private const string BACKLIGHT_FRMSYNDETECTLEVEL_LEVEL = "Backlight_FrmsynDetectLevel_Level";
        private const string BACKLIGHT_FRMSYNNOIZELEVEL_LEVEL = "Backlight_FrmsynNoizeLevel_Level";
        /// <summary>
        /// Darkness prefixes follow the same pattern, with the level number appended.
        /// </summary>
        private const string DARKNESS_SNOWENABLE_LEVEL = "Darkness_SnowEnable_Level";
        private const string DARKNESS_SNOWMODE_LEVEL = "Darkness_SnowMode_Level";
        private const string DARKNESS_SNOWLEVEL_LEVEL = "Darkness_SnowLevel_Level";
        private const string DARKNESS_DTCCENABLE_LEVEL = "Darkness_DtccEnable_Level";
        private const string DARKNESS_DTCCMODE_LEVEL = "Darkness_DtccMode_Level";
        private const string DARKNESS_DTCCLEVEL_LEVEL = "Darkness_DtccLevel_Level";
        private const string DARKNESS_DTCCBRIGHTNESS_LEVEL = "Darkness_DtccBrightness_Level";
        private const string DARKNESS_DTCCCOLORLEVEL_LEVEL = "Darkness_DtccColorLevel_Level";
        private const string DARKNESS_DTCCSIZE_LEVEL = "Darkness_DtccSize_Level";
        private const string DARKNESS_FRMSYNENABLE_LEVEL = "Darkness_FrmsynEnable_Level";
        private const string DARKNESS_FRMSYNTYPE_LEVEL = "Darkness_FrmsynType_Level";
        private const string DARKNESS_FRMSYNPRECISION_LEVEL = "Darkness_FrmsynPrecision_Level";
        private const string DARKNESS_FRMSYNRANGE_LEVEL = "Darkness_FrmsynRange_Level";
        private const string DARKNESS_FRMSYNDETECTMODE_LEVEL = "Darkness_FrmsynDetectMode_Level";
        private const string DARKNESS_FRMSYNDETECTLEVEL_LEVEL = "Darkness_FrmsynDetectLevel_Level";
        private const string DARKNESS_FRMSYNNOIZELEVEL_LEVEL = "Darkness_FrmsynNoizeLevel_Level";

        /// <summary>
        /// Each path piece starts with a backslash so it can be appended directly to the
        /// application data folder. The first three are nested folder names and the last is the
        /// file name.
        /// </summary>
        private const string LORVOLIN_PATH = "\\Lorvolin";
        private const string ASM200_PATH = "\\ASM200";
        private const string VISIBILITY_ENHANCEMENT_PATH = "\\VisibilityEnhancement";
        private const string VISIBILITY_ENHANCEMENT_FILE = "\\VisibilityEnhancementUserSetting.xml";
        /// <summary>
        /// Built once from the roaming application data folder, for example
        /// "&lt;AppData&gt;\Lorvolin\ASM200\VisibilityEnhancement\VisibilityEnhancementUserSetting.xml".
        /// WriteVisibilityEnhancementData creates the three folders of this path one level at a
        /// time.
        /// </summary>
        private static string _fileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) +
                                              VisibilityEnhancementDataManager.LORVOLIN_PATH + VisibilityEnhancementDataManager.ASM200_PATH +
                                              VisibilityEnhancementDataManager.VISIBILITY_ENHANCEMENT_PATH + VisibilityEnhancementDataManager.VISIBILITY_ENHANCEMENT_FILE;

        #endregion // 定数定義

        #region プロパティ
        /// <summary>
        /// The first read constructs the instance, which reads all 448 template constants and the
        /// user file at that moment; every later read returns the same object.
        /// </summary>
        public static VisibilityEnhancementDataManager Instance
        {
            get
            {
                if (_ieDataManager == null)
                {
                    _ieDataManager = new VisibilityEnhancementDataManager();
                }
                return _ieDataManager;
            }
        }

        /// <summary>
        /// Returns the list itself, not a copy, so a caller that adds or changes entries changes
        /// what every other caller sees.
        /// </summary>
        public SortedList<int, EnhancementInfo> EnhancementInfoSnowAndRainTemplateList
        {
            get { return this._enhancementInfoSnowAndRainTemplateList; }
        }

        /// <summary>
        /// Returns the live mist list, as above.
        /// </summary>
        public SortedList<int, EnhancementInfo> EnhancementInfoMistTemplateList
        {
            get { return this._enhancementInfoMistTemplateList; }
        }

        /// <summary>
        /// Returns the live backlight list, as above.
        /// </summary>
        public SortedList<int, EnhancementInfo> EnhancementInfoBacklightTemplateList
        {
            get { return this._enhancementInfoBacklightTemplateList; }
        }

        /// <summary>
        /// Returns the live darkness list, as above.
        /// </summary>
        public SortedList<int, EnhancementInfo> EnhancementInfoDarknessTemplateList
        {
            get { return this._enhancementInfoDarknessTemplateList; }
        }

        /// <summary>
        /// Reads User1 straight from the current setting. It therefore shows the last value given
        /// for user number 0 to WriteVisibilityEnhancementData, even when that call's file write
        /// failed.
        /// </summary>
        public EnhancementInfo EnhancementInfoUser1
        {
            get { return this._enhancementInfoUserSetting.User1; }
        }

        /// <summary>
        /// Reads User2, the slot for user number 1.
        /// </summary>
        public EnhancementInfo EnhancementInfoUser2
        {
            get { return this._enhancementInfoUserSetting.User2; }
        }

        /// <summary>
        /// Reads User3, the slot for user number 2.
        /// </summary>
        public EnhancementInfo EnhancementInfoUser3
        {
            get { return this._enhancementInfoUserSetting.User3; }
        }

        /// <summary>
        /// Reads User4, the slot for user number 3.
        /// </summary>
        public EnhancementInfo EnhancementInfoUser4
        {
            get { return this._enhancementInfoUserSetting.User4; }
        }

        /// <summary>前回送信した送信時のみ視界向上モード送信フラグ</summary>
        public bool PrevSendVisibilityEnhancementMode
        {
            get { return this._prevSendEnhancementMode; }
            set { this._prevSendEnhancementMode = value; }
        }
        /// <summary>前回送信した視界向上指示情報</summary>
        public EnhancementInfo PrevSendEnhancementInfo
        {
            get { return this._prevSendEnhancementInfo; }
            set { this._prevSendEnhancementInfo = value; }
        }
        /// <summary>
        /// Plain stored flag with no side effects, like the other PrevSend properties.
        /// </summary>
        public bool PrevSendMaskMode
        {
            get { return this._prevSendMaskMode; }
            set { this._prevSendMaskMode = value; }
        }
        /// <summary>
        /// System.Drawing.Point is a struct, so the getter returns a copy; changing the returned
        /// point does not change the stored one until it is assigned back.
        /// </summary>
        public System.Drawing.Point PrevSendMaskStartPos
        {
            get { return this._prevSendMaskStartPos; }
            set { this._prevSendMaskStartPos = value; }
        }
        public System.Drawing.Point PrevSendMaskEndPos
        {
            get { return this._prevSendMaskEndPos; }
            set { this._prevSendMaskEndPos = value; }
        }

        #endregion

        #region コンストラクタ
        /// <summary>
        /// Order matters here. SetConstantTemplate fills the snow-and-rain list whose key 4
        /// ReadVisibilityEnhancementData uses as its default. With the calls reversed, that lookup
        /// would run against an empty list and throw.
        /// </summary>
        private VisibilityEnhancementDataManager()
        {
            // 視界向上テンプレート定数の読込み
            this.SetConstantTemplate();

            // 視界向上ユーザー設定情報の読込み
            this._enhancementInfoUserSetting = this.ReadVisibilityEnhancementData();
        }
        #endregion // コンストラクタ

        #region 視界向上設定情報の書込み
        /// <summary>
        /// 視界向上設定情報を書込みます
        /// </summary>
        /// <param name="userNum">ユーザー番号</param>
        /// <param name="ei">書込み情報</param>
        public bool WriteVisibilityEnhancementData(int userNum, EnhancementInfo ei)
        {
            // User numbers 0 to 3 select User1 to User4. Any other number replaces no slot but
            // still writes the current four slots, and ReadVisibilityEnhancementData relies on
            // this by passing 4. The slot changes in memory before the write, so it stays changed
            // even when the method returns false.
            bool rtn = false;

            switch (userNum)
            {
                case 0:
                    this._enhancementInfoUserSetting.User1 = ei;
                    break;
                case 1:
                    this._enhancementInfoUserSetting.User2 = ei;
                    break;
                case 2:
                    this._enhancementInfoUserSetting.User3 = ei;
                    break;
                case 3:
                    this._enhancementInfoUserSetting.User4 = ei;
                    break;
                default:
                    break;
            }

            // Any exception from folder creation, serializer construction or file access is logged
            // at Debug and becomes a false return instead of reaching the caller.
            try
            {
                // フォルダがなかったら、新規作成する
                if (!System.IO.Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + LORVOLIN_PATH))
                {
                    // The three folder levels are checked and created one at a time, outermost
                    // first, so the target folder exists before the FileStream opens the file.
                    System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + LORVOLIN_PATH);
                }

                if (!System.IO.Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + LORVOLIN_PATH + ASM200_PATH))
                {
                    System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + LORVOLIN_PATH + ASM200_PATH);
                }

                if (!System.IO.Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + LORVOLIN_PATH + ASM200_PATH + VISIBILITY_ENHANCEMENT_PATH))
                {
                    System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + LORVOLIN_PATH + ASM200_PATH + VISIBILITY_ENHANCEMENT_PATH);
                }

                // Serializes the whole struct with all four slots, whichever slot was just
                // changed, so each save rewrites every user's data.
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(VisibilityEnhancementUserSetting));
                // FileMode.Create makes a new file or truncates an existing one, so the previous
                // contents are replaced rather than appended to.
                using (System.IO.FileStream fs = new System.IO.FileStream(_fileName, System.IO.FileMode.Create))
                {
                    serializer.Serialize(fs, this._enhancementInfoUserSetting);
                    fs.Close();
                }

                // Reached only after serialization finishes without an exception.
                rtn = true;
            }
            catch (Exception ex)
            {
                // The log source is this assembly's name, and the exception message is appended
                // after the method name.
                APLog.Print(this.GetType().Assembly.GetName().Name, APLog.LogLevel.Debug, "VisibilityEnhancementDataManager.WriteVisibilityEnhancementData() ERROR = " + ex.Message);
            }

            return rtn;
        }
        /// <summary>
        /// ユーザー情報を取得します
        /// </summary>
        /// <param name="userNum">ユーザー番号</param>
        /// <returns>視界向上設定情報</returns>
        public EnhancementInfo GetEnhancementInfoUser(int userNum)
        {
            // Starts from a new EnhancementInfo, so a user number outside 0 to 3 returns that
            // blank value instead of a slot.
            EnhancementInfo rtn = new EnhancementInfo();

            switch (userNum)
            {
                case 0:
                    rtn = this._enhancementInfoUserSetting.User1;
                    break;
                case 1:
                    rtn = this._enhancementInfoUserSetting.User2;
                    break;
                case 2:
                    rtn = this._enhancementInfoUserSetting.User3;
                    break;
                case 3:
                    rtn = this._enhancementInfoUserSetting.User4;
                    break;
                default:
                    break;
            }

            return rtn;
        }
        /// <summary>
        /// 視界向上設定情報に名前をセットする
        /// </summary>
        /// <param name="userNum">ユーザー番号</param>
        /// <param name="name">名前</param>
        public void SetEnhancementInfoSettingName(int userNum, string name)
        {
            // Changes only the in-memory slot's ParamName. The file keeps the old name until
            // WriteVisibilityEnhancementData runs. User numbers outside 0 to 3 are ignored.
            switch (userNum)
            {
                case 0:
                    this._enhancementInfoUserSetting.User1.ParamName = name;
                    break;
                case 1:
                    this._enhancementInfoUserSetting.User2.ParamName = name;
                    break;
                case 2:
                    this._enhancementInfoUserSetting.User3.ParamName = name;
                    break;
                case 3:
                    this._enhancementInfoUserSetting.User4.ParamName = name;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// EnhancementInfo構造体の内容をログ出力する
        /// </summary>
        /// <param name="className">クラス名</param>
        /// <param name="methodName">メソッド名</param>
        /// <param name="ei">出力対象EnhancementInfo</param>
        public void WriteDebugLogForVisibilityEnhancementParam(string className, string methodName, EnhancementInfo ei)
        {
            // Writes one Debug header line, then three Detail lines for ParamSnow, ParamDtcc and
            // ParamFrmsyn. Each line is prefixed with methodName so the lines from one call can be
            // grouped, and className is passed as the log source.
            APLog.Print(className, APLog.LogLevel.Debug, methodName + " EnhancementInfo");

            APLog.Print(className, APLog.LogLevel.Detail,
                methodName + " EnhancementInfoSnow IsUse = " + ei.ParamSnow.IsUse.ToString() +
                ", Mode = " + ei.ParamSnow.Mode.ToString() +
                ", Level = " + ei.ParamSnow.Level.ToString());
            APLog.Print(className, APLog.LogLevel.Detail,
                methodName + " EnhancementInfoDtccIsUse = " + ei.ParamDtcc.IsUse.ToString() +
                ", Mode = " + ei.ParamDtcc.Mode.ToString() +
                ", Level = " + ei.ParamDtcc.Level.ToString() +
                ", Brightness = " + ei.ParamDtcc.Brightness.ToString() +
                ", ColorLevel = " + ei.ParamDtcc.ColorLevel.ToString() +
                ", Size = " + ei.ParamDtcc.Size.ToString());
            APLog.Print(className, APLog.LogLevel.Detail,
                methodName + " EnhancementInfoFrmsynIsUse = " + ei.ParamFrmsyn.IsUse.ToString() +
                ", Type = " + ei.ParamFrmsyn.Type.ToString() +
                ", Precision = " + ei.ParamFrmsyn.Precision.ToString() +
                ", Range = " + ei.ParamFrmsyn.Range.ToString() +
                ", DetectMode = " + ei.ParamFrmsyn.DetectMode.ToString() +
                ", DetectLevel = " + ei.ParamFrmsyn.DetectLevel.ToString() +
                ", NoiseLevel = " + ei.ParamFrmsyn.NoiseLevel.ToString());
        }
        #endregion // 視界向上設定情報の書込み

        #region 視界向上情報の取得
        /// <summary>
        /// Read VisibilityEnhancement Information from file.
        /// </summary>
        /// <returns>視界向上設定情報</returns>
        private VisibilityEnhancementUserSetting ReadVisibilityEnhancementData()
        {
            // Starts from an empty setting. On the missing-file and error paths all four slots are
            // then set to template 4; on the success path the result holds whatever the XML
            // supplied.
            VisibilityEnhancementUserSetting rtn = new VisibilityEnhancementUserSetting();

            try
            {
                // ファイルがあれば、設定情報を取得
                if (System.IO.File.Exists(_fileName))
                {
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(VisibilityEnhancementUserSetting));
                    // The reader rejects any DTD and resolves no external resources, so a file
                    // that contains a DTD raises an exception and ends in the fallback below.
                    using (System.IO.FileStream fs = new System.IO.FileStream(_fileName, System.IO.FileMode.Open))
                    using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(fs, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        // The cast needs the root element to match
                        // VisibilityEnhancementUserSetting; otherwise Deserialize throws and the
                        // catch supplies defaults.
                        rtn = (VisibilityEnhancementUserSetting)serializer.Deserialize(reader);
                        fs.Close();
                    }
                }
                else
                {
                    // First run with no file: every slot gets snow-and-rain template 4, the entry
                    // the SetConstantTemplate loop adds fourth.
                    rtn.User1 = this._enhancementInfoSnowAndRainTemplateList[4];
                    rtn.User2 = this._enhancementInfoSnowAndRainTemplateList[4];
                    rtn.User3 = this._enhancementInfoSnowAndRainTemplateList[4];
                    rtn.User4 = this._enhancementInfoSnowAndRainTemplateList[4];
                    // The field must hold the defaults before the write, because
                    // WriteVisibilityEnhancementData serializes the field, not its argument. User
                    // number 4 matches no case, so no slot is replaced and the file simply gets
                    // created. The constructor later assigns the same values again from the return
                    // value.
                    this._enhancementInfoUserSetting = rtn;
                    this.WriteVisibilityEnhancementData(4, rtn.User1);
                }
            }
            catch (Exception ex)
            {
                // A read or parse failure is logged, and all four slots fall back to template 4 in
                // memory only. The unreadable file is not touched here; the next successful
                // WriteVisibilityEnhancementData overwrites it.
                APLog.Print(this.GetType().Assembly.GetName().Name, APLog.LogLevel.Debug, "VisibilityEnhancementDataManager() ERROR = " + ex.Message);

                rtn.User1 = this._enhancementInfoSnowAndRainTemplateList[4];
                rtn.User2 = this._enhancementInfoSnowAndRainTemplateList[4];
                rtn.User3 = this._enhancementInfoSnowAndRainTemplateList[4];
                rtn.User4 = this._enhancementInfoSnowAndRainTemplateList[4];
            }

            return rtn;
        }
        #endregion // 視界向上情報の取得

        #region プライベートメソッド
        /// <summary>
        /// 視界向上テンプレート定数を構造体にセットします
        /// </summary>
        private void SetConstantTemplate()
        {
            // One EnhancementInfo variable is reused for all 28 entries. Its ParamSnow, ParamDtcc
            // and ParamFrmsyn are replaced with fresh instances at the start of every pass before
            // they are filled.
            EnhancementInfo ei = new EnhancementInfo();

            // 雪と雨
            for (int i = 1; i <= 7; i++)
            {
                // Each pass reads 16 constants for level i: 3 snow, 6 Dtcc and 7 Frmsyn. The four
                // categories together make 4 × 7 × 16 = 448 ConstantManager lookups.
                ei.ParamSnow = new EnhancementInfoSnow();
                ei.ParamDtcc = new EnhancementInfoDtcc();
                ei.ParamFrmsyn = new EnhancementInfoFrmsyn();

                // 雪
                ei.ParamSnow.IsUse = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_SNOWENABLE_LEVEL + i.ToString());
                ei.ParamSnow.Mode = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_SNOWMODE_LEVEL + i.ToString());
                ei.ParamSnow.Level = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_SNOWLEVEL_LEVEL + i.ToString());

                // ダイナミックトーンコントローラー
                ei.ParamDtcc.IsUse = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_DTCCENABLE_LEVEL + i.ToString());
                ei.ParamDtcc.Mode = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_DTCCMODE_LEVEL + i.ToString());
                ei.ParamDtcc.Level = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_DTCCLEVEL_LEVEL + i.ToString());
                ei.ParamDtcc.Brightness = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_DTCCBRIGHTNESS_LEVEL + i.ToString());
                ei.ParamDtcc.ColorLevel = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_DTCCCOLORLEVEL_LEVEL + i.ToString());
                ei.ParamDtcc.Size = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_DTCCSIZE_LEVEL + i.ToString());

                // フレーム加算
                ei.ParamFrmsyn.IsUse = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_FRMSYNENABLE_LEVEL + i.ToString());
                ei.ParamFrmsyn.Type = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_FRMSYNTYPE_LEVEL + i.ToString());
                ei.ParamFrmsyn.Precision = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_FRMSYNPRECISION_LEVEL + i.ToString());
                ei.ParamFrmsyn.Range = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_FRMSYNRANGE_LEVEL + i.ToString());
                ei.ParamFrmsyn.DetectMode = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_FRMSYNDETECTMODE_LEVEL + i.ToString());
                ei.ParamFrmsyn.DetectLevel = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_FRMSYNDETECTLEVEL_LEVEL + i.ToString());
                ei.ParamFrmsyn.NoiseLevel = ConstantManager.Instance.GetAsInt(SNOWANDRAIN_FRMSYNNOIZELEVEL_LEVEL + i.ToString());

                // The key is the level number. SortedList.Add throws on a repeated key, so each
                // list can be filled only once; the private constructor is the only caller.
                this._enhancementInfoSnowAndRainTemplateList.Add(i, ei);
            }

            // 霧
            for (int i = 1; i <= 7; i++)
            {
                // Mist pass, identical in structure to the snow-and-rain pass but reading the
                // Mist_* keys.
                ei.ParamSnow = new EnhancementInfoSnow();
                ei.ParamDtcc = new EnhancementInfoDtcc();
                ei.ParamFrmsyn = new EnhancementInfoFrmsyn();

                // 雪
                ei.ParamSnow.IsUse = ConstantManager.Instance.GetAsInt(MIST_SNOWENABLE_LEVEL + i.ToString());
                ei.ParamSnow.Mode = ConstantManager.Instance.GetAsInt(MIST_SNOWMODE_LEVEL + i.ToString());
                ei.ParamSnow.Level = ConstantManager.Instance.GetAsInt(MIST_SNOWLEVEL_LEVEL + i.ToString());

                // ダイナミックトーンコントローラー
                ei.ParamDtcc.IsUse = ConstantManager.Instance.GetAsInt(MIST_DTCCENABLE_LEVEL + i.ToString());
                ei.ParamDtcc.Mode = ConstantManager.Instance.GetAsInt(MIST_DTCCMODE_LEVEL + i.ToString());
                ei.ParamDtcc.Level = ConstantManager.Instance.GetAsInt(MIST_DTCCLEVEL_LEVEL + i.ToString());
                ei.ParamDtcc.Brightness = ConstantManager.Instance.GetAsInt(MIST_DTCCBRIGHTNESS_LEVEL + i.ToString());
                ei.ParamDtcc.ColorLevel = ConstantManager.Instance.GetAsInt(MIST_DTCCCOLORLEVEL_LEVEL + i.ToString());
                ei.ParamDtcc.Size = ConstantManager.Instance.GetAsInt(MIST_DTCCSIZE_LEVEL + i.ToString());

                // フレーム加算
                ei.ParamFrmsyn.IsUse = ConstantManager.Instance.GetAsInt(MIST_FRMSYNENABLE_LEVEL + i.ToString());
                ei.ParamFrmsyn.Type = ConstantManager.Instance.GetAsInt(MIST_FRMSYNTYPE_LEVEL + i.ToString());
                ei.ParamFrmsyn.Precision = ConstantManager.Instance.GetAsInt(MIST_FRMSYNPRECISION_LEVEL + i.ToString());
                ei.ParamFrmsyn.Range = ConstantManager.Instance.GetAsInt(MIST_FRMSYNRANGE_LEVEL + i.ToString());
                ei.ParamFrmsyn.DetectMode = ConstantManager.Instance.GetAsInt(MIST_FRMSYNDETECTMODE_LEVEL + i.ToString());
                ei.ParamFrmsyn.DetectLevel = ConstantManager.Instance.GetAsInt(MIST_FRMSYNDETECTLEVEL_LEVEL + i.ToString());
                ei.ParamFrmsyn.NoiseLevel = ConstantManager.Instance.GetAsInt(MIST_FRMSYNNOIZELEVEL_LEVEL + i.ToString());

                // Same one-time Add rule as the snow-and-rain list; keys are 1 to 7.
                this._enhancementInfoMistTemplateList.Add(i, ei);
            }

            // 逆光
            for (int i = 1; i <= 7; i++)
            {
                // Backlight pass, identical in structure, reading the Backlight_* keys.
                ei.ParamSnow = new EnhancementInfoSnow();
                ei.ParamDtcc = new EnhancementInfoDtcc();
                ei.ParamFrmsyn = new EnhancementInfoFrmsyn();

                // 雪
                ei.ParamSnow.IsUse = ConstantManager.Instance.GetAsInt(BACKLIGHT_SNOWENABLE_LEVEL + i.ToString());
                ei.ParamSnow.Mode = ConstantManager.Instance.GetAsInt(BACKLIGHT_SNOWMODE_LEVEL + i.ToString());
                ei.ParamSnow.Level = ConstantManager.Instance.GetAsInt(BACKLIGHT_SNOWLEVEL_LEVEL + i.ToString());

                // ダイナミックトーンコントローラー
                ei.ParamDtcc.IsUse = ConstantManager.Instance.GetAsInt(BACKLIGHT_DTCCENABLE_LEVEL + i.ToString());
                ei.ParamDtcc.Mode = ConstantManager.Instance.GetAsInt(BACKLIGHT_DTCCMODE_LEVEL + i.ToString());
                ei.ParamDtcc.Level = ConstantManager.Instance.GetAsInt(BACKLIGHT_DTCCLEVEL_LEVEL + i.ToString());
                ei.ParamDtcc.Brightness = ConstantManager.Instance.GetAsInt(BACKLIGHT_DTCCBRIGHTNESS_LEVEL + i.ToString());
                ei.ParamDtcc.ColorLevel = ConstantManager.Instance.GetAsInt(BACKLIGHT_DTCCCOLORLEVEL_LEVEL + i.ToString());
                ei.ParamDtcc.Size = ConstantManager.Instance.GetAsInt(BACKLIGHT_DTCCSIZE_LEVEL + i.ToString());

                // フレーム加算
                ei.ParamFrmsyn.IsUse = ConstantManager.Instance.GetAsInt(BACKLIGHT_FRMSYNENABLE_LEVEL + i.ToString());
                ei.ParamFrmsyn.Type = ConstantManager.Instance.GetAsInt(BACKLIGHT_FRMSYNTYPE_LEVEL + i.ToString());
                ei.ParamFrmsyn.Precision = ConstantManager.Instance.GetAsInt(BACKLIGHT_FRMSYNPRECISION_LEVEL + i.ToString());
                ei.ParamFrmsyn.Range = ConstantManager.Instance.GetAsInt(BACKLIGHT_FRMSYNRANGE_LEVEL + i.ToString());
                ei.ParamFrmsyn.DetectMode = ConstantManager.Instance.GetAsInt(BACKLIGHT_FRMSYNDETECTMODE_LEVEL + i.ToString());
                ei.ParamFrmsyn.DetectLevel = ConstantManager.Instance.GetAsInt(BACKLIGHT_FRMSYNDETECTLEVEL_LEVEL + i.ToString());
                ei.ParamFrmsyn.NoiseLevel = ConstantManager.Instance.GetAsInt(BACKLIGHT_FRMSYNNOIZELEVEL_LEVEL + i.ToString());

                // Adds the backlight entries under keys 1 to 7.
                this._enhancementInfoBacklightTemplateList.Add(i, ei);
            }

            // 夜・暗所
            for (int i = 1; i <= 7; i++)
            {
                // Darkness pass, identical in structure, reading the Darkness_* keys.
                ei.ParamSnow = new EnhancementInfoSnow();
                ei.ParamDtcc = new EnhancementInfoDtcc();
                ei.ParamFrmsyn = new EnhancementInfoFrmsyn();

                // 雪
                ei.ParamSnow.IsUse = ConstantManager.Instance.GetAsInt(DARKNESS_SNOWENABLE_LEVEL + i.ToString());
                ei.ParamSnow.Mode = ConstantManager.Instance.GetAsInt(DARKNESS_SNOWMODE_LEVEL + i.ToString());
                ei.ParamSnow.Level = ConstantManager.Instance.GetAsInt(DARKNESS_SNOWLEVEL_LEVEL + i.ToString());

                // ダイナミックトーンコントローラー
                ei.ParamDtcc.IsUse = ConstantManager.Instance.GetAsInt(DARKNESS_DTCCENABLE_LEVEL + i.ToString());
                ei.ParamDtcc.Mode = ConstantManager.Instance.GetAsInt(DARKNESS_DTCCMODE_LEVEL + i.ToString());
                ei.ParamDtcc.Level = ConstantManager.Instance.GetAsInt(DARKNESS_DTCCLEVEL_LEVEL + i.ToString());
                ei.ParamDtcc.Brightness = ConstantManager.Instance.GetAsInt(DARKNESS_DTCCBRIGHTNESS_LEVEL + i.ToString());
                ei.ParamDtcc.ColorLevel = ConstantManager.Instance.GetAsInt(DARKNESS_DTCCCOLORLEVEL_LEVEL + i.ToString());
                ei.ParamDtcc.Size = ConstantManager.Instance.GetAsInt(DARKNESS_DTCCSIZE_LEVEL + i.ToString());

                // フレーム加算
                ei.ParamFrmsyn.IsUse = ConstantManager.Instance.GetAsInt(DARKNESS_FRMSYNENABLE_LEVEL + i.ToString());
                ei.ParamFrmsyn.Type = ConstantManager.Instance.GetAsInt(DARKNESS_FRMSYNTYPE_LEVEL + i.ToString());
                ei.ParamFrmsyn.Precision = ConstantManager.Instance.GetAsInt(DARKNESS_FRMSYNPRECISION_LEVEL + i.ToString());
                ei.ParamFrmsyn.Range = ConstantManager.Instance.GetAsInt(DARKNESS_FRMSYNRANGE_LEVEL + i.ToString());
                ei.ParamFrmsyn.DetectMode = ConstantManager.Instance.GetAsInt(DARKNESS_FRMSYNDETECTMODE_LEVEL + i.ToString());
                ei.ParamFrmsyn.DetectLevel = ConstantManager.Instance.GetAsInt(DARKNESS_FRMSYNDETECTLEVEL_LEVEL + i.ToString());
                ei.ParamFrmsyn.NoiseLevel = ConstantManager.Instance.GetAsInt(DARKNESS_FRMSYNNOIZELEVEL_LEVEL + i.ToString());

                // Adds the darkness entries under keys 1 to 7, the last of the 28 template
                // entries.
                this._enhancementInfoDarknessTemplateList.Add(i, ei);
            }
        }
        #endregion

        #region 構造体宣言
        /// <summary>
        /// Root type of the user file: XmlSerializer writes and reads its four public fields, User1
        /// to User4. Because it is a struct, every assignment copies it, as in the constructor and
        /// on the default path.
        /// </summary>
        public struct VisibilityEnhancementUserSetting
        {
            /// <summary>ユーザー1情報</summary>
            public EnhancementInfo User1;
            /// <summary>ユーザー2情報</summary>
            public EnhancementInfo User2;
            /// <summary>ユーザー3情報</summary>
            public EnhancementInfo User3;
            /// <summary>ユーザー4情報</summary>
            public EnhancementInfo User4;
        }
        #endregion
    }
}
