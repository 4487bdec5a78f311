/*
 * Holds one real-time alarm row: the match timestamp, score and person details, plus the matched
 * face and registered face images that are fetched from their URIs through JsonUtil when the
 * caller passes none. The images and three visibility flags are dependency properties so bindings
 * see later changes, while the other members are plain properties. If JsonUtil raises
 * ImageLoadError, a one-shot DispatcherTimer per image calls ConvUriToImage again, up to ten times
 * per image. CheckAndDispFaceFrame scales the stored face rectangle from source-image pixels to
 * the square list thumbnail, and it needs RtAlarmListImageSize and the source size to be set
 * first. The nested Compare class treats rows with the same matched-face URI as equal.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Utilitys;
using System.Diagnostics;
using System.Windows.Threading;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// Derives from DependencyObject so the image and visibility members can be backed by
    /// dependency properties, which raise change notifications for bindings, and it must therefore
    /// be used on the thread that created it.
    /// </summary>
    public class RTAlarmDataList : DependencyObject
    {
        /// <summary>
        /// One-shot retry timers, null when no retry is pending; each tick handler stops its timer
        /// and clears the field, so the next load error builds a new one.
        /// </summary>
        private DispatcherTimer m_tmrRegisteredFace = null;
        private DispatcherTimer m_tmrMatchingFace = null;

        #region Variable Declaration

        /// <summary>
        /// Retry counters for the matching (_M) and registered (_R) image; each is reset to 0 in
        /// the constructor before the first load and raised once per timer tick.
        /// </summary>
        private int _retryCount_M = 0;
        private int _retryCount_R = 0;

        /// <summary>
        /// Sort-key strings that match the names of the properties below.
        /// </summary>
        public const string SortNameTimestamp = "timestamp";
        public const string SortNameSimilarity = "similarity";
        public const string SortNameName = "name";
        public const string SortNameRemarks = "remarks";
        public const string SortNameUserId = "userId";
        public const string SortNamePlace = "place";

        /// <summary>
        /// Sort direction codes, kept as strings: "1" ascending, "2" descending.
        /// </summary>
        public const string SortTypeAsc = "1";
        public const string SortTypeDesc = "2";
        #endregion

        /// <summary>
        /// 一致顔GUID
        /// </summary>
        public string guid { get; set; }

        /// <summary>
        /// ページ番号
        /// </summary>
        public string pageNo { get; set; }

        /// <summary>
        /// 一致タイムスタンプ
        /// </summary>
        public string timestamp { get; set; }
        /// <summary>
        /// 一致タイムスタンプ
        /// </summary>
        public DateTime timestampDatetime { get; set; }

        /// <summary>
        /// 一致スコア
        /// </summary>
        public string similarity { get; set; }

        /// <summary>
        /// 一致顔画像URL
        /// </summary>
        public string matchingFaceUri { get; set; }

        /// <summary>
        /// 登録者画像URL
        /// </summary>
        public string registeredFaceUri { get; set; }

        /// <summary>
        /// Registered with no default value, so matchingFace is null until the constructor or a
        /// retry tick assigns an image.
        /// </summary>
        private static readonly DependencyProperty matchingFaceProperty =
         DependencyProperty.Register(
         "matchingFace",
         typeof(BitmapImage),
         typeof(RTAlarmDataList),
         new PropertyMetadata());

        /// <summary>
        /// 一致顔画像
        /// </summary>
        public BitmapImage matchingFace
        {
            get { return (BitmapImage)GetValue(matchingFaceProperty); }
            set { SetValue(matchingFaceProperty, value); }
        }

        private static readonly DependencyProperty registeredFaceProperty =
         DependencyProperty.Register(
         "registeredFace",
         typeof(BitmapImage),
         typeof(RTAlarmDataList),
         new PropertyMetadata());

        /// <summary>
        /// 登録者画像
        /// </summary>
        public BitmapImage registeredFace
        {
            get { return (BitmapImage)GetValue(registeredFaceProperty); }
            set { SetValue(registeredFaceProperty, value); }
        }

        /// <summary>
        /// 名前
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 年齢
        /// </summary>
        public string age { get; set; }

        /// <summary>
        /// 性別
        /// </summary>
        public string gender { get; set; }

        /// <summary>
        /// 人種
        /// </summary>
        public string ethnicity { get; set; }

        /// <summary>
        /// Remarks
        /// </summary>
        public string remarks { get; set; }

        /// <summary>
        /// User ID
        /// </summary>
        public string userId { get; set; }

        /// <summary>
        /// First Name
        /// </summary>
        public string firstName { get; set; }

        /// <summary>
        /// Last Name
        /// </summary>
        public string lastName { get; set; }
        public string orgAge { get; set; }
        /// <summary>
        /// 性別コード
        /// </summary>
        public string genderCode { get; set; }
        /// <summary>
        /// 人種コード
        /// </summary>
        public string ethnicityCode { get; set; }

        /// <summary>
        /// Defaults to Hidden, so the magnifier is not shown until a caller sets it.
        /// </summary>
        private static readonly DependencyProperty LupeVisibilityProperty =
            DependencyProperty.Register(
            "LupeVisibility",
            typeof(Visibility),
            typeof(RTAlarmDataList),
            new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// ルーペ表示
        /// </summary>
        public Visibility LupeVisibility
        {
            get { return (Visibility)GetValue(LupeVisibilityProperty); }
            set { SetValue(LupeVisibilityProperty, value); }
        }

        /// <summary>
        /// 右目座標X
        /// </summary>
        public string right_x { get; set; }

        /// <summary>
        /// 右目座標Y
        /// </summary>
        public string right_y { get; set; }

        /// <summary>
        /// 左目座標X
        /// </summary>
        public string left_x { get; set; }

        /// <summary>
        /// 左目座標Y
        /// </summary>
        public string left_y { get; set; }

        /// <summary>
        /// 鼻下座標X
        /// </summary>
        public string upper_lip_x { get; set; }

        /// <summary>
        /// 鼻下座標Y
        /// </summary>
        public string upper_lip_y { get; set; }

        /// <summary>
        /// カテゴリ
        /// </summary>
        public string category { get; set; }
        /// <summary>
        /// カテゴリ名
        /// </summary>
        public string categoryText { get; set; }
        /// <summary>
        /// カテゴリカラー
        /// </summary>
        public System.Windows.Media.Brush CategoryColor { get; set; }
        /// <summary>
        /// 社員区分
        /// </summary>
        public string place { get; set; }

        public string area { get; set; }
        /// <summary>
        /// 顔切り出し成功（1:成功、2:失敗、3:顔盗用有り）
        /// </summary>
        public string detect_status { get; set; }

        /// <summary>
        /// Snap鏡保持　一致顔座標X
        /// </summary>
        public string matching_face_x { get;  set; }

        /// <summary>
        /// Snap鏡保持　一致顔座標Y
        /// </summary>
        public string matching_face_y { get;  set; }

        /// <summary>
        /// Snap鏡保持　一致顔座標W
        /// </summary>
        public string matching_face_w { get;  set; }

        /// <summary>
        /// Snap鏡保持　一致顔座標H
        /// </summary>
        public string matching_face_h { get;  set; }

        /// <summary>
        /// １次元データ画像を読み込んだ際サイズW 
        /// </summary>
        public int matching_face_org_size_w { get; set; }

        /// <summary>
        /// １次元データ画像を読み込んだ際サイズH
        /// </summary>
        public int matching_face_org_size_h { get; set; }

        /// <summary>
        /// 表示画像に対する一致顔座標X
        /// </summary>
        public int m_face_x { get; set; }

        /// <summary>
        /// 表示画像に対する一致顔座標Y
        /// </summary>
        public int m_face_y { get; set; }

        /// <summary>
        /// 表示画像に対する一致顔座標W
        /// </summary>
        public int m_face_w { get; set; }
        /// <summary>
        /// 表示画像に対する一致顔座標H
        /// </summary>
        public int m_face_h { get; set; }


        /// <summary>
        /// Snap画像保持　ＩＤ
        /// </summary>
        public string img_matching_id { get; set; }

        /// <summary>
        /// Snap画像保持　サーバID
        /// </summary>
        public string server_id { get; set; }


        /// <summary>
        /// Defaults to Hidden; SetDeletedAlarmVisibility maps a "0"/"1" code onto it.
        /// </summary>
        private static readonly DependencyProperty DeletedAlarmVisibilityProperty =
         DependencyProperty.Register(
         "DeletedAlarmVisibility",
         typeof(Visibility),
         typeof(RTAlarmDataList),
         new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// 削除アラーム有無
        /// </summary>
        public Visibility DeletedAlarmVisibility
        {
            get { return (Visibility)GetValue(DeletedAlarmVisibilityProperty); }
            set { SetValue(DeletedAlarmVisibilityProperty, value); }
        }

        /// <summary>
        /// 削除アラーム表示設定
        /// </summary>
        /// <param name="value">表示設定値(0:非表示、1:表示)</param>
        public void SetDeletedAlarmVisibility(string value)
        {
            try
            {
                // Only the exact string "1" gives Visible; "0", "2", an empty string or any other
                // text gives Hidden.
                this.DeletedAlarmVisibility = (value.Equals("1") ? Visibility.Visible : Visibility.Hidden);
            }
            catch (Exception ex)
            {
                // A null value throws on Equals and lands here, so the property keeps its previous
                // value.
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 画像サイズ
        /// </summary>
        public double RtAlarmListImageSize { get; set; }


        /// <summary>
        /// Hidden by default; only CheckAndDispFaceFrame changes it, and it sets Visible only after
        /// a usable, scaled rectangle has been worked out.
        /// </summary>
        private static readonly DependencyProperty FaceRectVisibilityProperty =
            DependencyProperty.Register(
            "FaceRectVisibility",
            typeof(Visibility)
            , typeof(RTAlarmDataList)
            , new PropertyMetadata(Visibility.Hidden));
        /// <summary>
        /// 顔枠表示有無
        /// </summary>
        public Visibility FaceRectVisibility
        {
            get { return (Visibility)GetValue(FaceRectVisibilityProperty); }
            set { SetValue(FaceRectVisibilityProperty, value); }
        }

        /// <summary>
        /// Copies the raw fields, takes or loads both images, freezes them, then resolves the
        /// category code; face coordinates are stored as the strings received, and the source size
        /// starts at 0 until an image is loaded.
        /// </summary>
        public RTAlarmDataList(
            string guid, string pageNo,
            string timestamp, DateTime timestampDateTime
            , string similarity
            , string matchingFaceUri, string registeredFaceUri
            , BitmapImage matchingFace, BitmapImage registeredFace
            , string name, string age, string gender, string ethnicity
            , string remarks, string userId, string firstName, string lastName, string orgAge, string genderCode, string ethnicityCode, string place
            , string category,  string area, string detect_status
            ,string face_x,string face_y,string face_w,string face_h)
        {
            this.guid = guid;
            this.pageNo = pageNo;
            this.timestamp = timestamp;
            this.timestampDatetime = timestampDateTime;
            this.similarity = similarity;
            this.matchingFaceUri = matchingFaceUri;
            this.registeredFaceUri = registeredFaceUri;

            this.detect_status = detect_status;
            // 保持していた一致顔座標
            this.matching_face_x = face_x;
            this.matching_face_y = face_y;
            this.matching_face_w = face_w;
            this.matching_face_h = face_h;
            // Zero source size makes CheckAndDispFaceFrame hide the frame until a load reports
            // real dimensions.
            this.matching_face_org_size_w = 0;
            this.matching_face_org_size_h = 0;

            int nValue;

            // A non-null image argument takes precedence over the URI; with an empty URI and a
            // null image, matchingFace stays null.
            if (!string.IsNullOrEmpty(matchingFaceUri) && matchingFace == null)
            {
                this._retryCount_M = 0;//リトライカウント初期化
                var jsonUtil = new JsonUtil();
                jsonUtil.ImageLoadError += MatchingFace_ImageLoadError;
                int org_w = 0;
                int org_h = 0;
                // The out values give the source image's pixel size, which CheckAndDispFaceFrame
                // needs to scale the stored face coordinates.
                this.matchingFace = jsonUtil.ConvUriToImage(matchingFaceUri, out org_w, out org_h);

                this.matching_face_org_size_w = org_w;
                this.matching_face_org_size_h = org_h;

                // At this point RtAlarmListImageSize has not been set by any caller, so it is
                // still 0 and this call leaves the frame Hidden; the frame can appear only after
                // the size is set and CheckAndDispFaceFrame runs again.
                this.CheckAndDispFaceFrame();

                jsonUtil.ImageLoadError -= MatchingFace_ImageLoadError;
            }
            else if (matchingFace != null)
            {
                this.matchingFace = matchingFace;
            }

            // Freezing makes the bitmap read-only and usable from other threads; CanFreeze is
            // checked first because Freeze throws when the image cannot be frozen.
            if (this.matchingFace != null && this.matchingFace.CanFreeze)
                this.matchingFace.Freeze();

            // Same rule as the matching image: a passed-in bitmap wins, and the URI is used only
            // when no bitmap is given.
            if (!string.IsNullOrEmpty(registeredFaceUri) && registeredFace == null)
            {
                this._retryCount_R = 0;//リトライカウント初期化

                var jsonUtil = new JsonUtil();
                jsonUtil.ImageLoadError += RegisteredFace_ImageLoadError;
                // Loads from the URI returned by GetSmallImageUri rather than the stored URI, and
                // uses the overload without out values, so no source size is kept for this image.
                this.registeredFace = jsonUtil.ConvUriToImage(jsonUtil.GetSmallImageUri(registeredFaceUri));
            }
            else if (registeredFace != null)
            {
                this.registeredFace = registeredFace;
            }
            if (this.registeredFace != null && this.registeredFace.CanFreeze)
                this.registeredFace.Freeze();

            this.name = name;
            this.age = age;
            this.gender = gender;
            this.ethnicity = ethnicity;
            this.remarks = remarks;
            this.userId = userId;
            this.firstName = firstName;
            this.lastName = lastName;
            this.orgAge = orgAge;
            this.genderCode = genderCode;
            this.ethnicityCode = ethnicityCode;
            this.place = place;
            // The category string is used only when it parses as an int that is a key of
            // CommonUtil.CategoryList; for example "03" parses to 3 and is stored back as "3" with
            // its text and color. Otherwise category, categoryText and CategoryColor stay null.
            if (int.TryParse(category, out nValue))
            {
                if (CommonUtil.CategoryList.ContainsKey(nValue))
                {
                    this.categoryText = CommonUtil.CategoryList[nValue];
                    this.category = nValue.ToString();
                    this.CategoryColor = CommonUtil.GetCategoryColor(nValue);
                }
            }
            this.area = area;
            this.detect_status = detect_status;
        }

        /// <summary>
        /// Schedules a retry instead of reloading at once; a second error before the tick restarts
        /// the same timer, so only one retry is pending at a time.
        /// </summary>
        private void RegisteredFace_ImageLoadError(object sender, EventArgs e)
        {
            if (m_tmrRegisteredFace == null)
            {
                // 50 ms delay before each registered-image retry.
                TimeSpan ts = new TimeSpan(0, 0, 0, 0, 50);
                m_tmrRegisteredFace = new System.Windows.Threading.DispatcherTimer();
                m_tmrRegisteredFace.Interval = ts;
                m_tmrRegisteredFace.Tick += new System.EventHandler(m_tmrRegisteredFace_Tick);
            }
            m_tmrRegisteredFace.Start();
            
        }
        /// <summary>
        /// Runs on the dispatcher of the thread that created the timer, the same thread that owns
        /// this DependencyObject, so setting registeredFace here is allowed.
        /// </summary>
        private void m_tmrRegisteredFace_Tick(object sender, EventArgs e)
        {
            m_tmrRegisteredFace.Stop();
            // Clearing the field lets the next ImageLoadError create a new timer for the next
            // attempt.
            m_tmrRegisteredFace = null;

            // Pre-increment means ticks 1 to 10 reload and tick 11 gives up, so there are at most
            // ten retries after the first load.
            if (++this._retryCount_R > 10)
            {
                Trace.WriteLine("##### UCRTAlarmParts: Retry out. (registered face) " + this.registeredFaceUri);
                return;
            }

            Trace.WriteLine("##### UCRTAlarmParts: Retry to get registered face. " + this.registeredFaceUri);
            var jsonUtil = new JsonUtil();
            jsonUtil.ImageLoadError += RegisteredFace_ImageLoadError;
            // A further failure raises ImageLoadError again, which is how the retry chain
            // continues until the counter passes 10.
            this.registeredFace = jsonUtil.ConvUriToImage(jsonUtil.GetSmallImageUri(this.registeredFaceUri));

        }

        /// <summary>
        /// Same retry scheme as the registered image, with its own timer and counter so the two
        /// images retry independently.
        /// </summary>
        private void MatchingFace_ImageLoadError(object sender, EventArgs e)
        {
            if (m_tmrMatchingFace == null)
            {
                // 80 ms delay before each matching-image retry.
                TimeSpan ts = new TimeSpan(0, 0, 0, 0, 80);
                m_tmrMatchingFace = new System.Windows.Threading.DispatcherTimer();
                m_tmrMatchingFace.Interval = ts;
                m_tmrMatchingFace.Tick += new System.EventHandler(m_tmrMatchingFace_Tick);
            }
            m_tmrMatchingFace.Start();
        }
        /// <summary>
        /// Besides reloading the image, this refreshes the source size and recomputes the face
        /// frame, because both depend on the newly loaded bitmap.
        /// </summary>
        private void m_tmrMatchingFace_Tick(object sender, EventArgs e)
        {
            m_tmrMatchingFace.Stop();
            m_tmrMatchingFace = null;

            // As with the registered image: at most ten retries, and the eleventh tick only logs
            // and stops.
            if (++this._retryCount_M > 10)
            {
                Trace.WriteLine("##### UCRTAlarmParts: Retry out. (matching face) " + this.matchingFaceUri);
                return;
            }

            Trace.WriteLine("##### UCRTAlarmParts: Retry to get matching face. " + this.matchingFaceUri);
            var jsonUtil = new JsonUtil();
            jsonUtil.ImageLoadError += MatchingFace_ImageLoadError;
            int org_w = 0;
            int org_h = 0;

            // Overwrites the previous source size, and a reload that reports 0 for either side
            // makes the frame hidden.
            this.matchingFace = jsonUtil.ConvUriToImage(matchingFaceUri,out org_w,out org_h);
            this.matching_face_org_size_w = org_w;
            this.matching_face_org_size_h = org_h;
            this.CheckAndDispFaceFrame();

            jsonUtil.ImageLoadError -= MatchingFace_ImageLoadError;
        }


        /// <summary>
        /// Converts the stored source-pixel face rectangle to thumbnail coordinates. For example,
        /// with size 100, a 400x200 source and face (200,40,320,100), the scales are 0.25 and 0.5,
        /// giving (50,20,80,50); since x+w=130 exceeds 100, w is cut to 50, while y+h=70 stays.
        /// </summary>
        public void CheckAndDispFaceFrame()
        {
            try
            {
                // When the notification setting turns the frame off, the later else branch hides
                // it whatever the coordinates are.
                if (CommonUtil.SettingNotifyItem.IsDispFaceFrameOnAlarm)
                {
                    // 顔座標X,Y,W,Hを取得できていない場合
                    if (string.IsNullOrEmpty(this.matching_face_x)
                        || string.IsNullOrEmpty(this.matching_face_y)
                        || string.IsNullOrEmpty(this.matching_face_w)
                        || string.IsNullOrEmpty(this.matching_face_h)
                        || this.matchingFace == null
                        )
                    {
                        this.FaceRectVisibility = Visibility.Hidden;
                        return;
                    }
                    else
                    {
                        // 表示サイズ、元画像サイズが0以下の場合は非表示
                        if (this.RtAlarmListImageSize <= 0d || this.matching_face_org_size_w <= 0 || this.matching_face_org_size_h <= 0)
                        {
                                this.FaceRectVisibility = Visibility.Hidden;
                                return;
                        }
                    }
                    // X values are scaled by width and Y values by height, so a non-square source
                    // is stretched to the square thumbnail; both divisors were checked to be above
                    // 0, and the int casts truncate the results.
                    double relativeSizeX = RtAlarmListImageSize / matching_face_org_size_w;
                    double relativeSizeY = RtAlarmListImageSize / matching_face_org_size_h;
                    // 元画像上の顔座標から、リストで表示している顔座標に変換する
                    this.m_face_x = (int)(CommonUtil.GetInt(this.matching_face_x, 0) * relativeSizeX);
                    this.m_face_y = (int)(CommonUtil.GetInt(this.matching_face_y, 0) * relativeSizeY);
                    this.m_face_w = (int)(CommonUtil.GetInt(this.matching_face_w, 0) * relativeSizeX);
                    this.m_face_h = (int)(CommonUtil.GetInt(this.matching_face_h, 0) * relativeSizeY);


                    // 顔枠W:0以下、顔枠H:0以下は矩形情報が取得できないため、非表示
                    if (this.m_face_w <= 0 || this.m_face_h <= 0)
                    {
                        this.FaceRectVisibility = Visibility.Hidden;
                    }
                    else
                    {
                        // 移動先座標のため、画像サイズ以上を超えていた場合はサイズ調整を行う
                        if (m_face_x + m_face_w > this.RtAlarmListImageSize)
                        {
                            m_face_w = ((int)this.RtAlarmListImageSize - m_face_x);
                        }
                        if (m_face_y + m_face_h > this.RtAlarmListImageSize)
                        {
                            m_face_h = ((int)this.RtAlarmListImageSize - m_face_y);
                        }
                        this.FaceRectVisibility = Visibility.Visible;
                    }

                }
                else
                {
                    this.FaceRectVisibility = Visibility.Hidden;
                }
            }
            catch
            {
                // Any exception during parsing or scaling hides the frame instead of propagating
                // to the caller.
                this.FaceRectVisibility = Visibility.Hidden;
            }
        }



        /// <summary>
        /// Equality comparer for set operations such as Distinct: two rows count as the same alarm
        /// when their matched-face URIs are equal, whatever their other fields hold.
        /// </summary>
        public class Compare : IEqualityComparer<RTAlarmDataList>
        {
            public bool Equals(RTAlarmDataList x, RTAlarmDataList y)
            {
                // Uses string ==, which compares by value, so two null URIs count as equal.
                return (x.matchingFaceUri == y.matchingFaceUri);
            }

            public int GetHashCode(RTAlarmDataList obj)
            {
                // Must agree with Equals; obj.matchingFaceUri must be non-null here, because
                // calling GetHashCode on a null string throws.
                return obj.matchingFaceUri.GetHashCode();
            }

        }
    }
}
