/*
 * Holds the display settings for a search panel, one per field: face, name, name1 to name3, group,
 * id_no and gender. It also holds the lists of choices for group and gender. The constructor walks
 * a dynamic sequence of entries and routes each one by its key to the matching setting, so fields
 * whose keys never appear keep their default instances. Every property raises a change
 * notification by name when it is replaced, so bound views refresh. For gender, the entry whose
 * send value is "-1" is kept apart as GenderAllDispValue instead of going into the gender list.
 */
namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    using System.Collections.ObjectModel;

    public class KnowWhoSearchSetting : NotifyPropertyChangedBase
    {
        #region Private members
        /// <summary>
        /// Each setting starts as a default instance, so a key missing from the input still leaves
        /// a non-null setting.
        /// </summary>
        private KnowWhoDispSetting _objFaceSetting = new KnowWhoDispSetting();
        private KnowWhoDispSetting _objNameSetting = new KnowWhoDispSetting();
        private KnowWhoDispSetting _objName1Setting = new KnowWhoDispSetting();
        private KnowWhoDispSetting _objName2Setting = new KnowWhoDispSetting();
        private KnowWhoDispSetting _objName3Setting = new KnowWhoDispSetting();
        private KnowWhoDispSetting _objGroupSetting = new KnowWhoDispSetting();
        private KnowWhoDispSetting _objIDSetting = new KnowWhoDispSetting();
        private KnowWhoDispSetting _objGenderSetting = new KnowWhoDispSetting();

        private ObservableCollection<KnowWhoDispValue> _colGroupDispValue = new ObservableCollection<KnowWhoDispValue>();
        private ObservableCollection<KnowWhoDispValue> _colGenderDispValue = new ObservableCollection<KnowWhoDispValue>();
        /// <summary>
        /// Starts null and is set only inside the gender case, so it stays null when no gender
        /// entry is present.
        /// </summary>
        private KnowWhoDispValue _objGenderAllDispValue;
        #endregion

        #region Public members
        public KnowWhoDispSetting FaceSetting
        {
            get => _objFaceSetting;
            // Setters store the value and notify with a literal property name; renaming a property
            // means updating the matching string, or bound views stop refreshing.
            set
            {
                _objFaceSetting = value;
                RaisePropertyChanged(@"FaceSetting");
            }
        }

        public KnowWhoDispSetting NameSetting
        {
            get => _objNameSetting;
            set
            {
                _objNameSetting = value;
                RaisePropertyChanged(@"NameSetting");
            }
        }

        public KnowWhoDispSetting Name1Setting
        {
            get => _objName1Setting;
            set
            {
                _objName1Setting = value;
                RaisePropertyChanged(@"Name1Setting");
            }
        }

        public KnowWhoDispSetting Name2Setting
        {
            get => _objName2Setting;
            set
            {
                _objName2Setting = value;
                RaisePropertyChanged(@"Name2Setting");
            }
        }

        public KnowWhoDispSetting Name3Setting
        {
            get => _objName3Setting;
            set
            {
                _objName3Setting = value;
                RaisePropertyChanged(@"Name3Setting");
            }
        }

        public KnowWhoDispSetting GroupSetting
        {
            get => _objGroupSetting;
            set
            {
                _objGroupSetting = value;
                RaisePropertyChanged(@"GroupSetting");
            }
        }

        public KnowWhoDispSetting IDSetting
        {
            get => _objIDSetting;
            set
            {
                _objIDSetting = value;
                RaisePropertyChanged(@"IDSetting");
            }
        }

        public KnowWhoDispSetting GenderSetting
        {
            get => _objGenderSetting;
            set
            {
                _objGenderSetting = value;
                RaisePropertyChanged(@"GenderSetting");
            }
        }

        /// <summary>
        /// Holds the choice list taken from the group entry, which replaces the whole collection
        /// rather than adding to it.
        /// </summary>
        public ObservableCollection<KnowWhoDispValue> GroupDispValues
        {
            get => _colGroupDispValue;
            set
            {
                _colGroupDispValue = value;
                RaisePropertyChanged(@"GroupDispValues");
            }
        }

        /// <summary>
        /// Filled by adding items, so a second gender entry appends its values after those of the
        /// first.
        /// </summary>
        public ObservableCollection<KnowWhoDispValue> GenderDispValues
        {
            get => _colGenderDispValue;
            set
            {
                _colGenderDispValue = value;
                RaisePropertyChanged(@"GenderDispValues");
            }
        }
        public KnowWhoDispValue GenderAllDispValue
        {
            get => _objGenderAllDispValue;
            set
            {
                _objGenderAllDispValue = value;
                RaisePropertyChanged(@"GenderAllDispValue");
            }
        }
        #endregion

        /// <summary>
        /// Entries are processed in order. A repeated key overwrites the earlier setting, except
        /// that gender values accumulate in the shared list.
        /// </summary>
        public KnowWhoSearchSetting(dynamic item)
        {
            // Any exception is swallowed, so a failure keeps whatever was assigned before the
            // error, and later entries are never processed.
            try
            {
                foreach (var info in item)
                {
                    // Only entries for which IsDefined reports a "key" member are routed; all
                    // others are skipped.
                    if(info.IsDefined(@"key"))
                    {
                        // Keys not listed below have no effect.
                        switch (info.key)
                        {
                            case @"face":
                                _objFaceSetting = new KnowWhoDispSetting(info);
                                break;
                            case @"name":
                                _objNameSetting = new KnowWhoDispSetting(info);
                                break;
                            case @"name1":
                                _objName1Setting = new KnowWhoDispSetting(info);
                                break;
                            case @"name2":
                                _objName2Setting = new KnowWhoDispSetting(info);
                                break;
                            case @"name3":
                                _objName3Setting = new KnowWhoDispSetting(info);
                                break;
                            case @"group":
                                // The group entry is read twice: once with its value list to fill
                                // the group choices, and once as a plain display setting.
                                var objKnowWhoSearchGroup = new KnowWhoDispSetting_PlusValue(info);
                                _colGroupDispValue = objKnowWhoSearchGroup.DispValue;
                                _objGroupSetting = new KnowWhoDispSetting(info);
                                break;
                            case @"id_no":
                                _objIDSetting = new KnowWhoDispSetting(info);
                                break;
                            case @"gender":
                                var objKnowWhoSearchGender = new KnowWhoDispSetting_PlusValue(info);
                                // Example: values with send values "-1", "1" and "2" leave
                                // GenderAllDispValue holding the "-1" value and the list holding
                                // two items. With several "-1" values, the last one wins.
                                foreach (var value in objKnowWhoSearchGender.DispValue)
                                {
                                    if (value.SendValue.Equals(@"-1"))
                                    {
                                        _objGenderAllDispValue = value;
                                    }
                                    else
                                    {
                                        _colGenderDispValue.Add(value);
                                    }
                                }
                                // Fallback so that GenderAllDispValue is not null once a gender
                                // entry has been seen. It is built from a fixed string.
                                if (_objGenderAllDispValue == null)
                                {
                                    _objGenderAllDispValue = new KnowWhoDispValue(@"-1: ");
                                }
                                // The gender display setting is built only after the value split
                                // has run over all of the entry's values.
                                _objGenderSetting = new KnowWhoDispSetting(info);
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
