/*
 * Collects static helpers and process-wide state for the plugin: key names, version numbers, URL
 * building for the face-matching server, number parsing, and lookups through the Genetec SDK.
 * Static fields cache a session id, a start time, the broker configuration and the settings
 * object, so each one is created once and then shared by all callers. GetBrokerInfo reads the
 * running plugin role's configuration, GetFMUnits turns it into server units, and
 * GetCameraInfoList walks the system entity tree to pick out each unit's cameras. The version held
 * in SettingNotifyItem.FMUnitVersion decides which interface key GetInterfaceUrl resolves and what
 * the IsFMVer checks return.
 */
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Queries;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml.Serialization;

namespace Lorvolin.FaceMatching.AlarmPlugin.Utilitys
{
    /// <summary>
    /// 共通クラス
    /// </summary>
    public static class CommonUtil
    {
        /// <summary>
        /// 表示可能最大人数(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_DISPFACEMAX = "DisplayFaceMaxNum";

        /// <summary>
        /// 顔大きさ最大値(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_FACEDECTMAXSIZE = "FaceDetectMaxSize";

        /// <summary>
        /// 顔大きさ除外領域(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_FACEEXCSREG = "FaceExcessRegion";

        /// <summary>
        /// 顔画品質評価値(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_FACEIMGEVAL = "FaceImageEvaluation";

        /// <summary>
        /// 目の動き評価値(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_EYEMOVE = "EyeMove";

        /// <summary>
        /// 目と目の間の距離(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_EYESDIST = "EyesDistance";

        /// <summary>
        /// 検索開始時刻(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_SRCHSTARTTIME = "SearchStartTime";

        /// <summary>
        /// 検索終了時刻(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_SRCHENDTIME = "SearchEndTime";

        /// <summary>
        /// jpeg圧縮の登録するか否か(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_JPEGREG = "JpegRegist";

        /// <summary>
        /// jpeg圧縮のクオリティ(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_JPEGQUAL = "JpegQuality";

        /// <summary>
        /// 画像検索応答時間(長)(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_FACESVLNGRSPTIME = "FaceServerLongRspTime";

        /// <summary>
        /// 画像検索応答時間(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_FACESVRSPTIME = "FaceServerRspTime";

        /// <summary>
        /// 登録一覧の名簿枠の列数(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_DISPFACECLM = "DispFaceColumnNum";

        /// <summary>
        /// リアルタイムアラーム固定件数(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_RTALMFIXCNT = "RTAlarmFixCount";

        /// <summary>
        /// Facial File Save function(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_SAVELOAD = "FaceFileSaveLoad";

        /// <summary>
        /// アラーム感度
        /// </summary>
        public const string STR_REG_FACE_ALARMSENSITIVITY = "AlarmSensitivity";


        /// <summary>
        /// リアルタイムアラーム一覧の画像の大きさ(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_RTALMLIST_IMGSIZE = "RTAlarmListImgSize";

        /// <summary>
        /// リアルタイムアラーム,P履歴一覧の画像サムネイルの大きさ(レジストリのキー)
        /// </summary>
        public const string STR_REG_FACE_THUMBSIZE = "ThumbSize";

        /// <summary>
        /// リアルタイムアラーム,P履歴一覧の画像サムネイルの大きさのラベル
        /// </summary>
        public const string STR_REG_FACE_THUMBSIZEPRESENTVAL = "ThumbSizePresentValue";

        /// <summary>
        /// マウスポインタのカレント座標(ディスプレイ座標)
        /// </summary>
        public const string STR_REG_MOUSE_DISP = "MouseDisp";

        public const string FMVER_STR_VER2_00 = "";

        public const string FMVER_STR_VER2_01 = "";

        /// <summary>
        /// GetFMVerFromVerString matches these version strings as substrings, so "2.2" also matches
        /// inside any longer string that contains it.
        /// </summary>
        public const string FMVER_STR_VER2_02 = "2.2";

        public const string FMVER_STR_VER3_00 = "3.0";

        public const string FMVER_STR_VER4_00 = "4.0";

        /// <summary>
        /// Integer versions are the major number times 100 plus the minor, so "2.2" maps to 202 and
        /// "4.0" to 400. IsOverFMVer4_00 depends on this ordering through its &gt;= comparison.
        /// </summary>
        public const int FMVER_INT_VER2_00 = 200;

        public const int FMVER_INT_VER2_02 = 202;

        public const int FMVER_INT_VER3_00 = 300;

        public const int FMVER_INT_VER4_00 = 400;

        public const int FMVER_INT_PREVIOUS_VER = 300;

        public const int FMVER_INT_CURRENT_VER = 400;
        /// <summary>
        /// サーバーアドレス
        /// </summary>
        private static string ServerAddress = null;

        /// <summary>
        /// セッションID
        /// </summary>
        private static string SessionId = null;

        /// <summary>
        /// UTC時刻
        /// </summary>
        private static DateTime? UtcDateTime;

        /// <summary>
        /// ブローカー情報
        /// </summary>
        private static FaceMatchingConfigXml brokerInfo = null;

        /// <summary>
        /// サーバーアドレス（特徴量）取得
        /// </summary>
        /// <returns>サーバーアドレス</returns>
        public static string GetServerAddress(string sv, string svPort)
        {
            string strAddr = "";
            try
            {
                string strProtcol = XmlConfig.GetXmlConfigInfo(XmlConfig.FaceMatchingConfigXmlConst.SRV_PROTCOL);
                string strIPAddr = sv;
                string strPort = svPort;
                strAddr = strProtcol + "://" + strIPAddr + ":" + strPort;
            }
            catch (Exception ex)
            {
                // Any failure, including one from the configuration read, reaches the caller as a
                // FaceMatchingException that wraps the original.
                throw new FaceMatchingException(ex);
            }
            return strAddr;
        }

        /// <summary>
        /// セッションID取得
        /// </summary>
        /// <returns>セッションID</returns>
        public static string GetSessionId()
        {

            try
            {
                // The id is created on the first call and then kept in a static field, so every
                // later call in the process returns the same hyphenated GUID string.
                if (string.IsNullOrEmpty(SessionId))
                {
                    SessionId = System.Guid.NewGuid().ToString("D");
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }

            return SessionId;
        }

        /// <summary>
        /// インターフェースのURLを取得する。
        /// </summary> 
        /// <param name="paramKey">キー</param>
        /// <returns>インターフェースのURL</returns>
        public static string GetInterfaceUrl(string paramKey, string sv, string svPort)
        {
            try
            {
                string getInterfaceKey = paramKey;
                // Keys are remapped only when the stored version is not 2.00. Versions 2.02 and
                // 4.00 swap the history and alarm cross-search keys for their _2_2 forms, and 3.00
                // swaps them for their _3_0 forms. Version 4.00 also swaps the facial cross-search
                // and registered-image keys. Any other version, or any key outside these, passes
                // through unchanged.
                if(!IsFMVer2_00())
                {
                    if (IsFMVer2_02())
                    {
                        if (getInterfaceKey == ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH)
                            getInterfaceKey = ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH_2_2;
                        if (getInterfaceKey == ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH)
                            getInterfaceKey = ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH_2_2;
                    }
                    else if(IsFMVer3_00())
                    { 
                        if (getInterfaceKey == ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH)
                            getInterfaceKey = ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH_3_0;
                        if (getInterfaceKey == ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH)
                            getInterfaceKey = ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH_3_0;
                    }
                    else if (IsFMVer4_00())
                    {
                        // Version 4.00 reuses the 2.2 cross-search keys for history and alarm
                        // searches rather than having its own.
                        if (getInterfaceKey == ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH)
                            getInterfaceKey = ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH_2_2;
                        if (getInterfaceKey == ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH)
                            getInterfaceKey = ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH_2_2;

                        if (getInterfaceKey == ParameterInfo.KEY2_GET_FACIAL_CROSS_SEARCH)
                            getInterfaceKey = ParameterInfo.KEY2_GET_FACIAL_CROSS_SEARCH_4_0;
                        if (getInterfaceKey == ParameterInfo.KEY2_GET_REGISTERED_IMG2)
                            getInterfaceKey = ParameterInfo.KEY2_GET_REGISTERED_IMG4;
                    }
                }

                return (GetServerAddress(sv, svPort) + ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_IF_URL, getInterfaceKey));
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// 迷惑行為検知イベント検索Guidを取得する。
        /// </summary>
        /// <returns></returns>
        public static string GetFaceDetectionSearchGuid()
        {
            return "88fa5ec8-dd9f-4cd6-9bd3-c21efb653dfc";
        }

        /// <summary>
        /// digitaPONレポートイベント検索Guidを取得する。
        /// </summary>
        /// <returns></returns>
        public static string GetFaceMatchingEventSearchGuid()
        {
            return "32871a08-c364-4e3f-8d74-ef4aad58b9e9";
        }

        /// <summary>
        /// 年齢・性別集計レポートレポートGuidを取得する。
        /// </summary>
        /// <returns></returns>
        public static string GetAgeAndGenderStatisticalReportGuid()
        {
            return "2abcbf35-e613-4f1e-a6a5-455855331cb6";
        }

        /// <summary>
        /// 待ち時間集計レポートレポートGuidを取得する。
        /// </summary>
        /// <returns></returns>
        public static string GetWaitingTimeStatisticalReportGuid()
        {
            return "f9f34b6e-f86c-47f5-8624-5aaceca963c1";
        }

        /// <summary>
        /// digitaPONイベントGuidを取得する。
        /// </summary>
        /// <returns></returns>
        public static string GetFaceMatchingEventGuid()
        {
            return "350aa00a-77ee-4418-8ac8-3d14762acbcd";
        }

        public static void GetStartTimeDate(ref DateTime utcTime, ref DateTime localTime)
        {
            try
            {
                // The first call fixes the instant. Every later call in the process returns the
                // same UTC value, so this is a process-wide start time, not the current time.
                if (!UtcDateTime.HasValue)
                {
                    UtcDateTime = DateTime.UtcNow;
                }
                utcTime = UtcDateTime.Value;
                // The value is formatted to millisecond precision before conversion, so ticks
                // below a millisecond are dropped from localTime but kept in utcTime.
                localTime = DateTimeUtil.LocalDateTime(utcTime.ToString("yyyy-MM-ddTHH:mm:ss.fff"));
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// 1000を返す
        /// </summary>
        /// <returns>1000</returns>
        public static string MaxRegist()
        {
            return "1000";
        }

        /// <summary>
        /// 数値を小数点以下2位で区切り末尾が0になる場合はコンバートした文字列を作成する
        /// </summary>
        /// <param name="similarity">類似度</param>
        /// <returns>文字列類似度</returns>
        public static string GetSimilarityString(string similarity)
        {
            // "0.00" is the result for any input that cannot be parsed, null included.
            string numString = "0.00";

            try
            {
                string decSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                double num = 0;
                string strTemp = similarity;
                // Input written with the current culture's decimal separator is normalized to "."
                // so that it parses under en-US. In a culture using ",", the value "0,856" becomes
                // "0.856", parses to 0.856 and formats as "0.86". The output always uses "." and
                // exactly two decimals, so "1" becomes "1.00".
                if (decSep != "." && strTemp.Contains(decSep) == true)
                {
                    strTemp = strTemp.Replace(decSep, ".");
                }
                num = double.Parse(strTemp, CultureInfo.GetCultureInfo("en-US"));
                numString = num.ToString("0.00", CultureInfo.GetCultureInfo("en-US"));
            }
            catch (Exception)
            {
                numString = "0.00";
            }
            return numString;
        }

        /// <summary>
        /// 顔写真URL文字列を作成する
        /// </summary> 
        /// <param name="sIPaddr">IPアドレス</param>
        /// <param name="sPort">ポート番号</param>
        /// <param name="sKind">取得区分</param>
        /// <param name="sImageMatchingID">画像照合ID</param>
        /// <param name="sCheckKey">認証キー</param>
        /// <param name="sFacePath">サムネイル画像保存先パス</param>
        /// <returns>顔写真URL</returns>
        public static string MakeFaceUrl(string sIPaddr, string sPort, string sKind, string sImageMatchingID, string sCheckKey, string sFacePath)
        {
            string strFace = null;
            string url = null;

            //サムネイル画像保存先パスが空の場合はwebサーバーから取得
            if (string.IsNullOrEmpty(sFacePath))
            {
                // An sKind of "2" selects the broker's thumbnail endpoint, and any other value,
                // null included, selects the node's endpoint. sKind is also passed through as the
                // kind query parameter, and no value is URL-encoded.
                if (sKind == "2")
                {
                    url = "http://{0}:{1}/ffss/brk/ctl_if0305/get_thumbnail_broker?kind={2}&img_matching_id={3}&check_key={4}";
                }
                else
                {
                    url = "http://{0}:{1}/ffss/srh/ctl_if0210/get_thumbnail_fmnode?kind={2}&img_matching_id={3}&check_key={4}";
                }
                strFace = string.Format(url, sIPaddr, sPort, sKind, sImageMatchingID, sCheckKey);
            }
            else
            {
                //サムネイル画像保存先パスが"/"から始まっている場合は"/"を入れない
                if (sFacePath.Substring(0, 1) == "/")
                {
                    url = "http://{0}:{1}{2}";
                }
                else
                {
                    url = "http://{0}:{1}/{2}";
                }
                strFace = string.Format(url, sIPaddr, sPort, sFacePath);
            }

            return strFace;
        }

        /// <summary>
        /// ログを出力する
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="title">タイトル</param>
        /// <param name="msg">メッセージ</param>
        public static void Log(string title, Level level, string msg)
        {
            // The cast converts by underlying value, so Level members map to LogLevel members by
            // position: Error 0, Warning 1, Information 2, Debug 3.
            FaceMatchingLogger.Print(title, (FaceMatchingLogger.LogLevel)level, msg);
        }

        /// <summary>
        /// int値を取得する
        /// </summary> 
        /// <param name="key">キー</param>
        /// <returns>結果</returns>
        public static int GetAsInt(string key)
        {
            // Int32.Parse throws if the configured value is missing or is not an integer; no
            // default is substituted.
            int i = Int32.Parse(XmlConfig.GetConstantXmlInfo(key));
            return i;
        }

        /// <summary>
        /// 文字列値を取得する。値がない場合、Null
        /// </summary> 
        /// <param name="key">キー</param>
        /// <returns>文字列値　or Null</returns>
        public static string GetAsString(string key)
        {
            string str = XmlConfig.GetConstantXmlInfo(key);
            return str;
        }

        /// <summary>
        /// float値を取得する
        /// </summary> 
        /// <param name="key">キー</param>
        /// <returns>結果</returns>
        /// <exception cref="System.ArgumentException">値が存在しない場合。</exception>
        public static float GetAsFloat(string key)
        {
            string str = GetAsString(key);

            //フロートへコンバート
            string str1 = str;
            // An alternate string is built by swapping the first "." for "," (or the first "," for
            // "."), keeping only the first two pieces. For example, "0.75" gives "0,75" and
            // "1.2.3" gives "1,2". The original is tried first under the current culture and the
            // swapped form second, so a value written with either separator parses under either
            // convention.
            if ((str.IndexOf(".")) != -1)
            {
                string[] c = str.Split('.');
                str1 = c[0] + "," + c[1];
            }
            else if ((str.IndexOf(",")) != -1)
            {
                string[] c = str.Split(',');
                str1 = c[0] + "." + c[1];
            }

            float f0;
            // NumberStyles.Float does not allow group separators. In a culture whose decimal mark
            // is ",", the string "0.75" therefore fails here, and the swapped "0,75" succeeds on
            // the next try, giving 0.75.
            if (float.TryParse(str, NumberStyles.Float, CultureInfo.CurrentCulture, out f0))
            {
                return f0;
            }
            if (float.TryParse(str1, NumberStyles.Float, CultureInfo.CurrentCulture, out f0))
            {
                return f0;
            }
            throw new ArgumentException("キー名:" + key + " 値:" + str + "はfloat型へ変換できない");
        }

        /// <summary>
        /// summerTimeチェック
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="cam"></param>
        /// <param name="s_shot_date"></param>
        /// <returns></returns>
        public static bool IsSummertime(DateTime dt, Camera cam, String s_shot_date, int timeZone)
        {
            return false;
        }

        /// <summary>
        /// 設定通知情報取得
        /// </summary>
        public static clsSettingNotifyItem SettingNotifyItem
        {
            get
            {
                // The object is created on first access and kept for the process, so all callers
                // share one settings object. The FMUnitVersion read by the version checks comes
                // from this instance.
                if (_objSettingNotifyItem == null)
                {
                    _objSettingNotifyItem = new clsSettingNotifyItem();
                }
                return _objSettingNotifyItem;
            }
        }

        /// <summary>
        /// 画像の幅を求める。
        /// </summary>
        /// <returns>幅</returns>
        public static double GetCurPicWidth()
        {
            // The config key is "ThumbSize" followed by the current slider value, so slider value
            // 2 reads "ThumbSize2". This reads the backing field rather than the SettingNotifyItem
            // property, so the object has to have been created through that property first. A
            // thumbnail size of 120 gives a width of 160.
            int thumbSize = CommonUtil.GetAsInt(STR_REG_FACE_THUMBSIZE + _objSettingNotifyItem.ThumbSlideValue.ToString());
            return thumbSize + 36 + 4;
        }

        public static double GetCurPicHeight(int txtRowsHeight)
        {
            int thumbSize = CommonUtil.GetAsInt(STR_REG_FACE_THUMBSIZE + _objSettingNotifyItem.ThumbSlideValue.ToString());

            // This uses the same key lookup as GetCurPicWidth. For example, thumbnail size 120 and
            // txtRowsHeight 30 give 164.
            return thumbSize + 14 + txtRowsHeight;
        }

        /// <summary>
        /// マウスポインタ位置を保持
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public static void SetMousePosition(int x, int y)
        {
            // Both stored coordinates are overwritten together, replacing whatever was held
            // before.
            _intMouseX = x;
            _intMouseY = y;
        }

        /// <summary>
        /// カメラ情報一覧を取得する
        /// </summary>
        /// <param name="sdk"></param>
        /// <returns></returns>
        /// <exception cref="Exception">取得失敗</exception>
        public static List<Entity> GetCameraInfoList(IEngine sdk, FMUnit unit)
        {
            List<Entity> cameraList = new List<Entity>();
            List<Guid> cameraGuidList = new List<Guid>();

            IEngine workSdk = sdk;
            int hcnt = 0;

            // The walk starts at the system configuration root. This lookup sits outside the try,
            // so a failure here reaches the caller unwrapped, while failures in the camera query
            // or the walk are wrapped in FaceMatchingException.
            Entity logicalTree = sdk.GetEntity(SdkGuids.SystemConfiguration);

            try
            {
                //サーバーが管理しているカメラ情報を取得
                CameraInfo.GetServerCameraInfo(unit, out cameraGuidList);

                //サーバー毎カメラ表示用リストに追加
                GetCamId(workSdk, logicalTree, cameraGuidList, ref hcnt, ref cameraList);
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }

            //1階層表示
            return cameraList;
        }


        /// <summary>
        /// カメラGUIDを再帰で取得する
        /// </summary>
        /// <param name="sdk"></param>
        /// <param name="parent_entity"></param>
        /// <param name="cameraInfo"></param>
        /// <param name="hcnt"></param>
        /// <param name="guidList"></param>
        private static void GetCamId(IEngine sdk, Entity parent_entity, List<Guid> cameraInfo, ref int hcnt, ref List<Entity> guidList)
        {
            Log("GetCamId: ", Level.Debug, parent_entity.Name + "[start]");

            // hcnt tracks recursion depth only for the debug log; it has no effect on which
            // entities are collected.
            hcnt += 1;

            //階層を取得する
            IReadOnlyCollection<Guid> child_hdr = parent_entity.HierarchicalChildren;
            //子がいなければ終了（戻る）
            if (child_hdr == null)
            {
                Log("GetCamId: ", Level.Debug, parent_entity.Name + "[end]");
                return;
            }

            Guid child_guid;
            Entity child_entity;
            IEnumerator<Guid> child_enu = child_hdr.GetEnumerator();

            while (child_enu.MoveNext())
            {
                child_guid = child_enu.Current;
                child_entity = sdk.GetEntity(child_guid);

                Log("GetCamId: ", Level.Debug, child_entity?.Name + "[name]");
                Log("GetCamId: ", Level.Debug, child_entity?.EntityType + "[type]");
                Log("GetCamId: ", Level.Debug, child_guid + "[id]");

                // A child whose GUID is in the camera list is added and not descended into, and
                // any other resolved child is searched recursively. Children the SDK cannot
                // resolve (null) are skipped together with their subtrees. Nothing removes
                // duplicates, so a camera reached along several paths is added once per path.
                if (child_entity != null && cameraInfo.Contains(child_guid))
                {
                    Log("GetCamId: ", Level.Debug, child_entity.Name + "[add]");
                    guidList.Add(child_entity);

                }
                else if (child_entity != null)
                {
                    Log("GetCamId: ", Level.Debug, child_entity.Name + "--> HierarchicalChildren");

                    GetCamId(sdk, child_entity, cameraInfo, ref hcnt, ref guidList);
                }
            }

            hcnt -= 1;

            Log("GetCameraDisplayItemSub: ", Level.Debug, parent_entity.Name + "[end] (" + hcnt.ToString() + ")");
        }


        /// <summary>
        /// システム構成のSystemを取得する
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception">取得失敗</exception>
        public static List<Entity> GetCameraInfoList(IEngine sdk, List<FMUnit> unitList)
        {
            List<Entity> cameraList = new List<Entity>();
            List<Guid> cameraGuidList = new List<Guid>();

            IEngine workSdk = sdk;
            int hcnt = 0;

            Entity logicalTree = sdk.GetEntity(SdkGuids.SystemConfiguration);

            try
            {
                // Each unit's search starts again from the root and appends to the same cameraList
                // and depth counter. The result lists the cameras unit by unit, and a camera
                // listed by two units appears twice. An empty unitList returns an empty list, and
                // a failure for any unit discards the partial list.
                foreach (FMUnit unit in unitList)
                {
                    //サーバーが管理しているカメラ情報を取得
                    CameraInfo.GetServerCameraInfo(unit, out cameraGuidList);

                    //サーバー毎カメラ表示用リストに追加
                    GetCamId(workSdk, logicalTree, cameraGuidList, ref hcnt, ref cameraList);
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            //1階層表示
            return cameraList;
        }

        /// <summary>
        /// GetServerConfigXML
        /// </summary>
        /// <param name="Sdk"></param>
        /// <returns></returns>
        public static FaceMatchingConfigXml GetBrokerInfo(IEngine Sdk)
        {

            // Once loaded, the configuration is cached in a static field and returned without
            // querying the SDK again; only a null cache triggers a lookup.
            if (brokerInfo == null)
            {
                //稼働中のRoleを取得する
                Role role = null;
                // The EntityConfiguration report lists roles, and column 0 of each row is read as
                // the role's GUID. The first running role whose SubType equals the plugin
                // identifier is used. Stopped roles and roles of other plugins are ignored.
                EntityConfigurationQuery roleQuery = Sdk.ReportManager.CreateReportQuery(ReportType.EntityConfiguration) as EntityConfigurationQuery;
                roleQuery.EntityTypes.Add(EntityType.Role);
                QueryCompletedEventArgs result = roleQuery.Query();
                if (result.Success)
                {
                    foreach (DataRow roleRow in result.Data.Rows)
                    {
                        var TempRole = Sdk.GetEntity((System.Guid)roleRow[0]) as Role;
                        if (TempRole != null && TempRole.SubType == FaceMatchingPluginDescriptor.PluginIdentifier && TempRole.RunningState == State.Running)
                        {
                            role = TempRole;
                            break;
                        }
                    }
                }
                else
                {
                    // A failed query leaves no role, which leads to the exception thrown below.
                    role = null;
                }

                if (role != null)
                {
                    try
                    {
                        // A configuration containing "ASE231ConfigV2" is read with the V2 schema,
                        // and only its server list is copied into a new FaceMatchingConfigXml. Any
                        // other configuration is deserialized directly into FaceMatchingConfigXml.
                        if (role.SpecificConfiguration.Contains("ASE231ConfigV2"))
                        {
                            brokerInfo = new FaceMatchingConfigXml();

                            XmlSerializer xmlSerializerv2 = new XmlSerializer(typeof(FaceMatchingConfigV2Xml));
                            using (StringReader sr = new StringReader(role.SpecificConfiguration))
                            {
                                var tempConfig = xmlSerializerv2.Deserialize(sr) as FaceMatchingConfigV2Xml;
                                brokerInfo.FaceMatchingConfigXmls = new List<FaceMatchingConfigDetail>(tempConfig.FaceMatchingConfigXmls);
                            }
                        }
                        else
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(FaceMatchingConfigXml));
                            using (StringReader sr = new StringReader(role.SpecificConfiguration))
                            {
                                brokerInfo = xmlSerializer.Deserialize(sr) as FaceMatchingConfigXml;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Clearing the cache on failure makes the next call retry the query
                        // instead of returning a partly built object.
                        brokerInfo = null;
                        throw new FaceMatchingException(ex);
                    }
                }
                else
                {
                    // If no running role of this plugin is found, or the query fails, the call
                    // ends here and the cache stays null.
                    throw new FaceMatchingException("Roleの取得に失敗\r\n");
                }
            }

            return brokerInfo;
        }

        /// <summary>
        /// FMユニット情報を取得する
        /// </summary>
        /// <param name="Sdk"></param>
        public static List<FMUnit> GetFMUnits(IEngine Sdk)
        {
            List<FMUnit> unitList = new List<FMUnit>();

            // Loading through GetBrokerInfo here lets GetFMUnits be the first call, and any
            // exception from it propagates. Entries with an empty or null ServerIPAddress are
            // skipped.
            if (brokerInfo == null)
            {
                brokerInfo = GetBrokerInfo(Sdk);
            }
            foreach (FaceMatchingConfigDetail detail in brokerInfo.FaceMatchingConfigXmls)
            {
                if (!string.IsNullOrEmpty(detail.ServerIPAddress))
                {
                    FMUnit unit = new FMUnit();
                    unit.IPAddr = detail.ServerIPAddress;
                    unit.Port = detail.ServerPort.ToString();
                    unit.Name = detail.ServerName;
                    // A ServerID of "3" gives SvrID 3. int.Parse throws on a non-numeric ServerID,
                    // and that exception is not wrapped.
                    unit.SvrID = int.Parse(detail.ServerID);
                    unitList.Add(unit);
                }
            }

            return unitList;
        }

        /// <summary>
        /// Categoryを取得する
        /// </summary>
        /// <param name="Sdk"></param>
        public static List<FaceCategoryDetail> GetCategory(IEngine Sdk)
        {
            List<FaceCategoryDetail> categoryList = new List<FaceCategoryDetail>();

            try
            {

                //ServerConfigXmlから取得する
                Role role = null;
                // Unlike GetBrokerInfo, this caches nothing: each call queries the roles and
                // parses the role configuration again.
                EntityConfigurationQuery roleQuery = Sdk.ReportManager.CreateReportQuery(ReportType.EntityConfiguration) as EntityConfigurationQuery;
                roleQuery.EntityTypes.Add(EntityType.Role);
                QueryCompletedEventArgs result = roleQuery.Query();
                if (result.Success)
                {
                    foreach (DataRow roleRow in result.Data.Rows)
                    {
                        var TempRole = Sdk.GetEntity((System.Guid)roleRow[0]) as Role;
                        if (TempRole != null && TempRole.SubType == FaceMatchingPluginDescriptor.PluginIdentifier && TempRole.RunningState == State.Running)
                        {
                            role = TempRole;
                            break;
                        }
                    }
                }
                else
                {
                    role = null;
                }

                if (role != null)
                {
                    try
                    {
                        // Categories exist only in the V2 schema, so a configuration without
                        // "ASE231ConfigV2" returns the empty list created above.
                        if (role.SpecificConfiguration.Contains("ASE231ConfigV2"))
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(FaceMatchingConfigV2Xml));
                            using (StringReader sr = new StringReader(role.SpecificConfiguration))
                            {
                                var tempConfig = xmlSerializer.Deserialize(sr) as FaceMatchingConfigV2Xml;
                                categoryList = new List<FaceCategoryDetail>(tempConfig.FaceCategoryXmls);
                            }

                        }
                    }
                    catch (Exception innerEx)
                    {
                        // Errors are wrapped here and wrapped again by the outer catch, as is the
                        // exception thrown when no role is found. The caller therefore sees a
                        // FaceMatchingException whose inner exception may itself be one.
                        throw new FaceMatchingException(innerEx);
                    }
                }
                else
                {
                    throw new FaceMatchingException("Roleの取得に失敗\r\n");
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            return categoryList;
        }

        /// <summary>
        /// バージョン文字列からバージョンを取得。デフォルトはver 3.0
        /// </summary>
        /// <param name="strVersion"></param>
        /// <returns></returns>
        public static int GetFMVerFromVerString(string strVersion)
        {
            try
            {
                // The checks run from newest to oldest and stop at the first substring found. For
                // example, "Ver 4.0.1" gives 400 and "2.2" gives 202. A string matching none of
                // them, or null (whose exception is swallowed), yields 300.
                if (strVersion.Contains(FMVER_STR_VER4_00) == true)
                    return FMVER_INT_VER4_00;
                else if (strVersion.Contains(FMVER_STR_VER3_00) == true)
                    return FMVER_INT_VER3_00;
                else if (strVersion.Contains(FMVER_STR_VER2_02) == true)
                    return FMVER_INT_VER2_02;
            }
            catch { }
            return FMVER_INT_VER3_00;
        }

        /// <summary>
        /// 検証サーバーがバージョン2.0か
        /// </summary>
        /// <returns></returns>
        public static bool IsFMVer2_00()
        {
            // Each version check reads FMUnitVersion from the shared settings object at call time,
            // so its result follows that value as soon as it changes.
            if (SettingNotifyItem.FMUnitVersion == FMVER_INT_VER2_00)
                return true;
            else 
                return false;
        }

        /// <summary>
        /// 検証サーバーがver2.2かどうか
        /// </summary>
        public static bool IsFMVer2_02()
        {
            if (SettingNotifyItem.FMUnitVersion == FMVER_INT_VER2_02)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 検証サーバーがバージョン3.0か
        /// </summary>
        /// <returns></returns>
        public static bool IsFMVer3_00()
        {
            if (SettingNotifyItem.FMUnitVersion == FMVER_INT_VER3_00)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 検証サーバーがバージョン4.0か
        /// </summary>
        /// <returns></returns>
        public static bool IsFMVer4_00()
        {
            if (SettingNotifyItem.FMUnitVersion == FMVER_INT_VER4_00)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 検証サーバーがバージョン4.0以上か
        /// </summary>
        /// <returns></returns>
        public static bool IsOverFMVer4_00()
        {
            // Any version numbered 400 or higher counts, including values that have no constant
            // here.
            if (SettingNotifyItem.FMUnitVersion >= FMVER_INT_VER4_00)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 検証サーバーのバージョン2.0を返す
        /// </summary>
        /// <returns></returns>
        public static int GetFMVer2_00()
        {
            return FMVER_INT_VER2_00;
        }

        public static bool IsFMVerSupported()
        {
            // Only 3.00 and 4.00 count as supported; 2.00, 2.02 and any other value do not.
            if (SettingNotifyItem.FMUnitVersion == FMVER_INT_VER4_00 || SettingNotifyItem.FMUnitVersion == FMVER_INT_VER3_00)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 設定通知情報
        /// </summary>
        private static clsSettingNotifyItem _objSettingNotifyItem = null;

        /// <summary>
        /// マウスポインタのカレント座標(ディスプレイ座標)の先頭位置
        /// </summary>
        private static int _intMouseX = 0;
        /// <summary>
        /// This is the Y partner of _intMouseX; within this class both are written only by
        /// SetMousePosition.
        /// </summary>
        private static int _intMouseY = 0;

        /// <summary>
        /// ログレベル
        /// </summary>
        public enum Level
        {
            /// <summary>
            /// 致命レベル
            /// </summary>
            Error,
            /// <summary>
            /// 作業レベル
            /// </summary>
            Warning,
            /// <summary>
            /// 情報レベル
            /// </summary>
            Information,
            /// <summary>
            /// デバックレベル
            /// </summary>
            Debug
        }
    }
}
