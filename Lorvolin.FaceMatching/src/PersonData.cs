/*
 * Holds one registered person's display and matching data as settable properties. Setting the text
 * age also fills the numeric iage. The partial constructor derives matchingStatus from onSelected
 * and turns a category number into its name through CommonUtil.CategoryList. The copy constructor
 * copies field by field, so reference-typed values such as the face image and the area list end up
 * shared by both objects.
 */
using System;
using System.Collections.Generic;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching
{
    /// <summary>
    /// 人物情報
    /// </summary>
    public sealed class PersonData
    {
        /// <summary>顔認証問合番号</summary>
        public string rt_alarm_matching_info_id { get; set; }

        /// <summary>顔画像</summary>
        public System.Windows.Media.Imaging.BitmapImage faceImage { get; set; }

        /// <summary>顔画像のURI</summary>
        public string faceImageUri { get; set; }

        /// <summary>登録日時</summary>
        public string registTime { get; set; }

        /// <summary>登録日時</summary>
        public DateTime registDateTime { get; set; }

        /// <summary>名前</summary>
        public string name { get; set; }

        /// <summary>年齢</summary>
        private string m_age;

        public string age
        {
            get
            {
                return m_age;
            }
            set
            {
                m_age = value;

                // int.TryParse leaves 0 when parsing fails, so null, "", "35歳" or an out-of-range
                // "99999999999" all give iage 0, while "35" gives 35.
                int age = 0;
                int.TryParse(m_age, out age);
                iage = age;
            }
        }

        /// <summary>
        /// Numeric twin of age, kept in step only by the age setter; assigning iage directly leaves
        /// age unchanged.
        /// </summary>
        public int iage { get; set; }

        /// <summary>性別</summary>
        public string sex { get; set; }

        /// <summary>備考</summary>
        public string remarks { get; set; }

        /// <summary>登録状態</summary>
        public string registration_status {get;set;}

        /// <summary>ON設定</summary>
        public bool onSelected { get; set; }

        /// <summary>OFF設定</summary>
        public bool offSelected { get; set; }

        /// <summary>マッチング状態("0":有効/"1":無効)</summary>
        public string matchingStatus { get; set; }

        /// <summary>選択状態</summary>
        public bool isSelected { get; set; }

        /// <summary>感度設定値</summary>
        public string sensitivity { get; set; }

        /// <summary>人物カテゴリ</summary>
        public string category { get; set; }

        /// <summary>エリア</summary>
        public string area { get; set; }

        /// <summary>エリアToolTip設定値</summary>
        public string areaToolTip { get; set; }

        /// <summary>エリア別ON/OFF設定</summary>
        public List<int> areagroup { get; set; }

        /// <summary>照合表示ステータス</summary>
        public string display_status { get; set; }

        /// <summary>有効期限</summary>
        public string expireDate { get; set; }

        /// <summary> 削除区分（一覧削除に使用） </summary>
        public string deleteType { get; set; }

        /// <summary> 有効期間 </summary>
        public string validityPeriod { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PersonData()
        {

        }

        /// <summary>
        /// コンストラクタ（一部）
        /// </summary>
        /// <param name="rt_alarm_matching_info_id"></param>
        /// <param name="faceImage"></param>
        /// <param name="faceImageUri"></param>
        /// <param name="registTime"></param>
        /// <param name="name"></param>
        /// <param name="category_num"></param>
        public PersonData(string rt_alarm_matching_info_id, System.Windows.Media.Imaging.BitmapImage faceImage,string faceImageUri,
                            string registTime, DateTime registDateTime, string name, string category_num,string display_status,
                            bool onSelected, bool offSelected, string sensitivity)
        {
            // Only the given fields are set here; age, sex, remarks, area and the other properties
            // keep their defaults (null, false or 0).
            this.rt_alarm_matching_info_id = rt_alarm_matching_info_id;
            this.faceImage = faceImage;
            this.faceImageUri = faceImageUri;
            this.registTime = registTime;
            this.registDateTime = registDateTime;
            this.name = name;
            this.onSelected = onSelected;
            this.offSelected = offSelected;
            // Only onSelected decides the status: true gives "0" and false gives "1", whatever
            // offSelected holds.
            this.matchingStatus = (onSelected == true) ? "0" : "1";
            this.sensitivity = sensitivity;

            int cat_num;
            // A failed parse leaves cat_num at 0, so an empty or non-numeric category_num is
            // looked up as key 0.
            int.TryParse(category_num, out cat_num);

            // Starting from "" means category stays empty, never null, when no entry's Key
            // matches; because of the break, the first matching entry in enumeration order wins.
            this.category = "";
            foreach(var item in CommonUtil.CategoryList)
            {
                if(item.Key == cat_num)
                {
                    category = item.Value;
                    break;
                }
            }

            this.display_status = display_status;

        }

        /// <summary>
        /// コンストラクタ（コピー用）
        /// </summary>
        /// <param name="prevPersonData"></param>
        public PersonData(PersonData prevPersonData)
        {
            this.rt_alarm_matching_info_id = prevPersonData.rt_alarm_matching_info_id;
            this.faceImage = prevPersonData.faceImage;
            this.faceImageUri = prevPersonData.faceImageUri;
            this.registTime = prevPersonData.registTime;
            this.registDateTime = prevPersonData.registDateTime;
            this.name = prevPersonData.name;
            // Going through the age setter recomputes iage from the copied text instead of copying
            // prevPersonData.iage, so both agree unless the source's iage was assigned directly.
            this.age = prevPersonData.age;
            this.sex = prevPersonData.sex;
            this.remarks = prevPersonData.remarks;
            this.registration_status = prevPersonData.registration_status;
            this.onSelected = prevPersonData.onSelected;
            this.offSelected = prevPersonData.offSelected;
            this.matchingStatus = prevPersonData.matchingStatus;
            this.sensitivity = prevPersonData.sensitivity;
            this.isSelected = prevPersonData.isSelected;
            this.category = prevPersonData.category;
            this.area = prevPersonData.area;
            this.areaToolTip = prevPersonData.areaToolTip;
            // The List is assigned, not duplicated, so the copy and prevPersonData share one list
            // and a change made through either shows in both; faceImage is shared the same way.
            this.areagroup = prevPersonData.areagroup;
            this.display_status = prevPersonData.display_status;
            this.validityPeriod = prevPersonData.validityPeriod;
        }
    }
}
