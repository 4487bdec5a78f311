/*
 * Holds the display settings of one detail entry: a face setting and thirteen plus-type settings,
 * D1 to D13. Each setting is exposed as a property that raises a change notification with its own
 * name when assigned. The constructor fills the settings from a dynamic sequence by matching each
 * element's key. Any setting whose key is not found keeps the default instance created by its
 * field initializer. Because the constructor writes the fields directly, no notification is raised
 * during construction; only later assignments through the properties notify bound views.
 */
namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// KnowWhoDtlDataCollection生成情報クラス
    /// </summary>
    public class KnowWhoDtlDataSetting : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Starts as a default instance, so FaceSetting is not null when the constructor finds no
        /// "face" element or stops early on an exception.
        /// </summary>
        private KnowWhoDispSetting _objFaceSetting = new KnowWhoDispSetting();
        public KnowWhoDispSetting FaceSetting
        {
            get { return _objFaceSetting; }
            // The notification is raised on every assignment, even when the same instance or null
            // is assigned. It fires after the field has changed, so listeners read the new value.
            set { _objFaceSetting = value; RaisePropertyChanged("FaceSetting"); }
        }

        /// <summary>
        /// D1 to D13 follow the same pattern as FaceSetting. Each is filled only from the element
        /// whose key is exactly "d" plus its number, so D10 comes from "d10".
        /// </summary>
        private KnowWhoDispSetting_PlusType _objD1Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D1Setting
        {
            get { return _objD1Setting; }
            set { _objD1Setting = value; RaisePropertyChanged("D1Setting"); }
        }

        private KnowWhoDispSetting_PlusType _objD2Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D2Setting
        {
            get { return _objD2Setting; }
            set { _objD2Setting = value; RaisePropertyChanged("D2Setting"); }
        }

        private KnowWhoDispSetting_PlusType _objD3Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D3Setting
        {
            get { return _objD3Setting; }
            set { _objD3Setting = value; RaisePropertyChanged("D3Setting"); }
        }

        private KnowWhoDispSetting_PlusType _objD4Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D4Setting
        {
            get { return _objD4Setting; }
            set { _objD4Setting = value; RaisePropertyChanged("D4Setting"); }
        }

        private KnowWhoDispSetting_PlusType _objD5Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D5Setting
        {
            get { return _objD5Setting; }
            set { _objD5Setting = value; RaisePropertyChanged("D5Setting"); }
        }

        private KnowWhoDispSetting_PlusType _objD6Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D6Setting
        {
            get { return _objD6Setting; }
            set { _objD6Setting = value; RaisePropertyChanged("D6Setting"); }
        }

        private KnowWhoDispSetting_PlusType _objD7Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D7Setting
        {
            get { return _objD7Setting; }
            set { _objD7Setting = value; RaisePropertyChanged("D7Setting"); }
        }

        private KnowWhoDispSetting_PlusType _objD8Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D8Setting
        {
            get { return _objD8Setting; }
            set { _objD8Setting = value; RaisePropertyChanged("D8Setting"); }
        }

        private KnowWhoDispSetting_PlusType _objD9Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D9Setting
        {
            get { return _objD9Setting; }
            set { _objD9Setting = value; RaisePropertyChanged("D9Setting"); }
        }

        private KnowWhoDispSetting_PlusType _objD10Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D10Setting
        {
            get { return _objD10Setting; }
            set { _objD10Setting = value; RaisePropertyChanged("D10Setting"); }
        }

        private KnowWhoDispSetting_PlusType _objD11Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D11Setting
        {
            get { return _objD11Setting; }
            set { _objD11Setting = value; RaisePropertyChanged("D11Setting"); }
        }

        private KnowWhoDispSetting_PlusType _objD12Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D12Setting
        {
            get { return _objD12Setting; }
            set { _objD12Setting = value; RaisePropertyChanged("D12Setting"); }
        }

        private KnowWhoDispSetting_PlusType _objD13Setting = new KnowWhoDispSetting_PlusType();
        public KnowWhoDispSetting_PlusType D13Setting
        {
            get { return _objD13Setting; }
            set { _objD13Setting = value; RaisePropertyChanged("D13Setting"); }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public KnowWhoDtlDataSetting(dynamic item)
        {
            // Any exception from the loop, the key cast or a setting constructor is swallowed, so
            // construction never fails. Settings matched before the failing element keep their
            // parsed values and the rest keep their defaults; for example, if the third element
            // throws, the assignments made for the first two elements stand.
            try
            {
                // If item is null or not enumerable at runtime, the exception is caught and all
                // fourteen settings stay at their defaults.
                foreach (var item1 in item)
                {
                    // Elements for which IsDefined("key") is false are skipped, and the loop moves
                    // on to the next element.
                    if (item1.IsDefined("key"))
                    {
                        // The key is compared exactly and case-sensitively, so "D1" or " d1" falls
                        // to the default branch. A key that is not a string makes the cast throw,
                        // and the remaining elements are then not read. When two elements share a
                        // key, the later element replaces the setting built from the earlier one.
                        switch ((string)item1.key)
                        {
                            case "face":
                                // The whole element is passed on, not only its key, so the setting
                                // constructor can read its own values from it.
                                this._objFaceSetting = new KnowWhoDispSetting(item1);
                                break;
                            case "d1":
                                // The keys d1 to d13 build the plus-type setting, while face
                                // builds the base display setting.
                                this._objD1Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            case "d2":
                                this._objD2Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            case "d3":
                                this._objD3Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            case "d4":
                                this._objD4Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            case "d5":
                                this._objD5Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            case "d6":
                                this._objD6Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            case "d7":
                                this._objD7Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            case "d8":
                                this._objD8Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            case "d9":
                                this._objD9Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            case "d10":
                                this._objD10Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            case "d11":
                                this._objD11Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            case "d12":
                                this._objD12Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            case "d13":
                                this._objD13Setting = new KnowWhoDispSetting_PlusType(item1);
                                break;
                            // Unknown keys are ignored and leave every setting unchanged.
                            default:
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
