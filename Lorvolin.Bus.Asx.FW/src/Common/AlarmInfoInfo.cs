/*
 * Plain data holders for one alarm event and its equipment types, filled by
 * AlarmLinkageManager.Load from the alarm and equipment elements of the linkage XML. Each
 * AlarmInfo owns a list of AlarmEquipmentInfo entries, one per equipment element under that alarm.
 */
using System.Collections.Generic;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// グループ連動のアラームイベント情報
    /// </summary>
    public class AlarmInfo
    {
        private int _alarmID;
        /// <summary>アラームID</summary>
        public int AlarmID
        {
            get { return _alarmID; }
            set { _alarmID = value; }
        }

        private string _alarmName;
        /// <summary>アラーム名</summary>
        public string AlarmName
        {
            get { return _alarmName; }
            set { _alarmName = value; }
        }

        /// <summary>
        /// Starts as an empty list so Load can Add equipment entries straight after construction;
        /// the setter can still replace it, including with null.
        /// </summary>
        private List<AlarmEquipmentInfo> _equipmentTypeList = new List<AlarmEquipmentInfo>();
        /// <summary>機器種別のリスト</summary>
        public List<AlarmEquipmentInfo> EquipmentTypeList
        {
            get { return _equipmentTypeList; }
            set { _equipmentTypeList = value; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public AlarmInfo() { }
    }

    /// <summary>
    /// 機器種別の情報
    /// </summary>
    public class AlarmEquipmentInfo
    {
        private int _equipmentType;
        /// <summary>機器種別</summary>
        public int EquipmentType
        {
            get { return _equipmentType; }
            set { _equipmentType = value; }
        }

        /// <summary>
        /// Load sets this from the "child" attribute, which must read "true" or "false" in any
        /// letter case.
        /// </summary>
        private bool _dispChild;
        /// <summary>表示フラグ</summary>
        public bool DispChild
        {
            get { return _dispChild; }
            set { _dispChild = value; }
        }

        private string _catalog;
        /// <summary>対象機器名</summary>
        public string Catalog
        {
            get { return _catalog; }
            set { _catalog = value; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public AlarmEquipmentInfo() { }
    }
}
