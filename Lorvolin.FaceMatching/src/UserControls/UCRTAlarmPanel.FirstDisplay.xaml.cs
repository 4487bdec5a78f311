/*
 * Builds the first real-time alarm list on the panel from database search results. It merges every
 * record's sect_result array and keeps only events whose guid is a key of the camera table. Of
 * those, it takes the 100 newest by local event time. Each kept event becomes an RTAlarmDataList,
 * reusing face images already held by the first UCRTAlarmParts child when the image URIs match.
 * The rows are then sorted, run through the similarity slider, stored as that child's allDataList
 * and bound as its data context.
 */
using Lorvolin.FMGenetec.Sdk;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCRTAlarmPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRTAlarmPanel : ucDateTimeContain
    {
        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="data">DB検索データ</param>
        /// <param name="cam">カメラリスト</param>
        public void DispPanel_FirstTime(dynamic data, System.Collections.Hashtable cam)
        {
            try
            {
                // Only the first child of RTAlarmDock is used, and each child visited is cast to
                // UCRTAlarmParts. With no children uc stays null, and the later member access
                // throws into the catch.
                UCRTAlarmParts uc = null;
                foreach (UCRTAlarmParts item in this.RTAlarmDock.Children)
                {
                    uc = item;
                    break;
                }
                // ■DataListに変換する
                System.Collections.ArrayList value = new System.Collections.ArrayList();
                // Starts empty so that Concat can append each record's events; null records and
                // empty sect_result arrays add nothing.
                object[] sect_result = new object[0];
                foreach (var i in data)
                {
                    if (i != null)
                    {
                        // The cast expects sect_result to be an object array.
                        object[] result = ((object[])i.sect_result).ToArray();
                        if (result != null && result.Length != 0)
                        {
                            sect_result = sect_result.Concat(result).ToArray();
                        }
                    }
                }

                // Example: 250 merged events, 30 of them from cameras missing in cam, leave 220,
                // of which the 100 with the latest local time are kept, newest first.
                sect_result = sect_result.Where(e => cam.ContainsKey(((dynamic)e).guid)).OrderByDescending(e => Lorvolin.FaceMatching.Utilitys.DateTimeUtil.ConvUTCToLocalDateTime(((dynamic)e).event_timestamp)).Take(100).ToArray();

                // Worked out once from m_blnRTAlarmMode and given to every row below.
                double wImgSize = CommonUtil.GetRTAlarmListImageSize(m_blnRTAlarmMode);

                for (int j = 0; j < sect_result.Length; j++)
                {
                    dynamic item = sect_result[j];
                    RTAlarmDataList matchingFaceOrgSizeData = null;
                    if (uc.allDataList != null)
                    {
                        // Looks in the rows shown so far for one whose matchingFaceUri equals this
                        // event's matching image, so loaded images and original sizes carry over;
                        // only the first match is used.
                        RTAlarmDataList[] matchingFaceOrgSizeDatas = uc.allDataList.Where(e => e.matchingFaceUri.Equals(item.matching_img_binary)).ToArray();
                        if (matchingFaceOrgSizeDatas != null && matchingFaceOrgSizeDatas.Length != 0)
                        {
                            matchingFaceOrgSizeData = matchingFaceOrgSizeDatas[0];
                        }
                    }

                    int faceMatchingVersion = 0;
                    bool bDeviceSetting = false;
                    // Asked again for every event; the version and device flag decide how area and
                    // detect status are filled.
                    CommonUtil.GetServerInfo(CommonUtil.GetAsmSDK(), out faceMatchingVersion, out bDeviceSetting);
                    // At version 200 or more with device setting, the area name comes from the
                    // camera guid. A missing or empty detect_status becomes "0". Status "1" sets
                    // category, names and remarks to empty strings before the row is built.
                    if (faceMatchingVersion >= 200 && bDeviceSetting)
                    {
                        item.area = this.GetAreaName(CommonUtil.GetAsmSDK(), item.guid);
                        if (item.IsDefined("detect_status") == false || string.IsNullOrEmpty(item.detect_status))
                        {
                            item.detect_status = "0";
                        }
                        if (item.detect_status == "1")
                        {
                            item.category = "";
                            item.first_name = "";
                            item.last_name = "";
                            item.remarks = "";
                        }
                    }
                    else
                    {
                        // Otherwise every event is treated as status "0" with an empty area.
                        item.detect_status = "0";
                        item.area = "";
                    }
                    // Always false here, so GetFormatedDate is given 0.
                    bool isRegister = false;

                    DateTime eventDateTime = Lorvolin.FaceMatching.Utilitys.DateTimeUtil.ConvUTCToLocalDateTime(item.event_timestamp);

                    // Arguments are positional, and the trailing comments name each slot. The
                    // registered face image is reused only when the earlier row's
                    // registeredFaceUri also equals this event's registered image. An empty age
                    // shows "-". Sex values other than "0" or "1", and race values other than "0",
                    // "1" or "2", fall to the last resource string.
                    RTAlarmDataList w = new RTAlarmDataList(
                                    item.guid,
                                    "0",//IsLeftDetail
                                    GetFormatedDate(eventDateTime, isRegister ? 1 : 0),//EventTime
                                    eventDateTime,
                                    SimilaritySetting((string)item.degree_of_similarity, item.detect_status),
                                    item.matching_img_binary,//matchingFaceUri
                                    item.registered_img_binary,//registeredFaceUri
                                    matchingFaceOrgSizeData != null ? matchingFaceOrgSizeData.matchingFace : null,//matchingFace
                                    (matchingFaceOrgSizeData != null && matchingFaceOrgSizeData.registeredFaceUri.Equals(item.registered_img_binary)) ? matchingFaceOrgSizeData.registeredFace : null,//registeredFace
                                    NameSetting(item.first_name, item.last_name, item.detect_status),//RecogPersonInfoName
                                    string.Format(Lorvolin.FaceMatching.Properties.Resources.STR_05_053, string.IsNullOrEmpty(item.age) ? "-" : item.age),//RecogPersonInfoAge
                                    string.Format(Lorvolin.FaceMatching.Properties.Resources.STR_05_054, item.sex == "0" ? Lorvolin.FaceMatching.Properties.Resources.STR_05_055 : (item.sex == "1" ? Lorvolin.FaceMatching.Properties.Resources.STR_05_056 : Lorvolin.FaceMatching.Properties.Resources.STR_05_057)),//RecogPersonInfoSex
                                    string.Format(Lorvolin.FaceMatching.Properties.Resources.STR_05_065, item.race == "0" ? Lorvolin.FaceMatching.Properties.Resources.STR_05_067 : (item.race == "1" ? Lorvolin.FaceMatching.Properties.Resources.STR_05_068 : (item.race == "2" ? Lorvolin.FaceMatching.Properties.Resources.STR_05_069 : Lorvolin.FaceMatching.Properties.Resources.STR_05_066))),//RecogPersonInfoRace
                                    item.remarks,//RecogPersonInfoRemarks
                                    item.user_id,//UserId
                                    item.first_name,//FirstName
                                    item.last_name,//LastName
                                    item.age,//Age
                                    item.sex,//Sex
                                    item.race,//Race
                                    cam[item.guid],
                                    item.category,//Category
                                    item.area,//Area
                                    item.detect_status,//DetectStatus
                                    item.IsDefined("face_x") ? item.face_x : "",//FaceX
                                    item.IsDefined("face_y") ? item.face_y : "",//FaceY
                                    item.IsDefined("face_w") ? item.face_w : "",//FaceWidth
                                    item.IsDefined("face_h") ? item.face_h : ""//FaceHeight
                                    );
                    // The four eye coordinates are copied only when right_x exists; the other
                    // three are read with it.
                    if (item.IsDefined("right_x"))
                    {
                        w.right_x = item.right_x;
                        w.right_y = item.right_y;
                        w.left_x = item.left_x;
                        w.left_y = item.left_y;
                    }
                    // A missing img_matching_id becomes an empty string, and a missing server_id
                    // defaults to "1".
                    w.img_matching_id = item.IsDefined("img_matching_id") ? item.img_matching_id : "";
                    w.server_id = item.IsDefined("server_id") ? item.server_id : "1";
                    w.RtAlarmListImageSize = wImgSize;
                    // Original face sizes are copied only when nonzero, so a zero keeps the value
                    // w already has.
                    if (matchingFaceOrgSizeData != null && matchingFaceOrgSizeData.matching_face_org_size_w != 0)
                        w.matching_face_org_size_w = matchingFaceOrgSizeData.matching_face_org_size_w;
                    if (matchingFaceOrgSizeData != null && matchingFaceOrgSizeData.matching_face_org_size_h != 0)
                        w.matching_face_org_size_h = matchingFaceOrgSizeData.matching_face_org_size_h;
                    // Runs after the face coordinates and original sizes are set, since it works
                    // from the row's current values.
                    w.CheckAndDispFaceFrame();
                    value.Add((RTAlarmDataList)w);
                }

                // RTAlarmDataListに変換する
                RTAlarmDataList[] rtdata = (RTAlarmDataList[])value.ToArray(typeof(RTAlarmDataList));
                // rtaData gets its own array of the unsorted, unfiltered rows, so the sort and
                // similarity step below do not change it.
                this.rtaData = (RTAlarmDataList[])value.ToArray(typeof(RTAlarmDataList));
                // ソート
                rtdata = uc.Sort(rtdata, "timestamp", "2", true);
                //類似度設定
                rtdata = uc.SimilarityChange(rtdata, this.uCSliderbar1.SliderSimilarity);
                // Related tab info is reset and ReleaseAlarm cleared for the new list.
                uc.tabRelatedInfo = new TabCommonInfo();
                ReleaseAlarm = null;
                // 全DataListを保存
                uc.allDataList = rtdata;
                // allDataList now holds the sorted, similarity-processed rows, which the next call
                // searches for reusable images.
                uc.SetDataContext(rtdata);
                // The panel is marked active and searchedFlg set only when the whole build
                // succeeds; an exception skips both.
                this.IsActive(true);
                searchedFlg = true;
            }
            catch (Exception e)
            {
                // The exception is not rethrown; it is wrapped and flagged in
                // BetweenThreadVariable for other code to read.
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(e);
            }
        }
    }
}
