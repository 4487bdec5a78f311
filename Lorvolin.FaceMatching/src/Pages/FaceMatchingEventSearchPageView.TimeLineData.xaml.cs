/*
 * Converts a dynamic search response into an array of thumbnail objects for the real-time timeline
 * page. A null response or a zero data count gives an empty array. Otherwise each entry of
 * sect_result becomes one object. It carries the response's count and page number, plus the
 * entry's time, attributes, similarity, images and face box. Any failure during conversion is
 * rethrown wrapped in FaceMatchingException.
 */
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections;
using System.Linq;
using Lorvolin.FaceMatching.Properties;
using System.Xml.Serialization;
using TextBox = System.Windows.Controls.TextBox;
using Lorvolin.FaceMatching.Pages;
using System.Windows.Interop;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// FaceMatchingEventSearchPageView.xaml の相互作用ロジック
    /// </summary>
    public partial class FaceMatchingEventSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {

        /// <summary>
        /// RTPageTimeline用データ加工メソッド
        /// </summary>
        private ThumbnailObjectClass[] EditRTTimeLineData(dynamic data){
            
            ArrayList arrayList = new ArrayList();
            try
            {
                // A null response returns an empty array instead of throwing.
                if ((object)data == null)
                {
                    return new ThumbnailObjectClass[0];
                }
                // The count may arrive as a string or a number, so it is made numeric before the
                // zero check.
                dynamic data_count = (data.data_count is string) ? int.Parse(data.data_count) : data.data_count;
                if (data != null && data_count != 0)
                {
                    // Every item gets this same page number, and it stays "1" when the response
                    // has no page_num.
                    string page_num = "1";
                    if (CheckPagenumExist(data) == true)
                    {
                        dynamic page = (data.page_num is string) ? int.Parse(data.page_num) : data.page_num;
                        // Turns the raw page_num into a 1-based page in blocks of 256: with
                        // integer input, 0 gives 1, 255 gives 1 and 256 gives 2.
                        page = (page + 256) / 256;
                        page_num = page.ToString();
                    }
                    foreach (var item in data.sect_result)
                    {                    
                        ThumbnailObjectClass obj = new ThumbnailObjectClass();
                        obj.s_data_count = data_count.ToString();
                        obj.s_guid = item.guid;
                        // The timestamp is converted from UTC to local time and kept both as text
                        // and as a DateTime.
                        DateTime shot_date = DateTimeUtil.ConvUTCToLocalDateTime(item.event_timestamp);
                        obj.s_shot_date = shot_date.ToString("yyyy/MM/dd HH:mm:ss");
                        obj.d_shot_date = shot_date;
                        obj.s_age = item.age;
                        obj.s_sex = item.sex;
                        obj.s_ethnicity = item.race;

                        // An empty string or the literal "null" shows as "-", and a double is
                        // formatted by CommonUtil. Any other type leaves the field unset.
                        if (item.degree_of_similarity is string)
                        {
                            obj.s_degree_of_similarity =  string.IsNullOrEmpty(item.degree_of_similarity) || item.degree_of_similarity == "null" ? "-" : item.degree_of_similarity;
                        }
                        else if (item.degree_of_similarity is double)
                        {
                            obj.s_degree_of_similarity = CommonUtil.GetSimilarityString(((double)item.degree_of_similarity).ToString());
                        }

                        obj.s_thumbnail_img_binary = item.matching_img_binary;
                        obj.s_drop_img_binary = item.registered_img_binary;
                        obj.s_user_id = GetUserID(item);
                        obj.PageNum = page_num;
                        obj.Category = item.category;
                        // Missing status fields default to "0".
                        obj.notification_status = item.IsDefined("notification_status") ? item.notification_status : "0";
                        obj.detect_status = item.IsDefined("detect_status") ? item.detect_status : "0";
                        // A detect_status of "1" replaces any similarity set above with "-".
                        if (obj.detect_status == "1")
                        {
                            obj.s_degree_of_similarity = "-";
                        }
                        // Only face_x is checked; when it is present, all four face box values are
                        // read.
                        if(item.IsDefined("face_x")){
                            obj.face_x = item.face_x;
                            obj.face_y = item.face_y;
                            obj.face_w = item.face_w;
                            obj.face_h = item.face_h;
                        }

                        arrayList.Add(obj);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any error, including a failed int.Parse, reaches callers as a single exception
                // type.
                throw new FaceMatchingException(ex); 
            }
            // Items keep the order of sect_result.
            return (ThumbnailObjectClass[])arrayList.ToArray(typeof(ThumbnailObjectClass));
        }
    }
}
