/*
 * Turns a dynamic search response into an array of ThumbnailObjectClass items for the timeline,
 * one item per entry in sect_result. It returns null when CheckPagenumExist rejects the data, and
 * an empty array when data_count is zero. Before building items it stores the response's
 * search_info_id and the given x_Mddb session id in the page's fields. Any exception raised while
 * reading the dynamic data is rethrown as a FaceMatchingException.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// FaceDetectionSearchPageView.xaml の相互作用ロジック
    /// </summary>
    public partial class FaceDetectionSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {
        #region 吐き出しOSDデータの整形処理
        /// <summary>
        /// 吐き出しOSDデータの整形処理
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private ThumbnailObjectClass[] EditTimeLineData(dynamic data, string x_Mddb)
        {
            // Items are collected untyped here and converted to a typed array only at the end.
            ArrayList ret = new ArrayList();

            try
            {
                //条件が全くなく遷移してきたナンバリング検索は処理をキャンセルする
                if (!CheckPagenumExist(data))
                {
                    return null;
                }
                //data_countの型が不安定なので自前処理
                dynamic sData = data.data_count;
                if (sData is string)
                {
                    // A non-numeric string makes int.Parse throw, which the catch below wraps.
                    sData = int.Parse(data.data_count);
                }

                if (data != null && sData != 0)
                {
                    // These page fields are overwritten on every call that has results, so they
                    // always reflect the latest response.
                    search_info_id = data.search_info_id;
                    x_Mddb_Session_id = x_Mddb;
                    string PageNum = "1";
                    if (true == CheckPagenumExist(data))
                    {
                        dynamic o = data.page_num;
                        if (o is string)
                        {
                            o = int.Parse(data.page_num);
                        }
                        // With an integer page_num this maps each block of 256 onto one page
                        // number, starting at 1: 0 gives 1, 255 gives 1, 256 gives 2.
                        o = (o + 256) / 256;
                        PageNum = o.ToString();
                    }

                    foreach (dynamic d in data.sect_result)
                    {
                        ThumbnailObjectClass obj = new ThumbnailObjectClass();
                        // Every item carries the same total count, taken from the response rather
                        // than counted from sect_result.
                        obj.s_data_count = sData.ToString();
                        obj.s_guid = d.guid;

                        //UTC＝＞LocalTimeに変換
                        DateTime dtLt = DateTimeUtil.ConvUTCToLocalDateTime(d.shot_date);
                        // The local time is kept both as a display string and as a DateTime.
                        obj.s_shot_date = dtLt.ToString("yyyy/MM/dd HH:mm:ss");
                        obj.d_shot_date = dtLt;

                        obj.s_age = d.age;
                        obj.s_sex = d.sex;
                        obj.s_ethnicity = d.ethnicity;

                        if (d.degree_of_similarity is string)
                        {
                            // Null, empty or the literal text "null" are shown as "-".
                            obj.s_degree_of_similarity = (string.IsNullOrEmpty(d.degree_of_similarity) || d.degree_of_similarity==
                                "null") == false ? d.degree_of_similarity : "-";
                        }
                        else if (d.degree_of_similarity is double)
                        {
                            // A numeric similarity is formatted by CommonUtil; a value that is
                            // neither string nor double leaves the field unset.
                            obj.s_degree_of_similarity = CommonUtil.GetSimilarityString(((double)d.degree_of_similarity).ToString());
                        }
                        obj.s_img_id = d.img_matching_id;
                        obj.s_fm_node_addr = d.ip_address;
                        // Search kind 0 is fixed for every item built here, and no dropped image
                        // is attached.
                        obj.i_search_kind = 0;

                        obj.s_thumbnail_img_binary = d.thumbnail_img_binary;
                        obj.s_drop_img_binary = null;
                        obj.PageNum = PageNum;

                        //ハング対策
                        if (d.IsDefined("right_x") == true)
                        {
                            obj.right_x = d.right_x;
                            obj.right_y = d.right_y;
                            obj.left_x = d.left_x;
                            obj.left_y = d.left_y;
                        }
                        if (d.IsDefined("center_upper_lip_x_position") == true)
                        {
                            obj.upper_lip_x = d.center_upper_lip_x_position;
                            obj.upper_lip_y = d.center_upper_lip_y_position;
                        }
                        if (d.IsDefined("face_x") == true)
                        {
                            obj.face_x = d.face_x;
                            obj.face_y = d.face_y;
                            obj.face_w = d.face_w;
                            obj.face_h = d.face_h;
                        }

                        ret.Add(obj);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }

            // When data_count is zero, no items are added and this yields an empty array.
            return (ThumbnailObjectClass[])ret.ToArray(typeof(ThumbnailObjectClass));
        }
        #endregion
    }
}
