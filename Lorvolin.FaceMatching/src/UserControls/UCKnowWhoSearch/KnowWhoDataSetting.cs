/*
 * Holds the five column display settings for the search results: similarity, name, group, ID
 * number and gender. The constructor walks a dynamic list of entries and builds one
 * KnowWhoDispSetting from each entry whose key it recognises. Each property setter replaces a
 * whole setting and raises PropertyChanged under the property's own name, so bound views refresh.
 */
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    public class KnowWhoDataSetting : NotifyPropertyChangedBase
    {
        #region ** 定義 **

        /// <summary>
        /// Every field starts as a default KnowWhoDispSetting, so a key that the input lacks still
        /// leaves a usable, non-null setting.
        /// </summary>
        private KnowWhoDispSetting _objSimSetting = new KnowWhoDispSetting();
        private KnowWhoDispSetting _objNameSetting = new KnowWhoDispSetting();
        private KnowWhoDispSetting _objGroupSetting = new KnowWhoDispSetting();
        private KnowWhoDispSetting _objIDSetting = new KnowWhoDispSetting();
        private KnowWhoDispSetting _objGenderSetting = new KnowWhoDispSetting();

        #endregion

        #region ** プロパティ **
        public KnowWhoDispSetting SimSetting
        {
            get
            {
                return _objSimSetting;
            }
            set
            {
                _objSimSetting = value;
                RaisePropertyChanged("SimSetting");
            }
        }

        public KnowWhoDispSetting NameSetting
        {
            get
            {
                return _objNameSetting;
            }
            set
            {
                _objNameSetting = value;
                RaisePropertyChanged("NameSetting");
            }
        }

        public KnowWhoDispSetting GroupSetting
        {
            get
            {
                return _objGroupSetting;
            }
            set
            {
                _objGroupSetting = value;
                RaisePropertyChanged("GroupSetting");
            }
        }

        public KnowWhoDispSetting IDSetting
        {
            get
            {
                return _objIDSetting;
            }
            set
            {
                _objIDSetting = value;
                RaisePropertyChanged("IDSetting");
            }
        }

        public KnowWhoDispSetting GenderSetting
        {
            get
            {
                return _objGenderSetting;
            }
            set
            {
                _objGenderSetting = value;
                RaisePropertyChanged("GenderSetting");
            }
        }


        #endregion

        #region ** 初期化 **

        /// <summary>
        /// Keys map as "sim" to SimSetting, "name" to NameSetting, "group" to GroupSetting, "id_no"
        /// to IDSetting and "gender" to GenderSetting. If a key appears twice, the later entry
        /// replaces the earlier one. Unknown keys fall to the default case and are ignored. The
        /// fields are assigned directly, so building the object raises no PropertyChanged.
        /// </summary>
        public KnowWhoDataSetting(dynamic item)
        {

            // Any exception ends the loop quietly. Settings already built from earlier entries are
            // kept, and the rest keep their defaults.
            try
            {
                foreach (var v in item)
                {
                    // Entries for which IsDefined("key") returns false are skipped before the key
                    // is read.
                    if (v.IsDefined("key"))
                    {
                        switch ((string)v.key)
                        {
                            case "sim":
                                _objSimSetting = new KnowWhoDispSetting(v);
                                break;

                            case "name":
                                _objNameSetting = new KnowWhoDispSetting(v);
                                break;

                            case "group":
                                _objGroupSetting = new KnowWhoDispSetting(v);
                                break;

                            case "id_no":
                                _objIDSetting = new KnowWhoDispSetting(v);
                                break;

                            case "gender":
                                _objGenderSetting = new KnowWhoDispSetting(v);
                                break;

                            default:
                                break;

                        }
                    }
                }
            }
            catch
            {
                // Exceptionが発生することは想定されないため処理なし
            }
        }

        #endregion

    }
}
