/*
 * Handles panel-level events of the face detection search page, which has a timeline tab and a
 * similarity tab, each with its own panel, floating video window and canvas. Most handlers read
 * IsTimelineSelected to pick the window and canvas to act on. The video window handlers refresh
 * the drop data's maximum size from the active panel's current ActualHeight and ActualWidth before
 * resizing, and they keep the canvas and the window the same size. Other handlers start the
 * external PersonRegist.exe with a command line built from the configured servers, pass a clicked
 * face to the KnowWhoSearchPageView page, and copy a requested similarity value onto the slider.
 * The paging methods re-invoke themselves on the UI thread through the Dispatcher and then update
 * the V61 paging controls from _pageContMgrTL and _pageContMgrList.
 */
using A9EKM_SME_XT02;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Media;
using Genetec.Sdk.Workspace.Pages;
using Lorvolin.FaceMatching.UserControls;
using UCKnowWhoSearch = Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// FaceDetectionSearchPageView.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class FaceDetectionSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {
        
        #region 変数

        /// <summary>
        /// 旧顔照合から呼び出し用Taskタイマー
        /// </summary>
        private static TrialCheckTimer _TrialCheckTimer = null;

        #endregion 変数　終了

        #region event
        /// <summary>
        /// Returns true only when data has a page_num member that can be read as an int. The parsed
        /// value is discarded, so this is only a check. A missing member, a string that int.Parse
        /// rejects, or a value the runtime binder cannot assign to int all throw, and the catch
        /// turns any of these into false.
        /// </summary>
        private bool CheckPagenumExist(dynamic data)
        {
            bool ret = false;
            try
            {
                // 型判定
                int page_num;
                // A numeric string such as "3" is parsed. Any other value is assigned directly,
                // which succeeds for an int and throws for types like double or long.
                if (data.page_num is string)
                {
                    page_num = int.Parse(data.page_num);
                }
                else
                {
                    page_num = data.page_num;
                }
                ret = true;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }
        #endregion


        #region カメラ一覧
        /// <summary>
        /// カメラ情報を類似検索用のカメラ一覧データに変換
        /// </summary>
        /// <param name="cameraList">カメラ情報一覧</param>
        /// <returns>並べ替え済みのカメラ一覧</returns>
        private SimilarityCameraListObj[] EditCameraData(ArrayList cameraList)
        {
            // Copies the GUID, display name, sort number and area name of each TreeInfo into a
            // SimilarityCameraListObj, then returns them as an array ordered by OrderNum. An empty
            // list gives an empty array.
            ArrayList tempList = new ArrayList();
            try
            {
                // The foreach casts each element to TreeInfo. A null list or an element of another
                // type throws here, and the catch rethrows it wrapped in a FaceMatchingException.
                foreach (TreeInfo _temp in cameraList)
                {
                    SimilarityCameraListObj wclist = new SimilarityCameraListObj();
                    wclist.GUID = _temp.guid;
                    wclist.CameraName = _temp.dispName;
                    wclist.OrderNum = _temp.sortNum;
                    wclist.AreaName = _temp.areaName;
                    tempList.Add(wclist);
                }
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }

            // 並べ替え順番で整列
            SimilarityCameraListObj[] _tempList = ((SimilarityCameraListObj[])tempList.ToArray(typeof(SimilarityCameraListObj))).OrderBy(data => data.OrderNum).ToArray();

            // OrderBy is a stable sort, so cameras with equal OrderNum keep their input order. For
            // example, sort numbers 3, 1, 3 come out as 1 followed by the two 3s in their original
            // order.
            return _tempList;
        }
        #endregion

        #region 類似検索イベント
        /// <summary>
        /// W案_type変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchCondErrChk(object sender, EventArgs e)
        {

            try
            {

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }
        #endregion

        #region スライダーバー
        /// <summary>
        /// スライダーバーの有効無効を切り替えるメソッド.
        /// </summary>
        /// <param name="value">スライダーバーの有効(true) or 無効(false)</param>
        private void SetUCSliderbarEnabled(bool value)
        {
            // Both panels' sliders are switched together, so the timeline and similarity tabs
            // never differ in whether the slider can be used.
            this.uCTimelinePanel1.uCSliderbar1.IsEnabled = value;
            this.uCSimilarityPanel1.uCSliderbar1.IsEnabled = value;
        }
        /// <summary>
        /// スライダーバーの位置を移動させるメソッド.
        /// </summary>
        /// <param name="value">スライダーバーの位置</param>
        private void SetSimilarityMinValue(string value)
        {
            // The same value is written to both sliders, so switching tabs shows the same
            // similarity threshold.
            this.uCTimelinePanel1.uCSliderbar1.SearchSimilarityValue = value;
            this.uCSimilarityPanel1.uCSliderbar1.SearchSimilarityValue = value;
        }
        #endregion

        #region 動画ウィンドウ
        /// <summary>
        /// 動画ウィンドウの最大化
        /// </summary>
        /// <param name="sender"></param>
        private void VideoWindowMaximizationButtonClick(object sender)
        {
            // Toggles the active video window between maximized and its earlier size, using
            // _maxWindow as the state flag. The maximum is recomputed from the active panel's
            // ActualHeight and ActualWidth on every click, so a maximize after the panel was
            // resized fills the panel's new size.
            UCVideoWindow video;
            Canvas canvas;
            // 何のタブが押されているかどうか.
            if (IsTimelineSelected)
            {
                video = this.uCTimelineVideoPanel;
                canvas = this.videoWindowCanvas;

                //動画ウィンドウがとれる最大の高さ
                video.videoDropInfo.maxHeight = this.uCTimelinePanel1.ActualHeight;
                ////動画ウィンドウがとれる最大の幅
                video.videoDropInfo.maxWidth = this.uCTimelinePanel1.ActualWidth;
            }
            else
            {
                video = this.uCSimilarityVideoPanel;
                canvas = this.videoWindowSimilarityCanvas;

                //動画ウィンドウがとれる最大の高さ
                video.videoDropInfo.maxHeight = this.uCSimilarityPanel1.ActualHeight;
                ////動画ウィンドウがとれる最大の幅
                video.videoDropInfo.maxWidth = this.uCSimilarityPanel1.ActualWidth;
            }


            // Restoring uses previousHeight and previousWidth, which the maximize branch below
            // saved. The button text goes back to "1", the value the other handlers also use for
            // the non-maximized state.
            if (video._maxWindow)
            {
                video._maxWindow = false;
                canvas.Height = video.previousHeight;
                canvas.Width = video.previousWidth;
                video.maximizeButton.Text = "1";
                video.Height = video.previousHeight;
                video.Width = video.previousWidth;
            }
            else
            {
                // The current size has to be saved before the window is enlarged, otherwise the
                // next click would have nothing to restore to. The text "2" marks the maximized
                // state.
                video.previousHeight = video.Height;
                video.previousWidth = video.Width;
                video._maxWindow = true;

                canvas.Height = video.videoDropInfo.maxHeight;
                canvas.Width = video.videoDropInfo.maxWidth;

                video.Height = video.videoDropInfo.maxHeight;
                video.Width = video.videoDropInfo.maxWidth;

                video.maximizeButton.Text = "2";
            }
        }
        /// <summary>
        /// 動画ウィンドウの最小化
        /// </summary>
        /// <param name="sender"></param>
        private void VideoWindowMinimizationButtonClick(object sender)
        {
            // Shrinks the active video window and its canvas to the window's MinHeight and
            // MinWidth and clears the maximized flag. A later maximize then restores to the
            // minimum size. The maximum size is refreshed here too, although this method does not
            // read it.
            UCVideoWindow video;
            Canvas canvas;
            // 何のタブが押されているかどうか.
            if (IsTimelineSelected)
            {
                video = this.uCTimelineVideoPanel;
                canvas = this.videoWindowCanvas;

                //動画ウィンドウがとれる最大の高さ
                video.videoDropInfo.maxHeight = this.uCTimelinePanel1.ActualHeight;
                ////動画ウィンドウがとれる最大の幅
                video.videoDropInfo.maxWidth = this.uCTimelinePanel1.ActualWidth;
            }
            else
            {
                video = this.uCSimilarityVideoPanel;
                canvas = this.videoWindowSimilarityCanvas;

                //動画ウィンドウがとれる最大の高さ
                video.videoDropInfo.maxHeight = this.uCSimilarityPanel1.ActualHeight;
                ////動画ウィンドウがとれる最大の幅
                video.videoDropInfo.maxWidth = this.uCSimilarityPanel1.ActualWidth;
            }

            // The canvas is resized together with the window so the canvas never leaves an area
            // outside the video or clips it.
            canvas.Height = video.MinHeight;
            canvas.Width = video.MinWidth;
            video.Height = video.MinHeight;
            video.Width = video.MinWidth;
            video.maximizeButton.Text = "1";
            video._maxWindow = false;
        }
        /// <summary>
        /// 動画ウィンドウの閉じるボタン
        /// </summary>
        /// <param name="sender"></param>
        private void VideoWindowCloseButtonClick(object sender)
        {
            // Hides the active video window and resets it to its minimum, non-maximized size. The
            // tab's play flag is cleared first, so position and total-time updates stop before
            // playback is paused.
            UCVideoWindow video;
            Canvas canvas;
            // 何のタブが押されているかどうか.
            if (IsTimelineSelected)
            {
                video = this.uCTimelineVideoPanel;
                canvas = this.videoWindowCanvas;

                // TIMELINEのPositionChanged, TotalTimeChanged イベント発生抑止
                IsPlayTimelineVideo = false;
            }
            else
            {
                video = this.uCSimilarityVideoPanel;
                canvas = this.videoWindowSimilarityCanvas;

                // 類似検索のPositionChanged, TotalTimeChanged イベント発生抑止
                IsPlaySimilarityVideo = false;
            }

            // 動画一時停止
            video.uCVideoControler1.Pause();

            // 動画ウィンドウを見えなくする
            canvas.Visibility = System.Windows.Visibility.Hidden;

            // 最大化ボタンの文字を1へ
            canvas.Height = video.MinHeight;
            canvas.Width = video.MinWidth;
            video.Height = video.MinHeight;
            video.Width = video.MinWidth;
            video.maximizeButton.Text = "1";
            video._maxWindow = false;

            // 動画データ削除
            video.videoDropInfo = null;
        }
        /// <summary>
        /// 動画ウィンドウを少し大きくするボタン
        /// </summary>
        /// <param name="sender"></param>
        private void VideoWindowSizeUpButtonClick(object sender)
        {
            // Grows the active video window by videoDropInfo.addWidth in each direction, capped at
            // the panel's current size. While the window is maximized, nothing changes.
            UCVideoWindow video;
            Canvas canvas;
            // 何のタブが押されているかどうか.
            if (IsTimelineSelected)
            {
                video = this.uCTimelineVideoPanel;
                canvas = this.videoWindowCanvas;

                //動画ウィンドウがとれる最大の高さ
                video.videoDropInfo.maxHeight = this.uCTimelinePanel1.ActualHeight;
                ////動画ウィンドウがとれる最大の幅
                video.videoDropInfo.maxWidth = this.uCTimelinePanel1.ActualWidth;
            }
            else
            {
                video = this.uCSimilarityVideoPanel;
                canvas = this.videoWindowSimilarityCanvas;

                //動画ウィンドウがとれる最大の高さ
                video.videoDropInfo.maxHeight = this.uCSimilarityPanel1.ActualHeight;
                ////動画ウィンドウがとれる最大の幅
                video.videoDropInfo.maxWidth = this.uCSimilarityPanel1.ActualWidth;
            }

            // 最大化時は効かないようにする
            if (!video._maxWindow)
            {
                // The size before the step is stored as previousHeight and previousWidth, the
                // values a later un-maximize restores to.
                video.previousHeight = video.Height;
                video.previousWidth = video.Width;

                // Width・Height が最大値以上ならば最大値にする
                double originalWidth = canvas.Width;
                double originalHeight = canvas.Height;
                // The new size is computed from the canvas, not the window. For example, canvas
                // width 300, addWidth 50 and maxWidth 320 give 350, which is at least 320, so both
                // widths become 320. Canvas width 200 gives 250.
                if ((originalWidth + video.videoDropInfo.addWidth) >= video.videoDropInfo.maxWidth)
                {
                    canvas.Width = video.videoDropInfo.maxWidth;
                    video.Width = video.videoDropInfo.maxWidth;
                }
                else
                {
                    canvas.Width = originalWidth + video.videoDropInfo.addWidth;
                    video.Width = originalWidth + video.videoDropInfo.addWidth;
                }
                // Height also steps by addWidth and is capped at maxHeight in the same way.
                if ((originalHeight + video.videoDropInfo.addWidth) >= video.videoDropInfo.maxHeight)
                {
                    canvas.Height = video.videoDropInfo.maxHeight;
                    video.Height = video.videoDropInfo.maxHeight;
                }
                else
                {
                    canvas.Height = originalHeight + video.videoDropInfo.addWidth;
                    video.Height = originalHeight + video.videoDropInfo.addWidth;
                }
            }
        }
        /// <summary>
        /// 動画ウィンドウを少し小さくするボタン
        /// </summary>
        /// <param name="sender"></param>
        private void VideoWindowSizeDownButtonClick(object sender)
        {
            // Shrinks the active video window by addWidth in each direction, but never below
            // MinWidth and MinHeight. While the window is maximized, nothing changes.
            UCVideoWindow video;
            Canvas canvas;
            // 何のタブが押されているかどうか.
            if (IsTimelineSelected)
            {
                video = this.uCTimelineVideoPanel;
                canvas = this.videoWindowCanvas;

                //動画ウィンドウがとれる最大の高さ
                video.videoDropInfo.maxHeight = this.uCTimelinePanel1.ActualHeight;
                ////動画ウィンドウがとれる最大の幅
                video.videoDropInfo.maxWidth = this.uCTimelinePanel1.ActualWidth;
            }
            else
            {
                video = this.uCSimilarityVideoPanel;
                canvas = this.videoWindowSimilarityCanvas;

                //動画ウィンドウがとれる最大の高さ
                video.videoDropInfo.maxHeight = this.uCSimilarityPanel1.ActualHeight;
                ////動画ウィンドウがとれる最大の幅
                video.videoDropInfo.maxWidth = this.uCSimilarityPanel1.ActualWidth;
            }

            // 最大化時は効かないようにする
            if (!video._maxWindow)
            {
                video.previousHeight = video.Height;
                video.previousWidth = video.Width;

                // Width・Height が最小値以下ならば最小値にする
                double originalWidth = canvas.Width;
                double originalHeight = canvas.Height;
                // For example, canvas width 250, addWidth 50 and MinWidth 220 give 200, which is
                // at most 220, so both widths become 220. Canvas width 400 gives 350.
                if ((originalWidth - video.videoDropInfo.addWidth) <= video.MinWidth)
                {
                    canvas.Width = video.MinWidth;
                    video.Width = video.MinWidth;
                }
                else
                {
                    canvas.Width = originalWidth - video.videoDropInfo.addWidth;
                    video.Width = originalWidth - video.videoDropInfo.addWidth;
                }
                if ((originalHeight - video.videoDropInfo.addWidth) <= video.MinHeight)
                {
                    canvas.Height = video.MinHeight;
                    video.Height = video.MinHeight;
                }
                else
                {
                    canvas.Height = originalHeight - video.videoDropInfo.addWidth;
                    video.Height = originalHeight - video.videoDropInfo.addWidth;
                }
            }
        }
        #endregion


        #region 顔登録ボタン
        /// <summary>
        /// 顔登録ボタンのクリックイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生タスク</param>
        private void RegistButtonClick(object sender)
        {
            //動画停止
            if (IsPlayTimelineVideo) this.uCTimelineVideoPanel.uCVideoControler1.Pause();
            // Pauses whichever of the two players is flagged as playing, then starts
            // PersonRegist.exe from the same folder as this assembly, passing it the server list
            // as arguments.
            if (IsPlaySimilarityVideo) this.uCSimilarityVideoPanel.uCVideoControler1.Pause();

            try
            {
                CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCFaceRegist.UCFaceRegistButton.registButton_Click() START");

                // サーバ情報取得
                string ipAddr = null;
                string port = null;
                string key = null;
                // Each server's address, port and key are appended to three comma-joined lists. A
                // null ipAddr means no server has been added yet, so the first entry gets no
                // leading comma.
                List<XmlConfig.ServerInfo> serverInfoList = XmlConfig.GetAllServer();
                foreach (var server in serverInfoList)
                {
                    if (ipAddr != null)
                    {
                        ipAddr += ",";
                        port += ",";
                        key += ",";
                    }

                    ipAddr += server.IpAddr;
                    port += server.Port;
                    string pc = string.Empty;
                    // A value is read into pc through AE9K.selpc for every server and passed with
                    // that server's EncryptionKey to CryptgraphyAES.Encrypt. The result is what
                    // gets appended to the key list.
                    AE9K.selpc(1, ref pc);
                    key += CryptgraphyAES.Encrypt(server.EncryptionKey, pc);
                }

                // インストーラー用コマンド文字列
                string installerCommand = "-a " + ipAddr;
                // For two servers the result reads "-a A1,A2 -p P1,P2 -k K1,K2 -s -d option -x
                // user". With no servers, "-a" and "-p" get empty values, key stays null, and "-k"
                // is left out.
                installerCommand += " -p " + port;
                if (!string.IsNullOrEmpty(key))
                {
                    installerCommand += " -k " + key;
                }
                installerCommand += " -s";
                // processDetailOption is filled on first use, so "-d" does not get a null value.
                if (UCRegistFaceImage.processDetailOption == null)
                    UCRegistFaceImage.setRegistProcessDetailOption();
                // ProcessDetailOption
                installerCommand += " -d " + UCRegistFaceImage.processDetailOption;
                // 実行ユーザー
                if (!string.IsNullOrEmpty(CommonUtil.OperationUserName))
                {
                    installerCommand += " -x " + CommonUtil.OperationUserName;
                }
                // カテゴリ名ファイル更新
                CommonUtil.SetCategoryFile();

                // インストーラーの実行
                string workingPath = Assembly.GetExecutingAssembly().Location;
                string personRegistPath = Path.Combine(Path.GetDirectoryName(workingPath), "PersonRegist.exe");

                CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCFaceRegist.UCFaceRegistButton.registButton_Click() WindowClose");

                // When StartPersonRegist reports failure, a modal error dialog owned by this
                // page's window is shown. After it closes, ForeGroundPersonRegist is called with
                // the same path.
                if (!CommonUtil.StartPersonRegist(personRegistPath, installerCommand))
                {
                    // 登録処理中の異常終了
                    UCDialog uCDialog = new UCDialog();
                    string message = FaceMatching.Properties.Resources.STR_PERSON_REGISTRATION_ERR_EXECUTED;
                    string okButton = FaceMatching.Properties.Resources.STR_01_045;
                    uCDialog.AddMessage(message, false);
                    uCDialog.SetBtnName(okButton);
                    uCDialog.Owner = Window.GetWindow(this);
                    uCDialog.ExcIconVisibility(Visibility.Visible);
                    uCDialog.Topmost = true;
                    uCDialog.ShowDialog();

                    CommonUtil.ForeGroundPersonRegist(personRegistPath);
                }

                CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCFaceRegist.UCFaceRegistButton.registButton_Click() WindowClose");
            }   
            catch (Exception ex)
            {
                // On an exception the handler returns here, so the END log line is written only
                // when no exception was thrown.
                ExceptionAfterProc.AfterProc(ex);
                return;
            }

            CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCFaceRegist.UCFaceRegistButton.registButton_Click() END");
        }
        #endregion

        #region タイムライン
        /// <summary>
        /// 顔周辺で人物検索に行くイベントです.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uCTimelinePanel1_PeopleSearchByThisFaceEvent(object sender, TimelineIconContextMenuEventArgs e)
        {
            // Switches the workspace to the page with the know-who search GUID and gives it the
            // clicked thumbnail and face rectangle with the value 5. It then calls PeopleSearch,
            // so the search starts without another click. If page.View is not a
            // KnowWhoSearchPageView, view is null and the resulting exception goes to the catch.
            try {
                // 顔画像の選択画面.
                var page = GenetecSdkUtil.MoveTargetPage(this.Workspace, CommonUtil.GetKnowWhoSearchGuid());
                // 取得した.
                if (page != null) {
                    // 顔画像の選択画面.
                    var view = page.View as KnowWhoSearchPageView;

                    // 顔画像の座標を取得する. 
                    UCKnowWhoSearch.KnowWhoData showData = new UCKnowWhoSearch.KnowWhoData(e.face_x, e.face_y,
                                                                                           e.face_w, e.face_h);
                    // 顔画像をセットする.
                    view.SetKnowWhoImage(e.ThumbnailImg, 5, showData);

                    // 人物検索前処理
                    view.PeopleSearch();
                }
            } catch (Exception ex) {
                // Marking the event handled stops it from going further once the error has been
                // reported. On success it is left unhandled.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 類似ボタン1のイベントです.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uCTimelinePanel1_ThisFaceToPeople1Event(object sender, TimelineIconContextMenuEventArgs e)
        {
            // Same as the people-search handler above, with the same value 5, except that it only
            // places the face on the know-who page and does not start a search.
            try {
                // 顔画像の選択画面.
                var page = GenetecSdkUtil.MoveTargetPage(this.Workspace, CommonUtil.GetKnowWhoSearchGuid());

                // 取得した.
                if (page != null) {
                    // 顔画像の選択画面.
                    var view = page.View as KnowWhoSearchPageView;

                    // 顔画像の座標を取得する. 
                    UCKnowWhoSearch.KnowWhoData showData = new UCKnowWhoSearch.KnowWhoData(e.face_x, e.face_y, e.face_w,
                                                                                           e.face_h);
                    // 顔画像をセットする.
                    view.SetKnowWhoImage(e.ThumbnailImg, 5, showData);
                }
            } catch (Exception ex) {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 類似ボタン2のイベントです.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uCTimelinePanel1_ThisFaceToPeople2Event(object sender, TimelineIconContextMenuEventArgs e)
        {
            // Differs from the handler above only in passing 6 instead of 5 to SetKnowWhoImage. No
            // search is started.
            try {
                // 顔画像の選択画面.
                var page = GenetecSdkUtil.MoveTargetPage(this.Workspace, CommonUtil.GetKnowWhoSearchGuid());

                // 取得した.
                if (page != null) {
                    // 顔画像の選択画面.
                    var view = page.View as KnowWhoSearchPageView;

                    // 顔画像の座標を取得する. 
                    UCKnowWhoSearch.KnowWhoData showData = new UCKnowWhoSearch.KnowWhoData(e.face_x, e.face_y, e.face_w,
                                                                                           e.face_h);
                    // 顔画像をセットする.
                    view.SetKnowWhoImage(e.ThumbnailImg, 6, showData);
                }
            } catch (Exception ex) {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        #region 検索結果取得
        /// <summary>
        /// 検索結果取得処理
        /// </summary>
        public ThumbnailObjectClass[] GetFaceSearchResult()
        {
            // Returns the similarity panel's toData. Before that, it copies a requested similarity
            // from _htmlsearchCondition.Sim onto the slider if the two differ. Any exception in
            // that step is swallowed, so the current result is still returned.
            CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "GetFaceSearchResult() ： 検索結果取得処理");

            try
            {
                // 類似度が指定されている場合は、類似検索側に類似度を反映させる
                if (!string.IsNullOrEmpty(this._htmlsearchCondition.Sim))
                {
                    double simSetValue = 0.0;
                    // If the text does not parse, TryParse leaves simSetValue at 0.0, and the
                    // slider is then compared against 0.
                    double.TryParse(this._htmlsearchCondition.Sim, out simSetValue);
                    // スライダーの値がその値でなければ、修正する 
                    if ( simSetValue != this.uCSimilarityPanel1.uCSliderbar1.SliderCurrentValue)
                    {
                        // For example, Sim "80" with the slider at 70 moves the slider to 80. If
                        // results are shown, the similarity search runs again, so toData reflects
                        // the new threshold.
                        this.uCSimilarityPanel1.uCSliderbar1.SliderCurrentValue = simSetValue;
                        // 表示中のデータがあれば再度類似検索する
                        if (this.uCSimilarityPanel1.uCSimilarityParts1.DisplayItems != null)
                        {
                            // The change handler is called directly with null sender and
                            // arguments. It runs only when DisplayItems is not null, so no search
                            // starts when nothing is shown.
                            this.uCSimilarityPanel1.uCSliderbar1_SimilarityChanged(null, null);
                        }
                    }
                }
            }
            catch
            {

            }

            return this.uCSimilarityPanel1.toData;
        }
        #endregion

        private void DisplayFacePageControler(int ifver)
        {
            // A call from a worker thread is marshalled onto the UI thread with the blocking
            // Dispatcher.Invoke, so the method re-enters itself and takes the else branch there.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(() =>
                {
                    DisplayFacePageControler(ifver);
                });
            }
            else
            {
                // For example, ifver 601 or higher shows the V61 paging controls on both tabs and
                // collapses the older ones, while 600 does the opposite. Exactly one control set
                // is visible per panel.
                if (ifver >= 601) 
                {
                    // 6.1以降のAPIにアクセスする場合
                    this.uCTimelinePanel1.uCPageControlerV61.Visibility = Visibility.Visible;
                    this.uCSimilarityPanel1.uCPageControlerV61.Visibility = Visibility.Visible;

                    this.uCTimelinePanel1.uCPageControler1.Visibility = Visibility.Collapsed;
                    this.uCSimilarityPanel1.uCPageControler1.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // 6.0以前のAPIにアクセスする場合
                    this.uCTimelinePanel1.uCPageControlerV61.Visibility = Visibility.Collapsed;
                    this.uCSimilarityPanel1.uCPageControlerV61.Visibility = Visibility.Collapsed;

                    this.uCTimelinePanel1.uCPageControler1.Visibility = Visibility.Visible;
                    this.uCSimilarityPanel1.uCPageControler1.Visibility = Visibility.Visible;
                }
            }
        }
        private void DisplayV61NextPrev()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(() =>
                {
                    DisplayV61NextPrev();
                });
            }
            else
            {
                // With no paging manager for the timeline, both of its buttons are disabled, so
                // paging cannot run without results.
                if (_pageContMgrTL == null)
                {
                    this.uCTimelinePanel1.uCPageControlerV61.btnPageNext.IsEnabled = false;
                    this.uCTimelinePanel1.uCPageControlerV61.btnPagePrev.IsEnabled = false;
                }
                else
                {
                    // When ReverseDirection is set, the managers' flags are swapped: the Next
                    // button follows PrevButtonEnable and the Prev button follows
                    // NextButtonEnable.
                    if (_pageContMgrTL.ReverseDirection)
                    {
                        this.uCTimelinePanel1.uCPageControlerV61.btnPageNext.IsEnabled = _pageContMgrTL.PrevButtonEnable;
                        this.uCTimelinePanel1.uCPageControlerV61.btnPagePrev.IsEnabled = _pageContMgrTL.NextButtonEnable;
                    }
                    else
                    {
                        this.uCTimelinePanel1.uCPageControlerV61.btnPageNext.IsEnabled = _pageContMgrTL.NextButtonEnable;
                        this.uCTimelinePanel1.uCPageControlerV61.btnPagePrev.IsEnabled = _pageContMgrTL.PrevButtonEnable;
                    }
                }

                // The similarity tab's buttons follow _pageContMgrList by the same rules as the
                // timeline's buttons.
                if (_pageContMgrList == null)
                {
                    this.uCSimilarityPanel1.uCPageControlerV61.btnPageNext.IsEnabled = false;
                    this.uCSimilarityPanel1.uCPageControlerV61.btnPagePrev.IsEnabled = false;
                }
                else
                {
                    if (_pageContMgrList.ReverseDirection)
                    {
                        this.uCSimilarityPanel1.uCPageControlerV61.btnPageNext.IsEnabled = _pageContMgrList.PrevButtonEnable;
                        this.uCSimilarityPanel1.uCPageControlerV61.btnPagePrev.IsEnabled = _pageContMgrList.NextButtonEnable;
                    }
                    else
                    {
                        this.uCSimilarityPanel1.uCPageControlerV61.btnPageNext.IsEnabled = _pageContMgrList.NextButtonEnable;
                        this.uCSimilarityPanel1.uCPageControlerV61.btnPagePrev.IsEnabled = _pageContMgrList.PrevButtonEnable;
                    }
                }
            }
        }
        private void DispFaceSearchCountV61()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(() =>
                {
                    DispFaceSearchCountV61();
                });
            }
            else
            {
                // Shows the latest end date and total count for the active tab only. Without a
                // manager the tab shows an empty date and "0".
                string maxEndDate = string.Empty;
                string total = "0";

                PageControlManage pageContMgr = null;
                if (this.IsTimelineSelected)
                {
                    pageContMgr = _pageContMgrTL;
                }
                else
                {
                    pageContMgr = _pageContMgrList;
                }

                // An empty date from GetMaxEnddate stays empty, so the label shows only the prefix
                // text.
                if (pageContMgr != null)
                {
                    maxEndDate = pageContMgr.GetMaxEnddate();

                    if (!string.IsNullOrEmpty(maxEndDate))
                    {
                        DateTime dt = DateTime.MinValue;
                        // A parsed date is converted to local time and formatted with the page's
                        // date and time formats joined by a space, using the invariant culture so
                        // the month and day names do not depend on the system locale.
                        if (DateTime.TryParse(maxEndDate, out dt))
                        {
                            maxEndDate = dt.ToLocalTime().ToString(
                                            GetDateFormat() +
                                            " " +
                                            GetTimeFormat(),
                                            System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // A non-empty date that cannot be parsed is shown as "-".
                            maxEndDate = "-";
                        }
                    }

                    total = pageContMgr.TotalCount.ToString();
                }

                // Only the active tab's labels are written, so the other tab keeps its last values
                // until it is selected and this method runs again.
                if (this.IsTimelineSelected)
                {
                    this.uCTimelinePanel1.uCPageControlerV61.lblSearchUntil.Content = FaceMatching.Properties.Resources.STR_FACE_SEARCH_RESULT_UNTIL +
                                                                                            maxEndDate;
                    this.uCTimelinePanel1.uCPageControlerV61.textDataCount.Content = total;
                }
                else
                {
                    this.uCSimilarityPanel1.uCPageControlerV61.lblSearchUntil.Content = FaceMatching.Properties.Resources.STR_FACE_SEARCH_RESULT_UNTIL +
                                                                                            maxEndDate;
                    this.uCSimilarityPanel1.uCPageControlerV61.textDataCount.Content = total;
                }
            }
        }
    }
}
