/*
 * Fetches face images from remote servers over HTTP and converts them into frozen WPF bitmaps, and
 * also encodes bitmaps as JPEG base64 text. Each fetch method posts a small JSON body with a check
 * key and reads the X-Status header. Unless that status is NG, it buffers the whole response body
 * in memory and looks up the server whose address matches the request host. If that server has an
 * encryption key, the key is hashed by createEncryptKey and the body is AES-decrypted before
 * decoding. The broker path retries up to three times and returns null on failure, the node path
 * throws FaceMatchingException, and the person-search paths hand the request to GetImageByJson or
 * GetImageByJsonAsync.
 */
using Codeplex.Data;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media.Imaging;

namespace Lorvolin.FaceMatching.Utilitys
{
    //Jsonメッセージ整形ユティリティ
    public partial class JsonUtil
    {

        //BitmapImageからJpeg/base64に変換　※base64形式変換したデータは比較用画像登録データに使用される
        public string ConvImageToJpegBase64_2(BitmapImage bi, int quality)
        {
            // Encodes the image as a single JPEG frame at the given quality and returns the bytes
            // as base64; any encoder failure is rethrown wrapped in FaceMatchingException.
            try
            {
                MemoryStream ms = new MemoryStream();
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                // JpegBitmapEncoder accepts quality levels from 1 to 100, so a value outside that
                // range throws and is wrapped by the catch below.
                encoder.QualityLevel = quality;
                encoder.Frames.Add(BitmapFrame.Create(bi));
                encoder.Save(ms);

                //コンバート
                byte[] convertedBinary = ms.ToArray();
                //MemoryStreamのクローズ
                ms.Close();
                ms.Dispose();
                ms = null;

                // The byte array is taken before the stream is closed, because ToArray copies the
                // buffer and so stays valid after the close.
                return Convert.ToBase64String(convertedBinary);
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// Calls GetImageFromBrokerSub up to three times and stops at the first non-null result.
        /// Since the sub method returns null both for an NG status and for any exception, either
        /// case triggers another attempt, and null comes back only after all three attempts fail.
        /// </summary>
        public BitmapImage GetImageFromBroker(string imgId)
        {
            BitmapImage ret = null;
            for (int i = 0; i < 3; i++)
            {
                ret = GetImageFromBrokerSub(imgId);
                if (ret != null)
                {
                    break;
                }
            }
            return ret;
        }

        public BitmapImage GetImageFromBrokerSub(string imgId)
        {
            WebResponse res = null;
            try
            {
                //GETメッセージ
                dynamic req_json = new DynamicJson();

                // The broker request always uses kind "2", unlike GetImageFromFMNodeById, where
                // the caller supplies the kind.
                req_json.kind = "2";
                req_json.img_matching_id = imgId;
                req_json.check_key = GetCheckKey();
                string contents = req_json.ToString();

                //サーバーリストからbokerのURLを取得
                XmlConfig.ServerInfo cInfo = XmlConfig.GetBrokerNode();
                // The broker address and port come from configuration, so the host of this URL is
                // what the key lookup further down compares against the configured servers.
                string url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_THUMBNAIL_BROKER, cInfo.IpAddr, cInfo.Port);


                HttpWebRequest req = CreateWebClient(url, CommonUtil.GetSessionId());

                Stream newStream = req.GetRequestStream();
                // The JSON body is sent as ASCII, so any non-ASCII character in the id or check
                // key is replaced with '?'.
                byte[] post = Encoding.ASCII.GetBytes(contents);
                newStream.Write(post, 0, post.Length);
                newStream.Close();

                Trace.WriteLine("Json.GetImageFromBroker() Res");

                //レスポンス
                res = req.GetResponse();

                //ヘッダー情報を取り出す
                WebHeaderCollection wenHeader = res.Headers;
                // If the Content-Length or X-Status header is absent, GetValues returns null and
                // the indexing throws; the catch then makes the method return null, and
                // GetImageFromBroker tries again.
                string[] contentLength = wenHeader.GetValues(InterfaceHeader.KEY_CONTENT_LENGTH);
                Trace.WriteLine("Json.GetImageFromBroker() Content-Length: " + contentLength[0]);

                Stream resStream = res.GetResponseStream();

                InterfaceHeader header = new InterfaceHeader();
                header.XStatus = wenHeader.GetValues(InterfaceHeader.KEY_X_STATUS);

                BitmapImage bitmapImage = new BitmapImage();

                // Any status other than NG, including a missing or empty value, is treated as
                // success and the body is decoded as an image.
                if (FaceMatchingConst.RES_NG != header.XStatus[0])
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The body is copied in 32 KB chunks until Read returns 0, so the full
                        // image is in memory before it is decrypted or decoded.
                        byte[] buff = new byte[32 * 1024]; // 32k
                        while (true)
                        {
                            int len = resStream.Read(buff, 0, buff.Length);
                            if (len > 0)
                            {
                                ms.Write(buff, 0, len);
                            }
                            else
                            {
                                break;
                            }
                        }
                        Trace.WriteLine("Json.GetImageFromBroker() Receved data length: " + ms.Length);

                        // The writes left the position at the end of the stream, so it is rewound;
                        // both the decryption and the bitmap decoding read from the current
                        // position.
                        ms.Seek(0, SeekOrigin.Begin);

                        bitmapImage.BeginInit();
                        // OnLoad makes EndInit decode the whole stream at once, which is what
                        // allows the memory streams to be closed right after EndInit without
                        // losing the image.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;

                        Uri rootUri = new Uri(url);
                        string key = null;

                        // The server whose IpAddr equals the URL host supplies the key; if several
                        // servers match, the last one wins, and if none matches, the key stays
                        // null.
                        foreach (XmlConfig.ServerInfo info in XmlConfig.GetAllServer())
                        {
                            if (info.IpAddr == rootUri.Host)
                            {
                                key = createEncryptKey(info.EncryptionKey);
                            }
                        }
                        // A null or empty key means the body is taken as plain image data;
                        // otherwise it is AES-decrypted using the hashed key.
                        if (!string.IsNullOrEmpty(key))
                        {
                            // 画像データを複合化
                            MemoryStream cp_ms = CryptgraphyAES.Decrypt(ms, key);
                            // The decrypted bytes are copied into a fresh stream so that the
                            // decryption stream can be closed while the bitmap still has a source
                            // to read during EndInit.
                            byte[] cp_MsByteData = cp_ms.ToArray();
                            bitmapImage.StreamSource = new MemoryStream(cp_MsByteData);
                            cp_ms.Close();
                            cp_ms.Dispose();
                            cp_ms = null;
                        }
                        else
                        {
                            bitmapImage.StreamSource = ms;
                        }
                        bitmapImage.EndInit();
                        // Freezing makes the bitmap read-only, so it can be handed to UI code on
                        // another thread.
                        bitmapImage.Freeze();


                        buff = null;
                        ms.Close();
                    }

                }
                else
                {
                    // An NG status yields null, which GetImageFromBroker treats as a failed
                    // attempt.
                    bitmapImage = null;
                }

                // The streams are closed on the success path; the finally block closes the
                // response again so it is also released when an exception is thrown.
                resStream.Close();
                res.Close();
                req.Abort();
                req = null;
                return bitmapImage;
            }
            catch (Exception e)
            {
                // All errors are swallowed here and only traced, and null is returned; only the
                // inner exception is logged, which may be null.
                Trace.WriteLine("Exception :JsonUtil GetImageFromBroker " + e.InnerException);
                return null;
            }
            finally
            {
                if (res != null)
                {
                    res.Close();
                }
            }
        }

        public BitmapImage GetImageFromFMNodeById(string imgId, int kind, string serverAddr)
        {
            BitmapImage ret = null;
            WebResponse res = null;
            try
            {

                //GETメッセージ
                dynamic req_json = new DynamicJson();
                // Unlike the broker request, the caller chooses the kind here, and no session id
                // is passed to CreateWebClient.
                req_json.kind = kind.ToString();
                req_json.img_matching_id = imgId;
                req_json.check_key = GetCheckKey();
                string contents = req_json.ToString();

                // The URL always uses plain http, with serverAddr as the host part and the
                // thumbnail path taken from the parameter table.
                string url = "http://" + serverAddr + ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_IF_URL, ParameterInfo.KEY2_GET_THUMBNAIL_FMNODE);
                HttpWebRequest req = CreateWebClient(url, null);

                Stream newStream = req.GetRequestStream();
                byte[] post = Encoding.ASCII.GetBytes(contents);
                newStream.Write(post, 0, post.Length);
                newStream.Close();

                //レスポンス
                res = req.GetResponse();

                //受信ストリーム取得
                Stream resStream = res.GetResponseStream();

                //ヘッダー情報を取り出す
                WebHeaderCollection wenHeader = res.Headers;
                InterfaceHeader header = new InterfaceHeader();
                header.XStatus = wenHeader.GetValues(InterfaceHeader.KEY_X_STATUS);

                BitmapImage bitmapImage = new BitmapImage();

                // The decoding below follows the same steps as GetImageFromBrokerSub: buffer the
                // body, rewind, look up the key by host, decrypt when a key exists, then decode
                // with OnLoad and freeze.
                if (FaceMatchingConst.RES_NG != header.XStatus[0])
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        byte[] buff = new byte[32 * 1024]; // 32k
                        while (true)
                        {
                            int len = resStream.Read(buff, 0, buff.Length);
                            if (len > 0) ms.Write(buff, 0, len);
                            else break;
                        }

                        ms.Seek(0, SeekOrigin.Begin);

                        bitmapImage.BeginInit();
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;

                        Uri rootUri = new Uri(url);
                        string key = null;
                        foreach (XmlConfig.ServerInfo info in XmlConfig.GetAllServer())
                        {
                            if (info.IpAddr == rootUri.Host)
                            {
                                key = createEncryptKey(info.EncryptionKey);
                            }
                        }
                        if (!string.IsNullOrEmpty(key))
                        {
                            // 画像データを複合化
                            MemoryStream cp_ms = CryptgraphyAES.Decrypt(ms, key);
                            byte[] cp_MsByteData = cp_ms.ToArray();
                            bitmapImage.StreamSource = new MemoryStream(cp_MsByteData);
                            cp_ms.Close();
                            cp_ms.Dispose();
                            cp_ms = null;
                        }
                        else
                        {
                            bitmapImage.StreamSource = ms;
                        }
                        bitmapImage.EndInit();
                        bitmapImage.Freeze();

                        buff = null;
                        ms.Close();
                    }

                }
                else
                {
                    bitmapImage.BeginInit();
                    // On an NG status, a built-in placeholder image from the assembly resources is
                    // returned instead of null; this branch does not freeze the bitmap.
                    bitmapImage.UriSource = new Uri("/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png", UriKind.Relative);
                    bitmapImage.EndInit();
                }

                resStream.Close();
                res.Close();
                req.Abort();
                req = null;

                ret = bitmapImage;
                return ret;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception :JsonUtil GetImageFromFMNodeById");
                // Unlike the broker path, failures here reach the caller as FaceMatchingException.
                throw new FaceMatchingException(e);
            }
            finally
            {
                if (res != null)
                {
                    res.Close();
                }
            }
        }

        // 人物検索履歴のサムネイル画像を取得する
        public BitmapImage GetThumbnailPersonSearch(string url, string searchInfoId, string id, out ErrResult err, int size = 120)
        {
            // err starts as null so it is always assigned, even if building the request throws
            // before GetImageByJson runs.
            err = null;
            try
            {
                //GETメッセージ
                dynamic req_json = new DynamicJson();

                req_json.search_info_id = searchInfoId;
                req_json.id_no = id;
                req_json.check_key = GetCheckKey();
                string contents = req_json.ToString();

                // The download, the size handling and the filling of err are all left to
                // GetImageByJson; the session id is sent with the request.
                return GetImageByJson(url, contents, CommonUtil.GetSessionId(), size, out err);
            }
            catch (Exception)
            {
                // Exceptions become a null image; err then keeps whatever value it held when the
                // exception was thrown.
                return null;
            }
        }

        /// <summary>
        /// Sends the same request body as GetThumbnailPersonSearch but hands it to
        /// GetImageByJsonAsync and returns nothing; errors raised while starting the request are
        /// only traced.
        /// </summary>
        public void GetThumbnailPersonSearchAsync(string url, string searchInfoId, string id, int size = 120)
        {
            try
            {

                // URLから https://もしくはhttp://を判定し、接続先FMに必要なポートへ変更
                // 特に認証機能 暗号化通信に対応
                int httpsFlg = url.IndexOf(":443");
                if (httpsFlg >= 0)
                {
                    url = url.Replace("http://", "https://");
                }
                else
                {
                    httpsFlg = url.IndexOf("https://");
                    if (httpsFlg >= 0)
                    {
                        url = url.Replace(":80", ":443");
                    }
                }

                //GETメッセージ
                dynamic req_json = new DynamicJson();

                req_json.search_info_id = searchInfoId;
                req_json.id_no = id;
                req_json.check_key = GetCheckKey();
                string contents = req_json.ToString();

                GetImageByJsonAsync(url, contents, CommonUtil.GetSessionId(), size);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception :JsonUtil GetThumbnailPersonSearchAsync " + e.ToString());
            }
        }

        #region 接続認証関連
        /// <summary>
        /// 暗号化キーの作成処理
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string createEncryptKey(string key)
        {
            // 未入力ならそのまま返す
            if (string.IsNullOrEmpty(key))
            {
                // A null or empty key is returned unchanged; callers treat that as meaning no
                // decryption.
                return key;
            }

            string encryptionKey = key;
            try
            {
                // 暗号化キーをハッシュ化させる
                if (CommonUtil.EncryptHashType == CommonUtil.EHASHTYPE.E_SHA256)
                {
                    // CommonUtil.EncryptHashType chooses between the two hashes; both yield a
                    // 32-character lowercase hex string, so the key length does not depend on the
                    // setting.
                    using (var SHA256 = System.Security.Cryptography.SHA256.Create())
                    {
                        byte[] sha256Data = SHA256.ComputeHash(Encoding.UTF8.GetBytes(key));
                        SHA256.Clear();
                        StringBuilder builder256 = new StringBuilder();
                        // Only the first 16 of the 32 SHA-256 bytes are used, each written as two
                        // hex digits, which gives 32 characters.
                        for (int i = 0; i < 16; i++)
                        {
                            builder256.Append(sha256Data[i].ToString("x2"));
                        }
                        encryptionKey = builder256.ToString();
                    }
                }
                else
                {
                    //MD5計算オブジェクトの作成
                    using (MD5 md5 = MD5.Create())
                    {
                        //文字列をbyte型配列に変換する
                        byte[] md5Data = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                        md5.Clear();

                        //byte配列を16進数の文字列に変換
                        StringBuilder builder = new StringBuilder();
                        // An MD5 digest is 16 bytes, so writing every byte as two hex digits also
                        // gives 32 characters.
                        foreach (byte b in md5Data)
                        {
                            builder.Append(b.ToString("x2"));
                        }

                        encryptionKey = builder.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                // Any hashing failure is rethrown wrapped in FaceMatchingException, so the fetch
                // methods either treat it as a failed attempt (broker) or pass it on (node).
                throw new FaceMatchingException(e);
            }

            return encryptionKey;
        }
        #endregion
    }
}
