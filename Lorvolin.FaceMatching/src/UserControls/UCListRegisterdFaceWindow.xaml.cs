/*
 * Runs the window that lists registered people and lets the user filter them, mark entries for
 * deletion, switch their matching on or off, and add or edit a person through a registration
 * dialog. The accumulated changes are then sent to every configured server. uCListReGisteredFace1
 * holds two states: befList, the list as loaded, and the list view's current items. OK compares
 * them by rt_alarm_matching_info_id to decide what to send. uc_ListNarrowingDown keeps the
 * unfiltered source in OrgListRegPersonItems, which the load, search and add handlers refresh
 * before re-filtering, and a "count/max" label is updated after each of these changes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using System.Windows.Controls.Primitives;
using System.ComponentModel;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;


namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCListRegisterdFaceWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class UCListRegisterdFaceWindow : ucDateTimeContainWindow
    {
        #region メンバー変数
        /// <summary>
        /// Maximum registration count as returned by CommonUtil.MaxRegist, kept as text and shown
        /// on the right of the count label; it stays null in design mode or when loading throws.
        /// </summary>
        string resCount;
        #endregion メンバー変数

        #region 初期化・描画

        public UCListRegisterdFaceWindow()
        {
            if (!DesignerProperties.GetIsInDesignMode(this)) CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCFaceRegist.UCListRegisterdFaceWindow START");
            // The wait cursor is reset at the end of the constructor even after an exception,
            // since the catch only logs and reports.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                InitializeComponent();
                // In design mode the CommonUtil calls are skipped, so the designer never runs
                // them.
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    //最大個人登録数
                    resCount = CommonUtil.MaxRegist();
                    CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCFaceRegist.UCListRegisterdFaceWindow END");
                }
            }
            catch (Exception ex)
            {
                CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCListRegisterdFaceWindow Exception : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
                ExceptionAfterProc.AfterProc(ex);
            }

            Mouse.OverrideCursor = null;
        }




        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without sending any delete marks or matching changes to the servers.
            this.Close();


        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // befList is the snapshot taken on load; regPeronItems is what the list view holds
                // now, including the check and radio state set by the user.
                PersonData[] befList = uCListReGisteredFace1.befList;
                PersonData[] regPeronItems = uCListReGisteredFace1.registerListview.ItemsSource.Cast<PersonData>().ToArray();

                //条件毎に個人登録検索条件に変換                        
                ArrayList regCondList = new ArrayList();
                RegImageCond rec;
                // Each shown item is looked up in befList by ID; items with no counterpart there
                // are never sent.
                foreach (PersonData regPerson in regPeronItems)
                {
                    foreach (PersonData srcPerson in befList)
                    {
                        if (srcPerson.rt_alarm_matching_info_id == regPerson.rt_alarm_matching_info_id)
                        {
                            // A row is sent when it is marked for deletion or its radio choice
                            // differs from the loaded matchingStatus. Example: loaded status "1"
                            // with ON now chosen gives ("1"=="0")=false, which differs from
                            // onSelected=true, so it is sent; an untouched row with status "0",
                            // onSelected true and offSelected false is skipped.
                            if (regPerson.isSelected != false || (srcPerson.matchingStatus == "0") != regPerson.onSelected
                            || (srcPerson.matchingStatus == "1") != regPerson.offSelected)
                            {
                                //条件に当てはまる物だけを登録更新IFの登録画像検索条件に代入
                                rec = new RegImageCond();
                                rec.rtAlearmMatchingInfoId = regPerson.rt_alarm_matching_info_id;
                                // Name, age and remarks go out empty and no image is attached; the
                                // request carries only ID, sex, sensitivity, registration status
                                // and matching status.
                                rec.firstName = string.Empty;
                                rec.lastName = string.Empty;
                                rec.age = string.Empty;
                                // The displayed sex text is mapped back to a code: the first
                                // resource string gives "0", the second "1", and any other text
                                // "-1".
                                if (regPerson.sex == Properties.Resources.STR_01_046)
                                {
                                    rec.sex = "0";
                                }
                                else if (regPerson.sex == Properties.Resources.STR_01_047)
                                {
                                    rec.sex = "1";
                                }
                                else
                                {
                                    rec.sex = "-1";
                                }
                                rec.remarks = string.Empty;
                                rec.sensitivity = regPerson.sensitivity;
                                // Delete marks give registration status "3" and every other sent
                                // row gets "1"; the matching status below is filled in either way.
                                if (regPerson.isSelected == true)
                                {
                                    //「削除」
                                    rec.registrationStatus = "3";
                                }
                                else
                                {
                                    //変更削除チェックが付いていなければ「変更」
                                    rec.registrationStatus = "1";
                                }
                                // Uses the same "0" for ON and "1" for OFF coding that the
                                // comparison above reads from matchingStatus.
                                if (regPerson.onSelected == true)
                                {
                                    //マッチングONraido
                                    rec.matchingStatus = "0";
                                }
                                else
                                {
                                    //マッチングOFFraido
                                    rec.matchingStatus = "1";
                                }
                                // matching_list_id is filled with the same ID as
                                // rtAlearmMatchingInfoId.
                                rec.matching_list_id = rec.rtAlearmMatchingInfoId;
                                rec.registeredImgBinary = null;
                                regCondList.Add(rec);
                            }
                            // Only the first befList entry with a matching ID is considered.
                            break;
                        }
                    }
                }

                // With no changes nothing is sent and the window simply closes.
                if (0 < regCondList.Count)
                {
                    JsonUtil httpUtil = new JsonUtil();
                    //登録画像IF引数JSON作成
                    string subRegistImage = httpUtil.CreateJsonForRegistAttr("0", regCondList);
                    //login.配信IDを元に送信先レコーダ一覧を取得
                    bool errflg = false;
                    // All servers are probed first; if any probe fails, no update is posted
                    // anywhere and the error dialog is shown.
                    if (CheckConnectionServer())
                    {
                        var allServer = XmlConfig.GetAllServer();
                        // The same JSON goes to every server; a failing server does not stop the
                        // loop, it only sets errflg, so the remaining servers are still updated.
                        foreach (XmlConfig.ServerInfo server in allServer)
                        {
                            InterfaceHeader result = new InterfaceHeader();
                            string json = httpUtil.PostJson(CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_REGISTER_IMG2, server.IpAddr, server.Port), subRegistImage, result);

                            // Only the first element of XStatus is compared with RES_NG.
                            if (FaceMatchingConst.RES_NG == result.XStatus[0])
                            {
                                errflg = true;
                            }
                        }
                    }
                    else
                    {
                        errflg = true;
                    }

                    // The window closes on success and, after the error dialog, on failure as
                    // well, so the marks made here are not kept for another attempt.
                    if (errflg == false)
                    {
                        this.Close();
                    }
                    else
                    {
                        UCDialog dialog = new UCDialog();
                        dialog.AddMessage(Properties.Resources.STR_01_056, false);
                        dialog.AddMessage(Properties.Resources.STR_01_057, false);
                        dialog.SetBtnName(Properties.Resources.STR_01_045);
                        dialog.ShowDialog();
                        this.Close();
                    }

                }
                else
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // On an exception the window stays open, so OK can be pressed again.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// レコーダ接続状態確認
        /// </summary>
        /// <returns>true:接続OK false:接続NG</returns>
        private bool CheckConnectionServer()
        {
            JsonUtil httpUtil = new JsonUtil();
            bool result = true;
            // 選択された機器をループ
            var allServer = XmlConfig.GetAllServer();
            // Stops at the first server whose status is RES_NG; with no servers configured the
            // result stays true.
            foreach (XmlConfig.ServerInfo server in allServer)
            {
                string url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_REGISTERED_IMG2, server.IpAddr, server.Port);

                InterfaceHeader header = new InterfaceHeader();
                // The list request serves only as a probe: its response body is ignored and just
                // the status header is read.
                string json = httpUtil.CreateJsonForRegistFaceList("2", 0);
                httpUtil.PostJson(url, json, header);
                if (FaceMatchingConst.RES_NG == header.XStatus[0])
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 個人登録数がMAX以上の場合はメッセージを出して静止						
                string ret = CommonUtil.IsRegistMaxOver();
                // Any result other than REG_MAX_CHK_INRANGE is shown as an error carrying that
                // code, and no dialog opens.
                if (ret != FaceMatchingConst.REG_MAX_CHK_INRANGE)
                {
                    CommonUtil.ShowErrorDialog(new ErrResult(ret), null);
                    return;
                }


                // 個人登録インスタンスの生成
                UCRegistFaceImage ucRi = new UCRegistFaceImage();
                // screenClass 1 opens the dialog for a new registration; button_Edit_Click uses 2
                // for editing.
                ucRi.screenClass = 1;
                ucRi.initializeWindow();
                ucRi.screenClass = 1;
                ucRi.initializeWindow();
                ucRi.ShowDialog();

                // 登録成功の場合はでカウントアップ、一覧に表示されている場合は、登録追加する。
                if (ucRi.resOpe == 1)
                {

                    // resOpe 1 means the dialog reported success; any other value leaves the list
                    // unchanged.
                    PersonData item = ucRi.personData;

                    // 検索条件で絞り込まれている時はリスト内容を検索条件で絞り込み。
                    List<PersonData> baseList = new List<PersonData>();
                    // OrgListRegPersonItems can be null before the list has loaded; the new person
                    // is then the only source item.
                    if (uc_ListNarrowingDown.OrgListRegPersonItems != null)
                    {
                        baseList = uc_ListNarrowingDown.OrgListRegPersonItems.ToList();
                    }
                    baseList.Insert(0, item);
                    uc_ListNarrowingDown.OrgListRegPersonItems = baseList.ToArray();
                    // The filter is applied again, so the new person is shown only if it meets the
                    // current conditions.
                    uCListReGisteredFace1.ListItems = uc_ListNarrowingDown.NarrowingDown_AddReg();

                    //登録成功の場合はでカウントアップ、一覧に表示されている場合は、登録追加する。
                    List<PersonData> list = uCListReGisteredFace1.befList.ToList();
                    // Prepending to befList as well gives the new row a baseline, so OK can later
                    // detect delete or radio changes made to it.
                    list.Insert(0, item);
                    uCListReGisteredFace1.befList = list.ToArray();

                    //2013.08.11 登録数の更新処理
                    uCListReGisteredFace1.regFaces = ucRi.totalFaces;

                    // 一覧表示件数更新
                    this.UpdateFaceCount();

                }


            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }

        }

        /// <summary>
        /// リストView表示時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PersonDownLoaded(object sender, EventArgs e)
        {
            try
            {
                // The loaded list becomes the unfiltered source for the narrowing control before
                // its date format is set.
                this.uc_ListNarrowingDown.OrgListRegPersonItems = this.uCListReGisteredFace1.ListItems;
                //表示日時形式IDセット
                this.uc_ListNarrowingDown.SetListDateTimeFormat_RTPerson();

                // 一覧表示件数更新
                this.UpdateFaceCount();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// リストView個人情報取得開始時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PersonDownLoadStart(object sender, EventArgs e)
        {
            try
            {
                // Runs when loading starts, so the label shows the current count and the maximum
                // before the list arrives.
                this.UpdateFaceCount();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// ウィンドウ描画時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uCRegistFaceSelectList1_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is copied in the designer.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }
                this.uc_ListNarrowingDown.OrgListRegPersonItems = this.uCListReGisteredFace1.ListItems;

                //表示日時形式IDセット
                this.uc_ListNarrowingDown.SetListDateTimeFormat_RTPerson();
                // 一覧表示件数更新
                this.UpdateFaceCount();

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion 初期化・描画

        /// <summary>
        /// 個人登録件数表示更新処理
        /// </summary>
        private void UpdateFaceCount()
        {
            try
            {
                // Example: regFaces 12 with resCount "500" gives "12/500", and zero gives "0/500";
                // a null resCount leaves the right side empty.
                string res;
                //登録数が0以上の場合は表示
                if (uCListReGisteredFace1.regFaces != 0)
                {
                    //2013.08.11 登録数を取得する様に変更
                    res = string.Format("{0}/{1}", uCListReGisteredFace1.regFaces.ToString(), this.resCount);
                }
                else
                {
                    //2013.08.11 登録数を取得する様に変更
                    res = string.Format("{0}/{1}", 0.ToString(), this.resCount);
                }

                lbl_Count.Content = res;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }


        /// <summary>
        /// 表示データの検索、選択指定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uc_ListNarrowingDown_SearchClick(object sender, EventArgs e)
        {
            try
            {
                // Before re-filtering, the check and radio state of each shown row is copied onto
                // the source item with the same ID, so the choices survive a change of filter;
                // source items not currently shown keep their own state.
                IEnumerable<PersonData> items = this.uc_ListNarrowingDown.OrgListRegPersonItems;
                IEnumerable<PersonData> items2 = this.uCListReGisteredFace1.registerListview.ItemsSource.Cast<PersonData>().ToList();

                List<PersonData> results = new List<PersonData>();
                foreach (PersonData data in items)
                {
                    foreach (PersonData data2 in items2)
                    {
                        if (data2.rt_alarm_matching_info_id == data.rt_alarm_matching_info_id)
                        {
                            data.offSelected = data2.offSelected;
                            data.onSelected = data2.onSelected;
                            data.isSelected = data2.isSelected;
                            break;
                        }
                    }
                    results.Add(data);
                }
                this.uc_ListNarrowingDown.OrgListRegPersonItems = results.ToArray();

                // NarrowingDown_RegPerson returns the filtered subset that becomes the list view's
                // content.
                this.uCListReGisteredFace1.ListItems = this.uc_ListNarrowingDown.NarrowingDown_RegPerson();

                // If the new list leaves nothing selected, editing is disabled until a later
                // selection change enables it again.
                if (this.uCListReGisteredFace1.registerListview.SelectedItems.Count == 0)
                {
                    button_Edit.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }



        /// <summary>
        /// 個人情報変更ボタン押下時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Edit_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // With nothing selected no dialog opens.
                PersonData data = (PersonData)this.uCListReGisteredFace1.registerListview.SelectedItem;
                if (data == null)
                {
                    return;
                }

                // 登録編集画面表示
                UCRegistFaceImage ucRi = new UCRegistFaceImage();
                //編集呼び出し
                ucRi.screenClass = 2;

                //ディープコピーでデータを画面のデータとひも付ける。
                PersonData dataWk = new PersonData(data);
                // The dialog works on a copy, so cancelling leaves the shown row untouched.
                ucRi.personData = dataWk;

                ucRi.initializeWindow();
                ucRi.evaluation = false;
                // The dialog loads its image from the copy's faceImageUri.
                ucRi.uri = dataWk.faceImageUri;
                ucRi.ShowDialog();
                // 変更編集成功した場合は選択データを書き換え
                if (ucRi.resOpe == 1)
                {
                    PersonData dataWk2 = ucRi.personData;
                    // Only these fields are copied back onto the shown object; its ID and its
                    // delete and matching marks stay as they were, and Refresh redraws the rows so
                    // the new values appear.
                    data.name = dataWk2.name;
                    data.age = dataWk2.age;
                    data.sex = dataWk2.sex;
                    data.remarks = dataWk2.remarks;
                    data.category = dataWk2.category;
                    data.sensitivity = dataWk2.sensitivity;
                    data.registDateTime = dataWk2.registDateTime;
                    data.faceImage = dataWk2.faceImage;
                    this.uCListReGisteredFace1.registerListview.Items.Refresh();


                    //2013.08.11 登録数の更新処理
                    this.uCListReGisteredFace1.regFaces = ucRi.totalFaces;

                    // 一覧表示件数更新
                    this.UpdateFaceCount();
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void uCListReGisteredFace1_SelectionChangeEvent(object sender, SelectionChangedEventArgs e)
        {
            // Any selection change enables editing, including one that clears the selection;
            // button_Edit_Click then returns early on a null item.
            button_Edit.IsEnabled = true;

        }

        private void listWindowClosed(object sender, EventArgs e)
        {
        }

    }
}
