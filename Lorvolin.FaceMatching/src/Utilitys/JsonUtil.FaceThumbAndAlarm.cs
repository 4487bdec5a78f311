/*
 * Builds JSON request bodies as strings with DynamicJson: one to fetch a face-detection thumbnail
 * at a playback position, and one to search real-time alarms with optional filters and camera
 * GUIDs. Both add a check key from GetCheckKey and wrap any failure in FaceMatchingException. The
 * shorter alarm overload calls the full one with deleted alarms excluded and no detection status.
 */
using Genetec.Sdk.Entities;
using System;
using System.Collections;

namespace Lorvolin.FaceMatching.Utilitys
{
    public partial class JsonUtil
    {
        /// <summary>
        /// 顔検挙のサムネイル画像取得JSONの作成
        /// </summary>
        /// <param name="guid">GUID</param>
        /// <param name="recStartDate">記録開始日時</param>
        /// <param name="playTime">再生位置</param>
        /// <returns>サムネイル画像取得時に送信するJSON</returns>
        public String CreateJsonForFaceThumb(String guid, String recStartDate, String playTime)
        {
            try 
	        {
			    dynamic dj = new Codeplex.Data.DynamicJson();
				dj.check_key = GetCheckKey();
                dj.guid = guid;
                dj.rec_start_date = recStartDate;
                dj.play_time = playTime;
                return dj.ToString();
	        }
	        catch (Exception e)
	        {
                throw new FaceMatchingException(e);
	        }
        }

        public String CreateJsonForRTAlarm(String page, String startDate, String endDate, String userId,
                                           String searchInfo, String category, ArrayList guidList)
        {
            bool isDelAlmContain = false;
            return CreateJsonForRTAlarm(page, startDate, endDate, userId, searchInfo, category, isDelAlmContain, null, guidList);
        }

        public String CreateJsonForRTAlarm(String page, String startDate, String endDate, String userId,
                                           String searchInfo, String category, bool isDelAlmContain, String detectStatus, ArrayList guidList)
        {
            try
            {
                dynamic dj = new Codeplex.Data.DynamicJson();
                // Turns the 1-based page number into a start offset of 256 per page, so page "1"
                // gives "0" and page "3" gives "512". A non-numeric page throws and is rethrown as
                // FaceMatchingException.
                dj.page = (int.Parse(page) * 256 - 256).ToString();
                // Null or empty filters are left out of the JSON instead of being sent as empty
                // strings.
                if (!string.IsNullOrEmpty(startDate)) { dj.start_date = startDate; }
                if (!string.IsNullOrEmpty(endDate)) { dj.end_date = endDate; }
                if (!string.IsNullOrEmpty(userId)) { dj.user_id = userId; }
                if (!string.IsNullOrEmpty(searchInfo)) { dj.search_info_id = searchInfo; }
                if (!string.IsNullOrEmpty(category)) { dj.category_id = category; }
                dj.check_key = GetCheckKey();
                // sect_camera is written only when at least one GUID is given, and each GUID
                // becomes an object with a sect_uuid field.
                if (guidList != null && guidList.Count != 0)
                {
                    ArrayList list = new ArrayList();
                    foreach (String str in guidList)
                    {
                        list.Add(new { sect_uuid = str });
                    }
                    dj.sect_camera = list.ToArray();
                }
                // notification_status is always written: "2" when deleted alarms are included,
                // otherwise "0".
                dj.notification_status = isDelAlmContain ? "2" : "0";
                if (!string.IsNullOrEmpty(detectStatus)) { dj.detect_status = detectStatus; }
                return dj.ToString();
            }
            catch (Exception e)
            {
              throw new FaceMatchingException(e);
            }
        }
    }
}
