/*
 * SearchCondition bundles every input of one face search: the unit, camera and GUID lists, date
 * range, gender, age bounds, two images with their URIs, a face rectangle per image, a mask flag
 * and an area. Most values are plain strings, so any parsing or range checking is left to the code
 * that reads them. A copy made through the second constructor is shallow: it shares the same lists
 * and images as its source. SearchCondDatetimeSave separately keeps the checkbox and date/time
 * picker values of a period selection.
 */
#pragma warning disable CS0105

using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections;
using System.Windows.Media.Imaging;

namespace Lorvolin.FaceMatching.Pages
{
    public class SearchCondition
    {
        public FMUnit FMUnit { get; set; }
        public ArrayList cameraList { get; set; }
        public ArrayList guidList { get; set; }
        /// <summary>
        /// Dates and ages stay as unparsed strings, so an empty string or an ageMin greater than
        /// ageMax is accepted here as it stands.
        /// </summary>
        public String startDate { get; set; }
        public String endDate { get; set; }
        public String gender { get; set; }
        public String ageMin { get; set; }
        public String ageMax { get; set; }
        public BitmapImage image1 { get; set; }
        public BitmapImage image2 { get; set; }

        // 開発ツール用に画像保持
        public String image1Uri { get; set; }
        public String image2Uri { get; set; }

        /// <summary>
        /// Sim is not a parameter of the main constructor, so it stays null until it is assigned,
        /// while the copy constructor does carry it over.
        /// </summary>
        public String Sim { get; set; }
        // 追加：2015/07/08 同一人物判定補正 マルチスレッド対応＠
        public String face1_x { get; set; }
        /// <summary>
        /// Each image has its own face rectangle, x, y, w and h, all held as strings.
        /// </summary>
        public String face1_y { get; set; }
        public String face1_w { get; set; }
        public String face1_h { get; set; }
        public String face2_x { get; set; }
        public String face2_y { get; set; }
        public String face2_w { get; set; }
        // 追加：2015/07/08 同一人物判定補正 マルチスレッド対応＠
        public String face2_h { get; set; }

        public String maskface { get; set; }

        // ＃６２２＞＞＞　顔検索エリア条件追加対応
        public String area { get; set; }

        ///<summary>
        ///コンストラクタ
        ///</summary>
        public SearchCondition(FMUnit fmunit, ArrayList cameraList, ArrayList guidList, String startDate, String endDate,
                                String gender, String ageMin, String ageMax, BitmapImage image1, BitmapImage image2, String image1Uri, String image2Uri, 
                                String face1_x, String face1_y, String face1_w, String face1_h,
                                // 2015/07/08 同一人物判定補正 マルチスレッド対応＞＞＞
                                String face2_x, String face2_y, String face2_w, String face2_h, String maskface,
                                // ＃６２２＞＞＞　顔検索エリア条件追加対応
                                String area
                                // 2015/07/08 同一人物判定補正 マルチスレッド対応＞＞＞
                               )
        {
            // Every argument is assigned as given, with no null checks, so null lists or images
            // pass straight through.
            this.FMUnit = fmunit;

            this.cameraList = cameraList;
            this.guidList = guidList;
            this.startDate = startDate;
            this.endDate = endDate;
            this.gender = gender;
            this.ageMin = ageMin;
            this.ageMax = ageMax;
            this.image1 = image1;
            this.image2 = image2;

            this.image1Uri = image1Uri;
            this.image2Uri = image2Uri;

            // 追加：2015/07/08 同一人物判定補正 マルチスレッド対応＠
            this.face1_x = face1_x;
            this.face1_y = face1_y;
            this.face1_w = face1_w;
            this.face1_h = face1_h;
            this.face2_x = face2_x;
            this.face2_y = face2_y;
            this.face2_w = face2_w;
            this.face2_h = face2_h;
            // 追加：2015/07/08 同一人物判定補正 マルチスレッド対応＠

            this.maskface = maskface;

            // ＃６２２＞＞＞　顔検索エリア条件追加対応
            this.area = area;
        }

        ///<summary>
        ///コンストラクタ
        ///</summary>
        public SearchCondition(SearchCondition src)
        {
            this.FMUnit = src.FMUnit;

            // Only references are copied, so adding to the copy's cameraList or guidList also
            // changes the source's lists.
            this.cameraList = src.cameraList;
            this.guidList = src.guidList;
            this.startDate = src.startDate;
            this.endDate = src.endDate;
            this.gender = src.gender;
            this.ageMin = src.ageMin;
            this.ageMax = src.ageMax;
            this.image1 = src.image1;
            this.image2 = src.image2;

            this.image1Uri = src.image1Uri;
            this.image2Uri = src.image2Uri;

            // Copied here even though the main constructor never sets it, so a copy keeps a value
            // assigned after construction.
            this.Sim = src.Sim;

            // 追加：2015/07/08 同一人物判定補正 マルチスレッド対応＞＞＞ 
            this.face1_x = src.face1_x;
            this.face1_y = src.face1_y;
            this.face1_w = src.face1_w;
            this.face1_h = src.face1_h;
            this.face2_x = src.face2_x;
            this.face2_y = src.face2_y;
            this.face2_w = src.face2_w;
            this.face2_h = src.face2_h;
            // 追加：2015/07/08 同一人物判定補正 マルチスレッド対応＜＜＜

            this.maskface = src.maskface;

            // ＃６２２＞＞＞　顔検索エリア条件追加対応
            this.area = src.area;
        }
    }

    /// <summary>
    /// Keeps the raw UI state of a period selection so that it can be restored later, separately
    /// from the string dates in SearchCondition.
    /// </summary>
    public class SearchCondDatetimeSave
    {
        // 期間指定
        public bool? startChecked { get; set; }
        /// <summary>
        /// Nullable, so null is a state of its own, distinct from false, matching a three-state
        /// checkbox.
        /// </summary>
        public bool? endChecked { get; set; }
        /// <summary>
        /// Date and time are kept as two separate DateTime values for each end of the period, and
        /// this class never combines them.
        /// </summary>
        public DateTime startDatePic { get; set; }
        public DateTime startTimePic { get; set; }
        public DateTime endDatePic { get; set; }
        public DateTime endTimePic { get; set; }
    }
}
