/*
 * Filters two in-memory person lists, real-time matching results and registered persons, by the
 * criteria entered in this control's text boxes, combo boxes and radio buttons, and builds an
 * equivalent RegisteredImgCond for a query. A caller first assigns the original lists through
 * OrgListRTPersonItems and OrgListRegPersonItems and calls Initialize to fill the category and
 * area combos. The Search button only raises SearchClick, so the caller must then invoke a
 * NarrowingDown method. Each filter step narrows the running result and materializes it with
 * ToArray. NarrowingDown_RegPerson saves its criteria in m_objSerchInfo so that
 * NarrowingDown_AddReg can reapply them later without reading the controls.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FMGenetec.Sdk;
using Lorvolin.FMGenetec.Sdk.Entities;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCListNarrowingDown.xaml の相互作用ロジック
    /// </summary>
    public partial class UCListNarrowingDown : ucDateTimeContain
    {
        // 追加 ST 20200705
        /// <summary>
        /// ComboBoxでの選択値を通知する。
        /// </summary>
        int _comboSelectIndex;
        /// <summary>
        /// Setting raises PropertyChanged with the name ComboSelectIndex on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        public int ComboSelectIndex
        {
            get
            {
                return _comboSelectIndex;
            }
            set
            {
                _comboSelectIndex = value;
                OnPropertyChanged("ComboSelectIndex");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        // 追加 END 20200705

        public event EventHandler SearchClick;

        /// <summary>
        /// Source list for NarrowingDown_RTPerson and SetListDateTimeFormat_RTPerson. It is null
        /// until a caller assigns it, and those methods start from it each time rather than from an
        /// earlier filtered result.
        /// </summary>
        public IEnumerable<Lorvolin.FaceMatching.RefferPersonData> OrgListRTPersonItems
        {
            get { return m_lstOrgRTPersonItems; }
            set { m_lstOrgRTPersonItems = value; }
        }

        /// <summary>
        /// Source list for NarrowingDown_RegPerson, NarrowingDown_AddReg and
        /// SetListDateTimeFormat_RegPerson, likewise null until assigned.
        /// </summary>
        public IEnumerable<Lorvolin.FaceMatching.PersonData> OrgListRegPersonItems
        {
            get { return m_lstOrgRegPersonItems; }
            set { m_lstOrgRegPersonItems = value; }
        }

        private IEnumerable<Lorvolin.FaceMatching.RefferPersonData> m_lstOrgRTPersonItems = null;
        private IEnumerable<Lorvolin.FaceMatching.PersonData> m_lstOrgRegPersonItems = null;

        /// <summary>
        /// Criteria of the last NarrowingDown_RegPerson call, kept so NarrowingDown_AddReg can
        /// reapply them; NarrowingDown_RTPerson updates only its Category. Because this is a struct
        /// field, each member assignment writes straight into this instance's copy.
        /// </summary>
        private SearchInfo m_objSerchInfo = new SearchInfo();
        /// <summary>
        /// Category combo entries: a leading "-" meaning no filter, followed by the category names,
        /// so combo position i (i ≥ 1) is the i-th category.
        /// </summary>
        List<string> ComboItems = new List<string>();

        // 追加 ↓ST
        List<string> ComboItems2 = new List<string>();
        /// <summary>
        /// Engine handed to Initialize; the area lookups in this class go through
        /// CommonUtil.GetAsmSDK() instead.
        /// </summary>
        private Genetec.Sdk.IEngine _sdk;
        // 追加 ↑END

        private struct SearchInfo
        {
            /// <summary>
            /// All members are strings and start as null. NarrowingDown_AddReg treats null or empty
            /// as no filter for that field, so before the first search nothing is narrowed.
            /// </summary>
            public string Name;
            public string AgeMin;
            public string AgeMax;
            public string Gender;
            public string Remarks;
            public string Category;
            public string Area;
            public string Matching; //MD_A276S カテゴリ厳密化
        }

        public UCListNarrowingDown()
        {
            InitializeComponent();

            // Index 0 of the category combo is "-". Both filter methods and GetNarrowDownCond
            // treat SelectedIndex 0 as no category filter.
            ComboItems.Add("-");

            // SortedList enumerates in ascending key order, so the category names land in the
            // combo ordered by key.
            SortedList<int, string> listCategoryName = CommonUtil.CategoryList;
            foreach (KeyValuePair<int, string> item in listCategoryName)
            {
                ComboItems.Add(item.Value);
            }
        }

        // 追加 ST 20200225
        public void Initialize(Genetec.Sdk.IEngine sdk)
        {
            // Initialize is expected to run once: a second call appends another "-" and all the
            // area names again to ComboItems2.
            _sdk = sdk;

            if (CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()))
            {
                ComboItems2.Add("-");
                foreach (Area area in CommonUtil.GetAsmSDK().GetEntity(EntityType.Area))
                {
                    ComboItems2.Add(area.Name);
                }
                // The anonymous object publishes the category list as DataKeyA and the area list
                // as DataKeyB for data binding; both combos are then set to their "-" entry.
                this.DataContext = new { DataKeyA = ComboItems, DataKeyB = ComboItems2 };

                ComboCategory.SelectedIndex = 0;
                ComboArea.SelectedIndex = 0;
            }
            else
            {
                // Without area support, stackPanel7 is collapsed and only the category list is
                // published.
                stackPanel7.Visibility = Visibility.Collapsed;
                this.DataContext = new { DataKeyA = ComboItems };
                ComboCategory.SelectedIndex = 0;
            }
        }
        // 追加 END 

        
        /// <summary>
        /// 検索ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btn_Search_Click(object sender, RoutedEventArgs e)
        {
            if (SearchClick != null)
            {
                // Subscribers receive the button as sender and null event args, so handlers must
                // not read e. No filtering happens here.
                SearchClick(sender, null);
            }
        }

        /// <summary>
        /// クリアボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btn_Clear_Click(object sender, RoutedEventArgs e)
        {
            //氏名
            this.txt_Name.Text = string.Empty;
            //年齢（下限）
            if ((cmb_AgeMin.Items != null) && (cmb_AgeMin.Items.Count > 0))
            {
                // Combos are reset only when they hold items. Clearing changes only the controls;
                // m_objSerchInfo keeps the last saved criteria until NarrowingDown_RegPerson runs
                // again.
                cmb_AgeMin.SelectedIndex = 0;
            }
            //年齢（上限）
            if ((cmb_AgeMax.Items != null) && (cmb_AgeMax.Items.Count > 0))
            {
                cmb_AgeMax.SelectedIndex = 0;
            }
            //性別
            this.rdo_GenderUnknown.IsChecked = true;
            //備考
            this.txt_Remarks.Text = string.Empty;
            //マッチング対象
            this.rdo_MatchingUnknown.IsChecked = true;
            //カテゴリ
            if ((ComboCategory.Items != null) && (ComboCategory.Items.Count > 0))
            {
                ComboCategory.SelectedIndex = 0;
            }
            //エリア
            if ((ComboArea.Items != null) && (ComboArea.Items.Count > 0))
            {
                ComboArea.SelectedIndex = 0;
            }
         }

        /// <summary>
        /// リアルタイム照合結果
        /// 入力値で絞り込んだ結果を返す。
        /// </summary>
        public IEnumerable<Lorvolin.FaceMatching.RefferPersonData> NarrowingDown_RTPerson()
        {
            // Starts from the full original list. Each enabled criterion below replaces lstDisplay
            // with a narrower array, so the criteria combine with AND. With no criterion enabled,
            // the original list, or null, is returned unchanged.
            IEnumerable<Lorvolin.FaceMatching.RefferPersonData> lstDisplay = this.m_lstOrgRTPersonItems;

            // Any exception is passed to ExceptionAfterProc.AfterProc, for example a null source
            // list reaching Cast or an age that int.Parse rejects. The method then returns
            // lstDisplay as it stood after the last completed step.
            try
            {
                //氏名
                string name = this.txt_Name.Text.Trim();
                if (!string.IsNullOrEmpty(name))
                {
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.RefferPersonData>()
                                   where (item.name.Contains(name))
                                   select item).ToArray());
                }

                //年齢（下限）
                string strAgeMin = cmb_AgeMin.Text;
                // "-" means no lower bound. Any other text that is not an integer, such as "100
                // +", becomes 100, so only ages of 100 or more pass; for example, "30" keeps ages
                // 30 and up.
                if (strAgeMin != "-")
                {
                    int ageMin = 0;
                    if (!int.TryParse(strAgeMin, out ageMin))
                    {
                        ageMin = 100;
                    }

                    // Items with an empty age are dropped whenever a lower bound is set.
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.RefferPersonData>()
                                   where ((!string.IsNullOrEmpty(item._age))
                                      && (int.Parse(item._age) >= ageMin))
                                   select item).ToArray());
                }

                //年齢（上限）
                string strAgeMax = cmb_AgeMax.Text;
                // There is no upper bound for "-" or "100 +"; other non-integer text falls back to
                // 100. With lower "20" and upper "29", an item aged 25 passes both steps, while
                // one aged 31 is removed here.
                if ((strAgeMax != "-") && (strAgeMax != "100 +"))
                {
                    int ageMax = 0;
                    if (!int.TryParse(strAgeMax, out ageMax))
                    {
                        ageMax = 100;
                    }

                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.RefferPersonData>()
                                   where ((!string.IsNullOrEmpty(item._age))
                                      && (int.Parse(item._age) <= ageMax))
                                   select item).ToArray());
                }
                
                //性別
                if (!this.rdo_GenderUnknown.IsChecked.Value)
                {
                    // When the unknown radio is unchecked, STR_03_013 is the required value unless
                    // rdo_GenderWoman is checked, in which case STR_03_014 is used. The item's
                    // gender must contain that string.
                    var strGender = Properties.Resources.STR_03_013;
                    if (this.rdo_GenderWoman.IsChecked.Value)
                    {
                        strGender = Properties.Resources.STR_03_014;
                    }
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.RefferPersonData>()
                                   where item.gender.Contains(strGender)
                                   select item).ToArray());
                }

                // 備考
                string remark = this.txt_Remarks.Text.Trim();
                if (!string.IsNullOrEmpty(remark))
                {
                    // Items with null remarks are excluded instead of throwing. Matching is a
                    // substring test, so "ab" matches remarks "xaby".
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.RefferPersonData>()
                                   where ((item.remarks != null) && (item.remarks.Contains(remark)))
                                   select item).ToArray());
                }

                //カテゴリ絞込追加 ST 20200226
                //カテゴリ
                SortedList<int, string> listCategoryName = CommonUtil.CategoryList;
                // The selected combo position is looked up as a key in CategoryList, and the name
                // found becomes the required category value; strAgeMax is reused to hold that
                // name.
                int index = ComboCategory.SelectedIndex;
                if (index != 0)
                {
                    foreach (var category in listCategoryName)
                    {
                        if (category.Key == index)
                        {
                            strAgeMax = category.Value;
                            break;
                        }
                    }
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.RefferPersonData>()
                                   where item.category == strAgeMax
                                   select item).ToArray());
                    // This method records only the category into m_objSerchInfo; the other saved
                    // criteria keep the values the registered-person search gave them.
                    m_objSerchInfo.Category = strAgeMax;

                }
                else
                {
                    m_objSerchInfo.Category = "";
                }
                //追加 END 20200226

                // MD-276S カテゴリ厳密化 ST
                //マッチング対象
                if (!this.rdo_MatchingUnknown.IsChecked.Value)
                {
                    if (this.rdo_MatchingOn.IsChecked.Value)
                    {
                        // Matching on keeps items whose Matching text is exactly "0"; matching off
                        // keeps every other value, including null.
                        lstDisplay = (from item in lstDisplay.Cast<Lorvolin.FaceMatching.RefferPersonData>()
                                      where item.Matching == "0"
                                      select item).ToArray();
                    }
                    else
                    {
                        lstDisplay = (from item in lstDisplay.Cast<Lorvolin.FaceMatching.RefferPersonData>()
                                      where item.Matching != "0"
                                      select item).ToArray();
                    }
                }
                // MD-276S カテゴリ厳密化 END
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }

            return lstDisplay;
        }
        
        /// <summary>
        /// 登録人物一覧
        /// 入力値で絞り込んだ結果を返す。
        /// </summary>
        public IEnumerable<Lorvolin.FaceMatching.PersonData> NarrowingDown_RegPerson()
        {
            // Follows the same steps and fallbacks as NarrowingDown_RTPerson over the registered
            // list. It also records each criterion in m_objSerchInfo for NarrowingDown_AddReg, or
            // an empty string when that criterion is off.
            IEnumerable<Lorvolin.FaceMatching.PersonData> lstDisplay = this.m_lstOrgRegPersonItems;

            try
            {
                //氏名
                string name = this.txt_Name.Text.Trim();
                if (!string.IsNullOrEmpty(name))
                {
                    this.m_objSerchInfo.Name = name;
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                   where (item.name.Contains(name))
                                   select item).ToArray());
                }
                else
                {
                    this.m_objSerchInfo.Name = string.Empty;
                }

                //年齢（下限）
                string strAgeMin = cmb_AgeMin.Text;
                if (strAgeMin != "-")
                {
                    int ageMin = 0;
                    if (!int.TryParse(strAgeMin, out ageMin))
                    {
                        ageMin = 100;
                    }

                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                   where ((!string.IsNullOrEmpty(item.age))
                                      && (int.Parse(item.age) >= ageMin))
                                   select item).ToArray());
                    // The parsed bound is saved, not the combo text, so "100 +" as a lower bound
                    // is stored as "100".
                    this.m_objSerchInfo.AgeMin = ageMin.ToString();
                }
                else
                {
                    this.m_objSerchInfo.AgeMin = string.Empty;
                }

                //年齢（上限）
                string strAgeMax = cmb_AgeMax.Text;
                if ((strAgeMax != "-") && (strAgeMax != "100 +"))
                {
                    int ageMax = 0;
                    if (!int.TryParse(strAgeMax, out ageMax))
                    {
                        ageMax = 100;
                    }

                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                   where ((!string.IsNullOrEmpty(item.age))
                                      && (int.Parse(item.age) <= ageMax))
                                   select item).ToArray());
                    // An upper bound of "-" or "100 +" is stored as empty, which means no upper
                    // bound on replay.
                    this.m_objSerchInfo.AgeMax = ageMax.ToString();
                }
                else
                {
                    this.m_objSerchInfo.AgeMax = string.Empty;
                }

                //性別
                if (!this.rdo_GenderUnknown.IsChecked.Value)
                {
                    var strGender = Properties.Resources.STR_03_013;
                    if (this.rdo_GenderWoman.IsChecked.Value)
                    {
                        strGender = Properties.Resources.STR_03_014;
                    }
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                   where item.sex.Contains(strGender)
                                   select item).ToArray());
                    // The resource string itself is saved, so NarrowingDown_AddReg repeats the
                    // same Contains test against sex.
                    this.m_objSerchInfo.Gender = strGender;
                }
                else
                {
                    this.m_objSerchInfo.Gender = string.Empty;
                }

                // 備考
                string remark = this.txt_Remarks.Text.Trim();
                if (!string.IsNullOrEmpty(remark))
                {
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                   where ((item.remarks != null) && (item.remarks.Contains(remark)))
                                   select item).ToArray());
                    this.m_objSerchInfo.Remarks = remark;
                }
                else
                {
                    this.m_objSerchInfo.Remarks = string.Empty;
                }
                
                //カテゴリ絞込追加 ST 20200226
                //カテゴリ
                SortedList<int, string> listCategoryName = CommonUtil.CategoryList;
                int index = ComboCategory.SelectedIndex;
                if (index != 0)
                {
                    foreach (var category in listCategoryName)
                    {
                        if (category.Key == index)
                        {
                            // As in the real-time filter, the combo position is matched against
                            // CategoryList keys, and the name found is reused in strAgeMax.
                            strAgeMax = category.Value;
                            break;
                        }
                    }
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                   where item.category == strAgeMax
                                   select item).ToArray());
                    m_objSerchInfo.Category = strAgeMax;

                }
                else
                {
                    m_objSerchInfo.Category = "";
                }
                //追加 END 20200226

                // マッチング対象
                if (!this.rdo_MatchingUnknown.IsChecked.Value)
                {
                    if (this.rdo_MatchingOn.IsChecked.Value)
                    {
                        lstDisplay = (from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                      where item.onSelected == true
                                      select item).ToArray();
                        // Here the matching filter uses the item's onSelected and offSelected
                        // flags rather than a text value, and "on" or "off" is saved for the
                        // replay.
                        this.m_objSerchInfo.Matching = "on";
                    }
                    else
                    {
                        lstDisplay = (from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                      where item.offSelected == true
                                      select item).ToArray();
                        this.m_objSerchInfo.Matching = "off";
                    }
                }
                else
                {
                    this.m_objSerchInfo.Matching = string.Empty;
                }
             }
            catch (Exception ex)
            {
                // If a step throws, the criteria saved after that point keep their values from the
                // previous call, so a later NarrowingDown_AddReg may combine old and new criteria.
                ExceptionAfterProc.AfterProc(ex);
            }

            return lstDisplay;
        }

        public IEnumerable<Lorvolin.FaceMatching.PersonData> NarrowingDown_AddReg()
        {
            // Reapplies the criteria saved by the last NarrowingDown_RegPerson, plus any category
            // saved by NarrowingDown_RTPerson, to the current registered list without reading the
            // controls. An empty or null saved value skips its step.
            IEnumerable<Lorvolin.FaceMatching.PersonData> lstDisplay = this.m_lstOrgRegPersonItems;

            try
            {
                //氏名
                string str = this.m_objSerchInfo.Name;
                if (!string.IsNullOrEmpty(str))
                {
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                   where (item.name.Contains(str))
                                   select item).ToArray());
                }

                //年齢（下限）
                str = this.m_objSerchInfo.AgeMin;
                if (!string.IsNullOrEmpty(str))
                {
                    int ageMin = 0;
                    // Saved bounds are already numbers, so the fallback to 100 applies only if
                    // m_objSerchInfo holds non-numeric text.
                    if (!int.TryParse(str, out ageMin))
                    {
                        ageMin = 100;
                    }

                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                   where ((!string.IsNullOrEmpty(item.age))
                                      && (int.Parse(item.age) >= ageMin))
                                   select item).ToArray());
                }

                //年齢（上限）
                str = this.m_objSerchInfo.AgeMax;
                if (!string.IsNullOrEmpty(str))
                {
                    int ageMax = 0;
                    if (!int.TryParse(str, out ageMax))
                    {
                        ageMax = 100;
                    }

                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                   where ((!string.IsNullOrEmpty(item.age))
                                      && (int.Parse(item.age) <= ageMax))
                                   select item).ToArray());
                }

                //性別
                str = this.m_objSerchInfo.Gender;
                if (!string.IsNullOrEmpty(str))
                {
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                   where item.sex.Contains(str)
                                   select item).ToArray());
                }

                // 備考
                str = this.m_objSerchInfo.Remarks;
                if (!string.IsNullOrEmpty(str))
                {
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                   where ((item.remarks != null) && (item.remarks.Contains(str)))
                                   select item).ToArray());
                }

                //カテゴリ                
                str = this.m_objSerchInfo.Category;
                if (!string.IsNullOrEmpty(str))
                {
                    lstDisplay = ((from item in lstDisplay.Cast<Lorvolin.FaceMatching.PersonData>()
                                   where item.category == str
                                   select item).ToArray());
                }
                
                // マッチング対象
                str = this.m_objSerchInfo.Matching;
                if (!string.IsNullOrEmpty(str))
                {
                    // Any saved value other than "on" selects the offSelected branch.
                    if (str == "on")
                    {
                        lstDisplay = (from item in lstDisplay.Cast<PersonData>()
                                      where item.onSelected == true
                                      select item).ToArray();
                    }
                    else
                    {
                        lstDisplay = (from item in lstDisplay.Cast<PersonData>()
                                      where item.offSelected == true
                                      select item).ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are handled as in the other filters: the result of the last completed
                // step is returned.
                ExceptionAfterProc.AfterProc(ex);
            }

            return lstDisplay;
        }

        /// <summary>
        /// リアルタイム照合結果
        /// 日付時刻表記を変更する
        /// </summary>
        public void SetListDateTimeFormat_RTPerson()
        {
            try
            {
                // A null list is left alone. Otherwise each item's registTime is rewritten in
                // place from registDateTime, using the inherited GetFormatedDate with argument 0.
                IEnumerable<Lorvolin.FaceMatching.RefferPersonData> enumRTPerson = this.m_lstOrgRTPersonItems;
                if (enumRTPerson == null)
                {
                    return;
                }

                foreach (var item in enumRTPerson)
                {
                    item.registTime = this.GetFormatedDate(item.registDateTime, 0);
                }

                // The list is replaced by an array of the same items, so later filters enumerate a
                // fixed array.
                this.m_lstOrgRTPersonItems = enumRTPerson.ToArray();
            }
            catch (Exception ex)
            {
                // Unlike the filters, failures here are wrapped in FaceMatchingException and
                // thrown to the caller.
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// 登録人物一覧
        /// 日付時刻表記を変更する
        /// </summary>
        public void SetListDateTimeFormat_RegPerson()
        {
            try
            {
                IEnumerable<PersonData> enumRegPerson = this.m_lstOrgRegPersonItems;
                if (enumRegPerson == null)
                {
                    return;
                }

                foreach (var item in enumRegPerson)
                {
                    item.registTime = this.GetFormatedDate(item.registDateTime, 0);
                }

                // As in the real-time version, registTime is rewritten per item and the list is
                // stored back as an array.
                this.m_lstOrgRegPersonItems = enumRegPerson.ToArray();
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
    
        /// <summary>
        /// 絞込条件取得
        /// </summary>
        /// <returns></returns>
        public RegisteredImgCond GetNarrowDownCond()
        {
            // Builds the query conditions directly from the controls, not from m_objSerchInfo.
            // Fields for disabled criteria keep whatever the RegisteredImgCond constructor gives
            // them.
            RegisteredImgCond objCond = new RegisteredImgCond();
            
            //氏名
            string name = this.txt_Name.Text.Trim();
            if (!string.IsNullOrEmpty(name))
            {
                // The single name box fills both last_name and first_name with the same text.
                objCond.last_name = name;
                objCond.first_name = name;
            }
            //年齢（下限）
            string strAgeMin = cmb_AgeMin.Text;
            if (strAgeMin != "-")
            {
                int ageMin = 0;
                if (int.TryParse(strAgeMin, out ageMin))
                {
                    objCond.age_min = ageMin;
                }
                else
                {
                    // A non-integer lower bound such as "100 +" becomes age_min 100, matching the
                    // filters.
                    objCond.age_min = 100;
                }
            }
            //年齢（上限）
            string strAgeMax = cmb_AgeMax.Text;
            if (strAgeMax != "-")
            {
                int ageMax = 0;
                // Unlike the filters, a non-integer upper bound, including "100 +", leaves age_max
                // unset rather than setting it to 100.
                if (int.TryParse(strAgeMax, out ageMax))
                {
                    objCond.age_max = ageMax;
                }
            }
            //性別
            if (this.rdo_GenderMan.IsChecked == true)
            {
                // Man maps to 0 and woman to 1; with neither checked, sex is not set.
                objCond.sex = 0;
            }
            else if (this.rdo_GenderWoman.IsChecked == true)
            {
                objCond.sex = 1;
            }
            //備考
            string remark = txt_Remarks.Text.Trim();
            if (!string.IsNullOrEmpty(remark))
            {
                objCond.remarks = remark;
            }
            // MD-276S カテゴリ厳密化 ST
            //マッチング対象
            if (this.rdo_MatchingOn.IsChecked == true)
            {
                // Matching on maps to 0 and off to 1, the same "0" that NarrowingDown_RTPerson
                // treats as on.
                objCond.matching_status = 0;
            }
            else if (this.rdo_MatchingOff.IsChecked == true)
            {
                objCond.matching_status = 1;
            }
            // MD-276S カテゴリ厳密化 END
            // カテゴリ絞込追加 
            if (ComboCategory.SelectedIndex > 0)
            {
                // The category is sent as the combo position itself, not the name, so position 2
                // sends category 2.
                objCond.category = ComboCategory.SelectedIndex;
            }

            // 追加 ST 20200305
            if (ComboArea.SelectedIndex > 0)
            {
                List<Entity> fmAreaList = CommonUtil.GetAsmSDK().GetEntity(EntityType.Area);
                // Area position 0 is "-", so position n maps to entry n - 1 of a freshly fetched
                // area list; for example, SelectedIndex 3 sends the LogicalId of fmAreaList[2].
                // The bounds check skips the area if the list has fewer entries than the position
                // implies. The mapping is correct only while GetEntity returns areas in the order
                // used to fill ComboItems2.
                if (fmAreaList.Count > 0 && (ComboArea.SelectedIndex - 1 < fmAreaList.Count))
                {
                    objCond.area = fmAreaList[ComboArea.SelectedIndex - 1].LogicalId;
                }
            }
            // 追加 END 20200305

            return objCond;
        }

        // ADD ST 20200624
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire each time the control enters the visual tree, so both combos return
            // to "-" whenever it is shown again.
            ComboCategory.SelectedIndex = 0;
            ComboArea.SelectedIndex = 0;

        }
        // ADD END 20200624

    }
}
