/*
 * Builds the request JSON sent to the face-matching server and loads registered images. Each
 * Create* method starts a DynamicJson with the check_key returned by GetCheckKey at build time,
 * adds its fields as strings, returns the serialized text and wraps any failure in
 * FaceMatchingException. InitialProcess.Initialize calls JsonUtil.SetCheckKey with the first
 * configured server address, so requests are expected to be built after it. The image methods
 * download or request image bytes and turn them into a BitmapImage or a file, and GetSmallImageUri
 * moves an image URI onto the broker's thumbnail path.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Media.Imaging;
using Codeplex.Data;

namespace Lorvolin.FaceMatching.Utilitys
{
    public partial class JsonUtil
    {
        /// <summary>
        /// 登録者詳細取得 (GET_REGISTERED_DETAIL) のJSONを作成する
        /// </summary>
        /// <param name="id">登録者ID (rt_alarm_matching_info_id)</param>
        public string CreateJsonForRegistDetail(string id)
        {
            try
            {
                // Only check_key and the ID are sent, and the ID goes out as given.
                dynamic json = new DynamicJson();
                json.check_key = GetCheckKey();
                json.rt_alarm_matching_info_id = id;
                return json.ToString();
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// 登録者一覧取得 (GET_REGISTERED_IMG2) のJSONを作成する
        /// </summary>
        /// <param name="kind">"1" 一覧, "2" 状態確認, "3" 件数のみ, "4" 一覧 (Ver5.00以降)</param>
        /// <param name="page">取得開始位置</param>
        public string CreateJsonForRegistFaceList(string kind, int page)
        {
            // With no filter, the request carries only check_key, kind and page.
            return CreateJsonForRegistFaceList(kind, null, page);
        }

        /// <summary>
        /// 絞込条件付きの登録者一覧取得のJSONを作成する。条件の未設定項目は送らない。
        /// </summary>
        public string CreateJsonForRegistFaceList(string kind, RegisteredImgCond cond, int page)
        {
            try
            {
                dynamic json = new DynamicJson();
                json.check_key = GetCheckKey();
                json.kind = kind;
                // page is sent as a string, e.g. 20 becomes "20".
                json.page = page.ToString();
                // Only filter fields that are set are added. Empty strings count as unset, the
                // same as null, and each nullable number is sent as its value's text, e.g. age_min
                // 30 as "30".
                if (cond != null)
                {
                    if (!string.IsNullOrEmpty(cond.last_name)) { json.last_name = cond.last_name; }
                    if (!string.IsNullOrEmpty(cond.first_name)) { json.first_name = cond.first_name; }
                    if (!string.IsNullOrEmpty(cond.remarks)) { json.remarks = cond.remarks; }
                    if (cond.age_min.HasValue) { json.age_min = cond.age_min.ToString(); }
                    if (cond.age_max.HasValue) { json.age_max = cond.age_max.ToString(); }
                    if (cond.sex.HasValue) { json.sex = cond.sex.ToString(); }
                    if (cond.matching_status.HasValue) { json.matching_status = cond.matching_status.ToString(); }
                    if (cond.category.HasValue) { json.category = cond.category.ToString(); }
                    if (cond.area.HasValue) { json.area = cond.area.ToString(); }
                }
                return json.ToString();
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// 画像を取得し、元画像の幅と高さも返す (on failure ImageLoadError is raised, an empty image returned and the size is 0)
        /// </summary>
        public BitmapImage ConvUriToImage(string value, out int width, out int height)
        {
            // A null StreamSource is taken as the failed case, so both sizes are reported as 0
            // instead of the empty image's pixel size.
            BitmapImage image = ConvUriToImage(value);
            width = image.StreamSource == null ? 0 : image.PixelWidth;
            height = image.StreamSource == null ? 0 : image.PixelHeight;
            return image;
        }

        /// <summary>
        /// 拡大表示用に画像を元のサイズで取得する (unlike ConvUriToImage a failure throws, and no retry is signalled)
        /// </summary>
        public BitmapImage ConvUriToImage2(string value)
        {
            try
            {
                using (WebClient cl = new WebClient())
                {
                    // Setting Proxy to null makes the WebClient connect directly, without the
                    // system proxy.
                    cl.Proxy = null;
                    // The using block disposes the client even when the download or decoding
                    // throws, and the catch then rethrows the error as FaceMatchingException.
                    return ToBitmapImage(cl.DownloadData(value), 0);
                }
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// 登録画像URIから小さい画像 (ブローカーのサムネイル) のURIを作る: same server and query, on the broker's
        /// thumbnail path. A URI that is not absolute is returned as is.
        /// </summary>
        public string GetSmallImageUri(string uri)
        {
            Uri source;
            // A relative or null value fails TryCreate and is returned unchanged.
            if (!Uri.TryCreate(uri, UriKind.Absolute, out source))
            {
                return uri;
            }
            // The scheme, host and port are kept, the path is replaced by the broker thumbnail
            // path from ParameterInfo, and the query is appended with its leading "?". Any
            // fragment is dropped.
            return source.GetLeftPart(UriPartial.Authority)
                + ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_IF_URL, ParameterInfo.KEY2_GET_THUMBNAIL_BROKER) + source.Query;
        }

        /// <summary>
        /// 人物検索の顔画像をサーバーが送るままファイルに保存する (callers pass size 0, the original image)。成功時は null。
        /// </summary>
        public ErrResult SaveThumbnailPersonSearch(string url, string searchInfoId, string id, string savePath, int size)
        {
            // There is no try here, unlike the JSON builders: server errors come back through err,
            // but a failing file write throws unwrapped.
            dynamic req_json = new DynamicJson();
            req_json.search_info_id = searchInfoId;
            req_json.id_no = id;
            req_json.check_key = GetCheckKey();
            ErrResult err;
            // The request carries the session ID from CommonUtil. The file is written only when
            // bytes come back, replacing any existing file at savePath, and err is returned either
            // way.
            byte[] data = GetImageBytesByJson(url, req_json.ToString(), CommonUtil.GetSessionId(), out err);
            if (data != null)
            {
                File.WriteAllBytes(savePath, data);
            }
            return err;
        }

        /// <summary>
        /// 知っているはず検索の詳細取得 (GET_PERSON_ID_CROSS_SEARCH) のJSONを作成する
        /// </summary>
        /// <param name="id_no">ID番号</param>
        /// <param name="searchInfoId">検索情報ID</param>
        public string CreateJsonForKnowWhoSearch_ByID(string id_no, string searchInfoId)
        {
            try
            {
                // Both IDs are sent as given, beside check_key.
                dynamic json = new DynamicJson();
                json.check_key = GetCheckKey();
                json.id_no = id_no;
                json.search_info_id = searchInfoId;
                return json.ToString();
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }
    }
}
