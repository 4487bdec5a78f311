/*
 * Builds the real-time alarm list from a search result whose sect_result array holds one dynamic
 * record per alarm, and cam maps camera guids to camera names. Only alarms from cameras in cam are
 * read, newest first and at most 100. Each one whose matching image is not already on the panel
 * becomes an RTAlarmDataList. The new entries are merged with the first UCRTAlarmParts child's
 * list, then de-duplicated, sorted and filtered by the slider's similarity. The first 100 are
 * bound to the panel, and the rest go to ReleaseAlarm. Exceptions are stored in
 * BetweenThreadVariable instead of being thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;
using Genetec.Sdk.Entities;

namespace Lorvolin.FaceMatching.UserControls
{
    /// -----------------------------------------------------------------------
    /// <summary>
    ///     RTアラームパネル</summary>
    /// <remarks>
    ///     <para>Version    : 1.0.0</para>
    ///     <para>Since      : 2013/12/24</para>
    /// </remarks>
    /// -----------------------------------------------------------------------
    public partial class UCRTAlarmPanel : ucDateTimeContain
    {

        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="data"></param>
        /// <param name="cam"></param>
        public void DispPanel(object data, Hashtable cam)
        {
            try
            {
                // Only the first child of RTAlarmDock is used. If the dock is empty, rtaParts
                // stays null, the first allDataList access throws, and the catch below records the
                // exception.
                UCRTAlarmParts rtaParts = null;
                foreach(UCRTAlarmParts part in RTAlarmDock.Children)
                {
                    rtaParts = part;
                    break;
                }

                ArrayList alsRTAlarmData = new ArrayList();
                var util = new Utilitys.JsonUtil();
                var alarmsectresult = ((dynamic[])((dynamic)data).sect_result).ToArray();
                // Keeps alarms whose guid is a key in cam, orders them by local event time, newest
                // first, and keeps 100. For example, 150 matching alarms leave the 100 newest.
                alarmsectresult = alarmsectresult.Where(e => cam.ContainsKey(e.guid)).OrderByDescending(e => DateTimeUtil.ConvUTCToLocalDateTime(e.event_timestamp)).Take(100).ToArray();
                double size = Utilitys.CommonUtil.GetRTAlarmListImageSize(m_blnRTAlarmMode);
                foreach (var e in alarmsectresult)
                {
                    bool overlapped = false;
                    // An alarm counts as already shown when an existing entry's matchingFaceUri
                    // equals its matching_img_binary. Such alarms still get their fields
                    // normalized below, but they are not added again.
                    if (rtaParts.allDataList != null)
                    {
                        var existAlarm = rtaParts.allDataList.Where(item => item.matchingFaceUri.Equals(e.matching_img_binary)).ToArray();
                        if (existAlarm != null && existAlarm.Length > 0)
                        {
                            overlapped = true;
                        }
                    }

                    int serverInfo = 0;
                    bool binServerFlg = false;
                    // Server info is fetched again for every alarm inside the loop.
                    Lorvolin.FaceMatching.Utilitys.CommonUtil.GetServerInfo(Utilitys.CommonUtil.GetAsmSDK(), out serverInfo, out binServerFlg);
                    // Area and detect_status are taken from the server only when serverInfo is at
                    // least 200 and binServerFlg is set.
                    if (serverInfo >= 200 && binServerFlg)
                    {
                        e.area = GetAreaName(Utilitys.CommonUtil.GetAsmSDK(), e.guid);
                        // A missing or empty detect_status is treated as "0".
                        if (e.IsDefined("detect_status") == false || string.IsNullOrEmpty(e.detect_status))
                        {
                            e.detect_status = "0";
                        }
                        // With status "1", category, names and remarks are blanked, so no
                        // registered identity is shown for this alarm.
                        if(e.detect_status == "1")
                        {
                            e.category = "";
                            e.first_name = "";
                            e.last_name = "";
                            e.remarks = "";
                        }
                    }
                    else
                    {
                        // Otherwise the status is forced to "0" and the area is left empty,
                        // whatever the record held.
                        e.detect_status = "0";
                        e.area = "";
                    }
                    if (!overlapped)
                    {
                        // dispSecond is always false here, so GetFormatedDate always receives 0.
                        bool dispSecond = false;
                        DateTime localTime = DateTimeUtil.ConvUTCToLocalDateTime(e.event_timestamp);
                        // sex "0" and "1" map to STR_05_055 and STR_05_056, and any other value to
                        // STR_05_057. race "0", "1" and "2" map to STR_05_067 to STR_05_069, and
                        // anything else to STR_05_066. Face box fields become empty strings when
                        // the record lacks them.
                        RTAlarmDataList data1 = new RTAlarmDataList(
                            e.guid,
                            "0",                                //検知カメラ画像表示処理でNGだった場合ここに"5"が入る
                            GetFormatedDate(localTime, dispSecond ? 1 : 0),
                            localTime,
                            SimilaritySetting((string)e.degree_of_similarity, e.detect_status),
                            e.matching_img_binary,
                            e.registered_img_binary,
                            null,
                            null,
                            NameSetting(e.first_name, e.last_name, e.detect_status),
                            string.Format(Properties.Resources.STR_05_053, string.IsNullOrEmpty(e.age) ? "-" : e.age),              //年齢
                            string.Format(Properties.Resources.STR_05_054, e.sex == "0" ? Properties.Resources.STR_05_055 : e.sex == "1" ? Properties.Resources.STR_05_056 : Properties.Resources.STR_05_057),       //性別
                            string.Format(Properties.Resources.STR_05_065,                         //人種
                            e.race == "0" ? Properties.Resources.STR_05_067 :
                            e.race == "1" ? Properties.Resources.STR_05_068 : e.race == "2" ? Properties.Resources.STR_05_069 : Properties.Resources.STR_05_066),
                            e.remarks,                  //備考
                            e.user_id,          //照合元ID
                            e.first_name,       //名
                            e.last_name,        //姓
                            e.age,              //年齢
                            e.sex,              //性別
                            e.race,             //人種
                            cam[e.guid],        //カメラ名
                            e.category,         //カテゴリ
                            e.area,             //エリア名
                            e.detect_status,    //登録画像取得ステータス
                            e.IsDefined("face_x") ? e.face_x : "",   //拡張情報Left
                            e.IsDefined("face_y") ? e.face_y : "",   //拡張情報Top
                            e.IsDefined("face_w") ? e.face_w : "",   //拡張情報Right
                            e.IsDefined("face_h") ? e.face_h : ""    //拡張情報Bottom
                            );

                        // The presence of right_x alone decides whether all four corner
                        // coordinates are copied.
                        if (e.IsDefined("right_x"))
                        {
                            data1.right_x = e.right_x;     //顔データ右上X座標
                            data1.right_y = e.right_y;     //顔データ右上Y座標
                            data1.left_x = e.left_x;       //顔データ左下X座標
                            data1.left_y = e.left_y;       //顔データ左下Y座標
                        }
                        data1.img_matching_id = e.IsDefined("img_matching_id") ? e.img_matching_id : "";
                        // server_id defaults to "1" when the record has none.
                        data1.server_id = e.IsDefined("server_id") ? e.server_id : "1";

                        // The image size comes from GetRTAlarmListImageSize for the current
                        // m_blnRTAlarmMode and is set before CheckAndDispFaceFrame runs.
                        data1.RtAlarmListImageSize = size;
                        data1.CheckAndDispFaceFrame();

                        alsRTAlarmData.Add(data1);
                    }
                }
                // When no new alarm was built, rtaData and ReleaseAlarm are cleared, and the
                // panel's existing list and binding are left as they were.
                if (alsRTAlarmData.Count <= 0)
                {
                    rtaData = null;
                    ReleaseAlarm = null;
                    return;
                }

                // alarmData, alarmAllData and rtaData are three separate arrays built from the
                // same list.
                RTAlarmDataList[] alarmData = (RTAlarmDataList[])alsRTAlarmData.ToArray(typeof(RTAlarmDataList));
                RTAlarmDataList[] alarmAllData = (RTAlarmDataList[])alsRTAlarmData.ToArray(typeof(RTAlarmDataList));
                rtaData = (RTAlarmDataList[])alsRTAlarmData.ToArray(typeof(RTAlarmDataList));

                if(rtaParts.allDataList != null)
                {
                    // Existing entries come first and new ones are appended. For example, 80
                    // existing and 30 new give 110 before de-duplication.
                    alarmAllData = new RTAlarmDataList[rtaParts.allDataList.Length + alarmData.Length];
                    Array.Copy(rtaParts.allDataList, 0, alarmAllData, 0, rtaParts.allDataList.Length);
                    Array.Copy(alarmData, 0, alarmAllData, rtaParts.allDataList.Length, alarmData.Length);
                }
                else
                {
                    alarmAllData = alarmData;
                }

                //guid重複削除
                alarmAllData = alarmAllData.Distinct(new RTAlarmDataList.Compare()).ToArray();
                
                //ソート
                alarmAllData = rtaParts.Sort(alarmAllData, "timestamp", "2", true);

                //類似度変更
                alarmAllData = rtaParts.SimilarityChange(alarmAllData, uCSliderbar1.SliderSimilarity);

                //現在ページ数の初期値は1
                rtaParts.tabRelatedInfo = new TabCommonInfo();
                // The page starts at 1 when there is any data and at 0 when the array is empty.
                if (alarmAllData.Length > 0)
                {
                    rtaParts.tabRelatedInfo.CurrentPageValue = 1;
                }
                else
                {
                    rtaParts.tabRelatedInfo.CurrentPageValue = 0;
                }

                //総ページ数計算
                decimal result = (decimal)alarmAllData.Length / 256;
                // MaxPage is the length divided by 256, rounded up. For example, 110 entries give
                // 1 page and 0 entries give 0 pages.
                rtaParts.tabRelatedInfo.MaxPage = Math.Ceiling(result);

                //最大数(現在ページ数に対して)
                RTAlarmDataList[] latestData = null;
                ReleaseAlarm = null;
                // Only the first 100 entries of the sorted, filtered array are kept. For example,
                // with 110 entries, indexes 100 to 109 are overflow.
                if (alarmAllData.Length > 100)
                {
                    latestData = new RTAlarmDataList[100];
                    Array.Copy(alarmAllData, 0, latestData, 0, 100);
                    RTAlarmDataList[] releaseAlarm = new RTAlarmDataList[alarmAllData.Length - 100];
                    List<RTAlarmDataList> list = new List<RTAlarmDataList>();
                    Array.Copy(alarmAllData, 100, releaseAlarm, 0, alarmAllData.Length - 100);
                    foreach(RTAlarmDataList rta in releaseAlarm)
                    {
                        // An overflow entry goes to ReleaseAlarm only when no kept entry has the
                        // same userId.
                        var latestDuplicatedData = latestData.Where(e => e.userId.Equals(rta.userId)).ToArray();
                        if(latestDuplicatedData == null || latestDuplicatedData.Length == 0)
                        {
                            list.Add(rta);
                        }
                    }
                    ReleaseAlarm = list.ToArray();
                }
                else
                {
                    latestData = alarmAllData;
                }
                // Storing the kept entries here is what the next call's overlap check and merge
                // read.
                rtaParts.allDataList = latestData;
                rtaParts.SetDataContext(latestData);
                IsActive(true);
                searchedFlg = true;
            }
            catch (Exception ex)
            {
                // The exception is not rethrown. It is only flagged for other threads to pick up.
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
        }
    }
}
