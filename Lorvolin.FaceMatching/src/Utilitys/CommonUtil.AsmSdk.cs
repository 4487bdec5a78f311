/*
 * Builds a local engine workspace from the face-matching units and cameras known to the Genetec
 * SDK, and caches extra per-unit server information fetched over a JSON interface. InitDummySDK
 * replaces m_objWork with a new workspace and engine, turns each unit and its cameras into
 * entities, and loads them all at once. When IsOverFMVer6_00 reports true, it then loads areas
 * through GetAreaInfo, which reads back from that same engine. GetAsmSDK hands out that engine.
 * GetMoreFmUnitInfo keeps its cache in m_moreFmUnitInfo, keyed by IP address. Both paths overwrite
 * the shared SettingNotifyItem.FMUnitVersion.
 */
namespace Lorvolin.FaceMatching.Utilitys
{
    using Lorvolin.FMGenetec.Sdk;
    using Lorvolin.FMGenetec.Sdk.Workspace;
    using Codeplex.Data;
    using Genetec.Sdk.Entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// FaceMatchingのCommonのUtility
    /// </summary>
    public static partial class CommonUtil
    {
        /// <summary>
        /// FMユニット通知情報をセットする
        /// </summary>
        /// <returns>処理結果</returns>
        public static bool GetMoreFmUnitInfo(FMUnit fmunit
            , out bool needEncrypt
            , out string operationMode
            , out string serverVersion
            , out int interfaceVersion)
        {
            // ret turns false only when an exception is caught, so a unit whose query yields no
            // data still reports success.
            bool ret = false;
            // These defaults are what the caller sees when the interface version is below 5.00,
            // the status is not OK or the body is empty.
            needEncrypt = false;
            operationMode = string.Empty;
            serverVersion = string.Empty;
            interfaceVersion = 0;
            // A cache hit returns true with the cached values; a fresh fetch reports true
            // unless it throws.
            if (m_moreFmUnitInfo.ContainsKey(fmunit.IPAddr))
            {
                MoreFmUnitInfo moreFmUnitInfo = m_moreFmUnitInfo[fmunit.IPAddr];
                needEncrypt = moreFmUnitInfo.NeedEncrypt;
                operationMode = moreFmUnitInfo.OperationMode;
                serverVersion = moreFmUnitInfo.ServerVersion;
                interfaceVersion = moreFmUnitInfo.InterfaceVersion;
                return true;
            }
            try
            {
                MoreFmUnitInfo newInfo = new MoreFmUnitInfo();

                bool ed = false;
                // GetServerVersion returns the interface version and sets ed, which becomes
                // operation mode "1" when true or "0" when false.
                int interfaceVer = GetServerVersion(fmunit.IPAddr, fmunit.Port, out ed);
                newInfo.OperationMode = ed ? "1" : "0";
                // The global version is overwritten here and is not restored afterwards.
                SettingNotifyItem.FMUnitVersion = interfaceVer;
                newInfo.InterfaceVersion = interfaceVer;
                interfaceVersion = newInfo.InterfaceVersion;
                // Below 5.00 no request is sent and nothing is cached, so each call for such a
                // unit queries the server again.
                if (interfaceVer >= FMVER_INT_VER5_00)
                {
                    JsonUtil json5 = new JsonUtil();
                    InterfaceHeader ifHeader5 = new InterfaceHeader();
                    dynamic postData = new DynamicJson();
                    postData.node_type = "0";
                    postData.check_key = JsonUtil.GetCheckKey();
                    string result = json5.PostJson(GetInterfaceUrl(ParameterInfo.KEY2_GET_SERVER_INFO_5_0
                        , fmunit.IPAddr, fmunit.Port), postData.ToString(), ifHeader5);
                    // Only the first status value is checked. On a non-OK status or an empty body
                    // nothing is cached and only interfaceVersion is filled.
                    if (FaceMatchingConst.RES_OK == ifHeader5.XStatus[0])
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            dynamic resultJson = DynamicJson.Parse(result);
                            if (resultJson.IsDefined("encrypt_value"))
                            {
                                // The field is assigned only when encrypt_value is present, and it
                                // is true only when that value equals 1.
                                newInfo.NeedEncrypt = (resultJson.encrypt_value == 1);
                            }
                            // The default applies when svr_version is missing and is parsed the
                            // same way as a real value.
                            string verstr = "WV-ASF950 V1.00"; //no use svr_version instance Old Server
                            if (resultJson.IsDefined("svr_version"))
                            {
                                verstr = resultJson.svr_version;
                            }
                            if (!string.IsNullOrEmpty(verstr))
                            {
                                // For example, "NAME V2.10" splits into two tokens, and "V2.10" is
                                // trimmed to "2.10". A single-token value such as "2.10" is kept
                                // whole.
                                string[] values = verstr.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                                if (values.Length > 1)
                                {
                                    verstr = values[1].TrimStart(new char[] { 'V', 'v' });
                                }
                            }
                            else
                            {
                                // A null or empty svr_version becomes "1.00".
                                verstr = "1.00";
                            }
                            newInfo.ServerVersion = verstr;
                            m_moreFmUnitInfo.Add(fmunit.IPAddr, newInfo);
                            needEncrypt = newInfo.NeedEncrypt;
                            operationMode = newInfo.OperationMode;
                            serverVersion = newInfo.ServerVersion;
                        }
                    }
                }
                ret = true;
            }
            catch (Exception ex)
            {
                // The caller gets false, but any out values assigned before the failure, such as
                // interfaceVersion, remain set.
                CommonUtil.Log("GetNeedEncrypt", Level.Error, "GetNeedEncrypt ERROR:" + ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// 顔照合qSDKインスタンス取得
        /// </summary>
        /// <returns></returns>
        public static IEngine GetAsmSDK()
        {
            // Returns null when InitDummySDK has not run, and also when reading Sdk throws,
            // because the exception is swallowed.
            try
            {
                if (m_objWork != null)
                {
                    return m_objWork.Sdk;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// 顔照合エリア登録の権限があるかどうか
        /// </summary>
        /// <returns>true: ある, false: ない</returns>
        public static bool FaceAreaRegistPermission()
        {
            // Has the side effect of updating _isFaceAreaRegist. Only a setting value of exactly 1
            // grants permission.
            if (GetAsInt("AreaRegistDisp") == 1)
            {
                _isFaceAreaRegist = true;
                return true;
            }
            _isFaceAreaRegist = false;
            return false;
        }

        #region Private

        /// <summary>
        /// ダミーのFMユニットファインダ作成
        /// </summary>
        /// <param name="Sdk">Sdk</param>
        public static void InitDummySDK(Genetec.Sdk.IEngine Sdk)
        {
            // Each call discards any previous workspace and engine.
            m_objWork = new Workspace();
            m_objWork.Sdk = new Lorvolin.FMGenetec.Sdk.clsEngine();
            List<Lorvolin.FMGenetec.Sdk.Entities.Entity> entitys = new List<Lorvolin.FMGenetec.Sdk.Entities.Entity>();
            List<FMUnit> fmUnitInfoList = GetFMUnits(Sdk);
            // Units get logical ids 0, 1, 2 and so on, in the order GetFMUnits returns them. Their
            // cameras store that id as ServerEquipmentId.
            int num = 0;
            foreach (FMUnit unit in fmUnitInfoList)
            {
                Lorvolin.FMGenetec.Sdk.Entities.FMUnit item = new Lorvolin.FMGenetec.Sdk.Entities.FMUnit();
                item.IPAddr = unit.IPAddr;
                item.Port = unit.Port;
                item.Name = unit.Name;
                // EncryptionSupport is set only when a key exists. Otherwise it keeps the entity's
                // default.
                if (!string.IsNullOrEmpty(unit.EncryptionKey))
                {
                    item.EncryptionSupport = 1;
                    item.EncryptionKey = unit.EncryptionKey;
                }
                item.LogicalId = num++;
                item.Guid = unit.Guid;
                item.OperationMode = unit.OperationMode;
                item.ServerVersion = unit.ServerVersion;
                item.InterfaceVersion = unit.InterfaceVersion;
                entitys.Add(item);

                // The check key is set per unit before the camera lookup for that unit.
                JsonUtil.SetCheckKey(item.IPAddr);

                // The global version is saved and switched to this unit's version while its
                // cameras are read, then put back after the camera loop. An exception thrown
                // during the lookup leaves this unit's version in place.
                int ver = SettingNotifyItem.FMUnitVersion;
                SettingNotifyItem.FMUnitVersion = GetServerVersion(item.IPAddr, item.Port);
                List<Entity> cameraList = new List<Entity>();
                List<Guid> cameraGuidList = new List<Guid>();
                Entity systemConfiguration = Sdk.GetEntity(Genetec.Sdk.SdkGuids.SystemConfiguration);
                try
                {
                    // Any failure while listing or resolving cameras is wrapped in
                    // FaceMatchingException and aborts initialization for all units.
                    CameraInfo.GetServerCameraInfo(unit, out cameraGuidList);
                    foreach(Guid g in cameraGuidList)
                    {
                        // GetEntityの処理時間のログ↓
                        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                        stopwatch.Start();
                        Entity cameraEntity = Sdk.GetEntity(g);
                        stopwatch.Stop();
                        CommonUtil.Log("InitDummySDK", Level.Debug, "# GetEntity() ElapsedMilliseconds=" + stopwatch.ElapsedMilliseconds);

                        // Guids that resolve to null or to a non-camera entity are dropped.
                        if (cameraEntity != null)
                        {
                            if (cameraEntity.EntityType == Genetec.Sdk.EntityType.Camera)
                            {
                                cameraList.Add(cameraEntity);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new FaceMatchingException(ex);
                }

                foreach (Entity entity in cameraList)
                {
                    // The guid is added to this unit's children even when an earlier unit already
                    // produced the same camera. The camera entity itself is added only once.
                    item.HierarchicalChildren.Add(entity.Guid);
                    Lorvolin.FMGenetec.Sdk.Entities.Camera camera = new Lorvolin.FMGenetec.Sdk.Entities.Camera();
                    camera.Guid = entity.Guid;
                    camera.Name = entity.Name;
                    // The offset is the base offset in minutes, without daylight saving; for
                    // example, UTC+9 gives 540.
                    camera.TimeZone = (int)TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes;
                    camera.ServerEquipmentId = item.LogicalId;
                    // A camera without a logical id gets 0 for both ids.
                    camera.RecorderEquipmentId = entity.LogicalId == null ? 0 : entity.LogicalId.Value;
                    camera.LogicalId = entity.LogicalId == null ? 0 : entity.LogicalId.Value;
                    bool existCamera = false;
                    foreach (Lorvolin.FMGenetec.Sdk.Entities.Entity cmp in entitys)
                    {
                        if (cmp.Guid == camera.Guid)
                        {
                            existCamera = true;
                            break;
                        }
                    }
                    if (!existCamera)
                    {
                        entitys.Add(camera);
                    }
                }

                //値の復元を行う
                SettingNotifyItem.FMUnitVersion = ver;
            }
            ((Lorvolin.FMGenetec.Sdk.clsEngine)m_objWork.Sdk).SetupDataFromASM200(entitys);

            // FMバージョン情報を取得する。
            if (IsOverFMVer6_00())
            {
                // エリアリストを取得する。
                if ( ! GetAreaInfo())
                {
                    // A failed area load aborts initialization after the unit and camera data has
                    // already been loaded.
                    throw new Exception("GetAreaInfo() Error.");
                }
            }
        }

        /// <summary>
        /// Only the first FMUnit entity in the engine is used to fetch areas. The method returns
        /// false when there is no unit or the area list is empty. It returns true when areas exist,
        /// even if IsEnableArea refuses and no area data is set up.
        /// </summary>
        private static bool GetAreaInfo()
        {
            List<Lorvolin.FMGenetec.Sdk.Entities.Entity> entities
                = m_objWork.Sdk.GetEntity(Lorvolin.FMGenetec.Sdk.Entities.EntityType.FMUnit);

            if (entities.Count <= 0)
            {
                CommonUtil.Log("UCFaceMatchingBase", Level.Error, "GetAreaInfo() no FmUnit");
                return false;
            }

            Lorvolin.FMGenetec.Sdk.Entities.FMUnit unit
                = entities[0] as Lorvolin.FMGenetec.Sdk.Entities.FMUnit;

            // エリアリストを取得する
            List<Lorvolin.FMGenetec.Sdk.Entities.Entity> areaList
                = GetAreaList(unit.IPAddr, unit.Port);

            // An empty area list counts as failure, which makes InitDummySDK throw.
            if (areaList.Count > 0)
            {
                // エリア登録権限をチェック
                if (IsEnableArea(m_objWork.Sdk))
                {
                    // エリア情報をセットアップする
                    (m_objWork.Sdk as Lorvolin.FMGenetec.Sdk.clsEngine).SetupAreaData(areaList);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
