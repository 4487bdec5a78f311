/*
 * Keeps a process-wide registry of equipment keys and builds equipment objects from them in one
 * lazily created instance, using type definitions read from an XML file. Register keys with
 * AddEquipmentKey before the first Instance access, because the constructor's Load builds the
 * equipment dictionary from the keys registered at that moment; keys added later are invisible to
 * the instance methods until Load runs again. Instance methods find an equipment by id and forward
 * query, ActiveX and info calls to it. Static helpers answer camera, id and time questions
 * straight from the key registry. ToAsDateTime converts a device's local time with the key's
 * TimeInfo table, or for one icon type with a system time zone chosen from timeZoneInfos.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Lorvolin.Bus.Asx.FW.Common;
using System.Collections.ObjectModel;
using Lorvolin.Bus.Asx.FW.DateLib;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// The constructor is private, so the only instance comes from the Instance property.
    /// </summary>
    public class EquipmentManager
    {
        /// <summary>
        /// Static registry of equipment keys by id, shared by every static helper and read by Load.
        /// AddEquipmentKey rejects a repeated id, so each id maps to one key.
        /// </summary>
        private static Dictionary<int, EquipmentKey> _equpimentList = new Dictionary<int, EquipmentKey>();
        /// <summary>
        /// Equipment objects built by Load, one per key registered at load time and keyed by the
        /// same id. GetEquipment reads from it.
        /// </summary>
        private Dictionary<int, IEquipment> _equipments;
        /// <summary>
        /// Type definitions, one per equipment element in the XML, kept in document order.
        /// FindEquipmentType and FindCatalogName both return the first match in this order.
        /// </summary>
        private Collection<EquipmentType> _equipmentTypes;

        /// <summary>
        /// Holds the loaded XML document; Load iterates over a clone of it.
        /// </summary>
        private XmlDocument _reader;
        private static EquipmentManager _equipmentManager = null;
        /// <summary>
        /// Default path of the type definition file. XmlPathName can replace it, and the change
        /// only affects Load calls made afterwards.
        /// </summary>
        private static string _fileName = ConstantManager.GetApplicationXmlPath() + "\\Equipments.xml";

        private static object _syncRoot = new object();
        /// <summary>
        /// Upper bound on the numbered keys FindCatalogName tries, from DispCatalogName1 to
        /// DispCatalogName100.
        /// </summary>
        private const int MaxDispCatalogName = 100;
        /// <summary>
        /// Info name that ToAsDateTime passes to GetInfo to choose its conversion path; the result
        /// is compared with ASR500.
        /// </summary>
        public const string ICON_TYPE = "IconType";
        public const string ASR500 = "ASR500";

        /// <summary>
        /// Runs on the first Instance access, so the XML file and the registered keys must be ready
        /// before then.
        /// </summary>
        private EquipmentManager()
        {
            Load();
        }

        /// <summary>
        /// Replaces both collections with new ones, so calling it again picks up keys added or
        /// cleared since the last load. Types are parsed first because each key's equipment is
        /// created from a type found among them. If a key's catalog name and version match no type,
        /// or a version string is malformed, FindEquipmentType throws. Load then stops with
        /// _equipments holding only the keys processed so far.
        /// </summary>
        public void Load()
        {
            _equipments = new Dictionary<int, IEquipment>();
            _equipmentTypes = new Collection<EquipmentType>();

            _reader = new XmlDocument();
            _reader.Load(_fileName);

            XmlDocument doc1 = (XmlDocument)_reader.Clone();
            XmlNodeList equipmentList = doc1.GetElementsByTagName("equipment");
            for (int i1 = 0; i1 < equipmentList.Count; i1++)
            {
                XmlElement equipmentElement = (XmlElement)equipmentList.Item(i1);

                // Each equipment element becomes one EquipmentType, and several versions of the
                // same catalog name become separate entries.
                this._equipmentTypes.Add(new EquipmentType(equipmentElement));
            }


            if (_equpimentList != null)
            {
                Dictionary<int, EquipmentKey>.Enumerator enm = _equpimentList.GetEnumerator();
                while (enm.MoveNext())
                {
                    int id = enm.Current.Value.Id;
                    string catalogName = enm.Current.Value.Name;
                    string version = enm.Current.Value.Version;

                    // Picks the first type in XML order that has this catalog name and a version
                    // not newer than the key's version; FindEquipmentType describes the
                    // comparison.
                    EquipmentType equipmentType = FindEquipmentType(catalogName, version);

                    // The type creates the concrete equipment object. That object is then
                    // initialised with the key's id, the type, and the key's requested version
                    // rather than the type's own version.
                    IEquipment equipment = equipmentType.NewEquipment();
                    equipment.Load(id, equipmentType, version);

                    // Add cannot meet a duplicate here, because the ids come from the registry's
                    // dictionary keys.
                    this._equipments.Add(id, equipment);
                }
            }
        }


        /// <summary>
        /// This method and the forwarding methods below resolve the equipment through GetEquipment.
        /// An id missing from the loaded equipments therefore throws ArgumentException before the
        /// equipment is called.
        /// </summary>
        public CommandInfo QueryCommand(int id, string name, IQueryParameter queryParameter)
        {
            IEquipment equipment = this.GetEquipment(id);
            return equipment.QueryCommand(name, queryParameter);
        }

        public bool IsQueryCommand(int id, string name, IQueryParameter queryParameter)
        {
            IEquipment equipment = this.GetEquipment(id);
            return equipment.IsQueryCommand(name, queryParameter);
        }

        public IVideoActiveX NewVideoActiveX(int equipmentId, int cameraId, string type)
        {
            IEquipment equipment = this.GetEquipment(equipmentId);
            return equipment.NewVideoActiveX(cameraId, type);
        }

        public void DeleteActiveXEvent(IVideoActiveX activeX, int equipmentId, int cameraId)
        {
            IEquipment equipment = this.GetEquipment(equipmentId);

            equipment.DeleteActiveXEvent(activeX, cameraId);
        }

        public void AddActiveXEvent(IVideoActiveX activeX, int equipmentId, int cameraId)
        {
            IEquipment equipment = this.GetEquipment(equipmentId);

            equipment.AddActiveXEvent(activeX, cameraId);
        }


        /// <summary>
        /// ToAsDateTime also calls this with ICON_TYPE and null additional info, so any equipment
        /// converted there must be loaded in this instance.
        /// </summary>
        public string GetInfo(int id, string name, object additionalInfo)
        {
            IEquipment equipment = this.GetEquipment(id);
            return equipment.GetInfo(name, additionalInfo);
        }

        /// <summary>
        /// Public wrapper over FindEquipmentType, with the same version matching and the same
        /// ArgumentException for a malformed version or no match.
        /// </summary>
        public EquipmentType GetEquipmentType(string catalogName, string version)
        {
            return this.FindEquipmentType(catalogName, version);
        }

        /// <summary>
        /// Returns every type whose Type info equals the argument exactly, using an ordinal,
        /// case-sensitive comparison; types without a Type entry are skipped. The result is a new
        /// collection in XML order, and it is empty, not null, when nothing matches.
        /// </summary>
        public Collection<EquipmentType> FindEquipmentTypeCollection(string type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            Collection<EquipmentType> equipmentTypeList = new Collection<EquipmentType>();

            for (int i1 = 0; i1 < this._equipmentTypes.Count; i1++)
            {
                EquipmentType equipmentType = this._equipmentTypes[i1];
                string catTypeValue;

                if (equipmentType.TryGetInfo("Type", out catTypeValue))
                {
                    if (type.Equals(catTypeValue))
                    {
                        equipmentTypeList.Add(equipmentType);
                    }
                }
            }

            return equipmentTypeList;
        }

        /// <summary>
        /// Uses the same filter as the one-argument overload and also requires an exact match on
        /// IndependenceType; a type must carry both entries to be included. A null in either
        /// argument throws ArgumentNullException.
        /// </summary>
        public Collection<EquipmentType> FindEquipmentTypeCollection(string type, string independenceType)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (independenceType == null)
            {
                throw new ArgumentNullException("independenceType");
            }

            Collection<EquipmentType> equipmentTypeList = new Collection<EquipmentType>();

            for (int i1 = 0; i1 < this._equipmentTypes.Count; i1++)
            {
                EquipmentType equipmentType = this._equipmentTypes[i1];
                string catTypeValue;

                if (equipmentType.TryGetInfo("Type", out catTypeValue))
                {
                    if (type.Equals(catTypeValue))
                    {
                        string catIndVlaue;

                        if (equipmentType.TryGetInfo("IndependenceType", out catIndVlaue))
                        {
                            if (independenceType.Equals(catIndVlaue))
                            {
                                equipmentTypeList.Add(equipmentType);
                            }
                        }

                    }
                }
            }

            return equipmentTypeList;
        }


        /// <summary>
        /// Searches the registered keys for one whose FromId finds the camera and returns that
        /// key's id. If several keys report the same camera id, dictionary enumeration order
        /// decides which one wins. Throws ArgumentException when no key has the camera. Reads only
        /// the static registry, so it works without the singleton.
        /// </summary>
        public static int GetParentEquipmentId(int cameraId)
        {
            Dictionary<int, EquipmentKey>.Enumerator enm = _equpimentList.GetEnumerator();
            while (enm.MoveNext())
            {
                EquipmentKey equipmentKey = enm.Current.Value;

                CameraKey camKey = equipmentKey.FromId(cameraId);
                if (camKey != null)
                {
                    return equipmentKey.Id;
                }
            }

            throw new ArgumentException("カメラID:" + cameraId + "は親の機器が存在しない");
        }

        /// <summary>
        /// Throws ArgumentException for an unregistered id; otherwise returns the key's CameraKeys
        /// as they are.
        /// </summary>
        public static Collection<CameraKey> GetChildCameraKeyCollection(int id)
        {
            if (_equpimentList.ContainsKey(id))
            {
                EquipmentKey equipmentKey = _equpimentList[id];
                return equipmentKey.CameraKeys;
            }
            else
            {
                throw new ArgumentException("機器ID:" + id + "は機器管理に登録されていない");
            }
        }

        /// <summary>
        /// Treats two cases differently: an unregistered equipment id throws, while a registered
        /// key with no camera list returns null. Otherwise the channel lookup is left to the key's
        /// FromChannel.
        /// </summary>
        public static CameraKey GetCameraKeyFromChannel(int id, int channel)
        {
            if (_equpimentList.ContainsKey(id))
            {
                EquipmentKey equipmentKey = _equpimentList[id];
                if (equipmentKey.CameraKeys != null)
                {
                    return equipmentKey.FromChannel(channel);
                }
                else
                {
                    return null;
                }

            }
            else
            {
                throw new ArgumentException("機器ID:" + id + "は機器管理に登録されていない");
            }
        }

        /// <summary>
        /// Same rules as GetCameraKeyFromChannel, but matches by camera id through FromId instead
        /// of by channel.
        /// </summary>
        public static CameraKey GetCameraKeyFromId(int equipmentId, int cameraId)
        {

            if (_equpimentList.ContainsKey(equipmentId))
            {
                EquipmentKey equipmentKey = _equpimentList[equipmentId];
                if (equipmentKey.CameraKeys != null)
                {
                    return equipmentKey.FromId(cameraId);
                }
                else
                {
                    return null;
                }

            }
            else
            {
                throw new ArgumentException("機器ID:" + equipmentId + "は機器管理に登録されていない");
            }
        }

        /// <summary>
        /// Returns the catalog name of the first type, in XML order, that meets two conditions. Its
        /// IndependenceType must be exactly "True" when independent is set, or exactly "False"
        /// otherwise. One of its DispCatalogName1 to DispCatalogName100 entries must equal
        /// dispCatalogName. Returns null when no type qualifies.
        /// </summary>
        public string FindCatalogName(string dispCatalogName, bool independent)
        {
            string catalogName = null;

            // The catalogName == null condition ends the outer scan as soon as the inner loop
            // finds a match.
            for (int i1 = 0; i1 < this._equipmentTypes.Count && catalogName == null; i1++)
            {
                EquipmentType eqType = this._equipmentTypes[i1];

                string indValue = eqType.GetInfo("IndependenceType");
                bool match = false;
                if (independent)
                {
                    if ("True".Equals(indValue))
                    {
                        match = true;
                    }
                }
                else
                {
                    if ("False".Equals(indValue))
                    {
                        match = true;
                    }
                }

                if (match)
                {
                    for (int i2 = 0; i2 < MaxDispCatalogName; i2++)
                    {
                        // i2 starts at 0, so the first key tried is DispCatalogName1 and the last
                        // is DispCatalogName100. A missing number is skipped and does not end the
                        // search.
                        string catTypeKey = String.Format(null, "DispCatalogName{0}", i2 + 1);
                        string catTypeValue;

                        if (eqType.TryGetInfo(catTypeKey, out catTypeValue))
                        {
                            if (catTypeValue.Equals(dispCatalogName))
                            {
                                catalogName = eqType.CatalogName;
                                break;
                            }
                        }
                    }
                }
            }

            return catalogName;
        }

        /// <summary>
        /// Follows all the rules and exceptions of ToAsDateTime and keeps only its Gmt value.
        /// </summary>
        public static DateTime ToGmt(int equipmentId, DateTime localTime)
        {
            return ToAsDateTime(equipmentId, localTime).Gmt;
        }

        /// <summary>
        /// Converts a device-local time for a registered equipment; an unregistered id throws
        /// ArgumentException. A key without TimeInfo gives offset 0 and no summertime. Otherwise
        /// the loaded equipment's ICON_TYPE info chooses the path. ASR500 takes both the offset and
        /// the daylight flag from a system time zone. Any other value uses TimeInfo's zone value
        /// together with the summertime table below.
        /// </summary>
        public static AsDateTime ToAsDateTime(int equipmentId, DateTime localTime)
        {
            if (_equpimentList.ContainsKey(equipmentId))
            {
                EquipmentKey equipmentKey = _equpimentList[equipmentId];
                TimeInfo timeInfo = equipmentKey.TimeInfo;

                if (timeInfo != null)
                {
                    bool isSummertime = false;

                    // The summertime table is checked only when the key defines a summertime type;
                    // otherwise isSummertime stays false.
                    if (timeInfo.SummertimeType != SummertimeType.NotExist)
                    {
                        // The time is moved back one hour and the off limit is moved back one
                        // hour, so the test is the same as on + 1h <= localTime <= off. Example:
                        // with on at 02:00 and off at 03:00 on a later day, a local 02:30 on the
                        // on day becomes 01:30 and falls outside, while 03:00 becomes 02:00 and
                        // falls inside.
                        DateTime localTimeWithSummer = localTime.AddHours(-1);
                        DateTime?[] onDateTimeArray = timeInfo.GetSummertimeOnDateTimes();
                        DateTime?[] offDateTimeArray = timeInfo.GetSummertimeOffDateTimes();

                        // The on and off arrays are read as pairs by position, so the off array
                        // needs at least as many entries as the on array. A pair with a null on
                        // either side is ignored, and the first pair that contains the time ends
                        // the scan.
                        for (int i1 = 0; i1 < onDateTimeArray.Length; i1++)
                        {
                            DateTime? onDateTime = onDateTimeArray[i1];
                            DateTime? offDateTime = offDateTimeArray[i1];

                            if (onDateTime != null && offDateTime != null)
                            {
                                DateTime upperLimit = offDateTime.Value.AddHours(-1);

                                if (onDateTime <= localTimeWithSummer && localTimeWithSummer <= upperLimit)
                                {
                                    isSummertime = true;
                                    break;
                                }
                            }
                        }
                    }

                    // 200088-52588 対応（TimeZoneInfo処理追加）
                    string equipmentType_TimeZone = "";
                    // This goes through Instance and GetInfo, so it creates the singleton on first
                    // use. It throws ArgumentException if the equipment was registered after the
                    // last Load.
                    equipmentType_TimeZone = Instance.GetInfo(equipmentId, EquipmentManager.ICON_TYPE, null);

                    if (equipmentType_TimeZone == EquipmentManager.ASR500)
                    {

                        TimeZoneInfo equipmentTimeZone = TimeZoneInfo.Utc;

                        // On this path TimeInfo.TimeZone is used as a RegistIdx into
                        // timeZoneInfos, while the other path passes the same value straight to
                        // FromLocalTime.
                        equipmentTimeZone = EquipmentManager.getEquipmentTimeZoneInfo(timeInfo.TimeZone);

                        // 対象装置のタイムゾーンの時刻を取得する。
                        int iTimeZone_min = equipmentTimeZone.BaseUtcOffset.Hours * 60 + equipmentTimeZone.BaseUtcOffset.Minutes;

                        // 対象装置の日付時間がSummerTime内かを確認
                        bool isDT = equipmentTimeZone.IsDaylightSavingTime(localTime);

                        // BaseUtcOffset leaves out daylight saving, so the minute count is the
                        // standard offset. Both TimeSpan components share its sign: an offset of
                        // -3:30 gives -3 * 60 + -30 = -210. On this path the daylight flag comes
                        // only from IsDaylightSavingTime, not from the TimeInfo on/off table.
                        return AsDateTime.FromLocalTime(localTime, iTimeZone_min, isDT);
                    }
                    else
                    {
                        // Passes the key's TimeZone value and the flag from the table check to
                        // FromLocalTime unchanged.
                        return AsDateTime.FromLocalTime(localTime, timeInfo.TimeZone, isSummertime);
                    }
                }
                else
                {
                    // No TimeInfo, so the time is wrapped with offset 0 and summertime off.
                    return new AsDateTime(localTime, 0, false);
                }
            }
            else
            {
                throw new ArgumentException("機器ID:" + equipmentId + "は機器管理に登録されていない");
            }
        }

        // 200088-52588 対応（TimeZone追加）
        public struct timeZoneInfoItem
        {
            /// <summary>
            /// Each entry pairs a lookup index with a system time zone id for
            /// TimeZoneInfo.FindSystemTimeZoneById and with a resource id. The constructor sets the
            /// values once, and the properties expose them read-only.
            /// </summary>
            private int registIdx;
            private string timeZoneID;
            private string timeZoneNameResID;

            public timeZoneInfoItem(int value1, string value2, string value3)
            {
                this.registIdx = value1;
                this.timeZoneID = value2;
                this.timeZoneNameResID = value3;
            }

            public int RegistIdx
            { get { return this.registIdx; } }
            public string TimeZoneID
            { get { return this.timeZoneID; } }
            public string TimeZoneNameResID
            { get { return this.timeZoneNameResID; } }
        }
        /// <summary>
        /// Lookup table for getEquipmentTimeZoneInfo. Each entry's RegistIdx equals its array
        /// position, but lookups match on RegistIdx, so that equality is not required. The array is
        /// public and static, so any change to it affects every later ASR500 conversion.
        /// </summary>
        public static timeZoneInfoItem[] timeZoneInfos = 
        {
            new timeZoneInfoItem(0, "Dateline Standard Time", "EQP_CTL_TZ_DATELINE"),
            new timeZoneInfoItem(1, "UTC-11", "EQP_CTL_TZ_UTC_11"),
            new timeZoneInfoItem(2, "Hawaiian Standard Time", "EQP_CTL_TZ_HAWAIIAN"),
            new timeZoneInfoItem(3, "Alaskan Standard Time", "EQP_CTL_TZ_ALASKAN"),
            new timeZoneInfoItem(4, "Pacific Standard Time (Mexico)", "EQP_CTL_TZ_PACIFIC_MEXICO"),
            new timeZoneInfoItem(5, "Pacific Standard Time", "EQP_CTL_TZ_PACIFIC"),
            new timeZoneInfoItem(6, "US Mountain Standard Time", "EQP_CTL_TZ_US_MOUNTAIN"),
            new timeZoneInfoItem(7, "Mountain Standard Time (Mexico)", "EQP_CTL_TZ_MOUNTAIN_MEXICO"),
            new timeZoneInfoItem(8, "Mountain Standard Time", "EQP_CTL_TZ_MOUNTAIN"),
            new timeZoneInfoItem(9, "Central America Standard Time", "EQP_CTL_TZ_CENTRAL_AMERICA"),
            new timeZoneInfoItem(10, "Central Standard Time", "EQP_CTL_TZ_CENTRAL"),
            new timeZoneInfoItem(11, "Central Standard Time (Mexico)", "EQP_CTL_TZ_CENTRAL_MEXICO"),
            new timeZoneInfoItem(12, "Canada Central Standard Time", "EQP_CTL_TZ_CANADA_CENTRAL"),
            new timeZoneInfoItem(13, "SA Pacific Standard Time", "EQP_CTL_TZ_SA_PACIFIC"),
            new timeZoneInfoItem(14, "Eastern Standard Time", "EQP_CTL_TZ_EASTERN"),
            new timeZoneInfoItem(15, "US Eastern Standard Time", "EQP_CTL_TZ_US_EASTERN"),
            new timeZoneInfoItem(16, "Venezuela Standard Time", "EQP_CTL_TZ_VENEZUELA"),
            new timeZoneInfoItem(17, "Paraguay Standard Time", "EQP_CTL_TZ_PARAGUAY"),
            new timeZoneInfoItem(18, "Atlantic Standard Time", "EQP_CTL_TZ_ATLANTIC"),
            new timeZoneInfoItem(19, "Central Brazilian Standard Time", "EQP_CTL_TZ_CENTRAL_BRAZILIAN"),
            new timeZoneInfoItem(20, "SA Western Standard Time", "EQP_CTL_TZ_SA_WESTERN"),
            new timeZoneInfoItem(21, "Pacific SA Standard Time", "EQP_CTL_TZ_PACIFIC_SA"),
            new timeZoneInfoItem(22, "Newfoundland Standard Time", "EQP_CTL_TZ_NEWFOUNDLAND"),
            new timeZoneInfoItem(23, "E. South America Standard Time", "EQP_CTL_TZ_E_SOUTH_AMERICA"),
            new timeZoneInfoItem(24, "Argentina Standard Time", "EQP_CTL_TZ_ARGENTINA"),
            new timeZoneInfoItem(25, "SA Eastern Standard Time", "EQP_CTL_TZ_SA_EASTERN"),
            new timeZoneInfoItem(26, "Greenland Standard Time", "EQP_CTL_TZ_GREENLAND"),
            new timeZoneInfoItem(27, "Montevideo Standard Time", "EQP_CTL_TZ_MONTEVIDEO"),
            new timeZoneInfoItem(28, "Bahia Standard Time", "EQP_CTL_TZ_BAHIA"),
            new timeZoneInfoItem(29, "UTC-02", "EQP_CTL_TZ_UTC_02"),
            new timeZoneInfoItem(30, "Mid-Atlantic Standard Time", "EQP_CTL_TZ_MID_ATRANTIC"),
            new timeZoneInfoItem(31, "Azores Standard Time", "EQP_CTL_TZ_AZORES"),
            new timeZoneInfoItem(32, "Cape Verde Standard Time", "EQP_CTL_TZ_CAPE_VERDE"),
            new timeZoneInfoItem(33, "Morocco Standard Time", "EQP_CTL_TZ_MOROCCO"),
            new timeZoneInfoItem(34, "UTC", "EQP_CTL_TZ_UTC"),
            new timeZoneInfoItem(35, "GMT Standard Time", "EQP_CTL_TZ_GMT"),
            new timeZoneInfoItem(36, "Greenwich Standard Time", "EQP_CTL_TZ_GREENWICH"),
            new timeZoneInfoItem(37, "W. Europe Standard Time", "EQP_CTL_TZ_W_EUROPE"),
            new timeZoneInfoItem(38, "Central Europe Standard Time", "EQP_CTL_TZ_CENTRAL_EUROPE"),
            new timeZoneInfoItem(39, "Romance Standard Time", "EQP_CTL_TZ_ROMANCE"),
            new timeZoneInfoItem(40, "Central European Standard Time", "EQP_CTL_TZ_CENTRAL_EUROPEAN"),
            new timeZoneInfoItem(41, "W. Central Africa Standard Time", "EQP_CTL_TZ_W_CENTRAL_AFRICA"),
            new timeZoneInfoItem(42, "Namibia Standard Time", "EQP_CTL_TZ_NAMIBIA"),
            new timeZoneInfoItem(43, "Jordan Standard Time", "EQP_CTL_TZ_JORDAN"),
            new timeZoneInfoItem(44, "GTB Standard Time", "EQP_CTL_TZ_GTB"),
            new timeZoneInfoItem(45, "Middle East Standard Time", "EQP_CTL_TZ_MIDDLE_EAST"),
            new timeZoneInfoItem(46, "Egypt Standard Time", "EQP_CTL_TZ_EGYPT"),
            new timeZoneInfoItem(47, "Syria Standard Time", "EQP_CTL_TZ_SYRIA"),
            new timeZoneInfoItem(48, "E. Europe Standard Time", "EQP_CTL_TZ_E_EUROPE"),
            new timeZoneInfoItem(49, "South Africa Standard Time", "EQP_CTL_TZ_SOUTH_AFRICA"),
            new timeZoneInfoItem(50, "FLE Standard Time", "EQP_CTL_TZ_FLE"),
            new timeZoneInfoItem(51, "Turkey Standard Time", "EQP_CTL_TZ_TURKEY"),
            new timeZoneInfoItem(52, "Israel Standard Time", "EQP_CTL_TZ_ISRAEL"),
            new timeZoneInfoItem(53, "Arabic Standard Time", "EQP_CTL_TZ_ARABIC"),
            new timeZoneInfoItem(54, "Kaliningrad Standard Time", "EQP_CTL_TZ_KALININGRAD"),
            new timeZoneInfoItem(55, "Arab Standard Time", "EQP_CTL_TZ_ARAB"),
            new timeZoneInfoItem(56, "E. Africa Standard Time", "EQP_CTL_TZ_E_AFRICA"),
            new timeZoneInfoItem(57, "Iran Standard Time", "EQP_CTL_TZ_IRAN"),
            new timeZoneInfoItem(58, "Arabian Standard Time", "EQP_CTL_TZ_ARABIAN"),
            new timeZoneInfoItem(59, "Azerbaijan Standard Time", "EQP_CTL_TZ_AZERBAIJAN"),
            new timeZoneInfoItem(60, "Russian Standard Time", "EQP_CTL_TZ_RUSSIAN"),
            new timeZoneInfoItem(61, "Mauritius Standard Time", "EQP_CTL_TZ_MAURITIUS"),
            new timeZoneInfoItem(62, "Georgian Standard Time", "EQP_CTL_TZ_GEORGIAN"),
            new timeZoneInfoItem(63, "Caucasus Standard Time", "EQP_CTL_TZ_CAUCASUS"),
            new timeZoneInfoItem(64, "Afghanistan Standard Time", "EQP_CTL_TZ_AFGHANISTAN"),
            new timeZoneInfoItem(65, "Pakistan Standard Time", "EQP_CTL_TZ_PAKISTAN"),
            new timeZoneInfoItem(66, "West Asia Standard Time", "EQP_CTL_TZ_WEST_ASIA"),
            new timeZoneInfoItem(67, "India Standard Time", "EQP_CTL_TZ_INDIA"),
            new timeZoneInfoItem(68, "Sri Lanka Standard Time", "EQP_CTL_TZ_SRILANKA"),
            new timeZoneInfoItem(69, "Nepal Standard Time", "EQP_CTL_TZ_NEPAL"),
            new timeZoneInfoItem(70, "Central Asia Standard Time", "EQP_CTL_TZ_CENTRAL_ASIA"),
            new timeZoneInfoItem(71, "Bangladesh Standard Time", "EQP_CTL_TZ_BANGLADESH"),
            new timeZoneInfoItem(72, "Ekaterinburg Standard Time", "EQP_CTL_TZ_EKATERINBURG"),
            new timeZoneInfoItem(73, "Myanmar Standard Time", "EQP_CTL_TZ_MYANMAR"),
            new timeZoneInfoItem(74, "SE Asia Standard Time", "EQP_CTL_TZ_SE_ASIA"),
            new timeZoneInfoItem(75, "N. Central Asia Standard Time", "EQP_CTL_TZ_N_CENTRAL_ASIA"),
            new timeZoneInfoItem(76, "China Standard Time", "EQP_CTL_TZ_CHINA"),
            new timeZoneInfoItem(77, "North Asia Standard Time", "EQP_CTL_TZ_NORTH_ASIA"),
            new timeZoneInfoItem(78, "Singapore Standard Time", "EQP_CTL_TZ_SINGAPORE"),
            new timeZoneInfoItem(79, "W. Australia Standard Time", "EQP_CTL_TZ_W_AUSTRALIA"),
            new timeZoneInfoItem(80, "Taipei Standard Time", "EQP_CTL_TZ_TAIPEI"),
            new timeZoneInfoItem(81, "Ulaanbaatar Standard Time", "EQP_CTL_TZ_ULAANBAATAR"),
            new timeZoneInfoItem(82, "North Asia East Standard Time", "EQP_CTL_TZ_NORTH_ASIA_EAST"),
            new timeZoneInfoItem(83, "Tokyo Standard Time", "EQP_CTL_TZ_TOKYO"),
            new timeZoneInfoItem(84, "Korea Standard Time", "EQP_CTL_TZ_KOREA"),
            new timeZoneInfoItem(85, "Cen. Australia Standard Time", "EQP_CTL_TZ_CEN_AUSTRALIA"),
            new timeZoneInfoItem(86, "AUS Central Standard Time", "EQP_CTL_TZ_AUS_CENTRAL"),
            new timeZoneInfoItem(87, "E. Australia Standard Time", "EQP_CTL_TZ_E_AUSTRALIA"),
            new timeZoneInfoItem(88, "AUS Eastern Standard Time", "EQP_CTL_TZ_AUS_EASTERN"),
            new timeZoneInfoItem(89, "West Pacific Standard Time", "EQP_CTL_TZ_WEST_PACIFIC"),
            new timeZoneInfoItem(90, "Tasmania Standard Time", "EQP_CTL_TZ_TASMANIA"),
            new timeZoneInfoItem(91, "Yakutsk Standard Time", "EQP_CTL_TZ_YAKUTSK"),
            new timeZoneInfoItem(92, "Central Pacific Standard Time", "EQP_CTL_TZ_CENTRAL_PACIFIC"),
            new timeZoneInfoItem(93, "Vladivostok Standard Time", "EQP_CTL_TZ_VLADIVOSTOK"),
            new timeZoneInfoItem(94, "New Zealand Standard Time", "EQP_CTL_TZ_NEW_ZEALAND"),
            new timeZoneInfoItem(95, "UTC+12", "EQP_CTL_TZ_UTC_12"),
            new timeZoneInfoItem(96, "Fiji Standard Time", "EQP_CTL_TZ_FIJI"),
            new timeZoneInfoItem(97, "Magadan Standard Time", "EQP_CTL_TZ_MAGADAN"),
            new timeZoneInfoItem(98, "Kamchatka Standard Time", "EQP_CTL_TZ_KAMCHATKA"),
            new timeZoneInfoItem(99, "Tonga Standard Time", "EQP_CTL_TZ_TONGA"),
            new timeZoneInfoItem(100, "Samoa Standard Time", "EQP_CTL_TZ_SAMOA")
        };
        /// <summary>
        /// Returns the system time zone of the first entry whose RegistIdx equals timeZone. With no
        /// match, such as an index outside the table, it returns the machine's local zone.
        /// FindSystemTimeZoneById throws TimeZoneNotFoundException when the id is not known on this
        /// machine.
        /// </summary>
        private static TimeZoneInfo getEquipmentTimeZoneInfo(int timeZone)
        {
            TimeZoneInfo result = TimeZoneInfo.Local;

            for (int i = 0; i < timeZoneInfos.Length; i++)
            {
                if (timeZoneInfos[i].RegistIdx == timeZone)
                {
                    String timeZoneId = timeZoneInfos[i].TimeZoneID;
                    result = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the standard UTC offset in minutes of the table zone for timeZone, computed as
        /// in the ASR500 path of ToAsDateTime; for example, an offset of +5:45 gives 5 * 60 + 45 =
        /// 345. Daylight saving is not applied. An unmatched index yields the local zone's offset.
        /// </summary>
        public static int GetEquipmentTimeZoneASR500(int timeZone)
        {
            TimeZoneInfo equipmentTimeZone = TimeZoneInfo.Utc;
            equipmentTimeZone = EquipmentManager.getEquipmentTimeZoneInfo(timeZone);

            // 対象装置のタイムゾーンの時刻を取得する。
            int iTimeZone_min = equipmentTimeZone.BaseUtcOffset.Hours * 60 + equipmentTimeZone.BaseUtcOffset.Minutes;

            return iTimeZone_min;
        }

        /// <summary>
        /// Checks only the static registry, so it can return true for an id the singleton has not
        /// loaded yet.
        /// </summary>
        public static bool IsValidEquipmentId(int equipmentId)
        {
            return _equpimentList.ContainsKey(equipmentId);
        }


        /// <summary>
        /// Lazy singleton with a check, a lock and a second check, so only one thread runs the
        /// constructor and its Load. The first access reads the XML file, so XmlPathName and the
        /// key registry must be set up before then.
        /// </summary>
        public static EquipmentManager Instance
        {
            get
            {
                if (_equipmentManager == null)
                {
                    lock (_syncRoot)
                    {
                        if (_equipmentManager == null)
                        {
                            _equipmentManager = new EquipmentManager();
                        }
                    }
                }

                return _equipmentManager;
            }
        }

        /// <summary>
        /// Setting the path does not reload anything. The new path is used by the next Load,
        /// including the one run by the first Instance access.
        /// </summary>
        public static string XmlPathName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Adds a key to the static registry. A null key throws ArgumentNullException, and an id
        /// already present throws ArgumentException, so a key cannot be replaced in place. The
        /// singleton sees the new key only after its next Load.
        /// </summary>
        public static void AddEquipmentKey(EquipmentKey key)
        {
            if (key != null)
            {
                if (!_equpimentList.ContainsKey(key.Id))
                {
                    _equpimentList.Add(key.Id, key);
                }
                else
                {
                    throw new ArgumentException("機器ID:" + key.Id + "は既に登録されている");
                }
            }
            else
            {
                throw new ArgumentNullException("key");
            }
        }

        /// <summary>
        /// Empties the registry used by the static helpers. The singleton's loaded equipments stay
        /// until Load runs again, which then builds an empty set.
        /// </summary>
        public static void ClearEquipmentKeyList()
        {
            _equpimentList.Clear();
        }

        /// <summary>
        /// Returns the live dictionary built by Load. A later Load replaces it with a new
        /// dictionary, so a caller holding the old one keeps stale contents.
        /// </summary>
        public Dictionary<int, IEquipment> Equipments
        {
            get
            {
                return _equipments;
            }
        }

        /// <summary>
        /// A missing id and an id stored with a null value both throw the same ArgumentException.
        /// </summary>
        private IEquipment GetEquipment(int id)
        {
            if (this._equipments.ContainsKey(id))
            {
                IEquipment equipment = this._equipments[id];
                if (equipment != null)
                {
                    return equipment;
                }
                else
                {
                    throw new ArgumentException("機器ID:" + id + "は、機器管理に登録されていない");
                }
            }
            else
            {
                throw new ArgumentException("機器ID:" + id + "は、機器管理に登録されていない");
            }
        }

        /// <summary>
        /// Scans types with this exact catalog name in XML order and returns the first whose
        /// version is not newer than the requested one. It compares the major number first, then
        /// the two revision characters. A smaller component accepts the type at once, an equal one
        /// keeps it as the candidate and moves on, and a larger one rejects it. Example: a request
        /// for 2.1A is [2, '1', 'A']. An entry 2.0B is accepted at the second component, 3.00 is
        /// rejected at the first, and 2.1A matches through equality.
        /// </summary>
        private EquipmentType FindEquipmentType(string catalogName, string version)
        {
            EquipmentType equipmentType = null;

            // A malformed requested version throws before any type is examined. A malformed
            // version on a type with the same catalog name throws during the scan.
            int[] versionParams = GetVersionNumber(version);

            if (versionParams == null)
            {
                throw new ArgumentException("バージョン:" + version + "が不正");
            }

            for (int i1 = 0; i1 < this._equipmentTypes.Count; i1++)
            {
                if (this._equipmentTypes[i1].CatalogName == catalogName)
                {
                    EquipmentType tmpType = null;

                    int[] elementParams = GetVersionNumber(this._equipmentTypes[i1].Version);

                    if (elementParams == null)
                    {
                        throw new ArgumentException("バージョン:" + this._equipmentTypes[i1].Version + "が不正");
                    }

                    for (int i2 = 0; i2 < versionParams.Length; i2++)
                    {
                        if (elementParams[i2] < versionParams[i2])
                        {
                            tmpType = this._equipmentTypes[i1];
                            break;
                        }
                        else if (elementParams[i2] == versionParams[i2])
                        {
                            tmpType = this._equipmentTypes[i1];
                        }
                        else
                        {
                            tmpType = null;
                            break;
                        }
                    }

                    if (tmpType != null)
                    {
                        equipmentType = tmpType;
                        break;
                    }
                }
            }

            // No type qualified: either the catalog name is absent, or every entry for it is newer
            // than the requested version.
            if (equipmentType == null)
            {
                throw new ArgumentException("機器名:" + catalogName + " バージョン:" + version + "の情報が機器情報XMLに存在しない");
            }

            return equipmentType;
        }

        /// <summary>
        /// Accepts only a string with exactly one dot, an integer major part and exactly two
        /// characters after the dot. Those two characters are upper-cased and stored as their
        /// character codes. For example, 2.1a gives [2, '1', 'A'], so revisions compare by
        /// character code and letters sort after digits. Both 2.1 and 2.10.3 give null.
        /// </summary>
        private static int[] GetVersionNumber(string version)
        {
            string[] parameters = version.Split('.');

            if (parameters.Length == 2)
            {
                int val;
                if (Int32.TryParse(parameters[0], out val))
                {
                    if (parameters[1].Length == 2)
                    {
                        string versionRevision = parameters[1].ToUpper();

                        return new int[] { val, versionRevision[0], versionRevision[1] };
                    }
                }
            }

            return null;
        }

    }
}
