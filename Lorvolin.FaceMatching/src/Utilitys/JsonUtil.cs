/*
 * Builds the JSON request body for a face search by filling a DynamicJson object field by field
 * from the caller's strings, images and camera list, then serializing it with ToString. Optional
 * filters are added only when non-empty, so absent values are left out of the JSON rather than
 * sent blank. Each condition image is Base64-encoded from the bitmap or from its URI. Face-box
 * coordinates are added only alongside their image, and only when CommonUtil.IsOverFMVer4_00
 * returns true. Any failure, including a non-numeric page, surfaces as a FaceMatchingException.
 */
using System;
using System.Windows.Media.Imaging;
using Codeplex.Data;

namespace Lorvolin.FaceMatching.Utilitys
{
    public partial class JsonUtil
    {
        /// <summary>
        /// JSONの作成
        /// </summary>
        /// <param name="page">ページ</param>
        /// <param name="startDate">検索開始時刻　例） 2017-09-01T00:00:00+09:00</param>
        /// <param name="endDate">検索終了時刻　例） 2017-09-01T00:00:00+09:00</param>
        /// <param name="sex">性別</param>
        /// <param name="ageLower">年齢-下限</param>
        /// <param name="ageUpper">年齢-上限</param>
        /// <param name="img1">画像-条件１</param>
        /// <param name="img2">画像-条件２</param>
        /// <param name="img1Uri">画像-条件１(リージョン選択の状態が保持できないため、ログ再生時のみ対応)</param>
        /// <param name="img2Uri">画像-条件２(リージョン選択の状態が保持できないため、ログ再生時のみ対応)</param>
        /// <param name="face1_x">顔枠-条件1 座標x</param>
        /// <param name="face1_y">顔枠-条件1 座標y</param>
        /// <param name="face1_w">顔枠-条件1 幅</param>
        /// <param name="face1_h">顔枠-条件1 高さ</param>
        /// <param name="face2_x">顔枠-条件2 座標x</param>
        /// <param name="face2_y">顔枠-条件2 座標y</param>
        /// <param name="face2_w">顔枠-条件2 幅</param>
        /// <param name="face2_h">顔枠-条件2 高さ</param>
        /// <param name="guidList">カメラリスト</param>
        /// <param name="sort">ソート順 -> "SimilarityDesc(類似度順)","DateTimeAsc(カメラ通過時刻順・古い順)","DateTimeDesc(カメラ通過時刻順・新しい順)"</param>
        /// <param name="sim">類似度</param>
        /// <param name="searchInfo">WEB UIリンク用情報</param>
        public string CreateJsonForFaceSearch(string page, string startDate, string endDate, string sex,
            string ageLower, string ageUpper, BitmapImage img1, BitmapImage img2, string img1Uri, string img2Uri,
            string face1_x, string face1_y, string face1_w, string face1_h, string face2_x, string face2_y, string face2_w, string face2_h,
            string maskface,
            System.Collections.ArrayList guidList, string sort, string sim, string searchInfo, bool bLongSearch)
        {
            try
            {
                dynamic person = new DynamicJson();
                // check_key is set on every request, whatever filters follow.
                person.check_key = GetCheckKey();

                // search_info_id is set only when given. The page field after it is a zero-based
                // offset of 256 per page: page "3" gives (3*256)-256 = "512", page "1" gives "0".
                // int.Parse throws on empty or non-numeric input.
                if (!string.IsNullOrEmpty(searchInfo))
                {
                    person.search_info_id = searchInfo;
                }
                //　ページ
                person.page = ((int.Parse(page) * 256) - 256).ToString();
                if (!string.IsNullOrEmpty(sort))
                {
                    // ソート順
                    person.sort = sort;
                }
                if (!string.IsNullOrEmpty(startDate))
                {
                    // 検索開始時刻
                    person.start_date = startDate;
                }
                if (!string.IsNullOrEmpty(endDate))
                {
                    // 検索終了時刻
                    person.end_date = endDate;
                }
                if (!string.IsNullOrEmpty(sex))
                {
                    // 性別
                    person.sex = sex;
                }
                if (!string.IsNullOrEmpty(ageLower))
                {
                    // 年齢-下限
                    person.age_lower_limit = ageLower;
                }
                if (!string.IsNullOrEmpty(ageUpper))
                {
                    // 年齢-上限
                    person.age_upper_limit = ageUpper;
                }
                // 画像-条件１
                if (img1 != null)
                {
                    // When img1Uri is set, the image is re-read from that URI and the bitmap is
                    // not encoded, so the bitmap only decides whether condition 1 is present at
                    // all.
                    if (string.IsNullOrEmpty(img1Uri))
                    {
                        // 画像-条件１
                        person.img_cond_1 = ConvImageToBase64(img1);
                    }
                    else
                    {
                        // 画像-条件１
                        person.img_cond_1 = ConvUriToBase64(img1Uri);
                    }

                    // Only face1_x is tested for emptiness; y, w and h are copied as given, so
                    // callers must supply all four together or the request carries partial
                    // coordinates.
                    if (!string.IsNullOrEmpty(face1_x) && CommonUtil.IsOverFMVer4_00())
                    {
                        person.cond1_face_x = face1_x;
                        person.cond1_face_y = face1_y;
                        person.cond1_face_w = face1_w;
                        person.cond1_face_h = face1_h;
                    }
                }
                // 画像-条件２
                if (img2 != null)
                {
                    // As for condition 1, a non-empty img2Uri takes precedence over encoding the
                    // bitmap.
                    if (string.IsNullOrEmpty(img2Uri))
                    {
                        // 画像-条件２
                        person.img_cond_2 = ConvImageToBase64(img2);
                    }
                    else
                    {
                        // 画像-条件２
                        person.img_cond_2 = ConvUriToBase64(img2Uri);
                    }

                    // Same rule as condition 1: face2_x alone gates all four fields, and they are
                    // only sent with an image.
                    if (!string.IsNullOrEmpty(face2_x) && CommonUtil.IsOverFMVer4_00())
                    {
                        person.cond2_face_x = face2_x;
                        person.cond2_face_y = face2_y;
                        person.cond2_face_w = face2_w;
                        person.cond2_face_h = face2_h;
                    }
                }
                // Unlike the optional filters, continue_flag is always sent, "1" for a long search
                // and "0" otherwise.
                if (bLongSearch)
                {
                    person.continue_flag = "1";
                }
                else
                {
                    person.continue_flag = "0";
                }
                // Each camera GUID becomes an object with one sect property, and ToArray makes the
                // serializer emit a JSON array, e.g. "a","b" becomes [{"sect":"a"},{"sect":"b"}].
                // The foreach casts every element to string, so a non-string entry throws
                // InvalidCastException.
                if (guidList != null && guidList.Count > 0)
                {
                    // カメラリスト
                    System.Collections.ArrayList list = new System.Collections.ArrayList();
                    foreach (string a in guidList)
                    {
                        list.Add(new { sect = a });
                    }
                    person.sect_camera = list.ToArray();
                }
                if (!string.IsNullOrEmpty(sim))
                {
                    // 類似度
                    person.degree_of_similarity = sim;
                }
                if (!string.IsNullOrEmpty(maskface))
                {
                    // マスク顔が含まれる画像を除く
                    person.is_mask_face = maskface;
                }
                // ToString on DynamicJson produces the serialized JSON text returned to the
                // caller.
                return person.ToString();
            }
            catch (Exception ex)
            {
                // Every exception in the build, from parsing, encoding or casting, is rethrown as
                // one exception type for callers to catch.
                throw new FaceMatchingException(ex);
            }
        }
    }
}
