/*
 * Loads the detail record of one registered person from the broker and fills this control's state
 * from it. It posts a detail request built from personData.rt_alarm_matching_info_id, decrypts the
 * personal fields with a key derived from the broker's encryption setting, and copies them into
 * personData and lastNameTB. It then walks sect_result once per face image, filling the per-face
 * image, ID and eye arrays and collecting the area entries. Finally it finds the first unused
 * numeric suffix and builds the ID that a newly added face would get.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using PersonRegist.Properties;

namespace PersonRegist
{
    /// <summary>
    /// UCRegistFaceImage.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {
        /// <summary>人物詳細初期化処理
        /// </summary>
        private void initializesPersonDetail() {
            try {
                var util = new JsonUtil();
                string req = util.CreateJsonForRegistDetail(personData.rt_alarm_matching_info_id);

                var header = new InterfaceHeader();
                XmlConfig.ServerInfo broker = XmlConfig.GetBrokerNode();
                // JSON送受信（登録画像詳細取得）
                string json = util.PostJson(CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_REGISTERED_DETAIL, broker.IpAddr, broker.Port), req, header);

                // A status other than RES_OK records the error in resOpe and eResult, but only
                // RES_NG stops the fields being filled below, so any other non-OK status both
                // records an error and loads the data.
                if (FaceMatchingConst.RES_OK != header.XStatus[0]) {
                    // ビジネスエラー
                    resOpe = -1;
                    eResult = new ErrResult(0, header);
                }

                // 処理に成功した場合のみ設定を行う
                if (FaceMatchingConst.RES_NG != header.XStatus[0])
                {
                    dynamic response = util.JsonToDynamicData(json);

                    // On the add screen, when the person already has MAX_FACE_REGIST or more
                    // faces, only the face counts are set and nothing else is loaded.
                    if ( (REGIST_CLASS.DISP_ADD == screenClass) && (MAX_FACE_REGIST <= response.data_count) )
                    {
                        registFaces = MAX_FACE_REGIST;
                        orgRegistFaces = registFaces;
                        return;
                    }
                    //matchingListIdを取得
                    matchingListId = (string)response.matching_list_id;
                    // 暗号鍵の作成
                    string key = util.createEncryptKey(broker.EncryptionKey);
                    // 取得した個人情報を設定
                    if (!string.IsNullOrEmpty(key))
                    {
                        // 姓
                        if (response.IsDefined("last_name") && response.last_name != null)
                        {
                            // Each field is decrypted only when the key is non-empty and the field
                            // is present and non-null; otherwise the received value is used
                            // unchanged.
                            response.last_name =
                                CryptgraphyAES.Decrypt(
                                    response.last_name, key);
                        }
                        // 名
                        if (response.IsDefined("first_name") && response.first_name != null)
                        {
                            response.first_name =
                                CryptgraphyAES.Decrypt(
                                    response.first_name, key);
                        }
                        // 年齢
                        if (response.IsDefined("age") && response.age != null)
                        {
                            response.age =
                                CryptgraphyAES.Decrypt(
                                    response.age, key);
                        }
                        // 性別
                        if (response.IsDefined("sex") && response.sex != null)
                        {
                            response.sex =
                                CryptgraphyAES.Decrypt(
                                    response.sex, key);
                        }
                        // 備考
                        if (response.IsDefined("remarks") && response.remarks != null)
                        {
                            response.remarks =
                                CryptgraphyAES.Decrypt(
                                    response.remarks, key);
                        }
                    }

                    // 登録画像詳細レスポンスの取得
                    personData.name = (string)response.first_name;
                    // The last name goes straight into the text box, not into personData.
                    lastNameTB.Text = (string)response.last_name;
                    personData.age = (string)response.age;
                    personData.remarks = (string)response.remarks;
                    personData.sensitivity = (string)response.threshold;
                    //「登録撤回要求中」パラメータを格納
                    personData.matchingStatus = (string)response.matching_status;
                    // 性別
                    string sex = (string)response.sex;
                    // Any value other than MAN or WOMAN, including null, maps to the STR_03_015
                    // resource.
                    if (sex == FaceMatchingConst.MAN)
                    {
                        personData.sex = Properties.Resources.STR_03_013;
                    }
                    else if (sex == FaceMatchingConst.WOMAN)
                    {
                        personData.sex = Properties.Resources.STR_03_014;
                    }
                    else
                    {
                        personData.sex = Properties.Resources.STR_03_015;
                    }
                    // カテゴリーを設定
                    string category = (string) response.category;
                    SortedList<int, string> dic = CommonUtil.CategoryList;
                    // If the category is not numeric, category_num is 0, so the entry with key 0
                    // is used if there is one; otherwise the category stays empty.
                    int.TryParse(category, out int category_num);
                    personData.category = "";
                    foreach (KeyValuePair<int, string> kvp in dic)
                    {
                        if (kvp.Key == category_num)
                        {
                            personData.category = kvp.Value;
                            break;
                        }
                    }
                    personData.display_status = (string)response.display_status;


                    // 登録画像詳細レスポンスの取得

                    int[] idxFinder = new int[10];
                    int faces = 0;
                    // The face with the lowest img_id below 1000 becomes the main face; for
                    // img_ids 3, 1, 2 mainFaceIndex ends at 1. If no img_id is below 1000,
                    // mainFaceIndex keeps its earlier value.
                    int score = 1000;
                    setarea = new List<SaveArea>();
                    foreach (var data in response.sect_result)
                    {
                        try
                        {
                            // These are overwritten for every face, so the last face's values
                            // remain; if reading them throws, they fall back to an empty date and
                            // "0".
                            personData.expireDate = (string)data.expire_date;
                            personData.deleteType = (string)data.delete_type_flg;
                        }
                        catch (Exception)
                        {
                            personData.expireDate = string.Empty;
                            personData.deleteType = "0";
                        }

                        // A non-numeric img_id throws here, and the whole load fails through the
                        // outer catch.
                        int s = int.Parse(data.img_id);

                        if (score > s)
                        {
                            score = s;
                            mainFaceIndex = faces;
                        }

                        // 登録画像バイナリをBitmapImgに格納
                        initRegImage[faces] = util.ConvUriToImage(data.registered_img_binary);

                        // 撤回要求のためにオリジナルの人物詳細IDを取得
                        orgRtAlarmMatchingInfoId[faces] = (string)data.rt_alarm_matching_info_id;
                        // The working ID starts equal to the received one, and
                        // orgRtAlarmMatchingInfoId keeps the received value.
                        rtAlarmMatchingInfoId[faces] = orgRtAlarmMatchingInfoId[faces];

                        int index;
                        try
                        {
                            // 人物詳細IDの連番部分を解析し0～9の値に変換する
                            int i = rtAlarmMatchingInfoId[faces].LastIndexOf(":");
                            // The text after the last colon is the slot number, so "x:3" gives 3.
                            // Without a colon the whole ID is parsed, and any parse failure gives
                            // slot 0.
                            index = int.Parse(rtAlarmMatchingInfoId[faces].Substring(i + 1));
                        }
                        catch
                        {
                            index = 0;
                        }
                        // Only slots below MAX_FACE_REGIST are marked as used in idxFinder.
                        if (index < MAX_FACE_REGIST)
                        {
                            idxFinder[index] = 1;
                        }
                        // The eye positions are read from this face's data into orgEye, and eye is
                        // then filled from orgEye through Copy.
                        orgEye[faces].DynamicToPosion(data);
                        // 目の位置情報
                        eye[faces].Copy(orgEye[faces]);

                        // Area groups are read only when _ver is at least 2.0 and _unreg is set.
                        if (2.0f <= _ver && _unreg)
                        {
                            //20151201 追加機能 エリア再生対応
                            if (data.IsDefined("area_group") == true)
                            {
                                foreach (var area in data.area_group)
                                {
                                    // area_id can arrive as a string or a number; a string that
                                    // fails GetInt becomes -1, and negative IDs are skipped.
                                    int area_id = (area.area_id is string) ? CommonUtil.GetInt(area.area_id, -1) : area.area_id;
                                    if (area_id >= 0)
                                    {
                                        // Areas already added from an earlier face are not added
                                        // again, so setarea holds each area ID at most once per
                                        // load.
                                        if (setarea.Find(savedArea => savedArea.s_area_id == area_id) == null)
                                        {
                                            // The name and order number come from the matching
                                            // entries in allarea. An ID that has no match in
                                            // allarea adds nothing.
                                            foreach (var zoneInfo in allarea)
                                            {
                                                if (zoneInfo.s_area_id == area_id)
                                                {
                                                    SaveArea p_area = new SaveArea()
                                                    {
                                                        s_area_id = (int)zoneInfo.s_area_id,
                                                        s_area_name = (string)zoneInfo.s_area_name,
                                                        s_area_order_no = (int)zoneInfo.s_area_order_no,
                                                    };
                                                    setarea.Add(p_area);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        faces++;
                    }

                    // 表示する人物の数
                    registFaces = faces;
                    // The counts and main index are saved as originals once the loop ends, so the
                    // live values can later differ from them.
                    orgRegistFaces = registFaces;
                    orgMainFaceIndex = mainFaceIndex;

                    // Finds the lowest unused slot. With slots 0, 1 and 3 used, nextidx is 2 and
                    // the new ID ends in ":2". If all slots are used, nextidx equals
                    // MAX_FACE_REGIST.
                    int nextidx = 0;
                    while (nextidx < MAX_FACE_REGIST)
                    {
                        if (idxFinder[nextidx] == 0)
                        {
                            break;
                        }
                        nextidx++;
                    }
                    newRtAlarmMatchingInfoId = personData.rt_alarm_matching_info_id + ":" + nextidx;
                }
            } catch (Exception e) {
                // Any failure in this method, including a failed request or parse, is rethrown
                // wrapped in FaceMatchingException.
                throw new FaceMatchingException(e);
            }
        }
    }
}
