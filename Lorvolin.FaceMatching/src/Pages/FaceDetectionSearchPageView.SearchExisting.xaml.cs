/*
 * Runs the page's face search and handles images dropped onto its second drop area. ExecProcess
 * reads every control through the page's Dispatcher, so it can run on a worker thread. It asks the
 * selected FM unit for its server version and stores that version only for the length of the
 * search. Versions from 601 up go to ExecProcessV61 and lower ones go to ExecProcessExisting.
 * ExecProcessExisting either builds new conditions from the controls or replays the saved
 * searchCondition, posts them as JSON, and shows the result on the timeline or similarity panel.
 * The fields searchCondition, _htmlsearchCondition, x_Mddb_Session_id, search_info_id and
 * searchPage carry state from one search to the next.
 */
using Genetec.Sdk;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// FaceDetectionSearchPageView.xaml の相互作用ロジック
    /// </summary>
    public partial class FaceDetectionSearchPageView
    {
        /// <summary>
        /// GUIアイテムのドロップイベント
        /// </summary>
        private void dropArea2_Drop(object sender, DragEventArgs e)
        {
            try
            {
                DropInfo di;
                // Only a DropInfo payload is read here; other drag data gives null and the drop
                // does nothing.
                di = (DropInfo)e.Data.GetData(typeof(DropInfo));

                if (di != null && di.P_info != null)
                {
                    // The dropped face becomes the second query image, with its face rectangle,
                    // and the event time picker moves to the time the frame was played.
                    SetImage02(di.P_info.faceImage, di.P_info.imagePath,
                        di.P_info.face_x, di.P_info.face_y, di.P_info.face_w, di.P_info.face_h);
                    uCEventTimeStamp1.SetDateTime(di.V_info.playDateTime);
                    // The changed dates are saved into the slot of the view that is showing, so
                    // the timeline and list views each keep their own saved dates.
                    if (IsTimelineSelected)
                    {
                        SaveSearchCondDttm(ref _saveCondDttmTL);
                    }
                    else
                    {
                        SaveSearchCondDttm(ref _saveCondDttmList);
                    }
                }
            }
            catch (System.Exception ex)
            {
                //未処理例外アラートを起動
                ExceptionAfterProc.AfterProc(ex);
                // The event is marked handled after the alert, so the failed drop is not passed on
                // to other handlers.
                e.Handled = true;
            }
        }

        private void SetButtonEnable(bool enable)
        {
            // Only the HTML output button of the similarity panel is switched; the other controls
            // keep their state.
            uCSimilarityPanel1.uCFaceHTMLCreate1.btnHTMLOutput.IsEnabled = enable;
        }

        /// <summary>
        /// 人物検索実行メソッド
        /// </summary>
        public object ExecProcess()
        {
            // This is the version stored before the search; the finally block writes it back.
            int mode = CommonUtil.SettingNotifyItem.FMUnitVersion;
            try
            {
                // BetweenThreadVariable is reset before any dispatcher call, and CheckException is
                // called after each one below.
                BetweenThreadVariable.Initialize();
                Dispatcher dispFrmE = Dispatcher;
                //カメラ情報取得
                ArrayList cameraList = dispFrmE.Invoke(new ArrayListDelegate(this.uCCameraTreeView1.GetSelectedCameraData)) as ArrayList;
                BetweenThreadVariable.CheckException();

                //FMUnit取得
                FMUnit w_FmUnit = dispFrmE.Invoke(new ObjectDelegate(this.uCCameraTreeView1.GetSelectedFMUnit)) as FMUnit;
                BetweenThreadVariable.CheckException();
                // When a saved condition is replayed, the unit it was run against replaces the
                // tree selection, so the same server is queried again.
                if (searchOfSaveCond)
                {
                    w_FmUnit = searchCondition.FMUnit;
                }
                int newVer = CommonUtil.GetServerVersion(w_FmUnit.IPAddr, w_FmUnit.Port);
                // A reported version of zero or below is not used and the stored version stands
                // in. For example, a stored 500 with a reply of 0 gives newVer 500 and takes the
                // ExecProcessExisting path.
                if (newVer <= 0)
                {
                    newVer = mode;
                }
                DisplayFacePageControler(newVer);
                // The stored version is set to the server's value only for the length of the
                // search and put back to the saved value afterwards, in the finally block, also
                // when either search path throws.
                CommonUtil.SettingNotifyItem.FMUnitVersion = newVer;
                object retObj;
                // A reply of 601 or more goes to ExecProcessV61, which also receives the version;
                // 600 or less uses ExecProcessExisting.
                if (newVer >= 601)
                {
                    retObj = ExecProcessV61(newVer);
                }
                else
                {
                    retObj = ExecProcessExisting();
                }
                return retObj;
            }
            catch (Exception ex)
            {
                // Any failure, including one raised by a dispatcher call, reaches the caller
                // wrapped in FaceMatchingException, and the version is still restored.
                throw new FaceMatchingException(ex);
            }
            finally
            {
                CommonUtil.SettingNotifyItem.FMUnitVersion = mode;
            }
        }

        /// <summary>
        /// Searches servers below version 601. It returns the parsed JSON response, or an ErrResult
        /// when the server reports busy or NG.
        /// </summary>
        private object ExecProcessExisting()
        {
            Dispatcher dispFrmE = Dispatcher;
            //カメラ情報取得
            ArrayList cameraList = dispFrmE.Invoke(new ArrayListDelegate(this.uCCameraTreeView1.GetSelectedCameraData)) as ArrayList;
            BetweenThreadVariable.CheckException();

            //FMUnit取得
            FMUnit w_FmUnit = dispFrmE.Invoke(new ObjectDelegate(this.uCCameraTreeView1.GetSelectedFMUnit)) as FMUnit;
            BetweenThreadVariable.CheckException();
            ArrayList w_guidlist = new ArrayList();
            dynamic retObj;
            string start_date, end_date, gender, agemin, agemax;
            BitmapImage image1, image2;
            string image1Uri, image2Uri, sim;
            string face1_x, face1_y, face1_w, face1_h, face2_x, face2_y, face2_w, face2_h;
            string maskface = null;
            // A new search reads every condition from the controls. Otherwise every value,
            // including the FM unit and camera GUIDs, comes from the saved searchCondition and the
            // current tree selection is ignored.
            if (!searchOfSaveCond)
            {
                foreach (TreeInfo ti in cameraList)
                {
                    w_guidlist.Add(ti.guid);
                }

                //変換
                //開始日
                start_date = dispFrmE.Invoke(new StringDelegate(uCEventTimeStamp1.GetStartDate)) as string;
                if (start_date != null)
                {
                    // Dates are rewritten as yyyy/MM/dd HH:mm:ss with the invariant culture, so a
                    // parsed 2:07 PM is sent as 14:07:00. A null date stays null, and
                    // DateTime.Parse throws on text it cannot read.
                    start_date = DateTime.Parse(start_date).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                BetweenThreadVariable.CheckException();

                //終了日
                end_date = dispFrmE.Invoke(new StringDelegate(uCEventTimeStamp1.GetEndDate)) as string;
                if (end_date != null)
                {
                    end_date = DateTime.Parse(end_date).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                BetweenThreadVariable.CheckException();

                //性別
                gender = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetGender)) as string;
                BetweenThreadVariable.CheckException();
                //年齢(min)
                agemin = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetAgeMin)) as string;
                BetweenThreadVariable.CheckException();
                //年齢(max)
                agemax = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetAgeMax)) as string;
                BetweenThreadVariable.CheckException();

                //画像１
                image1 = dispFrmE.Invoke(new BitmapImageDelegate(uCPersonSearchView1.GetImage1)) as BitmapImage;
                BetweenThreadVariable.CheckException();
                image2 = dispFrmE.Invoke(new BitmapImageDelegate(uCPersonSearchView1.GetImage2)) as BitmapImage;
                BetweenThreadVariable.CheckException();
                //画像１のパス
                image1Uri = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetImage1Uri)) as string;
                BetweenThreadVariable.CheckException();
                //画像２のパス
                image2Uri = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetImage2Uri)) as string;
                BetweenThreadVariable.CheckException();
                //類似度
                sim = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetSim)) as string;
                BetweenThreadVariable.CheckException();
                // 画像1の顔検出x座標
                face1_x = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetFace1_X)) as string;
                BetweenThreadVariable.CheckException();
                // 画像1の顔検出y座標
                face1_y = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetFace1_Y)) as string;
                BetweenThreadVariable.CheckException();
                // 画像1の顔検出幅
                face1_w = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetFace1_W)) as string;
                BetweenThreadVariable.CheckException();
                // 画像1の顔検出高さ
                face1_h = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetFace1_H)) as string;
                BetweenThreadVariable.CheckException();
                // 画像2の顔検出x座標
                face2_x = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetFace2_X)) as string;
                BetweenThreadVariable.CheckException();
                // 画像2の顔検出y座標
                face2_y = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetFace2_Y)) as string;
                BetweenThreadVariable.CheckException();
                // 画像2の顔検出幅
                face2_w = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetFace2_W)) as string;
                BetweenThreadVariable.CheckException();
                // 画像2の顔検出高さ
                face2_h = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetFace2_H)) as string;
                BetweenThreadVariable.CheckException();

                // マスク検索の検索条件
                if (CommonUtil.IsOverFMVer5_00())
                {
                    // The mask condition is read only when CommonUtil.IsOverFMVer5_00 is true;
                    // otherwise maskface stays null in the request.
                    maskface = dispFrmE.Invoke(new StringDelegate(uCPersonSearchView1.GetMaskFace)) as string;
                }

                //DualAreaのAreaツリー名
                string w_AreaListName = "";
                // The area tree name stays an empty string unless the SDK allows areas.
                if (CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()))
                {
                    w_AreaListName = dispFrmE.Invoke(new ObjectDelegate(this.uCCameraTreeView1.GetAreaTreeName)) as string;
                }

                //検索条件設定
                searchCondition = new SearchCondition(
                    w_FmUnit, cameraList, w_guidlist, start_date, end_date, gender, agemin, agemax, image1, image2,
                    image1Uri, image2Uri, face1_x, face1_y, face1_w, face1_h, face2_x, face2_y, face2_w, face2_h,
                    maskface, w_AreaListName);
                // A new condition drops the session id and search-info id of the previous search,
                // so the request below is posted with both as null.
                x_Mddb_Session_id = null;
                search_info_id = null;

                searchCondition.Sim = sim;

                // A second copy is kept for the HTML export. It is the same except that it holds
                // the local start and end dates instead of the normalized ones.
                _htmlsearchCondition = new SearchCondition(
                    w_FmUnit, cameraList, w_guidlist,
                    dispFrmE.Invoke(new StringDelegate(uCEventTimeStamp1.GetLocalStartDate)) as string,
                    dispFrmE.Invoke(new StringDelegate(uCEventTimeStamp1.GetLocalEndDate)) as string,
                    gender, agemin, agemax, image1, image2, image1Uri, image2Uri,
                    face1_x, face1_y, face1_w, face1_h, face2_x, face2_y, face2_w, face2_h, maskface, w_AreaListName);
                _htmlsearchCondition.Sim = sim;
            }
            else
            {
                // In replay the GUID list is rebuilt from the saved camera list, and
                // _htmlsearchCondition keeps whatever the last new search set.
                foreach (TreeInfo ti in searchCondition.cameraList)
                {
                    w_guidlist.Add(ti.guid);
                }

                //開始日
                start_date = searchCondition.startDate;
                //終了日
                end_date = searchCondition.endDate;

                //性別
                gender = searchCondition.gender;
                //年齢(min)
                agemin = searchCondition.ageMin;
                //年齢(max)
                agemax = searchCondition.ageMax;

                //画像１
                image1 = searchCondition.image1;
                image2 = searchCondition.image2;
                //画像１のパス
                image1Uri = searchCondition.image1Uri;
                //画像２のパス
                image2Uri = searchCondition.image2Uri;
                //FMUnit取得
                w_FmUnit = searchCondition.FMUnit;
                //類似度
                sim = searchCondition.Sim;
                // 画像1の顔検出x座標
                face1_x = searchCondition.face1_x;
                // 画像1の顔検出y座標
                face1_y = searchCondition.face1_y;
                // 画像1の顔検出幅
                face1_w = searchCondition.face1_w;
                // 画像1の顔検出高さ
                face1_h = searchCondition.face1_h;
                // 画像2の顔検出x座標
                face2_x = searchCondition.face2_x;
                // 画像2の顔検出y座標
                face2_y = searchCondition.face2_y;
                // 画像2の顔検出幅
                face2_w = searchCondition.face2_w;
                // 画像2の顔検出高さ
                face2_h = searchCondition.face2_h;
                // マスク検索
                maskface = searchCondition.maskface;
            }

            //エクスポート向け情報をセットしておく
            uCSimilarityPanel1.uCFaceHTMLCreate1.SetSearch(_htmlsearchCondition, Sdk);

            // _Mode is "1" unless a page request from the similarity or timeline panel is pending.
            // Then searchPage is used once and cleared, so the next plain search goes back to "1".
            string _Mode = "1";
            if (searchSimilarity || searchTimeline)
            {
                _Mode = searchPage;
                searchPage = null;
            }

            //JSON文言を作成
            JsonUtil jUtil = new JsonUtil();
            // The flag passed before sim is "1" when the timeline is selected or no query image is
            // set. It is "0" only for the list view with an image. Timeline with images gives "1",
            // list with image1 gives "0", and list without images gives "1".
            string json = string.Empty;

            // json生成
            json = jUtil.CreateJsonForFaceSearch(_Mode, start_date, end_date, gender, agemin, agemax,
                    image1, image2, image1Uri, image2Uri, face1_x, face1_y, face1_w, face1_h,
                    face2_x, face2_y, face2_w, face2_h, maskface, w_guidlist,
                    !(!IsTimelineSelected && ((IsTimelineSelected || image1 != null || image2 != null))) ? "1" : "0",
                    sim, search_info_id, false);

            // The request goes to the facial cross search interface at the chosen unit's address
            // and port.
            string strUrl = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_FACIAL_CROSS_SEARCH, w_FmUnit.IPAddr, w_FmUnit.Port);

            // インターフェースヘッダ
            InterfaceHeader w_res = new InterfaceHeader();
            // w_res is handed to PostJsonFaceSearch, and its XStatus is read after the call to
            // choose the steps below.
            retObj = jUtil.JsonToDynamicData(
                jUtil.PostJsonFaceSearch(strUrl, json, w_res, x_Mddb_Session_id)
            );
            // When the first reply reports a long search, the warning text is shown and the same
            // conditions are posted again with the last argument set to true. The second reply
            // replaces retObj, and the checks below read w_res after this retry.
            if (w_res.XStatus[0] == FaceMatchingConst.RES_LONG_SEARCH)
            {
                dispFrmE.Invoke(new VoidWarningDelegate(sdm.SetWarnigText));
                json = jUtil.CreateJsonForFaceSearch(_Mode, start_date, end_date, gender, agemin, agemax,
                    image1, image2, image1Uri, image2Uri, face1_x, face1_y, face1_w, face1_h,
                    face2_x, face2_y, face2_w, face2_h, maskface, w_guidlist,
                    !(!IsTimelineSelected && ((IsTimelineSelected || image1 != null || image2 != null))) ? "1" : "0",
                    sim, search_info_id, true);

                retObj = jUtil.JsonToDynamicData(
                    jUtil.PostJsonFaceSearch(strUrl, json, w_res, x_Mddb_Session_id)
                );

            }

            // On busy or NG the unit name is still shown and paging is disabled. An ErrResult
            // built from the unit's logical id and the header is then returned in place of the
            // response.
            if (w_res.XStatus[0] == FaceMatchingConst.RES_BUSY || w_res.XStatus[0] == FaceMatchingConst.RES_NG)
            {
                // GenetecFMサーバーとの通信がエラーの場合
                dispFrmE.Invoke(new VoidDelegateParaStr(SetMyFMUnitName),
                    Properties.Resources.STR_01_075 + ":" + w_FmUnit.Name);
                //ページコントローラーを非活性にする
                dispFrmE.Invoke(new VoidDelegateParaBool(SetUCSliderbarEnabled), false);
                retObj = new ErrResult(w_FmUnit.LogicalId, w_res);
            }
            else
            {
                // Paging is enabled only when searchCondition holds at least one query image, so
                // in replay it follows the saved images, not the controls.
                var enable = searchCondition.image1 != null || searchCondition.image2 != null;

                //ページコントローラーの活性可否
                dispFrmE.Invoke(new VoidDelegateParaBool(SetUCSliderbarEnabled), enable);

                // The session id from the response header is passed to EditTimeLineData together
                // with the parsed result to build the thumbnails.
                ThumbnailObjectClass[] info = EditTimeLineData(retObj, w_res.XMddbSessionId[0]);

                // Camera data comes from searchCondition on both paths, so the panel lists the
                // cameras that were actually searched.
                ArrayList camListResToEdit = searchCondition.cameraList;
                SimilarityCameraListObj[] objCamListIn = EditCameraData(camListResToEdit);

                // Only one panel is filled. The timeline gets a fixed true, while the similarity
                // panel gets whether any query image was given.
                if (IsTimelineSelected)
                {
                    // 同時刻は作成しない
                    dispFrmE.Invoke(new VoidDelegate3(uCTimelinePanel1.DispPanel), info, objCamListIn, true);
                    BetweenThreadVariable.CheckException();
                }
                else
                {
                    dispFrmE.Invoke(new VoidDelegate(uCSimilarityPanel1.DispPanel), info, objCamListIn, enable);
                    BetweenThreadVariable.CheckException();
                }
                dispFrmE.Invoke(new VoidDelegateParaStr(SetMyFMUnitName),
                    Properties.Resources.STR_01_075 + ":" + w_FmUnit.Name);

                // The similarity value used in the request is passed on as the minimum shown with
                // the results.
                dispFrmE.Invoke(new VoidDelegateParaStr(SetSimilarityMinValue), sim);

                //次ページ、前ページおよび任意ページの移動が可能かどうかを取得する為
                if (Dispatcher.CheckAccess())
                {
                    // On the UI thread, the page number boxes of both panels are made read-only
                    // directly.
                    this.uCTimelinePanel1.uCPageControler1.textCurrentPage.IsReadOnly = true;
                    this.uCSimilarityPanel1.uCPageControler1.textCurrentPage.IsReadOnly = true;
                }
                else
                {
                    // From any other thread the same change goes through the Dispatcher, because
                    // WPF controls may only be changed on the thread that owns them.
                    Action a = () =>
                    {
                        this.uCTimelinePanel1.uCPageControler1.textCurrentPage.IsReadOnly = true;
                        this.uCSimilarityPanel1.uCPageControler1.textCurrentPage.IsReadOnly = true;
                    };
                    this.Dispatcher.Invoke(a);
                }
            }

            // On success this is the dynamic object parsed from the last reply; after busy or NG
            // it is the ErrResult.
            return retObj;
        }
    }
}
