/*
 * Carries one search hit as mostly raw strings, plus a parsed shot time and decoded images, so one
 * object can feed both list display and sorting. The three computed keys read only d_shot_date and
 * s_guid; s_shot_date is never consulted by them, so whoever fills the object has to set
 * d_shot_date for sorting and the summer-time flag to be right.
 */
using System;
using System.Windows.Media.Imaging;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 顔検索・アラーム検索の結果1件 (タイムライン／類似度表示のサムネイル情報)
    /// One face-search or alarm-search hit, as the pages parse it for the timeline and similarity panels.
    /// </summary>
    public class ThumbnailObjectClass
    {
        public string s_data_count { get; set; }
        public string s_guid { get; set; }
        public string s_shot_date { get; set; }
        /// <summary>
        /// Defaults to DateTime.MinValue until set, which sorts first as 00010101000000.
        /// </summary>
        public DateTime d_shot_date { get; set; }
        public string s_age { get; set; }
        public string s_sex { get; set; }
        public string s_ethnicity { get; set; }
        public string s_degree_of_similarity { get; set; }
        public string s_img_id { get; set; }
        public string s_fm_node_addr { get; set; }
        public int i_search_kind { get; set; }
        public string s_thumbnail_img_binary { get; set; }
        public string s_drop_img_binary { get; set; }
        public string s_user_id { get; set; }
        public string PageNum { get; set; }
        public string Category { get; set; }
        public string notification_status { get; set; }
        public string detect_status { get; set; }
        public string right_x { get; set; }
        public string right_y { get; set; }
        public string left_x { get; set; }
        public string left_y { get; set; }
        public string upper_lip_x { get; set; }
        public string upper_lip_y { get; set; }
        public string face_x { get; set; }
        public string face_y { get; set; }
        public string face_w { get; set; }
        public string face_h { get; set; }
        public BitmapImage ThumbnailImage { get; set; }
        public BitmapImage DropImage { get; set; }

        /// <summary>
        /// 撮影日時のソートキー (yyyyMMddHHmmss)
        /// </summary>
        public string keyYMDHMS
        {
            // Fixed-width digits with a 24-hour hour make ordinal string order match chronological
            // order, so plain string comparison sorts hits by shot time.
            get { return d_shot_date.ToString("yyyyMMddHHmmss"); }
        }

        /// <summary>
        /// カメラGUID
        /// </summary>
        public string keyGUID
        {
            get { return s_guid; }
        }

        /// <summary>
        /// 撮影日時が夏時間か
        /// </summary>
        public bool summertime
        {
            // Judged by the local time zone's rules; for a value whose Kind is Utc,
            // IsDaylightSavingTime returns false.
            get { return d_shot_date.IsDaylightSavingTime(); }
        }
    }
}
