/*
 * Builds JSON request bodies with DynamicJson for registering face images, registering attributes
 * only, querying cameras and updating one alarm's notification status. Each method starts a fresh
 * DynamicJson and sets scalar keys. Each except the camera-name builder also sets a check_key from
 * GetCheckKey. Each then converts an ArrayList of anonymous objects to an array under a sect_* key
 * and returns json.ToString(). Any exception inside a method is wrapped in FaceMatchingException,
 * and the two registration builders first write a trace line naming themselves.
 */
using Codeplex.Data;
using System;
using System.Collections;
using System.Diagnostics;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// JSON用ユーティリティー
    /// HTTPのレスポンスやリクエストを生成する
    /// </summary>
    public partial class JsonUtil
    {
        #region JSONを生成する関数

        /// <summary>
        /// 画像登録時のJSONを作成する
        /// </summary>
        /// <param name="dataCount">データ件数</param>
        /// <param name="regImagCondList">登録条件リスト</param>
        /// <param name="rt_alarm_id">アラームID</param>
        /// <returns>Json文字列</returns>
        public string CreateJsonForRegistImg2(string dataCount, ArrayList regImagCondList, int rt_alarm_id)
        {
            try
            {
                dynamic json = new DynamicJson();

                // チェックキーを生成
                json.data_count = dataCount;
                // dataCount is copied through as given and is not derived from the length of
                // regImagCondList here.
                json.check_key = GetCheckKey();

                var l = new ArrayList();
                // Both settings are read once per call before the loop, so every face in the
                // request gets the same encoding choice. jpeg_quality is used only when JpegRegist
                // is nonzero.
                int jpeg_regist = CommonUtil.GetAsInt("JpegRegist");
                int jpeg_quality = CommonUtil.GetAsInt("JpegQuality");
                // Each ArrayList element is cast to RegImageCond. An element of another type, or a
                // null list, throws inside the try and comes out as FaceMatchingException.
                foreach (RegImageCond condList in regImagCondList)
                {
                    // Holds one faces array per registration condition, which is nested under that
                    // condition's faces key further down.
                    var list = new ArrayList();
                    foreach (RegFaces faceDetail in condList.faces)
                    {
                        // A face with no image bytes is sent as a reference to an existing
                        // matching result. Its img_matching_id is the face's own
                        // rtAlarmMatchingInfoId and face_image is an empty string.
                        if (faceDetail.imgBinary == null)
                        {
                            // Eye coordinates are included only when bEyeRegist is true. Otherwise
                            // the four estimated_*_eye_* keys are left out of the JSON entirely
                            // rather than sent as zero or null, because a different anonymous type
                            // is built.
                            if (faceDetail.eye.bEyeRegist == true)
                            {
                                {
                                    list.Add(new
                                    {
                                        img_matching_id = faceDetail.rtAlarmMatchingInfoId,
                                        face_image_id = faceDetail.imgId,
                                        face_image = "",
                                        estimated_right_eye_x = faceDetail.eye.rightX,
                                        estimated_right_eye_y = faceDetail.eye.rightY,
                                        estimated_left_eye_x = faceDetail.eye.leftX,
                                        estimated_left_eye_y = faceDetail.eye.leftY,
                                    });
                                }
                            }
                            else
                            {
                                //探し物リアルの照合結果情報IDと顔画像情報IDのみでestimated_eye_posは無し
                                {
                                    list.Add(new
                                    {
                                        img_matching_id = faceDetail.rtAlarmMatchingInfoId,
                                        face_image_id = faceDetail.imgId,
                                        face_image = "",
                                    });
                                }
                            }
                        }
                        else
                        {
                            // This branch is for faces carrying image bytes, which are sent
                            // Base64-encoded in face_image.
                            string face_image2;

                            //jpgの場合はエンコードし直さない
                            if (jpeg_regist == 0)
                            {
                                // When JpegRegist is 0, the bytes are Base64-encoded as they are,
                                // with no re-encoding.
                                face_image2 = ConvImageToBase64(faceDetail.imgBinary);
                            }
                            else
                            {
                                // Any nonzero JpegRegist re-encodes the image as JPEG at
                                // jpeg_quality before Base64 encoding.
                                face_image2 = ConvImageToJpegBase64_2(faceDetail.imgBinary, jpeg_quality);
                            }

                            // For faces with new images, the id is composed here rather than read
                            // from the face. For example, matching_list_id "12" and rt_alarm_id
                            // 345 give "12:345". Every image-bearing face in the same condition
                            // shares this id.
                            string match = condList.matching_list_id + ":" + rt_alarm_id.ToString();
                            // This is the same eye-coordinate split as for faces without images:
                            // the coordinate keys are present only when bEyeRegist is true.
                            if (faceDetail.eye.bEyeRegist == true)
                            {
                                list.Add(new
                                {
                                    img_matching_id = match,
                                    face_image_id = faceDetail.imgId,
                                    face_image = face_image2,
                                    estimated_right_eye_x = faceDetail.eye.rightX,
                                    estimated_right_eye_y = faceDetail.eye.rightY,
                                    estimated_left_eye_x = faceDetail.eye.leftX,
                                    estimated_left_eye_y = faceDetail.eye.leftY,
                                });
                            }
                            else
                            {
                                list.Add(new
                                {
                                    img_matching_id = match,
                                    face_image_id = faceDetail.imgId,
                                    face_image = face_image2,
                                });
                            }
                        }
                    }

                    // Builds one entry per condition with its attributes and its faces. category
                    // is sent here but not in the attribute-only payload.
                    l.Add(new
                    {
                        last_name = condList.lastName,
                        first_name = condList.firstName,
                        age = condList.age,
                        sex = condList.sex,
                        remarks = condList.remarks,
                        registration_status = condList.registrationStatus,
                        matching_status = condList.matchingStatus,
                        sensitivity = condList.sensitivity,
                        category = condList.category,
                        matching_list_id = condList.matching_list_id,
                        display_status = condList.display_status,
                        faces = list,
                        expire_date = condList.expire_date,
                        delete_type_flg = condList.delete_type_flg
                    });
                }

                // The ArrayList is turned into object[] so DynamicJson writes it as a JSON array,
                // with each anonymous object's property names as keys. An empty regImagCondList
                // yields an empty sect_regist array.
                json.sect_regist = l.ToArray();

                // JSONを出力
                return json.ToString();
            }
            catch (Exception e)
            {
                // The trace names the failing builder before the original exception is wrapped and
                // rethrown.
                Trace.WriteLine("Exception :JsonUtil CreateJsonForRegistImg2");
                throw new FaceMatchingException(e);
            }
        }


        /// <summary>
        /// 属性登録時のJSONを作成する
        /// </summary>
        /// <returns>Json文字列</returns>
        public string CreateJsonForRegistAttr(string dataCount, ArrayList regImagCondList)
        {
            try
            {
                dynamic json = new DynamicJson();

                // チェックキーを生成
                json.data_count = dataCount;
                json.check_key = GetCheckKey();

                var l = new ArrayList();
                // Uses the same per-condition fields as the image registration, but without faces
                // and without category.
                foreach (RegImageCond condList in regImagCondList)
                {
                    l.Add(new
                    {
                        last_name = condList.lastName,
                        first_name = condList.firstName,
                        age = condList.age,
                        sex = condList.sex,
                        remarks = condList.remarks,
                        registration_status = condList.registrationStatus,
                        matching_status = condList.matchingStatus,
                        sensitivity = condList.sensitivity,
                        matching_list_id = condList.matching_list_id,
                        display_status = condList.display_status,
                        expire_date = condList.expire_date,
                        delete_type_flg = condList.delete_type_flg
                    });
                }

                // An empty regImagCondList produces an empty sect_regist array, not a missing key.
                json.sect_regist = l.ToArray();

                // JSONを出力
                return json.ToString();
            }
            catch (Exception e)
            {
                // Writes a trace line before wrapping, as the image registration builder does.
                Trace.WriteLine("Exception :JsonUtil CreateJsonForRegistAttr");
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// カメラ台数指定取得時のJSONを作成する
        /// </summary>
        /// <param name="startDate">取得開始日時</param>
        /// <param name="range">取得範囲</param>
        /// <param name="guidList">カメラGUIDリスト</param>
        /// <returns>Json文字列</returns>
        public string CreateJsonForWaitTime(string startDate, string range, ArrayList guidList)
        {
            try
            {
                dynamic json = new DynamicJson();

                // チェックキーを生成
                json.check_key = GetCheckKey();
                // startDate and range are passed through as strings unchanged, with no parsing or
                // validation here.
                json.start_date = startDate;
                json.range = range;

                // sect_camera is left out entirely when guidList is null or empty, rather than
                // being sent as an empty array.
                if (guidList != null && guidList.Count > 0)
                {
                    var l = new ArrayList();
                    // Each element is cast to string, so a non-string element throws and is
                    // wrapped in FaceMatchingException.
                    foreach (string guid in guidList)
                    {
                        l.Add(new
                        {
                            camera_guid = guid
                        });
                    }

                    json.sect_camera = l.ToArray();
                }

                // JSONを出力
                return json.ToString();
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// カメラ台数指定取得時のJSONを作成する
        /// </summary>
        /// <param name="guidList">カメラGUIDリスト</param>
        /// <returns>Json文字列</returns>
        public string CreateJsonForWaitTimeCameraName(ArrayList guidList)
        {
            try
            {
                // No check_key is set and guidList is not checked for null. A null list throws
                // inside the try and is wrapped, while an empty list gives an empty sect_camera
                // array.
                dynamic json = new DynamicJson();

                var l = new ArrayList();
                foreach (string guid in guidList)
                {
                    l.Add(new
                    {
                        camera_guid = guid
                    });
                }
                json.sect_camera = l.ToArray();

                // JSONを出力
                return json.ToString();
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }
        

        /// <summary>
        /// REST API I/F(T5.90.3.3 rt_alarm_updateで使用)のJSONを作成する
        /// </summary>
        /// <param name="img_matching_id">探し物リアルの照合結果情報ID</param>
        /// <param name="server_id">MakingPlus管理下にあるサーバーのユニークID</param>
        /// <param name="notification_status">通知ステータス (未通知＝0/通知済＝1/正常通知＝2)</param>
        /// <param name="proc_kind">true:fm_service_alarm_info_get返却情報登録、false:rt_alarm_update登録</param>
        /// <returns>Json文字列</returns>
        public string CreateJsonForRTAlarmUpdate(string img_matching_id, string server_id, string notification_status, bool proc_kind)
        {
            try
            {
                dynamic json = new DynamicJson();

                // チェックキーを生成
                json.check_key = GetCheckKey();
                // data_count is fixed at "1" because sect_data always holds exactly one entry.
                json.data_count = "1";

                var l = new ArrayList();
                {
                    l.Add(new
                    {
                        img_matching_id = img_matching_id,
                        server_id = server_id,
                        notification_status = notification_status,
                        proc_kind = proc_kind ? "1" : "0"
                    });
                }

                // Even the single entry is sent as a one-element JSON array under sect_data.
                json.sect_data = l.ToArray();

                // JSONを出力
                return json.ToString();
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        #endregion
    }
}
