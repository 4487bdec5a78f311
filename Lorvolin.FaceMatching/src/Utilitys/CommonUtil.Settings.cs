/*
 * Holds the process-wide state of the plug-in in static fields, such as the session id, start
 * time, maximum registration count, category names and colours, and per-IP server data, with the
 * helpers built on it. Interface URLs are made in two steps: GetInterfaceUrl swaps a parameter key
 * for the one the server's interface version uses, then GetServerAddress prefixes protocol, host
 * and port. Categories are read from the running role's configuration and sent out to each server,
 * while colours are packed into ints and turned back into frozen brushes. PersonRegist.exe is
 * found, started and raised by its process name.
 */
using Genetec.Sdk;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Codeplex.Data;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Queries;
using System.Data;
using System.Xml.Serialization;
using Lorvolin.FaceMatching.Pages;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// CommonUtil: the log, constants.xml reads, server URLs, session, page GUIDs, categories and the
    /// shared state and helpers that the pages, controls and the other parts use.
    /// </summary>
    public static partial class CommonUtil
    {
        /// <summary>
        /// リアルタイムアラーム一覧の画像の大きさ(constants.xmlのキー)
        /// </summary>
        public const string STR_REG_FACE_RTALMLIST_IMGSIZE = "RTAlarmListImgSize";

        /// <summary>
        /// 画像サムネイルの大きさ(constants.xmlのキー)、スライダー値を付けて使う
        /// </summary>
        public const string STR_REG_FACE_THUMBSIZE = "ThumbSize";

        /// <summary>
        /// The int forms follow major times 100 plus minor, so "2.2" is 202 and "6.0" is 600, and a
        /// check such as ifVer &gt;= FMVER_INT_VER6_00 is a plain number comparison.
        /// </summary>
        public const string FMVER_STR_VER2_02 = "2.2";
        public const string FMVER_STR_VER3_00 = "3.0";
        public const string FMVER_STR_VER4_00 = "4.0";
        public const string FMVER_STR_VER5_00 = "5.0";
        public const string FMVER_STR_VER6_00 = "6.0";
        public const string FMVER_STR_VER6_01 = "6.1";
        public const string FMVER_STR_VER6_02 = "6.2";
        public const int FMVER_INT_VER2_02 = 202;
        public const int FMVER_INT_VER4_00 = 400;
        public const int FMVER_INT_VER5_00 = 500;
        public const int FMVER_INT_VER6_00 = 600;

        /// <summary>
        /// ログレベル (same order as FaceMatchingLogger.LogLevel)
        /// </summary>
        public enum Level
        {
            Error,
            Warning,
            Information,
            Debug
        }

        /// <summary>
        /// 暗号化キーのハッシュ種別 (JsonUtil.createEncryptKey)
        /// </summary>
        public enum EHASHTYPE
        {
            E_MD5,
            E_SHA256
        }

        public static EHASHTYPE EncryptHashType { get; set; }

        /// <summary>ロールの設定 (GetBrokerInfo)</summary>
        private static FaceMatchingConfigV6Xml brokerInfo = null;
        /// <summary>ASM形式のSDK (InitDummySDK)</summary>
        private static Lorvolin.FMGenetec.Sdk.Workspace.Workspace m_objWork = null;
        /// <summary>FMノード一覧 (キー：ブローカーIP)</summary>
        private static Dictionary<string, List<string>> m_fmNodeList = new Dictionary<string, List<string>>();
        /// <summary>FMユニット追加情報 (キー：IP)</summary>
        private static Dictionary<string, MoreFmUnitInfo> m_moreFmUnitInfo = new Dictionary<string, MoreFmUnitInfo>();
        /// <summary>I/Fバージョン (キー：IP)</summary>
        private static ConcurrentDictionary<string, int> _dicIFVerByIPAddr = new ConcurrentDictionary<string, int>();
        /// <summary>接続できなかったブローカーのIP</summary>
        public static List<string> NGBrokers = new List<string>();
        private static bool _isFaceAreaRegist = false;
        private static clsSettingNotifyItem _objSettingNotifyItem = null;
        private static int _intMouseX = 0;
        private static int _intMouseY = 0;
        /// <summary>
        /// SessionId and UtcDateTime are filled on the first call of GetSessionId and
        /// GetStartTimeDate and never reset, so both stay fixed for the life of the process.
        /// </summary>
        private static string SessionId = null;
        private static DateTime? UtcDateTime;
        private static string _maxRegist = "1000";

        /// <summary>
        /// カテゴリ一覧 (キー：カテゴリID、値：カテゴリ名)
        /// </summary>
        public static SortedList<int, string> CategoryList = new SortedList<int, string>();

        /// <summary>カテゴリ色 (キー：カテゴリID、値：ARGB)</summary>
        private static Dictionary<int, int> _categoryColors = new Dictionary<int, int>();

        /// <summary>
        /// 追加viewの一覧: their fields stand in a nested class, since the runtime lays out the
        /// static fields of CommonUtil when it loads it, and a field of a view type stops that where
        /// WPF is absent (the logic tests run there).
        /// </summary>
        private static class PageViewLists
        {
            public static Dictionary<string, FaceMatchingEventSearchPageView> fm;
            public static Dictionary<string, FaceDetectionSearchPageView> fd;
            public static Dictionary<string, AgeReportPageView> ar;
            public static Dictionary<string, KnowWhoSearchPageView> kw;
        }
        /// <summary>
        /// These properties only forward to the nested class, so CommonUtil's own static fields
        /// never hold a view type; each list reads as null until it is assigned.
        /// </summary>
        private static Dictionary<string, FaceMatchingEventSearchPageView> _fmViewList { get { return PageViewLists.fm; } set { PageViewLists.fm = value; } }
        private static Dictionary<string, FaceDetectionSearchPageView> _fdViewList { get { return PageViewLists.fd; } set { PageViewLists.fd = value; } }
        private static Dictionary<string, AgeReportPageView> _arViewList { get { return PageViewLists.ar; } set { PageViewLists.ar = value; } }
        private static Dictionary<string, KnowWhoSearchPageView> _kwViewList { get { return PageViewLists.kw; } set { PageViewLists.kw = value; } }

        /// <summary>
        /// ログを出力する
        /// </summary>
        public static void Log(string title, Level level, string msg)
        {
            // The level is cast by number, so Error is 0 and Debug is 3 in both enums; inserting
            // or reordering a member in either shifts every logged level.
            FaceMatchingLogger.Print(title, (FaceMatchingLogger.LogLevel)level, msg);
        }

        /// <summary>
        /// int値を取得する (constants.xml)。値がない、数値でない場合は例外。
        /// </summary>
        public static int GetAsInt(string key)
        {
            return Int32.Parse(XmlConfig.GetConstantXmlInfo(key));
        }

        /// <summary>
        /// サーバーアドレス取得 (protocol://ip:port, protocol from FaceMatchingConfig.xml)
        /// </summary>
        public static string GetServerAddress(string sv, string svPort)
        {
            try
            {
                return XmlConfig.GetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.SRV_PROTCOL) + "://" + sv + ":" + svPort;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// セッションID取得 (one per process)
        /// </summary>
        public static string GetSessionId()
        {
            // The id is made on the first call as a hyphenated 36-character GUID string, and every
            // later call returns that same value.
            if (string.IsNullOrEmpty(SessionId))
            {
                SessionId = Guid.NewGuid().ToString("D");
            }
            return SessionId;
        }

        /// <summary>
        /// インターフェースのURLを取得する (key remapped for the current FM unit version).
        /// </summary>
        public static string GetInterfaceUrl(string paramKey, string sv, string svPort)
        {
            // The version comes from SettingNotifyItem.FMUnitVersion, so callers get the key for
            // the current unit without passing one.
            return GetInterfaceUrl(paramKey, sv, svPort, SettingNotifyItem.FMUnitVersion);
        }

        /// <summary>
        /// インターフェースのURLを取得する (key remapped for the given interface version).
        /// </summary>
        public static string GetInterfaceUrl(string paramKey, string sv, string svPort, int ifVer)
        {
            try
            {
                // Only the cross-search, facial cross-search and registered-image keys are
                // remapped; any other key, and any other version such as 500 or 600, passes
                // through unchanged.
                string key = paramKey;
                // For ifVer 400 both branches apply: KEY2_GET_HISTORY_CROSS_SEARCH becomes its
                // _2_2 key here, and below KEY2_GET_REGISTERED_IMG2 becomes
                // KEY2_GET_REGISTERED_IMG4; for 202 only the _2_2 swap happens.
                if (ifVer == FMVER_INT_VER2_02 || ifVer == FMVER_INT_VER4_00)
                {
                    if (key == ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH)
                        key = ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH_2_2;
                    if (key == ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH)
                        key = ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH_2_2;
                }
                else if (ifVer == 300)
                {
                    if (key == ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH)
                        key = ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH_3_0;
                    if (key == ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH)
                        key = ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH_3_0;
                }
                if (ifVer == FMVER_INT_VER4_00)
                {
                    if (key == ParameterInfo.KEY2_GET_FACIAL_CROSS_SEARCH)
                        key = ParameterInfo.KEY2_GET_FACIAL_CROSS_SEARCH_4_0;
                    if (key == ParameterInfo.KEY2_GET_REGISTERED_IMG2)
                        key = ParameterInfo.KEY2_GET_REGISTERED_IMG4;
                }
                return GetServerAddress(sv, svPort) + ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_IF_URL, key);
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>顔検出検索ページのGuid</summary>
        public static string GetFaceDetectionSearchGuid() { return "88fa5ec8-dd9f-4cd6-9bd3-c21efb653dfc"; }

        /// <summary>顔照合イベント検索ページのGuid</summary>
        public static string GetFaceMatchingEventSearchGuid() { return "32871a08-c364-4e3f-8d74-ef4aad58b9e9"; }

        /// <summary>年齢・性別集計レポートページのGuid</summary>
        public static string GetAgeAndGenderStatisticalReportGuid() { return "2abcbf35-e613-4f1e-a6a5-455855331cb6"; }

        /// <summary>待ち時間集計レポートページのGuid</summary>
        public static string GetWaitingTimeStatisticalReportGuid() { return "f9f34b6e-f86c-47f5-8624-5aaceca963c1"; }

        /// <summary>人物検索(KnowWho)ページのGuid</summary>
        public static string GetKnowWhoSearchGuid() { return "5b0f6f5e-8f3c-4c1e-9a57-2d0c7e6b4a21"; }

        /// <summary>
        /// 起動時刻を取得する (fixed at the first call).
        /// </summary>
        public static void GetStartTimeDate(ref DateTime utcTime, ref DateTime localTime)
        {
            try
            {
                // Only the first call reads the clock; later calls return the same UTC instant,
                // and localTime is derived again each time from a string with millisecond
                // precision, so finer ticks are dropped.
                if (!UtcDateTime.HasValue)
                {
                    UtcDateTime = DateTime.UtcNow;
                }
                utcTime = UtcDateTime.Value;
                localTime = DateTimeUtil.LocalDateTime(utcTime.ToString("yyyy-MM-ddTHH:mm:ss.fff"));
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// 最大登録数 (the server's rtalarm.maxregist once read, else 1000)
        /// </summary>
        public static string MaxRegist()
        {
            return _maxRegist;
        }

        public static void SetMaxRegist(object maxRegist)
        {
            // ToString on null throws; a value that is not an integer is stored as it is and fails
            // only when IsRegistMaxOver parses it, which then reports REG_MAX_CHK_ERROR.
            _maxRegist = maxRegist.ToString();
        }

        /// <summary>
        /// 類似度を小数点以下2桁の文字列にする (unparsable gives "0.00").
        /// </summary>
        public static string GetSimilarityString(string similarity)
        {
            try
            {
                // The separator swap lets a value written in the current culture parse under
                // en-US: with a comma separator "0,856" becomes "0.856" and is formatted as
                // "0.86", while "85.5" gives "85.50".
                string decSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                string strTemp = similarity;
                if (decSep != "." && strTemp.Contains(decSep))
                {
                    strTemp = strTemp.Replace(decSep, ".");
                }
                double num = double.Parse(strTemp, CultureInfo.GetCultureInfo("en-US"));
                return num.ToString("0.00", CultureInfo.GetCultureInfo("en-US"));
            }
            catch (Exception)
            {
                // Null, empty and non-numeric input all end here: null throws at Contains or at
                // double.Parse, so each such case returns "0.00".
                return "0.00";
            }
        }

        /// <summary>
        /// 顔写真URL文字列を作成する (broker thumbnail for kind "2", else FM node; or the saved path).
        /// </summary>
        public static string MakeFaceUrl(string sIPaddr, string sPort, string sKind, string sImageMatchingID, string sCheckKey, string sFacePath)
        {
            string url;
            // Without a saved path the URL is a thumbnail request carrying kind, matching id and
            // check key: kind "2" goes to the broker, any other kind, null included, to the FM
            // node.
            if (string.IsNullOrEmpty(sFacePath))
            {
                if (sKind == "2")
                {
                    url = "http://{0}:{1}/ffss/brk/ctl_if0305/get_thumbnail_broker?kind={2}&img_matching_id={3}&check_key={4}";
                }
                else
                {
                    url = "http://{0}:{1}/ffss/srh/ctl_if0210/get_thumbnail_fmnode?kind={2}&img_matching_id={3}&check_key={4}";
                }
                return string.Format(url, sIPaddr, sPort, sKind, sImageMatchingID, sCheckKey);
            }
            url = sFacePath.Substring(0, 1) == "/" ? "http://{0}:{1}{2}" : "http://{0}:{1}/{2}";
            return string.Format(url, sIPaddr, sPort, sFacePath);
        }

        /// <summary>
        /// Categoryを取得する: the categories of the running plug-in role, read on every call.
        /// </summary>
        public static List<FaceCategoryDetail> GetCategory(IEngine Sdk)
        {
            try
            {
                // Every role is queried, but categories come only from the first one whose subtype
                // is this plug-in and which is running; stopped roles are skipped.
                EntityConfigurationQuery query = Sdk.ReportManager.CreateReportQuery(ReportType.EntityConfiguration) as EntityConfigurationQuery;
                query.EntityTypes.Add(EntityType.Role);
                QueryCompletedEventArgs result = query.Query();
                if (result.Success)
                {
                    foreach (DataRow row in result.Data.Rows)
                    {
                        Role role = Sdk.GetEntity((Guid)row[0]) as Role;
                        if (role != null && role.SubType == FaceMatchingPluginDescriptor.PluginIdentifier && role.RunningState == State.Running)
                        {
                            // Categories exist from the V2 format on; each format keeps them in FDCategories.
                            foreach (Type type in new[] { typeof(FaceMatchingConfigV6Xml), typeof(FaceMatchingConfigV5Xml), typeof(FaceMatchingConfigV4Xml), typeof(FaceMatchingConfigV3Xml), typeof(FaceMatchingConfigV2Xml) })
                            {
                                // Each config class names its XML root through XmlRootAttribute;
                                // the first format whose root name appears in the configuration
                                // text is deserialized, and its FaceCategoryXmls list is copied
                                // into a new list for the caller.
                                XmlRootAttribute root = (XmlRootAttribute)Attribute.GetCustomAttribute(type, typeof(XmlRootAttribute));
                                if (role.SpecificConfiguration.Contains(root.ElementName))
                                {
                                    using (StringReader sr = new StringReader(role.SpecificConfiguration))
                                    {
                                        object config = new XmlSerializer(type).Deserialize(sr);
                                        return new List<FaceCategoryDetail>((List<FaceCategoryDetail>)type.GetProperty("FaceCategoryXmls").GetValue(config));
                                    }
                                }
                            }
                            // A running role whose configuration matches none of the formats gives
                            // an empty list, not an error.
                            return new List<FaceCategoryDetail>();
                        }
                    }
                }
                // Reached when the query fails or no running role of the plug-in exists; the catch
                // below wraps this exception once more in a FaceMatchingException.
                throw new FaceMatchingException("Roleの取得に失敗\r\n");
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// カテゴリ色を設定する
        /// </summary>
        public static void SetCategoryColor(int id, int a, int r, int g, int b)
        {
            // Packs the components as 0xAARRGGBB, each expected in 0 to 255, since a larger value
            // would spill into the next component's bits. For example a=255, r=16, g=32, b=48
            // gives 0xFF102030, a negative int because alpha fills the sign bit.
            _categoryColors[id] = (a << 24) | (r << 16) | (g << 8) | b;
        }

        /// <summary>
        /// カテゴリ色を全て削除する
        /// </summary>
        public static void AllRemoveCategoryColor()
        {
            _categoryColors.Clear();
        }

        /// <summary>
        /// カテゴリ色を取得する (transparent for an unknown category)
        /// </summary>
        public static System.Windows.Media.Brush GetCategoryColor(int id)
        {
            int argb;
            if (!_categoryColors.TryGetValue(id, out argb))
            {
                return System.Windows.Media.Brushes.Transparent;
            }
            // The shifts and byte casts undo the packing, each cast keeping only the low 8 bits,
            // so 0xFF102030 gives back A=255, R=16, G=32, B=48 despite the negative int. Freezing
            // makes the new brush immutable, so it can be used across threads.
            var brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(
                (byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// サーバー証明書を検証するか (the role's CertValidation, kept in SettingNotifyItem)
        /// </summary>
        public static bool GetCertValidation()
        {
            return SettingNotifyItem.IsCertValidation;
        }

        /// <summary>
        /// エリア機能が使えるか: every FM unit of the ASM SDK speaks interface 6.0 or later.
        /// </summary>
        public static bool IsEnableArea(Lorvolin.FMGenetec.Sdk.IEngine asmSdk)
        {
            // A null engine or no units gives false, and a single entity that is not an FMUnit, or
            // whose interface is below 600, is enough to make the answer false.
            if (asmSdk == null)
            {
                return false;
            }
            var units = asmSdk.GetEntity(Lorvolin.FMGenetec.Sdk.Entities.EntityType.FMUnit);
            if (units == null || units.Count == 0)
            {
                return false;
            }
            foreach (var entity in units)
            {
                var unit = entity as Lorvolin.FMGenetec.Sdk.Entities.FMUnit;
                if (unit == null || unit.InterfaceVersion < FMVER_INT_VER6_00)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 人物登録(PersonRegist.exe)を起動する。既に起動中なら起動せずfalse。
        /// </summary>
        public static bool StartPersonRegist(string exePath, string args)
        {
            // The check and the start both go by process name, the file name without extension, so
            // any running process of that name counts as already started, wherever its executable
            // lives.
            if (ExistPersonRegist(exePath))
            {
                return false;
            }
            try
            {
                // UseShellExecute false starts the file directly rather than through the shell; a
                // failure to start is logged with its stack trace and reported as false instead of
                // thrown.
                Process.Start(new ProcessStartInfo(exePath, args) { UseShellExecute = false });
                return true;
            }
            catch (Exception ex)
            {
                Log("StartPersonRegist", Level.Error, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 人物登録(PersonRegist.exe)が起動中か
        /// </summary>
        public static bool ExistPersonRegist(string exePath)
        {
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exePath)).Length > 0;
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// 起動中の人物登録(PersonRegist.exe)を前面に表示する (where the platform allows it)
        /// </summary>
        public static void ForeGroundPersonRegist(string exePath)
        {
            // Every process with the executable's name is tried; one without a main window handle
            // is skipped, and an error on one process is logged at Debug level without stopping
            // the loop.
            foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exePath)))
            {
                try
                {
                    if (process.MainWindowHandle != IntPtr.Zero)
                    {
                        SetForegroundWindow(process.MainWindowHandle);
                    }
                }
                catch (Exception ex)
                {
                    Log("ForeGroundPersonRegist", Level.Debug, ex.Message);
                }
            }
        }

        /// <summary>
        /// カテゴリをサーバーに同期する: sends the first <paramref name="max"/> categories to every
        /// server; true when every server accepted them.
        /// </summary>
        public static bool ExecSyncCategory(SortedList<int, FaceMatchingConfigDetailV4> servers, SortedList<int, FaceCategoryDetail> categories, int max)
        {
            // No servers gives false at once, even though nothing was sent.
            if (servers == null || servers.Count == 0)
            {
                return false;
            }
            var list = new List<object>();
            // categories is a SortedList, so the first max entries by key are taken: with keys 1,
            // 3, 7 and max 2, categories 1 and 3 are sent; a max of 0 or less sends an empty list
            // with data_count "0".
            foreach (FaceCategoryDetail cate in categories.Values)
            {
                if (list.Count >= max)
                {
                    break;
                }
                list.Add(new { category_id = cate.CateID, category_name = cate.CateName, category_color = cate.CateColor });
            }
            bool synced = true;
            foreach (FaceMatchingConfigDetailV4 server in servers.Values)
            {
                try
                {
                    // A fresh body with its own check key is built for each server; a status other
                    // than RES_OK, or an exception, makes the result false, but the loop still
                    // sends to every remaining server.
                    dynamic json = new DynamicJson();
                    json.check_key = JsonUtil.GetCheckKey();
                    json.data_count = list.Count.ToString();
                    json.sect_category = list.ToArray();
                    InterfaceHeader header = new InterfaceHeader();
                    new JsonUtil().PostJson(GetInterfaceUrl(ParameterInfo.KEY2_REGISTER_CATEGORY, server.ServerIPAddress, server.ServerPort), (string)json.ToString(), header);
                    synced &= FaceMatchingConst.RES_OK == header.XStatus[0];
                }
                catch (Exception ex)
                {
                    Log("ExecSyncCategory", Level.Error, ex.ToString());
                    synced = false;
                }
            }
            return synced;
        }
    }
}
