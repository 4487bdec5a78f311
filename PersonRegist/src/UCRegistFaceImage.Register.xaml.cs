/*
 * Handles the confirm action of the face-image registration window. It checks the age and expiry
 * inputs, may ask the user to choose areas, then copies the form fields and every registered face
 * into one RegImageCond request. That request becomes four JSON bodies that RegistServers.Post
 * sends together, after CheckConnectionServer has filled the InterfaceHeader that the error
 * dialogs also use. A non-empty response rebuilds personData, resets the form, sets resOpe to 1
 * and closes; an empty one shows an error and leaves the window open. When s_flg is false or there
 * is no preview image, the window closes with resOpe 0 and nothing is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Lib_CFaceDetect;
using System.Windows.Interactivity;
using System.Drawing;
using PersonRegist.Properties;
using System.Dynamic;
using System.Linq;
using System.Globalization;


namespace PersonRegist
{
    /// <summary>
    /// 顔画像登録画面ユーザコントロールクラス
    /// </summary>
    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {
        /// <summary>
        /// Results are left in resOpe (1 when saved, 0 when closed without saving) and in
        /// personData.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Age is checked only when the box has text; an empty box skips validation and is
                // later sent as an empty age string.
                if (!string.IsNullOrEmpty(ageTB.Text) && !string.IsNullOrEmpty(ageTB.Text))
                {
                    Int32 age = -1;

                    //数値に変換
                    if (!Int32.TryParse(ageTB.Text, out age))
                    {
                        // A non-numeric entry such as "abc" is forced to -1, so it fails the range
                        // test below just as a negative number does.
                        age = -1;
                    }

                    // The accepted range is 0 to 150 inclusive; "151" or "-3" shows the message
                    // and returns before anything is built or sent.
                    if (age < 0 || 150 < age)
                    {
                        MessageBox.Show(Properties.Resources.STR_03_024, Properties.Resources.STR_03_001, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                // The expiry check applies only when the expiry checkbox is shown and ticked; a
                // date earlier than the current local time stops the save with a message.
                if (checkboxExpireDate.IsVisible)
                {
                    if (checkboxExpireDate.IsChecked == true &&
                        calendorExpireDate.GetDateTime() < DateTime.Now)
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.STR_03_044, Properties.Resources.STR_03_001, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                // Area choice is needed only when _ver is at least 2 and _unreg is set; if no area
                // is chosen yet, the user is asked before the request is built.
                if (_ver >= 2f && _unreg)
                {
                    if (setarea.Count == 0)
                    {
                        try
                        {
                            // The dialog receives the full list and the current selection; setarea
                            // is replaced only when the dialog's resOpe is 1, otherwise it stays
                            // empty and the request carries no area IDs.
                            UCAreaSelectWindow areaSelectWindow = new UCAreaSelectWindow(allarea, setarea);
                            areaSelectWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            areaSelectWindow.Owner = this;
                            // For new entries (FILE_NEW and DISP_NEW), every area starts selected.
                            if (screenClass == REGIST_CLASS.FILE_NEW || screenClass == REGIST_CLASS.DISP_NEW)
                            {
                                areaSelectWindow.InitAllAreaOn();
                            }
                            areaSelectWindow.ShowDialog();
                            if (areaSelectWindow.resOpe == 1)
                            {
                                setarea = areaSelectWindow.setarealist;
                                _changeAreaFlag = true;
                            }
                        }
                        catch (Exception error)
                        {
                            // Errors from the area dialog are reported here and the save carries
                            // on.
                            ExceptionAfterProc.AfterProc(error);
                            e.Handled = true;
                        }
                    }
                }

                // s_flg and a preview image must both hold for a save; otherwise the else branch
                // closes with resOpe 0.
                if (s_flg && previewImage.Source != null)
                {
                    CommonUtil.OpLog("OPE_LOG_FACEMATCHING_CLICK_REGIST", "OPE_LOG_FORMNAME_FACEMATCHING", "");
                    CommonUtil.Log("UCRegistFaceImage", CommonUtil.Level.Debug, "okButton_Click()");

                    RegImageCond cond = new RegImageCond();
                    ArrayList retList = new ArrayList();

                    //リクエストの作成
                    if (screenClass == REGIST_CLASS.FILE_ADD || screenClass == REGIST_CLASS.DISP_ADD)
                    {
                        // Add screens reuse the IDs of the person being edited.
                        cond.rtAlearmMatchingInfoId = personData.rt_alarm_matching_info_id;
                        cond.matching_list_id = matchingListId;
                    }
                    else
                    {
                        // New entries build both IDs from the GetMacAddress result, a colon and a
                        // 17-digit yyyyMMddHHmmssfff timestamp taken with the invariant culture.
                        cond.rtAlearmMatchingInfoId = GetMacAddress() + ":" + DateTime.Now.ToString("yyyyMMddHHmmssfff", System.Globalization.CultureInfo.InvariantCulture);
                        cond.matching_list_id = GetMacAddress() + ":" + DateTime.Now.ToString("yyyyMMddHHmmssfff", System.Globalization.CultureInfo.InvariantCulture);//(クライアント端末MACアドレス＋登録日時)
                        // The ":0" suffix gives the ID that every face with no stored ID is sent
                        // under, and its trailing 0 is the slot number parsed for the older
                        // request below.
                        newRtAlarmMatchingInfoId = cond.matching_list_id + ":0";
                    }

                    string s;
                    // Null or empty text becomes "", so the names, age and remarks are never sent
                    // as null.
                    s = (string.IsNullOrEmpty(lastNameTB.Text)) ? "" : lastNameTB.Text;
                    cond.lastName = s;

                    s = (string.IsNullOrEmpty(firstNameTB.Text)) ? "" : firstNameTB.Text;
                    cond.firstName = s;

                    s = (string.IsNullOrEmpty(ageTB.Text)) ? "" : ageTB.Text;
                    cond.age = s;

                    // The first radio button sends "0", the second "1", and neither "-1"; these
                    // codes are matched against FaceMatchingConst values later to choose the
                    // display label.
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

                    s = (string.IsNullOrEmpty(remarksTB.Text)) ? "" : remarksTB.Text;
                    cond.remarks = s;

                    // CategoryList maps codes to display names, and the request needs the code, so
                    // the selected name is looked up by value.
                    SortedList<int, string> slList = CommonUtil.CategoryList;
                    if (ComboCategory.SelectedItem == null)
                    {
                        cond.category = "0";
                    }
                    else
                    {
                        string comboString = ComboCategory.SelectedItem.ToString();

                        // A name that is not in the list falls back to code 0, the same as no
                        // selection; if the list holds {3, "X"} and "X" is selected, "3" is sent.
                        int comboCode = 0;

                        foreach (KeyValuePair<int, string> keyValue in slList)
                        {
                            if (keyValue.Value == comboString)
                            {
                                comboCode = keyValue.Key;
                                break;
                            }
                        }
                        cond.category = comboCode.ToString();
                    }

                    // Area IDs come from setarea only under the same _ver and _unreg condition as
                    // the area dialog; otherwise an empty list is sent.
                    var area_ids = new List<int>();
                    if (_ver >= 2f && _unreg)
                    {
                        foreach (var a in setarea)
                        {
                            area_ids.Add(a.s_area_id);
                        }
                    }
                    cond.areagroup = area_ids;

                    // A ticked chk_Disp sends display_status "0" and an unticked one sends "1".
                    if (chk_Disp.IsChecked == true)
                    {
                        cond.display_status = "0";
                    }
                    else
                    {
                        cond.display_status = "1";
                    }

                    // The slider text is parsed with en-US rules, so "." is the decimal point; it
                    // is scaled by 1000 and truncated, for example "0.855" becomes "855".
                    cond.sensitivity = ((int)(double.Parse(uc_Sliderbar.SliderSimilarity, System.Globalization.CultureInfo.GetCultureInfo("en-US")) * 1000)).ToString();

                    // Add screens send no main image and keep the person's existing
                    // matchingStatus; new entries send the preview image and matchingStatus "0".
                    if (screenClass == REGIST_CLASS.FILE_ADD || screenClass == REGIST_CLASS.DISP_ADD)
                    {
                        cond.registrationStatus = "0";
                        cond.matchingStatus = personData.matchingStatus;
                        cond.registeredImgBinary = null;
                        cond.misinfo_flg = "0";
                    }
                    else
                    {
                        cond.registrationStatus = "0";
                        cond.matchingStatus = "0";
                        cond.registeredImgBinary = (BitmapImage)previewImage.Source;
                    }

                    // The faces sent are the registFaces already listed, plus one when
                    // isNewFaceAdd is set; rtAlarmMatchingInfoId, eye and registListImages must
                    // each hold at least saveCount entries.
                    int saveCount = registFaces;

                    if (isNewFaceAdd)
                    {
                        saveCount++;
                    }

                    int imgId = 1;
                    ArrayList faceList = new ArrayList();
                    // The face at mainFaceIndex gets imgId "0" and the others are numbered from 1
                    // in list order; with three faces and mainFaceIndex 1, the IDs are "1", "0",
                    // "2".
                    for (int i = 0; i < saveCount; ++i)
                    {
                        RegFaces face = new RegFaces();
                        if (i == mainFaceIndex)
                        {
                            face.imgId = "0";
                        }
                        else
                        {
                            face.imgId = string.Format("{0}", imgId++);
                        }
                        // A null stored ID marks a face not yet on the server, so its image is
                        // sent under newRtAlarmMatchingInfoId; a stored face sends only its
                        // existing ID and no image.
                        if (rtAlarmMatchingInfoId[i] == null)
                        {
                            face.imgBinary = (BitmapImage)registListImages[i].Source;
                            face.rtAlarmMatchingInfoId = newRtAlarmMatchingInfoId;
                        }
                        else
                        {
                            face.imgBinary = null;
                            face.rtAlarmMatchingInfoId = rtAlarmMatchingInfoId[i];
                        }
                        // The eye data is copied into each face's own eye object rather than
                        // shared with the eye array.
                        face.eye.Copy(eye[i]);
                        faceList.Add(face);
                    }
                    cond.faces = faceList;

                    // Dates at or beyond the fixed limit parsed here count as no expiry, so the
                    // checkbox is cleared before the delete type is chosen.
                    if (calendorExpireDate.GetDateTime() >= DateTime.Parse("2099/12/31 23:59:00"))
                    {
                        checkboxExpireDate.IsChecked = false;
                    }
                    // delete_type_flg is "2" only when the expiry box is shown, ticked and the
                    // delete radio button is chosen; every other case sends "3" and sets no
                    // expire_date here.
                    if (checkboxExpireDate.IsVisible)
                    {
                        if (checkboxExpireDate.IsChecked == true)
                        {
                            // Expiry is converted to UTC and formatted to the minute as
                            // yyyy-MM-ddTHH:mm.
                            cond.expire_date = calendorExpireDate.GetDateTime().ToUniversalTime().ToString("yyyy-MM-ddTHH:mm");
                            if(radioDeleteTypeDelete.IsChecked == true)
                            {
                                cond.delete_type_flg = "2";
                            }
                            else
                            {
                                cond.delete_type_flg = "3";
                            }
                        }
                        else
                        {
                            cond.delete_type_flg = "3";
                        }
                    }
                    else
                    {
                        cond.delete_type_flg = "3";
                    }

                    // retList holds this single request, and each JSON builder reads it together
                    // with the face count as a string.
                    retList.Add(cond);
                    JsonUtil js = new JsonUtil();

                    bool error = false;
                    string responseJsonStr = "";
                    InterfaceHeader header = new InterfaceHeader();
                    // Servers are contacted only when the check returns SERVER_OK. Otherwise
                    // responseJsonStr stays empty and the else branch below reports the status.
                    var apiExit = CheckConnectionServer(header);
                    if (apiExit == SERVER_STATUS.SERVER_OK)
                    {
                        // The older request numbers a new face with the slot that ends newRtAlarmMatchingInfoId.
                        string json2Str = js.CreateJsonForRegistImg2(saveCount.ToString(), retList, int.Parse(newRtAlarmMatchingInfoId.Substring(newRtAlarmMatchingInfoId.LastIndexOf(':') + 1)));
                        string json4Str = js.CreateJsonForRegistImg4(saveCount.ToString(), retList);
                        string json5Str = js.CreateJsonForRegistImg5(saveCount.ToString(), retList);
                        string json6Str = js.CreateJsonForRegistImg6(saveCount.ToString(), retList);
                        // Post returns the response text and sets error; a non-empty response with
                        // error set shows the header's error and still finishes the local update.
                        responseJsonStr = RegistServers.Post(json2Str, json4Str, json5Str, json6Str, header, out error);
                    }

                    // An empty string covers both a failed connection check and an empty reply
                    // from Post.
                    if (responseJsonStr != "")
                    {
                        if (picBox.Image != null)
                        {
                            picBox.Image.Dispose();
                        }
                        if(error)
                        {
                            CommonUtil.ShowErrorDialog(new ErrResult(0, header), this);
                        }

                        // FILE_ADD copies the existing person and updates only the name and main
                        // face; other screens build a new PersonData from the first sect_result
                        // entry, taking its ID and its registration date, which is converted from
                        // UTC to local time.
                        if (screenClass == REGIST_CLASS.FILE_ADD)
                        {
                            personData = new PersonData(personData);
                            // The name is stored as first name, a space, then last name.
                            personData.name = cond.firstName + " " + cond.lastName;
                            personData.faceImage = (BitmapImage)registListImages[mainFaceIndex].Source;
                        }
                        else
                        {
                            dynamic responseJson = js.JsonToDynamicData(responseJsonStr);
                            personData = new PersonData(responseJson.sect_result[0].rt_alarm_matching_info_id,
                                                        (BitmapImage)previewImage.Source,
                                                        Lorvolin.FaceMatching.UserControls.UCRegistFaceImage.SaveAsTempJpeg((BitmapImage)previewImage.Source),
                                                        GetFormatedDate(DateTimeUtil.ConvUTCToLocalDateTime(responseJson.sect_result[0].registration_date), 0),
                                                        DateTimeUtil.ConvUTCToLocalDateTime(responseJson.sect_result[0].registration_date),
                                                        firstNameTB.Text+" "+lastNameTB.Text, 
                                                        cond.category,
                                                        cond.display_status, true,false,
                                                        cond.sensitivity);
                        }

                        // The fields below are copied from the request for every screen.
                        personData.age = cond.age;

                       

                        // The sex code that was sent is compared with FaceMatchingConst values to
                        // store a localized label; any code that matches none stores "".
                        if (cond.sex == FaceMatchingConst.MAN)
                        {
                            personData.sex = Properties.Resources.STR_03_013;
                        }
                        else if (cond.sex == FaceMatchingConst.WOMAN)
                        {
                            personData.sex = Properties.Resources.STR_03_014;
                        }
                        else if (cond.sex == FaceMatchingConst.UNKNOWN)
                        {
                            personData.sex = Properties.Resources.STR_03_015;
                        }
                        else
                        {
                            personData.sex = "";
                        }
                        personData.remarks = cond.remarks;

                        // The category code is turned back into its display name; a code not found
                        // in the list leaves "".
                        int iCategory = 0;
                        int.TryParse(cond.category, out iCategory);
                        personData.category = "";
                        foreach (KeyValuePair<int, string> keyValue in slList)
                        {
                            if (keyValue.Key == iCategory)
                            {
                                personData.category = keyValue.Value;
                                break;
                            }
                        }

                        personData.sensitivity = cond.sensitivity;
                        personData.expireDate = cond.expire_date;
                        personData.deleteType = cond.delete_type_flg;

                        // Area names are joined with commas, so "A" and "B" give "A,B" and no
                        // areas give ""; the tooltip keeps at most the first 100 characters.
                        var selectArea = setarea.Select(x => x.s_area_name);
                        personData.area = selectArea.Count() > 0 ? selectArea.Aggregate((a, b) => $"{a},{b}") : "";
                        personData.areaToolTip = personData.area.Length > 100 ? personData.area.Substring(0, 100) : personData.area;
                        // areagroup takes the IDs of every area in setarea.
                        var selectAreagroup = setarea.Select(x => x.s_area_id);
                        personData.areagroup = selectAreagroup.ToList();

                        // The form is reset before closing; the dialog button and drop target stay
                        // disabled only for DISP_NEW.
                        initializesValues();
                        if (screenClass == REGIST_CLASS.DISP_NEW)
                        {
                            dialogButton.IsEnabled = false;
                            dialogTB.AllowDrop = false;
                        }
                        else
                        {
                            dialogButton.IsEnabled = true;
                            dialogTB.AllowDrop = true;
                        }
                        initializesStatus(screenClass);
                        resOpe = 1;
                        Close();
                    }
                    else
                    {
                        UCDialog dialogWindow = new UCDialog();
                        // The registration and display limits each get their own message
                        // (REGIST_MAX uses REG_MAX_CHK_OVER and DISPLAY_MAX uses
                        // REG_MAX_CHK_ERROR); other failures show the error held in header, and
                        // the window stays open.
                        if(apiExit == SERVER_STATUS.REGIST_MAX || apiExit == SERVER_STATUS.DISPLAY_MAX)
                        {
                            CommonUtil.ShowErrorDialog(new ErrResult(apiExit == SERVER_STATUS.REGIST_MAX ? FaceMatchingConst.REG_MAX_CHK_OVER : FaceMatchingConst.REG_MAX_CHK_ERROR), this);
                        }
                        else
                        {
                            CommonUtil.ShowErrorDialog(new ErrResult(0, header), this);
                        }
                    }
                }
                else
                {
                    // Nothing was sent, so resOpe is 0 and the window closes.
                    resOpe = 0;
                    Close();
                }
            }
            catch (Exception error)
            {
                // An exception from anywhere above is passed to AfterProc and marked handled, so
                // it does not propagate further.
                ExceptionAfterProc.AfterProc(error);
                e.Handled = true;
            }
        }
    }
}
