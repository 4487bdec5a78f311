/*
 * Shared static helpers for the face-matching client. They read typed values from the XML constant
 * store, size and place the enlarged face thumbnail pop-up, list camera entities through the
 * Genetec SDK, and build the list of face-matching servers. GetBrokerInfo finds the running
 * plug-in role, deserializes its configuration in whichever of several formats it carries, fills
 * the category name and colour tables, and caches the result in brokerInfo. GetFMUnits reads that
 * cache and builds one FMUnit for each server that has an address, asking each server for its node
 * list and further details. SetMousePosition must run before a pop-up is shown, because placement
 * reads the stored coordinates, and the thumbnail size helpers read the slider value from the
 * shared settings object.
 */
using A9EKM_SME_XT02;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Queries;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.UserControls.ThumbPopUp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Lorvolin.FaceMatching.Utilitys
{
    public static partial class CommonUtil
    {
        #region static
        /// <summary>
        /// Returns true only when the key has a value that parses as an int. An empty value, a
        /// non-integer or any exception from the config read gives false; for example "10" gives
        /// true and "1.5" gives false.
        /// </summary>
        public static bool CheckXMLInDataExist(string xmlKeyName)
        {
            bool ret = false;

            try
            {
                string str = XmlConfig.GetConstantXmlInfo(xmlKeyName);

                if(!string.IsNullOrEmpty(str))
                {
                    int val = 0;

                    if(int.TryParse(str, out val)) { ret = true; }
                }
            }
            catch { }

            return ret;
        }

        public static string GetAsString(string key)
        {
            // Returns the raw config string unchanged; the typed getters in this class build on
            // it.
            return XmlConfig.GetConstantXmlInfo(key);
        }

        public static float GetAsFloat(string key)
        {
            string strVal = GetAsString(key);
            string strValSwap = strVal;
            float ret;

            // The value is tried as written in the current culture, then again with its decimal
            // mark swapped. Under a culture whose decimal mark is a comma, "1.5" fails the first
            // parse because NumberStyles.Float allows no group separator, so the swapped "1,5" is
            // tried and gives 1.5. Under an English culture "1.5" parses on the first try.
            if(strVal.IndexOf(".") != -1)
            {
                //標準はコンマ
                string[] tmp = strVal.Split('.');
                // Only the first two parts of the split are joined, so "1.2.3" becomes "1,2".
                strValSwap = tmp[0] + "," + tmp[1];
            }
            else if(strVal.IndexOf(",") != -1)
            {
                //標準はピリオド
                string[] tmp = strVal.Split(',');
                strValSwap = tmp[0] + "." + tmp[1];
            }

            // The unchanged text is tried first so a value already in the local format is never
            // altered. Only when both attempts fail is an ArgumentException thrown that names the
            // key and the value.
            if(float.TryParse(strVal, NumberStyles.Float, CultureInfo.CurrentCulture, out ret))
            {
                return ret;
            }
            else if(float.TryParse(strValSwap, NumberStyles.Float, CultureInfo.CurrentCulture, out ret))
            {
                return ret;
            }
            else
            { throw new ArgumentException("キー名:" + key + " 値:" + strVal + "はfloat型へ変換できない"); }
        }

        /// <summary>
        /// サマータイムかどうかを判定する.
        /// </summary>
        /// <param name="dt">引数指定の日時.</param>
        /// <param name="cam">カメラオブジェクト.</param>
        /// <returns>常にfalse.</returns>
        public static bool IsSummertime(DateTime dt, Camera cam, string s_shot_date, int timeZone)
        {
            //ロケール=日本語 or 英語以外の場合はカレンダーでサマータイムが導入されているか常に判定している為、利用できない
            //(西暦2011年8月時点)

            return false;
        }

        public static clsSettingNotifyItem SettingNotifyItem
        {
            get
            {
                // Created on the first read and reused after that, so every caller of the property
                // shares one settings instance.
                if(_objSettingNotifyItem == null)
                {
                    _objSettingNotifyItem = new clsSettingNotifyItem();
                }
                return _objSettingNotifyItem;
            }
        }
        #endregion

        #region GetCurPicWidth
        /// <summary>
        /// 現在選択しているサムネイルを取得
        /// </summary>
        /// <returns>現在のサムネイルサイズ</returns>
        public static double GetCurPicWidth()
        {
            // The config key is STR_REG_FACE_THUMBSIZE followed by the slider value, and its
            // integer value is the extra picture size; 36 for the base picture and 4 for padding
            // are added. Example: a configured 20 gives 60. The field is read directly rather than
            // through the property, so SettingNotifyItem must have been read before this runs.
            int width = GetAsInt(STR_REG_FACE_THUMBSIZE + _objSettingNotifyItem.ThumbSlideValue.ToString());

            //サイズ = 余白 + 表示領域
            //横 = パディング(4px)+ ボダー(2pxx2) + Picサイズ(36px + "サムネイルスライダーの数値")
            //縦 = (パディング(4px)+ ボダー(2pxx2) + Picサイズ(36px + "サムネイルスライダーの数値"))
            //     + 上下の表示・非表示部分(14px + "外見が変わるに変更した文言の表示非表示処理部分の数値などそれに依存する")
            return width + 36 + 4;
        }
        #endregion
        #region GetCurPicHeight
        /// <summary>
        /// 現在選択しているサムネイルを取得
        /// </summary>
        /// <param name="txtRowsHeight">テキストボックスのサイズ</param>
        /// <returns>現在のサムネイルサイズ</returns>
        public static double GetCurPicHeight(int txtRowsHeight)
        {
            // Uses the same slider-based lookup as the width, then adds 14 for the upper and lower
            // label area and the caller's text row height. Example: a configured 20 with
            // txtRowsHeight 16 gives 50.
            int width = GetAsInt(STR_REG_FACE_THUMBSIZE + _objSettingNotifyItem.ThumbSlideValue.ToString());

            //サイズ = 余白 + 表示領域
            //横 = パディング(4px)+ ボダー(2pxx2) + Picサイズ(36px + "サムネイルスライダーの数値")
            //縦 = (パディング(4px)+ ボダー(2pxx2) + Picサイズ(36px + "サムネイルスライダーの数値"))
            //     + 上下の表示・非表示部分(14px + "外見が変わるに変更した文言の表示非表示処理部分の数値などそれに依存する")
            return width + 14 + txtRowsHeight;
        }
        #endregion
        #region SetMousePosition
        /// <summary>
        /// サムネイル表示用のマウスポジション記憶
        /// </summary>
        /// <param name="x">横位置</param>
        /// <param name="y">縦位置</param>
        public static void SetMousePosition(int x, int y)
        {
            // The stored point becomes the top-left corner of the next pop-up. The last call wins
            // for every window shown afterward.
            _intMouseX = x;
            _intMouseY = y;
        }
        #endregion

        #region ShowThumbPopUpWindow
        /// <summary>
        /// 拡大顔画面表示
        /// </summary>
        /// <param name="item"></param>
        public static void ShowThumbPopUpWindow(System.Windows.Window owner, RTAlarmDataList item)
        {
            // The public overloads differ only in what the window is built from; showing and
            // placement are shared in the private overload.
            ThumbPopUpWindow win = new ThumbPopUpWindow(item);
            ShowThumbPopUpWindow(win, owner);
        }
        /// <summary>
        /// 拡大顔画面表示
        /// </summary>
        /// <param name="item"></param>
        public static void ShowThumbPopUpWindow(System.Windows.Window owner, UCTimeLineIcon item)
        {
            ThumbPopUpWindow win = new ThumbPopUpWindow(item);
            ShowThumbPopUpWindow(win, owner);
        }

        /// <summary>
        /// 拡大顔画面表示
        /// </summary>
        private static void ShowThumbPopUpWindow(ThumbPopUpWindow win, System.Windows.Window owner)
        {
            try
            {
                // The stored point is copied once, so the screen search and the clamping below use
                // the same coordinates.
                int curX = _intMouseX;
                int curY = _intMouseY;

                win.Left = curX;
                win.Top = curY;
                // The window is shown at the stored point before it is shifted, so the Width and
                // Height used for clamping are those the window has once shown.
                win.Show();

                // The primary screen is the fallback when the point lies on no screen.
                System.Drawing.Rectangle screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                foreach(System.Windows.Forms.Screen item in System.Windows.Forms.Screen.AllScreens)
                {
                    // Edges count as inside. When the point lies on a shared edge of two screens,
                    // the last matching screen in AllScreens is used.
                    if(curX >= item.Bounds.Left && curX <= (item.Bounds.Left + item.Bounds.Width) &&
                        curY >= item.Bounds.Top && curY <= (item.Bounds.Top + item.Bounds.Height))
                    {
                        screen = item.Bounds;
                    }
                }
                // Example: a screen starting at 0 and 1920 wide, curX 1800 and a window 300 wide
                // give 2100, which is at least 1920, so Left becomes 1620 and the right edge meets
                // the screen edge. Only the right and bottom edges are corrected.
                if((curX + win.Width) >= (screen.Left + screen.Width))
                {
                    win.Left = (screen.Left + screen.Width) - win.Width;
                }
                if((curY + win.Height) >= (screen.Top + screen.Height))
                {
                    win.Top = (screen.Top + screen.Height) - win.Height;
                }
            }
            catch(Exception ex)
            {
                // Errors while showing or placing the window are only traced and never reach the
                // caller.
                Trace.WriteLine("ShowThumbPopUpWindow:Error:" + ex.Message);
            }
        }
        #endregion

        #region Public Method GetCameraInfoList(IEngine sdk, FMUnit unit)
        /// <summary>
        /// カメラ情報リスト取得
        /// </summary>
        /// <param name="sdk"></param>
        /// <param name="unit"></param>
        /// <returns>カメラ情報リスト</returns>
        public static List<Entity> GetCameraInfoList(IEngine sdk, FMUnit unit)
        {
            List<Entity> list = new List<Entity>();
            List<Guid> guidList = new List<Guid>();

            Entity folderList = sdk.GetEntity(SdkGuids.SystemConfiguration);

            try
            {

                // guidList receives the camera Guids that the unit reports.
                CameraInfo.GetServerCameraInfo(unit, out guidList);
                // Only cameras that also appear as keys of the tree view's DisplayItem are
                // returned, in the order of those keys.
                foreach(string displayItem in UCCameraTreeView.DisplayItem.Keys)
                {
                    foreach(Guid guid in guidList)
                    {
                        // Guid.ToString gives the lowercase hyphenated form, so a key matches only
                        // if it is stored in exactly that form.
                        string temp = guid.ToString();
                        if(displayItem == temp)
                        {
                            // A camera whose entity lookup throws is skipped, and the rest of the
                            // list is still built.
                            try
                            {
                                Entity item = sdk.GetEntity(guid);
                                list.Add(item);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any other failure, including one from the server query, reaches the caller
                // wrapped in FaceMatchingException.
                throw new FaceMatchingException(ex);
            }

            return list;
        }
        #endregion
        #region Public Method GetCameraInfoList(IEngine sdk, List<FMUnit> unitList)
        /// <summary>
        /// カメラ情報リスト取得
        /// </summary>
        /// <param name="sdk"></param>
        /// <param name="unitList"></param>
        /// <returns>カメラ情報リスト</returns>
        public static List<Entity> GetCameraInfoList(IEngine sdk, List<FMUnit> unitList)
        {
            List<Entity> list = new List<Entity>();
            List<Guid> guidList = new List<Guid>();

            Entity folderList = sdk.GetEntity(SdkGuids.SystemConfiguration);

            try
            {
                // Each unit replaces guidList with its own cameras, and then the system
                // configuration's children are tested against it.
                foreach(var unit in unitList)
                {
                    CameraInfo.GetServerCameraInfo(unit, out guidList);
                    // The result follows the order of the hierarchical children, and a camera that
                    // two units report is added once for each unit. GetEntity runs for every child
                    // before the membership test.
                    foreach(Guid item in folderList.HierarchicalChildren)
                    {
                        Entity items = sdk.GetEntity(item);
                        if(guidList.Contains(item))
                        {
                            list.Add(items);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Failures from the query or from any entity lookup reach the caller wrapped in
                // FaceMatchingException.
                throw new FaceMatchingException(ex);
            }

            return list;
        }
        #endregion

        /// <summary>
        /// カテゴリ情報を更新する
        /// </summary>
        /// <param name="Sdk"></param>
        public static FaceMatchingConfigV6Xml GetBrokerInfo(IEngine Sdk)
        {
            // The parsed configuration is cached in the static brokerInfo. The role query and
            // parse run only while it is null, so later calls return the same object.
            if(brokerInfo == null)
            {
                Role role = null;

                // Every role in the system is listed, because the plug-in role is recognised by
                // its subtype rather than looked up directly.
                EntityConfigurationQuery query = Sdk.ReportManager.CreateReportQuery(ReportType.EntityConfiguration) as EntityConfigurationQuery;
                query.EntityTypes.Add(EntityType.Role);
                QueryCompletedEventArgs result = query.Query();

                if(result.Success)
                {
                    foreach(DataRow row in result.Data.Rows)
                    {
                        // The first column of each result row holds the entity Guid.
                        Role tmp = Sdk.GetEntity((Guid)row[0]) as Role;

                        // The first role whose subtype is this plug-in's identifier and which is
                        // running is taken; stopped roles are ignored.
                        if(tmp != null && tmp.SubType == FaceMatchingPluginDescriptor.PluginIdentifier && tmp.RunningState == State.Running)
                        {
                            role = tmp;
                            break;
                        }
                    }
                }
                else
                {
                    role = null;
                }

                // When the query fails or no running plug-in role exists, an exception is thrown
                // and nothing is cached, so the next call queries again.
                if(role != null)
                {
                    try
                    {
                        // The category table and colours are cleared before parsing. A failure in
                        // the middle therefore leaves them partly filled, and brokerInfo is
                        // reset to null so the next call reads the role again.
                        CategoryList.Clear();
                        AllRemoveCategoryColor();
                        brokerInfo = new FaceMatchingConfigV6Xml();

                        // The format is chosen by a marker substring in the configuration text,
                        // checked from V6 down to V2. Text with none of the markers is read as the
                        // base FaceMatchingConfigXml.
                        if(role.SpecificConfiguration.Contains("ASE231ConfigV6"))
                        {
                            var xs = new XmlSerializer(typeof(FaceMatchingConfigV6Xml));
                            using(StringReader sr = new StringReader(role.SpecificConfiguration))
                            {
                                var converted = xs.Deserialize(sr) as FaceMatchingConfigV6Xml;
                                // In the V6, V5 and V4 formats the server details already have the
                                // V4 type and are copied into a new list.
                                brokerInfo.FaceMatchingConfigXmls = new List<FaceMatchingConfigDetailV4>(converted.FaceMatchingConfigXmls);
                                foreach(var cate in converted.FaceCategoryXmls)
                                {
                                    int id = 0;
                                    // An unparseable CateID becomes 0.
                                    int.TryParse(cate.CateID, out id);
                                    // The first entry for an id wins, and later entries with the
                                    // same id are ignored together with their colours.
                                    if(!CategoryList.ContainsKey(id))
                                    {
                                        CategoryList.Add(id, cate.CateName);

                                        //カテゴリーカラー変更対応
                                        int iColor = 0;
                                        // The colour is a signed 32-bit ARGB integer, and an
                                        // unparseable value gives 0 for every channel.
                                        int.TryParse(cate.CateColor, out iColor);

                                        // Example: "-16711936" is 0xFF00FF00, giving A 255, R 0, G
                                        // 255, B 0. The long mask and the final 0xFF keep the
                                        // alpha in 0..255 even though the int is negative.
                                        int A = (int)((iColor & 0xFF000000L) >> 24 & 0xFF);
                                        int R = (int)((iColor & 0x00FF0000) >> 16 & 0xFF);
                                        int G = (int)((iColor & 0x0000FF00) >> 8 & 0xFF);
                                        int B = (int)(iColor & 0x000000FF);
                                        SetCategoryColor(id, A, R, G, B);
                                    }
                                }
                                // Only the V6 branch copies CertValidation. V6 and V5 copy
                                // SyncCategoryToASF, and older formats leave both at the values a
                                // new object has.
                                brokerInfo.SyncCategoryToASF = converted.SyncCategoryToASF;
                                brokerInfo.CertValidation = converted.CertValidation;
                            }
                        }
                        else if(role.SpecificConfiguration.Contains("ASE231ConfigV5"))
                        {
                            var xs = new XmlSerializer(typeof(FaceMatchingConfigV5Xml));
                            using(StringReader sr = new StringReader(role.SpecificConfiguration))
                            {
                                var converted = xs.Deserialize(sr) as FaceMatchingConfigV5Xml;
                                brokerInfo.FaceMatchingConfigXmls = new List<FaceMatchingConfigDetailV4>(converted.FaceMatchingConfigXmls);
                                foreach(var cate in converted.FaceCategoryXmls)
                                {
                                    int id = 0;
                                    int.TryParse(cate.CateID, out id);
                                    if(!CategoryList.ContainsKey(id))
                                    {
                                        CategoryList.Add(id, cate.CateName);

                                        //カテゴリーカラー変更対応
                                        int iColor = 0;
                                        int.TryParse(cate.CateColor, out iColor);

                                        int A = (int)((iColor & 0xFF000000L) >> 24 & 0xFF);
                                        int R = (int)((iColor & 0x00FF0000) >> 16 & 0xFF);
                                        int G = (int)((iColor & 0x0000FF00) >> 8 & 0xFF);
                                        int B = (int)(iColor & 0x000000FF);
                                        SetCategoryColor(id, A, R, G, B);
                                    }
                                }
                                brokerInfo.SyncCategoryToASF = converted.SyncCategoryToASF;
                            }
                        }
                        else if(role.SpecificConfiguration.Contains("ASE231ConfigV4"))
                        {
                            var xs = new XmlSerializer(typeof(FaceMatchingConfigV4Xml));
                            using(StringReader sr = new StringReader(role.SpecificConfiguration))
                            {
                                var converted = xs.Deserialize(sr) as FaceMatchingConfigV4Xml;
                                brokerInfo.FaceMatchingConfigXmls = new List<FaceMatchingConfigDetailV4>(converted.FaceMatchingConfigXmls);
                                foreach(var cate in converted.FaceCategoryXmls)
                                {
                                    int id = 0;
                                    int.TryParse(cate.CateID, out id);
                                    if(!CategoryList.ContainsKey(id))
                                    {
                                        CategoryList.Add(id, cate.CateName);

                                        //カテゴリーカラー変更対応
                                        int iColor = 0;
                                        int.TryParse(cate.CateColor, out iColor);

                                        int A = (int)((iColor & 0xFF000000L) >> 24 & 0xFF);
                                        int R = (int)((iColor & 0x00FF0000) >> 16 & 0xFF);
                                        int G = (int)((iColor & 0x0000FF00) >> 8 & 0xFF);
                                        int B = (int)(iColor & 0x000000FF);
                                        SetCategoryColor(id, A, R, G, B);
                                    }
                                }
                            }
                        }
                        else if(role.SpecificConfiguration.Contains("ASE231ConfigV3"))
                        {
                            var xs = new XmlSerializer(typeof(FaceMatchingConfigV3Xml));
                            using(StringReader sr = new StringReader(role.SpecificConfiguration))
                            {
                                var converted = xs.Deserialize(sr) as FaceMatchingConfigV3Xml;
                                // V3 server details are converted field by field, and the fields
                                // that V3 lacks are set to empty strings.
                                brokerInfo.FaceMatchingConfigXmls = new List<FaceMatchingConfigDetailV4>();
                                //識別子追加対応 #96
                                foreach(FaceMatchingConfigDetailV3 cfg in converted.FaceMatchingConfigXmls)
                                {
                                    FaceMatchingConfigDetailV4 conf = new FaceMatchingConfigDetailV4();
                                    conf.ServerID = cfg.ServerID;
                                    conf.ServerIPAddress = cfg.ServerIPAddress;
                                    conf.ServerName = cfg.ServerName;
                                    conf.ServerPort = cfg.ServerPort;

                                    //v3にはKnowWhoサーバの設定はない、その次にあたるv4にKnowWhoサーバはあり、下位過去のサーバの対応はしないということで設定なしに
                                    conf.KnowWhoServerName = "";

                                    //暗号化キー対応 #148
                                    conf.ServerEncryptionKey = "";

                                    //VM対応
                                    conf.ServerModel = string.Empty;
                                    conf.ServerVersion = string.Empty;
                                    conf.OperationMode = string.Empty;

                                    brokerInfo.FaceMatchingConfigXmls.Add(conf);
                                }

                                foreach(var cate in converted.FaceCategoryXmls)
                                {
                                    int id = 0;
                                    int.TryParse(cate.CateID, out id);
                                    if(!CategoryList.ContainsKey(id))
                                    {
                                        CategoryList.Add(id, cate.CateName);

                                        //カテゴリーカラー変更対応
                                        int iColor = 0;
                                        int.TryParse(cate.CateColor, out iColor);

                                        int A = (int)((iColor & 0xFF000000L) >> 24 & 0xFF);
                                        int R = (int)((iColor & 0x00FF0000) >> 16 & 0xFF);
                                        int G = (int)((iColor & 0x0000FF00) >> 8 & 0xFF);
                                        int B = (int)(iColor & 0x000000FF);
                                        SetCategoryColor(id, A, R, G, B);
                                    }
                                }
                            }
                        }
                        else if(role.SpecificConfiguration.Contains("ASE231ConfigV2"))
                        {
                            var xs = new XmlSerializer(typeof(FaceMatchingConfigV2Xml));
                            using(StringReader sr = new StringReader(role.SpecificConfiguration))
                            {
                                var converted = xs.Deserialize(sr) as FaceMatchingConfigV2Xml;
                                // V2 details get the same field-by-field conversion as V3.
                                brokerInfo.FaceMatchingConfigXmls = new List<FaceMatchingConfigDetailV4>();
                                //識別子追加対応 #96
                                foreach(FaceMatchingConfigDetail cfg in converted.FaceMatchingConfigXmls)
                                {
                                    FaceMatchingConfigDetailV4 conf = new FaceMatchingConfigDetailV4();
                                    conf.ServerID = cfg.ServerID;
                                    conf.ServerIPAddress = cfg.ServerIPAddress;
                                    conf.ServerName = cfg.ServerName;
                                    conf.ServerPort = cfg.ServerPort;

                                    //v3にはKnowWhoサーバの設定はない、その次にあたるv4にKnowWhoサーバはあり、下位過去のサーバの対応はしないということで設定なしに
                                    conf.KnowWhoServerName = "";

                                    //暗号化キー対応 #148
                                    conf.ServerEncryptionKey = "";

                                    //VM対応
                                    conf.ServerModel = string.Empty;
                                    conf.ServerVersion = string.Empty;
                                    conf.OperationMode = string.Empty;

                                    brokerInfo.FaceMatchingConfigXmls.Add(conf);
                                }
                                foreach(var cate in converted.FaceCategoryXmls)
                                {
                                    int id = 0;
                                    int.TryParse(cate.CateID, out id);
                                    if(!CategoryList.ContainsKey(id))
                                    {
                                        CategoryList.Add(id, cate.CateName);

                                        //カテゴリーカラー変更対応
                                        int iColor = 0;
                                        int.TryParse(cate.CateColor, out iColor);

                                        int A = (int)((iColor & 0xFF000000L) >> 24 & 0xFF);
                                        int R = (int)((iColor & 0x00FF0000) >> 16 & 0xFF);
                                        int G = (int)((iColor & 0x0000FF00) >> 8 & 0xFF);
                                        int B = (int)(iColor & 0x000000FF);
                                        SetCategoryColor(id, A, R, G, B);
                                    }
                                }
                            }
                        }
                        else
                        {
                            var xs = new XmlSerializer(typeof(FaceMatchingConfigXml));
                            using(StringReader sr = new StringReader(role.SpecificConfiguration))
                            {
                                var converted = xs.Deserialize(sr) as FaceMatchingConfigXml;
                                // The base format carries no categories, so CategoryList and the
                                // colours stay empty after the clearing above.
                                brokerInfo.FaceMatchingConfigXmls = new List<FaceMatchingConfigDetailV4>();
                                //識別子追加対応 #96
                                foreach(FaceMatchingConfigDetail cfg in converted.FaceMatchingConfigXmls)
                                {
                                    FaceMatchingConfigDetailV4 conf = new FaceMatchingConfigDetailV4();
                                    conf.ServerID = cfg.ServerID;
                                    conf.ServerIPAddress = cfg.ServerIPAddress;
                                    conf.ServerName = cfg.ServerName;
                                    conf.ServerPort = cfg.ServerPort;

                                    //v3にはKnowWhoサーバの設定はない、その次にあたるv4にKnowWhoサーバはあり、下位過去のサーバの対応はしないということで設定なしに
                                    conf.KnowWhoServerName = "";

                                    //暗号化キー対応 #148
                                    conf.ServerEncryptionKey = "";

                                    //VM対応
                                    conf.ServerModel = string.Empty;
                                    conf.ServerVersion = string.Empty;
                                    conf.OperationMode = string.Empty;

                                    brokerInfo.FaceMatchingConfigXmls.Add(conf);
                                }
                            }
                        }

                    }
                    catch(Exception ex)
                    {
                        // The cache is reset so the next call reads the role again instead of
                        // returning a half-filled object.
                        brokerInfo = null;
                        throw new FaceMatchingException(ex);
                    }
                }
                else
                {
                    throw new FaceMatchingException("Roleの取得に失敗\r\n");
                }
            }

            return brokerInfo;
        }

        /// <summary>
        /// Builds a unit for each configured server with a non-empty address, loading broker info
        /// first if it is not cached.
        /// </summary>
        public static List<FMUnit> GetFMUnits(IEngine Sdk)
        {
            bool kwaeFound = false;
            List<FMUnit> fMUnits = new List<FMUnit>();
            if(brokerInfo == null)
            {
                brokerInfo = GetBrokerInfo(Sdk);
            }

            int serverCount = 0;

            foreach(FaceMatchingConfigDetailV4 broker in brokerInfo.FaceMatchingConfigXmls)
            {
                CommonUtil.Log("GetFMUnits", CommonUtil.Level.Debug, "Start get information. ServerIPAddress=" + broker.ServerIPAddress);
                if(!string.IsNullOrEmpty(broker.ServerIPAddress))
                {
                    FMUnit unit = new FMUnit();
                    unit.IPAddr = broker.ServerIPAddress;
                    unit.Port = broker.ServerPort.ToString();
                    unit.Name = broker.ServerName;
                    // int.Parse throws on a non-numeric ServerID, which ends the whole call.
                    unit.SvrID = int.Parse(broker.ServerID);
                    serverCount++;
                    // The Guid is built from the unit's position among servers with an address;
                    // the first gives 00000000-0000-0000-0000-000000000001, and the twelfth gives
                    // a suffix ending in 000000000012.
                    unit.Guid = new Guid("00000000-0000-0000-0000-" + serverCount.ToString("000000000000"));
                    unit.KnowWhoServerName = broker.KnowWhoServerName.Trim();
                    // Any unit with a KnowWho server name sets the flag that is published once the
                    // loop ends.
                    if(!string.IsNullOrEmpty(unit.KnowWhoServerName))
                    {
                        kwaeFound = true;
                    }

                    //0920 暗号化機能対応
                    if(!string.IsNullOrEmpty(broker.ServerEncryptionKey))
                    {
                        //暗号化キー対応 #148
                        string pass = string.Empty;
                        // pass is filled by this call and then used as the password to decrypt the
                        // stored key. EncryptionSupport here is provisional, because the details
                        // query below overwrites it.
                        AE9K.selpc(1, ref pass);
                        unit.EncryptionKey = CryptgraphyAES.Decrypt(broker.ServerEncryptionKey, pass);
                        unit.EncryptionSupport = 1;
                    }
                    else
                    {
                        unit.EncryptionKey = "";
                        unit.EncryptionSupport = 0;
                    }

                    //SDKプラグイン側サーバ情報取得API #247
                    List<string> FMNodeList = new List<string>();
                    // A failure with an empty node list records the address in NGBrokers once and
                    // returns an empty list for the whole call, dropping units already built and
                    // leaving IsKnowWhoServerEnabled unchanged. A failure that still yields nodes
                    // carries on.
                    if(!GetFMNodeList(unit, out FMNodeList))
                    {
                        if(FMNodeList.Count <= 0)
                        {
                            CommonUtil.Log("GetFMUnits", CommonUtil.Level.Debug, "# Connection NG. ServerIPAddress=" + broker.ServerIPAddress);
                            if(!NGBrokers.Contains(broker.ServerIPAddress))
                            {
                                NGBrokers.Add(broker.ServerIPAddress);
                            }
                            return new List<FMUnit>();
                        }
                    }
                    unit.FMNodeList = FMNodeList;

                    //VM対応
                    bool encryption = false;
                    string opmode = string.Empty;
                    string version = string.Empty;
                    int fmver = 0;
                    // The return value is ignored and the outputs are applied regardless, so
                    // EncryptionSupport ends up as the server reported it, not as the configured
                    // key suggested.
                    if(!GetMoreFmUnitInfo(unit, out encryption, out opmode, out version, out fmver))
                    {
                    }
                    unit.EncryptionSupport = encryption ? 1 : 0;
                    // The operation-mode text is turned into an int through GetInt.
                    unit.OperationMode = GetInt(opmode);
                    unit.ServerVersion = version;
                    unit.InterfaceVersion = fmver;

                    fMUnits.Add(unit);
                }
            }

            // Reached only when every server was handled without the early return above.
            IsKnowWhoServerEnabled = kwaeFound;

            return fMUnits;
        }

        /// <summary>
        /// Converts a string to int with TryParse and swallows any exception.
        /// </summary>
        public static int GetInt(string intstr, int defaultval = 0)
        {
            int value = defaultval;
            try
            {
                int.TryParse(intstr, out value);
            }
            catch
            {
            }
            return value;
        }

        /// <summary>
        /// Only Windows NT-family platforms can return true. The machine-level
        /// PROCESSOR_ARCHITECTURE is read, so null or "x86" gives false and any other value, such
        /// as "AMD64", gives true.
        /// </summary>
        public static bool Check64bitOs()
        {
            if(Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                string arch = System.Environment.GetEnvironmentVariable(
         "PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine);
                if(arch == null || arch == "x86")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Asks the server at svIp and port for its interface version through a JSON POST. It
        /// returns 0 when the status is not OK or no version header came back.
        /// </summary>
        public static int GetServerVersion(string svIp, string port)
        {
            JsonUtil jUtil = new JsonUtil();
            InterfaceHeader jsonHeader = new InterfaceHeader();

            // The parameter tables are set up before GetInterfaceUrl uses them to build the
            // request address.
            ParameterInfo.FixInitialize();

            dynamic param = new Codeplex.Data.DynamicJson();
            param.node_type = "0";
            param.check_key = JsonUtil.GetCheckKey();
            string serialCommand = param.ToString();
            string ret = jUtil.PostJson(GetInterfaceUrl(ParameterInfo.KEY2_GET_SERVER_INFO, svIp, port), serialCommand, jsonHeader);
            // Only the first status value in the response header is checked.
            if(FaceMatchingConst.RES_OK != jsonHeader.XStatus[0])
            {
                return 0;
            }
            int ifVer = 0;

            //取得できない場合は 0
            ifVer = (jsonHeader.XIFVersion != null) ? GetFMVerFromVerString(jsonHeader.XIFVersion[0]) : 0;

            if(ifVer > 0)
            {
                // A positive version replaces any earlier entry for the same address, while a 0
                // result leaves an earlier entry as it is.
                _dicIFVerByIPAddr.AddOrUpdate(svIp, ifVer, (key, oldval) => ifVer);
            }

            return ifVer;
        }
    }
}
