/*
 * Loads the stored detail of one registered person from the broker into this control's state.
 * initializesPersonDetail posts a request built from personData.rt_alarm_matching_info_id,
 * decrypts the personal text fields when a key can be created, and maps the reply into personData.
 * It then walks sect_result to fill the per-face arrays with image, id and eye positions, and sets
 * the face count and main face index together with their org copies.
 */
namespace Lorvolin.FaceMatching.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Lorvolin.FaceMatching.Utilitys;

    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {
        #region Method

        #region Initialize

        private void initializesPersonDetail()
        {
            try
            {
                JsonUtil json = new JsonUtil();
                string postData = json.CreateJsonForRegistDetail(personData.rt_alarm_matching_info_id);

                InterfaceHeader header = new InterfaceHeader();
                XmlConfig.ServerInfo broker = XmlConfig.GetBrokerNode();
                string jsonQuery = json.PostJson(CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_REGISTERED_DETAIL, broker.IpAddr, broker.Port), postData, header);

                // The status is read from the header passed to PostJson; when it is NG, no person
                // or face state is changed.
                if (FaceMatchingConst.RES_NG != header.XStatus[0])
                {
                    dynamic item = json.JsonToDynamicData(jsonQuery);
                    // On screen class 3, a person who already has MAX_FACE_REGIST or more faces
                    // only gets both counts set to that maximum, and the method returns before any
                    // person field or image is loaded.
                    if (screenClass == 3 && item.data_count >= MAX_FACE_REGIST)
                    {
                        registFaces = MAX_FACE_REGIST;
                        orgRegistFaces = registFaces;
                        return;
                    }

                    matchingListId = item.matching_list_id;
                    string key = json.createEncryptKey(broker.EncryptionKey);

                    // When no key is created, every field is used exactly as received.
                    if (!string.IsNullOrEmpty(key))
                    {
                        if (item.IsDefined("last_name") && item.last_name != null)
                        {
                            item.last_name = CryptgraphyAES.Decrypt(item.last_name, key);
                        }

                        if (item.IsDefined("first_name") && item.first_name != null)
                        {
                            item.first_name = CryptgraphyAES.Decrypt(item.first_name, key);
                        }

                        if (item.IsDefined("age") && item.age != null)
                        {
                            item.age = CryptgraphyAES.Decrypt(item.age, key);
                        }

                        if (item.IsDefined("sex") && item.sex != null)
                        {
                            item.sex = CryptgraphyAES.Decrypt(item.sex, key);
                        }

                        if (item.IsDefined("remarks") && item.remarks != null)
                        {
                            item.remarks = CryptgraphyAES.Decrypt(item.remarks, key);
                        }
                    }

                    personData.name = item.first_name + " " + item.last_name;
                    personData.age = item.age;
                    personData.remarks = item.remarks;
                    personData.sensitivity = item.threshold;
                    personData.matchingStatus = item.matching_status;
                    string sex = item.sex;
                    // Any sex value other than MAN or WOMAN, including null, is shown with the
                    // third resource string.
                    if (sex == FaceMatchingConst.MAN)
                        personData.sex = Lorvolin.FaceMatching.Properties.Resources.STR_03_013;//男性
                    else if (sex == FaceMatchingConst.WOMAN)
                        personData.sex = Lorvolin.FaceMatching.Properties.Resources.STR_03_014;//女性
                    else
                        personData.sex = Lorvolin.FaceMatching.Properties.Resources.STR_03_015;//不明

                    string category = item.category;
                    SortedList<int, string> list = CommonUtil.CategoryList;
                    int iCategory;
                    // A category that fails to parse becomes 0, so the name stays empty unless
                    // CategoryList has a key 0.
                    int.TryParse(category, out iCategory);
                    personData.category = "";
                    foreach (KeyValuePair<int, string> pair in list)
                    {
                        if (pair.Key == iCategory)
                        {
                            personData.category = pair.Value;
                            break;
                        }
                    }

                    personData.display_status = item.display_status;

                    // If reading either value throws, both fall back together to an empty expiry
                    // date and delete type "0", even if expireDate was already assigned.
                    try
                    {
                        personData.expireDate = item.expire_date;
                        personData.deleteType = item.delete_type_flg;
                    }
                    catch (Exception ex)
                    {
                        personData.expireDate = string.Empty;
                        personData.deleteType = "0";
                    }

                    // The face with the lowest img_id below 1000 becomes the main face. For
                    // img_ids 5, 2 and 7, mainFaceIndex ends at 1. If every id is 1000 or more,
                    // mainFaceIndex keeps its previous value.
                    int index = 0;
                    int resImg = 1000;

                    foreach (dynamic info in item.sect_result)
                    {
                        int imageId = Int32.Parse(info.img_id);
                        if (resImg > imageId)
                        {
                            resImg = imageId;
                            mainFaceIndex = index;
                        }

                        // Each face fills the next slot of the per-face arrays, so the number of
                        // sect_result entries must not exceed their length.
                        initRegImage[index] = json.ConvUriToImage(info.registered_img_binary);
                        orgRtAlarmMatchingInfoId[index] = info.rt_alarm_matching_info_id;
                        // The working id and eye position start equal to their org copies.
                        rtAlarmMatchingInfoId[index] = orgRtAlarmMatchingInfoId[index];
                        orgEye[index].DynamicToPosion(info);
                        eye[index].Copy(orgEye[index]);
                        index++;
                    }

                    // The face count equals the number of entries in sect_result.
                    registFaces = index;
                    orgRegistFaces = registFaces;
                    orgMainFaceIndex = mainFaceIndex;
                }
            }
            catch (System.Exception ex)
            {
                // Every failure, including a parse error on img_id, reaches the caller as a
                // FaceMatchingException.
                throw new FaceMatchingException(ex);
            }
        }
        #endregion

        #endregion
    }
}
