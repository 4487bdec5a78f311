/*
 * Handles the OK button of the face image window: it validates the age and expiry inputs, builds
 * one RegImageCond from the form fields and the face list, checks the server connection, and then
 * posts the same JSON to every configured server. When at least one server accepts, it rebuilds
 * personData from the request and the response, resets the form, sets resOpe to 1 and closes. When
 * no server accepts, a dialog explains why and the window stays open. The face arrays
 * registListImages, rtAlarmMatchingInfoId and eye are read in parallel by face position, and
 * screenClass 2 and 3 reuse the existing person's IDs instead of generating new ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 顔画像追加画面
    /// </summary>
    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {
        /// <summary>
        /// OKボタン押下時の登録処理
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Any exception raised here, including a failed parse of the slider value or an index
            // error in the face arrays, goes to the catch at the end instead of leaving the window
            // half-updated.
            try
            {
                // 入力チェック(年齢)
                if (!string.IsNullOrEmpty(ageTB.Text))
                {
                    if (!string.IsNullOrEmpty(ageTB.Text))
                    {
                        // An empty age is allowed. Text that does not parse as an integer is
                        // forced to -1 so it fails the range test. For example, "abc" and "151"
                        // are rejected, while "0" and "150" pass.
                        int listMin = -1;
                        if (!int.TryParse(ageTB.Text, out listMin)) { listMin = -1; }
                        if (listMin < 0 || listMin > 150)
                        {
                            MessageBox.Show(Properties.Resources.STR_03_024, Properties.Resources.STR_03_001, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                    }
                }

                // 入力チェック(有効期限)
                if (this.checkboxExpireDate.IsVisible && this.checkboxExpireDate.IsChecked == true)
                {
                    // The expiry date is checked only when its checkbox is both visible and
                    // ticked, and a date earlier than now stops the save.
                    if (getExpireDateTime() < DateTime.Now)
                    {
                        MessageBox.Show(Properties.Resources.STR_03_042, Properties.Resources.STR_03_001, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                // When s_flg is false or no preview image is loaded, the whole save is skipped and
                // the else branch at the end closes the window with resOpe 0.
                if (s_flg  && previewImage.Source != null)
                {
                    RegImageCond cond = new RegImageCond();
                    ArrayList targetList = new ArrayList();
                    string itake;
                    SortedList<int, string> CategoryList = CommonUtil.CategoryList;

                    //一致結果ID
                    if ((screenClass == 2) || (screenClass == 3))
                    {
                        // Edit-style screens (class 2 or 3) keep the existing matching info ID and
                        // list ID so the server updates that person. Other screens build fresh IDs
                        // from the MAC address plus a millisecond timestamp.
                        cond.rtAlearmMatchingInfoId = personData.rt_alarm_matching_info_id;
                        cond.matching_list_id = matchingListId;
                    }
                    else
                    {
                        cond.rtAlearmMatchingInfoId = GetMacAddress() + ":" + DateTime.Now.ToString("yyyyMMddHHmmssfff", System.Globalization.CultureInfo.InvariantCulture);
                        cond.matching_list_id = GetMacAddress() + ":" + DateTime.Now.ToString("yyyyMMddHHmmssfff", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    // お名前(姓)
                    itake = (string.IsNullOrEmpty(lastNameTB.Text)) ? string.Empty : lastNameTB.Text; cond.lastName = itake;

                    // お名前(名)
                    itake = (string.IsNullOrEmpty(firstNameTB.Text)) ? string.Empty : firstNameTB.Text; cond.firstName = itake;

                    // 年齢
                    itake = (string.IsNullOrEmpty(ageTB.Text)) ? string.Empty : ageTB.Text; cond.age = itake;

                    // 性別
                    if (genderRB1.IsChecked == true)
                    {
                        cond.sex = "0";
                    }
                    else if (genderRB2.IsChecked == true)
                    {
                        cond.sex = "1";
                    }
                    else
                    {
                        cond.sex = "-1";
                    }

                    // 備考
                    itake = (string.IsNullOrEmpty(remarksTB.Text)) ? string.Empty : remarksTB.Text; cond.remarks = itake;

                    // カテゴリー
                    if (ComboCategory.SelectedItem == null)
                    {
                        cond.category = "0"; //未分類
                    }
                    else
                    {
                        // The combo shows category names, so the code maps the selected text back
                        // to its key in CategoryList. If no name matches, itemIdx stays 0.
                        string itemStr = ComboCategory.SelectedItem.ToString();
                        int itemIdx = 0;
                        foreach (KeyValuePair<int, string> item in CategoryList)
                        {
                            if (item.Value == itemStr)
                            {
                                itemIdx = item.Key;
                                break;
                            }
                        }
                        cond.category = itemIdx.ToString();
                    }

                    // 表示・非表示
                    if (chk_Disp.IsChecked == true)
                    {
                        cond.display_status = "0";
                    }
                    else
                    {
                        cond.display_status = "1";
                    }

                    // 感度
                    cond.sensitivity = ((int)(double.Parse(uc_Sliderbar.SliderSimilarity, CultureInfo.GetCultureInfo("en-US")) * 1000)).ToString();

                    //登録状態
                    if ((screenClass == 2) || (screenClass == 3))
                    {
                        // For existing persons, no registered image is sent and the current
                        // matchingStatus is kept. For new ones, the preview image is sent as the
                        // registered image.
                        cond.registrationStatus = "0";
                        cond.matchingStatus = personData.matchingStatus;
                        cond.registeredImgBinary = null;
                    }
                    else
                    {
                        cond.registrationStatus = "0";
                        cond.matchingStatus = "0";
                        cond.registeredImgBinary = (BitmapImage)previewImage.Source; // プレビュー画像
                    }

                    // Face
                    int regFaceCount = registFaces;
                    // The count of faces to send is the existing faces plus one more when a new
                    // face was added in this session.
                    if (isNewFaceAdd) regFaceCount++;

                    // The main face always gets imgId "0", and the other faces are numbered from 1
                    // in list order, skipping the main one. With three faces and mainFaceIndex 1,
                    // the IDs are "1", "0" and "2".
                    int i = 1;
                    ArrayList faceList = new ArrayList();
                    for (int j = 0; j < regFaceCount; j++)
                    {
                        RegFaces faces = new RegFaces();
                        if (j == mainFaceIndex)
                            faces.imgId = "0";
                        else
                            faces.imgId = string.Format("{0}", i++);

                        // A face that has no matching info ID yet is sent with its image. A face
                        // that already has one is sent without an image, because its ID is sent in
                        // its place.
                        if (rtAlarmMatchingInfoId[j] == null)
                            faces.imgBinary = (BitmapImage)registListImages[j].Source;
                        else
                            faces.imgBinary = null; ;

                        faces.rtAlarmMatchingInfoId = rtAlarmMatchingInfoId[j];

                        // The eye data for face j is copied into the new RegFaces object through
                        // its Copy method.
                        faces.eye.Copy(eye[j]);
                        faceList.Add(faces);
                    }
                    cond.faces = faceList;

                    //有効期限
                    if (this.checkboxExpireDate.IsVisible && this.checkboxExpireDate.IsChecked == true)
                    {
                        // The local expiry time is converted to UTC and sent with minute
                        // precision. When no expiry is set, expire_date is left as it was and
                        // delete_type_flg is "3".
                        cond.expire_date = getExpireDateTime().ToUniversalTime().ToString("yyyy-MM-ddTHH:mm");
                        if (radioDeleteTypeDelete.IsChecked == true)
                        {
                            cond.delete_type_flg = "2";
                        }
                        else
                        {
                            cond.delete_type_flg = "3";
                        }
                    }
                    else // チェックボックスが非表示もしくはfalse
                    {
                        cond.delete_type_flg = "3";
                    }


                    // Insert実行
                    targetList.Add(cond);
                    JsonUtil json = new JsonUtil();
                    //サーバーエラー情報
                    Boolean errFlg = false;   //true;エラーレスポンスを取得。 false:エラー情報無し。
                    string ret = "";
                    string errRet = "";

                    // サーバー生死チェック
                    SERVER_STATUS check = CheckConnectionServer();
                    // Posting happens only when the connection check returns SERVER_OK. Any other
                    // status leaves errRet empty, so the failure dialog below is shown with the
                    // reason for that status.
                    if (check == SERVER_STATUS.SERVER_OK)
                    {
                        // 既存顔登録
                        string regImgJson = json.CreateJsonForRegistImg2(regFaceCount.ToString(), targetList, _rtFinalMatchingInfoId);
                        errFlg = false;
                        ret = "";
                        errRet = "";

                        foreach (XmlConfig.ServerInfo serverInfo in XmlConfig.GetAllServer())
                        {
                            string url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_REGISTER_IMG2, serverInfo.IpAddr, serverInfo.Port);
                            InterfaceHeader header = new InterfaceHeader();
                            ret = json.PostJson(url, regImgJson, header);

                            // A server whose first X-Status header value equals RES_NG sets
                            // errFlg. The body from the first server that does not return RES_NG
                            // is kept in errRet, and the bodies from later servers are ignored.
                            if (FaceMatchingConst.RES_NG == header.XStatus[0])
                            {
                                errFlg = true;
                            }
                            else if((errRet == ""))
                            {
                                errRet = ret;
                            }
                        }
                    }

                    // A non-empty errRet means at least one server accepted the request, so the
                    // save is treated as done even when errFlg shows that some servers failed.
                    if (errRet != "")
                    {

                        // The picture box image is disposed before the window closes.
                        if (picBox.Image != null)
                        {
                            picBox.Image.Dispose();
                        }
                        // Some servers failed while at least one succeeded, so the user is told to
                        // retry later, but processing goes on and the window still closes.
                        if(errFlg)
                        {
                            // 一部レスポンスを取得できなかった場合
                            UCDialog ucdialog = new UCDialog();
                            ucdialog.AddMessage(Properties.Resources.STR_01_056, false);  // 要求した処理に失敗しました。
                            ucdialog.AddMessage(Properties.Resources.STR_01_057, false);  // 時間を空けて、再度ご要求ください。

                            ucdialog.SetBtnName(Properties.Resources.STR_01_045);   // 閉じる
                            ucdialog.Owner = this;
                            ucdialog.ShowDialog();
                        }
                        if  (screenClass == 2)
                        {
                            // Screen class 2 copies the existing PersonData and updates only the
                            // name, built as first name plus a space plus last name, and the main
                            // face image from the list.
                            personData = new PersonData(personData);
                            personData.name = cond.firstName + " " + cond.lastName;
                            personData.faceImage = (BitmapImage)registListImages[mainFaceIndex].Source;
                        }
                        else
                        {
                            // カメラ画像も更新されているのでパーソンデータを更新する。
                            dynamic target = json.JsonToDynamicData(errRet);
                            personData = new PersonData(target.sect_result[0].rt_alarm_matching_info_id, (BitmapImage)previewImage.Source, null,
                                GetFormatedDate(DateTimeUtil.ConvUTCToLocalDateTime(target.sect_result[0].registration_date), 0),
                                DateTimeUtil.ConvUTCToLocalDateTime(target.sect_result[0].registration_date),
                                firstNameTB.Text + " " + lastNameTB.Text, cond.category, cond.display_status, true, false, cond.sensitivity);
                        }

                        // 性別の置き換え
                        string g;
                        // The sex code is turned back into a display string, and a code that
                        // matches none of the three constants gives an empty string.
                        if (cond.sex == FaceMatchingConst.MAN)
                        {
                            g = Properties.Resources.STR_03_013;
                        }
                        else if (cond.sex == FaceMatchingConst.WOMAN)
                        {
                            g = Properties.Resources.STR_03_014;
                        }
                        else if (cond.sex == FaceMatchingConst.UNKNOWN)
                        {
                            g = Properties.Resources.STR_03_015;
                        }
                        else
                        {
                            g = string.Empty;
                        }
                        personData.sex = g;
                        personData.remarks = cond.remarks; // 備考

                        // カテゴリ置き換え
                        int dispCategoryIndex = 0;
                        // The category key is parsed back from the string sent to the server, and
                        // a failed parse leaves 0. The display name stays empty if no CategoryList
                        // key matches.
                        int.TryParse(cond.category, out dispCategoryIndex);
                        personData.category = "";
                        foreach (KeyValuePair<int, string> item in CategoryList)
                        {
                            if (item.Key == dispCategoryIndex)
                            {
                                personData.category = item.Value;
                            }
                        }
                        // 感度
                        personData.sensitivity = cond.sensitivity;

                        // 有効期限
                        personData.expireDate = cond.expire_date;

                        // 削除タイプ
                        personData.deleteType = cond.delete_type_flg;

                        // After personData is filled in for the caller, the form is reset. The
                        // dialog button and drop target are then disabled only for screen class 0
                        // before the status is reinitialised and the window closes with resOpe 1.
                        initializesValues();

                        if (screenClass == 0)
                        {
                            // 新規登録の場合
                            this.dialogButton.IsEnabled = false;
                            this.dialogTB.AllowDrop = false;
                        }
                        else
                        {
                            // 編集の場合
                            this.dialogButton.IsEnabled = true;
                            this.dialogTB.AllowDrop = true;
                        }

                        initializesStatus(screenClass);
                        resOpe = 1;
                        this.Close();
                    }
                    else
                    {
                        // No server accepted the request. The retry messages are always added, and
                        // then extra text for the registration limit or the display limit follows
                        // when the connection check reported one of them.
                        UCDialog ucdialog = new UCDialog();
                        ucdialog.AddMessage(Properties.Resources.STR_01_056, false);  // 要求した処理に失敗しました。
                        ucdialog.AddMessage(Properties.Resources.STR_01_057, false);  // 時間を空けて、再度ご要求ください。

                        if (check == SERVER_STATUS.REGIST_MAX)
                        {
                            //20181227 追加；登録上限超過ダイアログ
                            ucdialog.AddMessage(string.Format(Properties.Resources.STR_04_014, CommonUtil.MaxRegist()), false);
                            ucdialog.AddMessage(Properties.Resources.STR_04_015, false);
                        }
                        else if (check == SERVER_STATUS.DISPLAY_MAX)
                        {
                            //表示顔登録上限超過ダイアログ
                            ucdialog.AddMessage(string.Format(Properties.Resources.DISPLAY_NUM_OVER_MSG, CommonUtil.GetAsInt("DisplayFaceMaxNum")), false);
                        }
                        else
                        {
                            ucdialog.AddMessage(Properties.Resources.STR_01_056, false);  // 要求した処理に失敗しました。
                            ucdialog.AddMessage(Properties.Resources.STR_01_057, false);  // 時間を空けて、再度ご要求ください。
                        }

                        ucdialog.SetBtnName(Properties.Resources.STR_01_045);   // 閉じる
                        ucdialog.Owner = this;
                        ucdialog.ShowDialog();

                    }
                }
                else
                {
                    // resOpe 0 tells the caller that nothing was registered.
                    resOpe = 0;
                    this.Close();
                }
            }
            catch (Exception er)
            {
                // Marking the event handled stops the click from travelling further along the
                // routed event route after the error is processed.
                ExceptionAfterProc.AfterProc(er);
                e.Handled = true;
            }
        }
    }
}
