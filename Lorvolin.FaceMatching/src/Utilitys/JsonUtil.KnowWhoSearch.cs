/*
 * Builds the JSON request string for a face search that matches on ID, name parts, group numbers,
 * gender and up to two condition images. Each optional condition becomes a key only when its input
 * is non-empty, so an omitted condition leaves no key in the output. Each image is turned into
 * Base64 text either from its URI or from the in-memory bitmap. Face rectangles are added only
 * when the version check passes, and any failure comes back as a FaceMatchingException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Codeplex.Data;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// JSON作成で使用する便利クラス
    /// </summary>
    public partial class JsonUtil
    {
        /// <summary>
        /// 知っているはず使用する映像調査のパラメータをJSON形式に変換して返す。
        /// </summary>
        /// <param name="page">検索結果要求件数</param>
        /// <param name="id_no">ID番号</param>
        /// <param name="name1">姓</param>
        /// <param name="name2">名1</param>
        /// <param name="name3">名2</param>
        /// <param name="group">グループ番号リスト</param>
        /// <param name="gender">行動分析－性別</param>
        /// <param name="img1">画像１</param>
        /// <param name="img1Uri">画像１のURI</param>
        /// <param name="img2">画像２</param>
        /// <param name="img2Uri">画像２のURI</param>
        /// <param name="searchInfo">検索情報</param>
        /// <param name="face1_x">画像1顔矩形のX座標</param>
        /// <param name="face1_y">画像1顔矩形のY座標</param>
        /// <param name="face1_w">画像1顔矩形の幅</param>
        /// <param name="face1_h">画像1顔矩形の高さ</param>
        /// <param name="face2_x">画像2顔矩形のX座標</param>
        /// <param name="face2_y">画像2顔矩形のY座標</param>
        /// <param name="face2_w">画像2顔矩形の幅</param>
        /// <param name="face2_h">画像2顔矩形の高さ</param>
        public string CreateJsonForKnowWhoSearch(string page, string id_no, string name1, string name2, 
                                                 string name3, List<string> group, string gender, 
                                                 BitmapImage img1, string img1Uri, BitmapImage img2, string img2Uri,
                                                 string searchInfo, 
                                                 string face1_x, string face1_y, string face1_w, string face1_h,
                                                 string face2_x, string face2_y, string face2_w, string face2_h)
        {
            // The page number becomes a start offset in steps of 100: "1" gives "0" and "3" gives
            // "200". A null or non-numeric page makes int.Parse throw, and the catch block below
            // wraps that exception.
            try
            {
                //Jsonの作成開始
                dynamic json = new DynamicJson();

                //デバックビルドチェックキー指定
                json.check_key = GetCheckKey();

                //検索情報IDを指定
                if(!string.IsNullOrEmpty(searchInfo))
                    json.search_info_id = searchInfo;

                //指定検索開始位置を指定
                json.page = ((int.Parse(page) * 100) - 100).ToString();

                //ID番号を指定
                if (!string.IsNullOrEmpty(id_no))
                    json.id_no = id_no;

                //姓を指定
                if (!string.IsNullOrEmpty(name1))
                    json.name1 = name1;

                //名1を指定
                if (!string.IsNullOrEmpty(name2))
                    json.name2 = name2;

                //名2を指定
                if (!string.IsNullOrEmpty(name3))
                    json.name3 = name3;

                //グループ番号リストを指定
                if (group != null && 0 < group.Count)
                {
                    // Each group number is wrapped in a GroupEntry and collected in an ArrayList,
                    // so the JSON holds one element per group in list order.
                    var arrayList = new ArrayList();
                    foreach (var str in group)
                    {
                        arrayList.Add(new GroupEntry<string>(str));
                    }

                    // The ArrayList is converted to an object array before it is assigned. A null
                    // or empty group list skips this block, so no sect_group key is written.
                    json.sect_group = arrayList.ToArray();
                }

                //行動分析－性別を指定
                if (!string.IsNullOrEmpty(gender) && !gender.Equals("-1"))
                    json.gender = gender;

                //画像１を指定
                if (img1 != null)
                {
                    // If a URI is given, the image data is taken from the URI and the bitmap is
                    // not encoded. The bitmap must still be non-null for either path to run.
                    if (string.IsNullOrEmpty(img1Uri))
                    {
                        json.img_cond_1 = ConvImageToBase64(img1);
                    }
                    else
                    {
                        json.img_cond_1 = ConvUriToBase64(img1Uri);
                    }

                    //顔矩形情報は4.0以降の場合のみ指定
                    if (!string.IsNullOrEmpty(face1_x) && CommonUtil.IsOverFMVer4_00())
                    {
                        // Only face1_x is tested for emptiness; the other three rectangle values
                        // are copied through as the caller's strings without parsing.
                        json.cond1_face_x = face1_x;
                        json.cond1_face_y = face1_y;
                        json.cond1_face_w = face1_w;
                        json.cond1_face_h = face1_h;
                    }
                }
                
                //画像２を指定
                if (img2 != null)
                {
                    // Image 2 is handled the same way as image 1 but on its own, so image 2 can be
                    // sent without image 1 and the other way round.
                    if (string.IsNullOrEmpty(img2Uri))
                    {
                        json.img_cond_2 = ConvImageToBase64(img2);
                    }
                    else
                    {
                        json.img_cond_2 = ConvUriToBase64(img2Uri);
                    }

                    //顔矩形情報は4.0以降の場合のみ指定
                    if (!string.IsNullOrEmpty(face2_x) && CommonUtil.IsOverFMVer4_00())
                    {
                        // These keys use the cond2 prefix and are written only when face2_x is
                        // non-empty and the same version check passes.
                        json.cond2_face_x = face2_x;
                        json.cond2_face_y = face2_y;
                        json.cond2_face_w = face2_w;
                        json.cond2_face_h = face2_h;
                    }
                }

                //JSON化して返す
                return json.ToString();
            }
            catch (Exception ex)
            {
                // Every exception in the build, including parse and Base64 conversion errors,
                // leaves this method as a FaceMatchingException that wraps the original.
                throw new FaceMatchingException(ex);
            }
        }
    }
}
