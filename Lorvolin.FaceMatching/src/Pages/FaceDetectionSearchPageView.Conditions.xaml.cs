/*
 * Handles the face search page's tab switching, context-menu and drag-and-drop input, video
 * playback, paging and the launch of the registration program, and sends each search started here
 * through Search. Search runs a modal SearchDialogManager with this page as its process and cancel
 * handler. The two tabs, PlaceTimeTab and SimilaryTab, keep separate date/time snapshots
 * (_saveCondDttmTL, _saveCondDttmList) and search conditions, which are saved from and restored to
 * uCEventTimeStamp1 and searchCondition. Callers set searchTimeline, searchSimilarity,
 * searchOfSaveCond and searchPage before calling Search, and IsTimelineSelected decides which
 * tab's slot and video panel a handler uses. Most event handlers report exceptions through
 * ExceptionAfterProc, while Search and the public setters rethrow them wrapped in
 * FaceMatchingException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// FaceDetectionSearchPageView.xaml の相互作用ロジック
    /// </summary>
    public partial class FaceDetectionSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {
        /// <summary>
        /// Tab-change handler: it pauses any playing video, records which tab is selected, and
        /// clears that tab's panel searchedFlg and the session ids. It then either reruns a search
        /// for the newly shown list or just carries the slider and ethnicity settings across. The
        /// selected panel's flag was cleared just before the check, so only the other panel's flag
        /// can make one of the two search branches true.
        /// </summary>
        private void ModeTab_SelectionChangedExisting(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Both players are paused on every tab change, whichever tab is picked.
            if (IsPlayTimelineVideo)
                uCTimelineVideoPanel.uCVideoControler1.Pause();
            if (IsPlaySimilarityVideo)
                uCSimilarityVideoPanel.uCVideoControler1.Pause();

            // Everything is skipped until both panels exist, because each branch below reads and
            // writes both of them.
            if (uCTimelinePanel1 != null && uCSimilarityPanel1 != null)
            {
                // The selected tab is identified by its Name string, so renaming PlaceTimeTab
                // would send every selection into the else branch.
                if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "PlaceTimeTab")
                {
                    IsTimelineSelected = true;
                    uCTimelinePanel1.searchedFlg = false;

                    // Both ids are cleared on either branch, whichever tab was chosen.
                    x_Mddb_Session_id = null;
                    search_info_id = null;
                }
                else
                {
                    IsTimelineSelected = false;
                    uCSimilarityPanel1.searchedFlg = false;

                    x_Mddb_Session_id = null;
                    search_info_id = null;
                }

                //入力条件が完了しているのにも関わらず存在しないタブを選択しているならそれを実行。
                if (!IsSearching && !uCSimilarityPanel1.searchedFlg && uCTimelinePanel1.searchedFlg)
                {
                    //リストを切り替える
                    string name = ((TabControl)e.OriginalSource).Name;
                    // Reached when SimilaryTab is selected while the timeline panel has results
                    // and no search is running. searchSimilarity asks Search to refresh the
                    // similarity list.
                    searchTimeline = false; 
                    searchSimilarity = true; 
                    // searchOfSaveCond lets Search continue even when a condition control reports
                    // an error flag.
                    searchOfSaveCond = true;
                    // searchPage is the string "1", so this rerun starts at the first page.
                    searchPage = "1";
                    // Before searching, the newly shown panel takes the slider position,
                    // similarity threshold and ethnicity selection of the panel being left.
                    if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "SimilaryTab")
                    {
                        //類似性タブを選んだ場合
                        uCSimilarityPanel1.uCSliderbar1.SliderCurrentValue = uCTimelinePanel1.uCSliderbar1.SliderCurrentValue;
                        uCSimilarityPanel1.uCSliderbar1.SliderSimilarity = uCTimelinePanel1.uCSliderbar1.SliderSimilarity;

                        uCSimilarityPanel1.uCEthnicity.EthnicityCombo = uCTimelinePanel1.uCEthnicity.EthnicityCombo;
                        uCSimilarityPanel1.uCEthnicity.EthnicityComboBox.SelectedIndex = uCTimelinePanel1.uCEthnicity.EthnicityComboBox.SelectedIndex;
                    }
                    else if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "PlaceTimeTab")
                    {
                        //時間ステップタブを選んだ場合
                        uCTimelinePanel1.uCSliderbar1.SliderCurrentValue = uCSimilarityPanel1.uCSliderbar1.SliderCurrentValue;
                        uCTimelinePanel1.uCSliderbar1.SliderSimilarity = uCSimilarityPanel1.uCSliderbar1.SliderSimilarity;

                        uCTimelinePanel1.uCEthnicity.EthnicityCombo = uCSimilarityPanel1.uCEthnicity.EthnicityCombo;
                        uCTimelinePanel1.uCEthnicity.EthnicityComboBox.SelectedIndex = uCSimilarityPanel1.uCEthnicity.EthnicityComboBox.SelectedIndex;
                    }
                    // Search opens a modal dialog and returns after it closes. This handler has no
                    // try, so a FaceMatchingException from Search propagates out of it.
                    Search();
                }
                else if (!IsSearching && !uCTimelinePanel1.searchedFlg && uCSimilarityPanel1.searchedFlg)
                {
                    //リストを切り替える
                    string name = ((TabControl)e.OriginalSource).Name;
                    // Mirror case, reached when PlaceTimeTab is selected and only the similarity
                    // panel has results, so the timeline list is refreshed from page "1".
                    searchTimeline = true; 
                    searchSimilarity = false; 
                    searchOfSaveCond = true;
                    searchPage = "1";
                    if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "SimilaryTab")
                    {
                        //類似性タブを選んだ場合
                        uCSimilarityPanel1.uCSliderbar1.SliderCurrentValue = uCTimelinePanel1.uCSliderbar1.SliderCurrentValue;
                        uCSimilarityPanel1.uCSliderbar1.SliderSimilarity = uCTimelinePanel1.uCSliderbar1.SliderSimilarity;

                        uCSimilarityPanel1.uCEthnicity.EthnicityCombo = uCTimelinePanel1.uCEthnicity.EthnicityCombo;
                        uCSimilarityPanel1.uCEthnicity.EthnicityComboBox.SelectedIndex = uCTimelinePanel1.uCEthnicity.EthnicityComboBox.SelectedIndex;
                    }
                    else if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "PlaceTimeTab")
                    {
                        //時間ステップタブを選んだ場合
                        uCTimelinePanel1.uCSliderbar1.SliderCurrentValue = uCSimilarityPanel1.uCSliderbar1.SliderCurrentValue;
                        uCTimelinePanel1.uCSliderbar1.SliderSimilarity = uCSimilarityPanel1.uCSliderbar1.SliderSimilarity;

                        uCTimelinePanel1.uCEthnicity.EthnicityCombo = uCSimilarityPanel1.uCEthnicity.EthnicityCombo;
                        uCTimelinePanel1.uCEthnicity.EthnicityComboBox.SelectedIndex = uCSimilarityPanel1.uCEthnicity.EthnicityComboBox.SelectedIndex;
                    }
                    Search();
                }
                else
                {
                    //リストを切り替える
                    if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "PlaceTimeTab")
                    {
                        //時間ステップタブを選んだ場合
                        uCTimelinePanel1.uCSliderbar1.SliderCurrentValue = uCSimilarityPanel1.uCSliderbar1.SliderCurrentValue;
                        // No search runs here. The settings are only carried over, and the
                        // existing list is recoloured by calling the slider's change handler with
                        // null arguments.
                        uCTimelinePanel1.uCSliderbar1.SliderSimilarity = uCSimilarityPanel1.uCSliderbar1.SliderSimilarity;

                        uCTimelinePanel1.uCEthnicity.EthnicityCombo = uCSimilarityPanel1.uCEthnicity.EthnicityCombo;
                        uCTimelinePanel1.uCEthnicity.EthnicityComboBox.SelectedIndex = uCSimilarityPanel1.uCEthnicity.EthnicityComboBox.SelectedIndex;

                        // 色合い変更
                        uCTimelinePanel1.uCSliderbar1_SimilarityChanged(null, null);

                        // textDataCount holds the result count as text. The sliders are changed
                        // only when the count is non-empty and not "0", and then they are enabled
                        // only if image1 or image2 is set.
                        string count = (string)uCTimelinePanel1.uCPageControler1.textDataCount.Content;
                        if (!string.IsNullOrEmpty(count) && count != "0")
                        {
                            if (searchCondition.image1 != null || searchCondition.image2 != null)
                            {
                                SetUCSliderbarEnabled(true);
                            }
                            else
                            {
                                SetUCSliderbarEnabled(false);
                            }
                        }
                    }
                    else if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "SimilaryTab")
                    {
                        //類似性タブを選んだ場合
                        uCSimilarityPanel1.uCSliderbar1.SliderCurrentValue = uCTimelinePanel1.uCSliderbar1.SliderCurrentValue;
                        uCSimilarityPanel1.uCSliderbar1.SliderSimilarity = uCTimelinePanel1.uCSliderbar1.SliderSimilarity;

                        uCSimilarityPanel1.uCEthnicity.EthnicityCombo = uCTimelinePanel1.uCEthnicity.EthnicityCombo;
                        uCSimilarityPanel1.uCEthnicity.EthnicityComboBox.SelectedIndex = uCTimelinePanel1.uCEthnicity.EthnicityComboBox.SelectedIndex;

                        // The similarity recolour is skipped while the list has no DisplayItems,
                        // whereas the timeline branch always recolours.
                        if (uCSimilarityPanel1.uCSimilarityParts1.DisplayItems != null)
                        {
                            // 色合い変更
                            uCSimilarityPanel1.uCSliderbar1_SimilarityChanged(null, null);
                        }

                        // Same rule as for the timeline: when results are present, the sliders
                        // follow whether a query image is set.
                        string count = (string)uCSimilarityPanel1.uCPageControler1.textDataCount.Content;
                        if (!string.IsNullOrEmpty(count) && count != "0")
                        {
                            if (searchCondition.image1 != null || searchCondition.image2 != null)
                            {
                                SetUCSliderbarEnabled(true);
                            }
                            else
                            {
                                SetUCSliderbarEnabled(false);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Tab-change handler that keeps separate date/time and search conditions per tab. The
        /// current picker state is stored into the outgoing tab's slot before the incoming tab's
        /// slot is written back; swapping the two calls would overwrite the stored state with the
        /// other tab's values. A slot that is still null leaves the pickers as they are, and a null
        /// searchConditionTL or searchConditionList leaves searchCondition unchanged.
        /// </summary>
        private void ModeTab_SelectionChangedV61(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "PlaceTimeTab")
            {
                IsTimelineSelected = true;
                SaveSearchCondDttm(ref _saveCondDttmList);  // 見送りリストTAB検索条件退避
                RestoreSearchCondDttm(_saveCondDttmTL);     // タイムラインTAB検索条件復元
                RestoreSearchCond(searchConditionTL);
            }
            else
            {
                IsTimelineSelected = false;
                SaveSearchCondDttm(ref _saveCondDttmTL);        // タイムラインTAB検索条件退避
                RestoreSearchCondDttm(_saveCondDttmList);       // 見送りリストTAB検索条件復元
                RestoreSearchCond(searchConditionList);
            }

            // Both ids are reset on every switch, whichever tab is chosen.
            x_Mddb_Session_id = null;
            search_info_id = null;
        }

        /// <summary>
        /// Stores a new SearchCondition built from the current searchCondition into the caller's
        /// variable. When searchCondition is null, the caller's variable keeps its old value.
        /// Exceptions are written with DBGWrite and not rethrown, so a failed save also leaves the
        /// old value.
        /// </summary>
        private void SaveSearchCond(ref SearchCondition scond)
        {
            try
            {
                if (searchCondition != null)
                {
                    scond = new SearchCondition(searchCondition);
                }
            }
            catch (Exception ex)
            {
                // ログメッセージ
                DBGWrite("Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// Reverse of SaveSearchCond: replaces searchCondition with a new instance built from scond
        /// and keeps the current one when scond is null. Exceptions are only logged.
        /// </summary>
        private void RestoreSearchCond(SearchCondition scond)
        {
            try
            {
                if (scond != null)
                {
                    searchCondition = new SearchCondition(scond);
                }
            }
            catch (Exception ex)
            {
                // ログメッセージ
                DBGWrite("Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// Always allocates a fresh SearchCondDatetimeSave, which is why the slot is passed by ref.
        /// It snapshots both check boxes and the four date and time pickers of uCEventTimeStamp1.
        /// </summary>
        private void SaveSearchCondDttm(ref SearchCondDatetimeSave condDttm)
        {
            condDttm = new SearchCondDatetimeSave();
            condDttm.startChecked = uCEventTimeStamp1.startCheckBox.IsChecked;
            condDttm.endChecked = uCEventTimeStamp1.endCheckBox.IsChecked;
            condDttm.startDatePic = uCEventTimeStamp1.StartDate_DateTimePicker.Value;
            condDttm.startTimePic = uCEventTimeStamp1.StartTime_DateTimePicker.Value;
            condDttm.endDatePic = uCEventTimeStamp1.EndDate_DateTimePicker.Value;
            condDttm.endTimePic = uCEventTimeStamp1.EndTime_DateTimePicker.Value;
        }

        /// <summary>
        /// Writes a snapshot back to uCEventTimeStamp1; a null snapshot changes nothing. Each check
        /// box is set first and its calendar is enabled or disabled to match, and the picker values
        /// are written last.
        /// </summary>
        private void RestoreSearchCondDttm(SearchCondDatetimeSave condDttm)
        {
            if (condDttm == null) return;

            uCEventTimeStamp1.startCheckBox.IsChecked = condDttm.startChecked;
            // IsChecked is a nullable bool, so .Value requires the stored startChecked to be
            // non-null; the same applies to endChecked below.
            if (uCEventTimeStamp1.startCheckBox.IsChecked.Value)
            {
                uCEventTimeStamp1.calendorControl1.IsEnabled = true;
                uCEventTimeStamp1.calendorControl1.Activate.Visibility = System.Windows.Visibility.Hidden;
                // The alert image is hidden when either box is checked; an unchecked box leaves it
                // as it was.
                uCEventTimeStamp1.alertImg.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                uCEventTimeStamp1.calendorControl1.IsEnabled = false;
                uCEventTimeStamp1.calendorControl1.Activate.Visibility = System.Windows.Visibility.Visible;
            }

            uCEventTimeStamp1.endCheckBox.IsChecked = condDttm.endChecked;
            if (uCEventTimeStamp1.endCheckBox.IsChecked.Value)
            {
                uCEventTimeStamp1.calendorControl2.IsEnabled = true;
                uCEventTimeStamp1.calendorControl2.Activate.Visibility = System.Windows.Visibility.Hidden;
                uCEventTimeStamp1.alertImg.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                uCEventTimeStamp1.calendorControl2.IsEnabled = false;
                uCEventTimeStamp1.calendorControl2.Activate.Visibility = System.Windows.Visibility.Visible;
            }

            uCEventTimeStamp1.StartDate_DateTimePicker.Value = condDttm.startDatePic;
            uCEventTimeStamp1.StartTime_DateTimePicker.Value = condDttm.startTimePic;
            uCEventTimeStamp1.EndDate_DateTimePicker.Value = condDttm.endDatePic;
            uCEventTimeStamp1.EndTime_DateTimePicker.Value = condDttm.endTimePic;
        }

        /// <summary>
        /// Context-menu action that makes the clicked face the query image and searches at once.
        /// Clearing the three flags makes this a fresh search, so Search returns early if any
        /// condition control reports an error. SimilaryTab is selected after the search returns,
        /// which raises the tab control's SelectionChanged if another tab was showing.
        /// </summary>
        private void ThisFaceClick(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                uCPersonSearchView1.SetImgInstance(e.ThumbnailImg, e.ThumbnailUri);

                searchTimeline = false;
                searchSimilarity = false;
                searchOfSaveCond = false;

                Search();

                //「類似性」タブへ
                SimilaryTab.IsSelected = true;
            }
            catch (Exception ex)
            {
                // The exception is passed to ExceptionAfterProc and the routed event is marked
                // handled.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Puts the clicked face and its face rectangle into query slot 1 and sets the date/time
        /// from the clip's play time, without searching. The new date/time is then saved into the
        /// current tab's slot, so a later tab switch restores it instead of the older values.
        /// </summary>
        public void ThisFaceTo1Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                //画像情報登録
                uCPersonSearchView1.SetImg1(e.ThumbnailImg, e.ThumbnailUri, e.face_x, e.face_y, e.face_w, e.face_h);
                //日時情報登録
                uCEventTimeStamp1.SetDateTime(e.PlayDateTime);
                if (IsTimelineSelected)
                {
                    SaveSearchCondDttm(ref _saveCondDttmTL);    // タイムラインTAB検索条件退避
                }
                else
                {
                    SaveSearchCondDttm(ref _saveCondDttmList);  // 見送りリストTAB検索条件退避
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same as ThisFaceTo1Click, but fills query slot 2.
        /// </summary>
        public void ThisFaceTo2Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                //画像情報登録
                uCPersonSearchView1.SetImg2(e.ThumbnailImg, e.ThumbnailUri, e.face_x, e.face_y, e.face_w, e.face_h);
                //日時情報登録
                uCEventTimeStamp1.SetDateTime(e.PlayDateTime);
                if (IsTimelineSelected)
                {
                    SaveSearchCondDttm(ref _saveCondDttmTL);    // タイムラインTAB検索条件退避
                }
                else
                {
                    SaveSearchCondDttm(ref _saveCondDttmList);  // 見送りリストTAB検索条件退避
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Plays the recorded video at the clicked face's time in the video panel of the current
        /// tab. On the first play, the panel's VideoDropInfo is created and the overlay canvas is
        /// sized. Later plays reuse that object and change only guid and playDateTime.
        /// </summary>
        private void ThisTimePlayClick(object sender, TimelineIconContextMenuEventArgs e)
        {
            CommonUtil.Log("FaceDetect", CommonUtil.Level.Debug, "TimePlay");
            try
            {
                VideoDropInfo drop = new VideoDropInfo();
                drop.guid = e.PlayGuid;
                drop.playDateTime = e.PlayDateTime;

                // IsTimelineSelected is set by the tab-change handlers and picks which panel and
                // canvas are used.
                if (IsTimelineSelected)
                {
                    if (uCTimelineVideoPanel.videoDropInfo == null)
                    {
                        uCTimelineVideoPanel.videoDropInfo = new VideoDropInfo();
                        uCTimelineVideoPanel.videoDropInfo.guid = e.PlayGuid;
                        uCTimelineVideoPanel.videoDropInfo.playDateTime = e.PlayDateTime;

                        double dblWindowCanvasWidth = uCTimelinePanel1.ActualWidth;
                        double dblWindowCanvasHeight = uCTimelinePanel1.ActualHeight;
                        double dblRatio = dblWindowCanvasWidth / dblWindowCanvasHeight;

                        // The canvas's current Width and Height become its minimum, so it cannot
                        // shrink below its starting size.
                        double dblMinWidth = videoWindowCanvas.Width;
                        double dblMinHeight = videoWindowCanvas.Height;
                        videoWindowCanvas.Visibility = System.Windows.Visibility.Visible;
                        videoWindowCanvas.Height = dblMinHeight;
                        videoWindowCanvas.Width = dblMinWidth;
                        videoWindowCanvas.MinHeight = dblMinHeight;
                        videoWindowCanvas.MinWidth = dblMinWidth;

                        // The player's limits come from uCTimelinePanel1's actual size, and
                        // addWidth is a seventh of its width; for example, a width of 1400 gives
                        // 200.
                        uCTimelineVideoPanel.videoDropInfo.maxHeight = uCTimelinePanel1.ActualHeight;
                        uCTimelineVideoPanel.videoDropInfo.maxWidth = uCTimelinePanel1.ActualWidth;
                        uCTimelineVideoPanel.videoDropInfo.addWidth = dblWindowCanvasWidth / 7d;
                        uCTimelineVideoPanel.setVideoDropInrfo(uCTimelineVideoPanel.videoDropInfo);
                    }
                    else
                    {
                        uCTimelineVideoPanel.videoDropInfo.guid = e.PlayGuid;
                        uCTimelineVideoPanel.videoDropInfo.playDateTime = e.PlayDateTime;
                    }
                    // Playback starts on both paths with the updated drop info.
                    uCTimelineVideoPanel.uCVideoControler1.PlayArchive(uCTimelineVideoPanel.videoDropInfo);

                    // The flag lets tab changes and the registration button pause this player.
                    IsPlayTimelineVideo = true;
                }
                else
                {
                    if (uCSimilarityVideoPanel.videoDropInfo == null)
                    {
                        uCSimilarityVideoPanel.videoDropInfo = new VideoDropInfo();
                        uCSimilarityVideoPanel.videoDropInfo.guid = e.PlayGuid;
                        uCSimilarityVideoPanel.videoDropInfo.playDateTime = e.PlayDateTime;

                        // In this branch, the size comes from uCSimilarityVideoPanel itself rather
                        // than from the list panel.
                        double dblWindowCanvasWidth = uCSimilarityVideoPanel.ActualWidth;
                        double dblWindowCanvasHeight = uCSimilarityVideoPanel.ActualHeight;
                        double dblRatio = dblWindowCanvasWidth / dblWindowCanvasHeight;

                        double dblMinWidth = videoWindowSimilarityCanvas.Width;
                        double dblMinHeight = videoWindowSimilarityCanvas.Height;
                        videoWindowSimilarityCanvas.Visibility = System.Windows.Visibility.Visible;
                        videoWindowSimilarityCanvas.Height = dblMinHeight;
                        videoWindowSimilarityCanvas.Width = dblMinWidth;
                        videoWindowSimilarityCanvas.MinHeight = dblMinHeight;
                        videoWindowSimilarityCanvas.MinWidth = dblMinWidth;

                        uCSimilarityVideoPanel.videoDropInfo.maxHeight = uCSimilarityVideoPanel.ActualHeight;
                        uCSimilarityVideoPanel.videoDropInfo.maxWidth = uCSimilarityVideoPanel.ActualWidth;
                        uCSimilarityVideoPanel.videoDropInfo.addWidth = dblWindowCanvasWidth / 7d;
                        uCSimilarityVideoPanel.setVideoDropInrfo(uCSimilarityVideoPanel.videoDropInfo);
                    }
                    else
                    {
                        uCSimilarityVideoPanel.videoDropInfo.guid = e.PlayGuid;
                        uCSimilarityVideoPanel.videoDropInfo.playDateTime = e.PlayDateTime;
                    }
                    uCSimilarityVideoPanel.uCVideoControler1.PlayArchive(uCSimilarityVideoPanel.videoDropInfo);

                    IsPlaySimilarityVideo = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Central search routine used by the tab, context-menu, paging and setter paths. The order
        /// is: error gate, parameter check, modal search dialog, then error display. Of the flags
        /// set by callers, this body reads only searchOfSaveCond directly. Any exception is wrapped
        /// in FaceMatchingException and rethrown, so callers must catch it.
        /// </summary>
        private void Search()
        {
            try
            {
                // When the camera tree, person view or time stamp control has its error flag set,
                // only searches with searchOfSaveCond set (paging and the tab-change rerun)
                // continue. Fresh searches stop here without any message from this method.
                if (uCCameraTreeView1.SearchCndErrFlg || uCPersonSearchView1.SearchCndErrFlg || uCEventTimeStamp1.SearchCndErrFlg)
                {
                    if (!searchOfSaveCond)
                    {//保存してある検索条件からの検索ではない。
                     //エラーだが、検索処理は行う必要がある。
                        return;
                    }
                }

                #region 検索条件パラメーター
                Boolean searchIsColorSearch = false;                    //カラー検索フラグ
                // The out value marks a colour search. If the check fails, ModeTab is re-enabled
                // and no dialog opens.
                if (!CheckSearchParamForV61(out searchIsColorSearch))  // 検索パラメーターチェック
                {
                    if (!ModeTab.IsEnabled)
                    {
                        ModeTab.IsEnabled = true;
                    }
                    return;
                }
                #endregion

                #region 検索処理
                // A new manager is created for each search, and this page is registered as both
                // the cancel and the process handler through its ISearchCancel and ISearchProcess
                // implementations.
                sdm = new SearchDialogManager();
                sdm.SetCancel(this);
                sdm.SetProcess(this);

                if (searchIsColorSearch)
                {
                    // Only colour searches show the progress bar.
                    sdm.DispProgressBar(true);
                }
                // ShowDialog blocks until the dialog closes, so the code below sees the finished
                // result.
                sdm.ShowDialog();

                // This runs after the dialog and inside the try, so anything it throws is wrapped
                // below.
                BetweenThreadVariable.CheckException();

                // 検索エラー
                if (sdm.GetData() != null
                    && sdm.GetData().GetType() == typeof(ErrResult))
                {
                    // An ErrResult from the dialog is shown, and the method returns before ModeTab
                    // is re-enabled.
                    CommonUtil.ShowErrorDialog((ErrResult)sdm.GetData(), null);
                    return;
                }

                if (!ModeTab.IsEnabled)
                {
                    ModeTab.IsEnabled = true;
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// Double-clicking a camera plays that camera's video in the current tab's panel. The
        /// selected guid is looked up with Sdk.GetEntity and cast to Camera, so an entity of
        /// another type throws InvalidCastException, which the outer catch reports. Unlike
        /// ThisTimePlayClick, only guid is set here, and playDateTime is not touched.
        /// </summary>
        private void TreeCamera_CameraDoubleClickEvent(object sender, System.Windows.Input.MouseEventArgs e)
        {
            CommonUtil.Log("FaceDetect", CommonUtil.Level.Debug, "DoubleClick");
            try
            {
                System.Guid guid = uCCameraTreeView1._tree.SelectedItem;
                var item = Sdk.GetEntity(guid);
                Genetec.Sdk.Entities.Camera cameraEntity = (Genetec.Sdk.Entities.Camera)item;
                //guidがとれる

                VideoDropInfo drop = new VideoDropInfo();
                drop.guid = guid.ToString();
                // The inner try reports playback failures itself, so the outer try sees only
                // failures from the lookup and the cast.
                try {
                    if (IsTimelineSelected)
                    {
                        if (uCTimelineVideoPanel.videoDropInfo == null)
                        {
                            uCTimelineVideoPanel.videoDropInfo = new VideoDropInfo();
                            uCTimelineVideoPanel.videoDropInfo.guid = guid.ToString();
                            
                            double dblWindowCanvasWidth = uCTimelinePanel1.ActualWidth;
                            double dblWindowCanvasHeight = uCTimelinePanel1.ActualHeight;
                            double dblRatio = dblWindowCanvasWidth / dblWindowCanvasHeight;

                            // Same first-play sizing as in ThisTimePlayClick: the canvas minimum
                            // is fixed at its current size, the limits come from the panel, and
                            // addWidth is a seventh of its width.
                            double dblMinWidth = videoWindowCanvas.Width;
                            double dblMinHeight = videoWindowCanvas.Height;
                            videoWindowCanvas.Visibility = System.Windows.Visibility.Visible;
                            videoWindowCanvas.Height = dblMinHeight;
                            videoWindowCanvas.Width = dblMinWidth;
                            videoWindowCanvas.MinHeight = dblMinHeight;
                            videoWindowCanvas.MinWidth = dblMinWidth;

                            uCTimelineVideoPanel.videoDropInfo.maxHeight = uCTimelinePanel1.ActualHeight;
                            uCTimelineVideoPanel.videoDropInfo.maxWidth = uCTimelinePanel1.ActualWidth;
                            uCTimelineVideoPanel.videoDropInfo.addWidth = dblWindowCanvasWidth / 7d;
                            uCTimelineVideoPanel.setVideoDropInrfo(uCTimelineVideoPanel.videoDropInfo);
                        }
                        else
                        {
                            uCTimelineVideoPanel.videoDropInfo.guid = guid.ToString();
                        }
                        uCTimelineVideoPanel.uCVideoControler1.PlayArchive(uCTimelineVideoPanel.videoDropInfo);
                    
                        IsPlayTimelineVideo = true;
                    }
                    else
                    {
                        if (uCSimilarityVideoPanel.videoDropInfo == null)
                        {
                            uCSimilarityVideoPanel.videoDropInfo = new VideoDropInfo();
                            uCSimilarityVideoPanel.videoDropInfo.guid = guid.ToString();

                            double dblWindowCanvasWidth = uCSimilarityVideoPanel.ActualWidth;
                            double dblWindowCanvasHeight = uCSimilarityVideoPanel.ActualHeight;
                            double dblRatio = dblWindowCanvasWidth / dblWindowCanvasHeight;

                            double dblMinWidth = videoWindowSimilarityCanvas.Width;
                            double dblMinHeight = videoWindowSimilarityCanvas.Height;
                            videoWindowSimilarityCanvas.Visibility = System.Windows.Visibility.Visible;
                            videoWindowSimilarityCanvas.Height = dblMinHeight;
                            videoWindowSimilarityCanvas.Width = dblMinWidth;
                            videoWindowSimilarityCanvas.MinHeight = dblMinHeight;
                            videoWindowSimilarityCanvas.MinWidth = dblMinWidth;

                            uCSimilarityVideoPanel.videoDropInfo.maxHeight = uCSimilarityVideoPanel.ActualHeight;
                            uCSimilarityVideoPanel.videoDropInfo.maxWidth = uCSimilarityVideoPanel.ActualWidth;
                            uCSimilarityVideoPanel.videoDropInfo.addWidth = dblWindowCanvasWidth / 7d;
                            uCSimilarityVideoPanel.setVideoDropInrfo(uCSimilarityVideoPanel.videoDropInfo);
                        }
                        else
                        {
                            uCSimilarityVideoPanel.videoDropInfo.guid = guid.ToString();
                        }
                        uCSimilarityVideoPanel.uCVideoControler1.PlayArchive(uCSimilarityVideoPanel.videoDropInfo);

                        IsPlaySimilarityVideo = true;
                    }
                } catch (Exception ex)
                {
                    ExceptionAfterProc.AfterProc(ex);
                    e.Handled = true;
                }
                if (VideoControl != null)
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Next-page button for the similarity list. When ReverseDirection is set, "next" calls
        /// MoveDispPrev on the page manager. If the move returns false, the click does nothing.
        /// </summary>
        private void SimilarityPanel_BtnPageNext_Click(object sender, RoutedEventArgs e)
        {
            if (_pageContMgrList != null)
            {
                if (_pageContMgrList.ReverseDirection)
                {
                    if (!_pageContMgrList.MoveDispPrev()) return;
                }
                else
                {
                    if (!_pageContMgrList.MoveDispNext()) return;
                }

                // Only searchSimilarity is set here before the shared paging search runs.
                searchSimilarity = true;    // V61 見送りリスト
                PrevNextCommonV61();
            }
        }

        /// <summary>
        /// Mirror of the next button: MoveDispNext is used when ReverseDirection is set.
        /// </summary>
        private void SimilarityPanel_BtnPagePrev_Click(object sender, RoutedEventArgs e)
        {
            if (_pageContMgrList != null)
            {
                if (_pageContMgrList.ReverseDirection)
                {
                    if (!_pageContMgrList.MoveDispNext()) return;
                }
                else
                {
                    if (!_pageContMgrList.MoveDispPrev()) return;
                }

                searchSimilarity = true;    // V61 見送りリスト
                PrevNextCommonV61();
            }
        }
        /// <summary>
        /// Paging for the timeline list, with the same rules as the similarity buttons but using
        /// _pageContMgrTL and searchTimeline.
        /// </summary>
        private void TimelinePanel_BtnPageNext_Click(object sender, RoutedEventArgs e)
        {
            if (_pageContMgrTL != null)
            {
                if (_pageContMgrTL.ReverseDirection)
                {
                    if (!_pageContMgrTL.MoveDispPrev()) return;
                }
                else
                {
                    if (!_pageContMgrTL.MoveDispNext()) return;
                }
                searchTimeline = true;      // V61 タイムライン
                PrevNextCommonV61();
            }
        }

        /// <summary>
        /// Previous page for the timeline list; MoveDispNext is used when ReverseDirection is set.
        /// </summary>
        private void TimelinePanel_BtnPagePrev_Click(object sender, RoutedEventArgs e)
        {
            if (_pageContMgrTL != null)
            {
                if (_pageContMgrTL.ReverseDirection)
                {
                    if (!_pageContMgrTL.MoveDispNext()) return;
                }
                else
                {
                    if (!_pageContMgrTL.MoveDispPrev()) return;
                }

                searchTimeline = true;      // V61 タイムライン
                PrevNextCommonV61();
            }
        }

        /// <summary>
        /// Runs the paging search with IsSearching raised and searchOfSaveCond set, so Search
        /// continues even when a condition control has an error flag. The catch reports the
        /// exception and does not rethrow it, so IsSearching is also reset after a failure.
        /// </summary>
        private void PrevNextCommonV61()
        {
            try
            {
                IsSearching = true;
                searchOfSaveCond = true;

                Search();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
            IsSearching = false;
        }

        /// <summary>
        /// Pauses any playing video, then starts PersonRegist.exe from the executing assembly's
        /// directory with the configured servers on its command line. If the process fails to
        /// start, an error dialog is shown. The END log line is written even when an exception was
        /// reported.
        /// </summary>
        private void uCVisitorRegistButton1_RegistVisitorButtonClickEvent(object sender)
        {
            if (IsPlayTimelineVideo)
                uCTimelineVideoPanel.uCVideoControler1.Pause();
            if (IsPlaySimilarityVideo)
                uCSimilarityVideoPanel.uCVideoControler1.Pause();

            // 見送りリスト_新規登録
            try
            {
                CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCVisitorRegistButton.registVisitorButton_Click() START");
                string ipAddr = null;
                string Port = null;
                string EncKey = null;
                List<XmlConfig.ServerInfo> lstSrv = XmlConfig.GetAllServer();
                // Builds parallel comma-separated lists; for example, servers A and B give "-a
                // ipA,ipB -p portA,portB -k keyA,keyB". A null ipAddr marks the first server, so
                // no leading comma is added. With no servers, ipAddr and Port stay null and -k is
                // left out.
                foreach (XmlConfig.ServerInfo Srv in lstSrv)
                {
					if (ipAddr != null)
                    {
                        ipAddr += ",";
                        Port += ",";
                        EncKey += ",";
                    }
                    ipAddr += Srv.IpAddr;
                    Port += Srv.Port;
                    // Each server's EncryptionKey is passed to CryptgraphyAES.Encrypt together
                    // with the string that the selpc call writes into secIdSet.
                    string secIdSet = ""; A9EKM_SME_XT02.AE9K.selpc(1, ref secIdSet);
                    EncKey += CryptgraphyAES.Encrypt(Srv.EncryptionKey, secIdSet);
				}

                string args = "-a " + ipAddr;
                args += " -p " + Port;
                if (!String.IsNullOrEmpty(EncKey))
                {
                    args += " -k " + EncKey;
                }
				args += " -z";
                // processDetailOption is filled on first use by setRegistProcessDetailOption and
                // then passed with -d.
                if (UCRegistFaceImage.processDetailOption == null) UCRegistFaceImage.setRegistProcessDetailOption();
				args += " -d " + UCRegistFaceImage.processDetailOption;
				// -x is appended only when an operation user name is set.
				if (!string.IsNullOrEmpty(CommonUtil.OperationUserName))
				{
					args += " -x " + CommonUtil.OperationUserName;
				}

                CommonUtil.SetCategoryFile();
                // 現在読み込んでいるアセンブリのパス
                string myPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // アセンブリの存在するディレクトリ
                string exePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(myPath), "PersonRegist.exe");

                // When StartPersonRegist returns false, a topmost modal dialog owned by this
                // page's window informs the user. After it closes, the PersonRegist window is
                // brought to the foreground by its exe path.
                if(!CommonUtil.StartPersonRegist(exePath, args))
                {
                    //「人物登録の起動に失敗しました。起動後に、『追加』ボタンをクリックしてください。」
                    Lorvolin.FaceMatching.UserControls.UCDialog com = new Lorvolin.FaceMatching.UserControls.UCDialog();
                    string msg = Properties.Resources.STR_PERSON_REGISTRATION_ERR_EXECUTED;
                    string btn = Lorvolin.FaceMatching.Properties.Resources.STR_01_045;
                    com.AddMessage(msg, false);
                    com.SetBtnName(btn);
                    com.Owner = Window.GetWindow(this);
                    com.ExcIconVisibility(System.Windows.Visibility.Visible);
                    com.Topmost = true;
                    com.ShowDialog();

                    // ウインドウをフォアグラウンドにする
                    CommonUtil.ForeGroundPersonRegist(exePath);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
            CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCVisitorRegistButton.registVisitorButton_Click() END");
        }

        /// <summary>
        /// Keeps the inner grid no larger than the outer grid by copying the outer grid's actual
        /// size into MaxWidth and MaxHeight on every resize.
        /// </summary>
        private void gridBack_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            gridInsideBack.MaxHeight = gridBack.ActualHeight;
            gridInsideBack.MaxWidth = gridBack.ActualWidth;
        }

        /// <summary>
        /// Public entry for query slot 1 that neither searches nor changes the date. Exceptions are
        /// wrapped in FaceMatchingException for the caller instead of being reported here.
        /// </summary>
        public void SetImage01(BitmapImage image, string imgUri, string face_x, string face_y, string face_w, string face_h)
        {
            try
            {
                //画像情報登録
                uCPersonSearchView1.SetImg1(image, imgUri, face_x, face_y, face_w, face_h);
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// Slot 2 counterpart of SetImage01.
        /// </summary>
        public void SetImage02(BitmapImage image, string imgUri, string face_x, string face_y, string face_w, string face_h)
        {
            try
            {
                //画像情報登録
                uCPersonSearchView1.SetImg2(image, imgUri, face_x, face_y, face_w, face_h);
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// Sets only the pickers and does not update the per-tab snapshots, so a tab switch before
        /// the next save restores the older values.
        /// </summary>
        public void SetSearchDateTime(DateTime playDateTime)
        {
            //日時情報登録
            uCEventTimeStamp1.SetDateTime(playDateTime);
        }

        /// <summary>
        /// Sets the query image and runs a fresh search, which any condition error flag stops, then
        /// selects PlaceTimeTab. Exceptions are wrapped in FaceMatchingException.
        /// </summary>
        public void SetImage01AndGo(BitmapImage image, string imgUri)
        {
            try
            {
                //1枚目に画像情報登録
                uCPersonSearchView1.SetImgInstance(image, imgUri);

                searchTimeline = false;
                searchSimilarity = false;
                searchOfSaveCond = false;

                Search();

                //「タイムライン解析」タブへ
                PlaceTimeTab.IsSelected = true;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// カレンダーを再描画_トップ画面に戻った際のエラー対応、不具合No.344
        /// </summary>
        public void InitCalendar()
        {
            // After the calendar is rebuilt, both tab snapshots are overwritten with the same
            // reset values, so either tab restores the initialized state.
            uCEventTimeStamp1.InitCalendar();

            // 条件初期化時に検索条件も再取得
            SaveSearchCondDttm(ref _saveCondDttmTL);
            SaveSearchCondDttm(ref _saveCondDttmList);
        }

        #region ドラッグ＆ドロップ

        /// <summary>
        /// ドロップエリアDrop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dropArea1_Drop(object sender, DragEventArgs e)
        {
            // GetData returns null when the drag carries no DropInfo, so such drops, and drops
            // without P_info, change nothing. Otherwise the face goes into slot 1, the date is
            // taken from V_info.playDateTime, and the current tab's date/time slot is refreshed.
            try
            {
                // ドラッグイベントで設定したデータを取得
                DropInfo drop = (DropInfo)e.Data.GetData(typeof(DropInfo));

                if (drop != null && drop.P_info != null)
                {
                    //1枚目に画像情報登録
                    SetImage01(drop.P_info.faceImage, drop.P_info.imagePath, drop.P_info.face_x, drop.P_info.face_y, drop.P_info.face_w, drop.P_info.face_h);

                    //日時情報登録
                    uCEventTimeStamp1.SetDateTime(drop.V_info.playDateTime);

                    // 条件初期化時に検索条件も再取得
                    if (IsTimelineSelected)
                    {
                        SaveSearchCondDttm(ref _saveCondDttmTL);    // タイムラインTAB検索条件退避
                    }
                    else
                    {
                        SaveSearchCondDttm(ref _saveCondDttmList);  // 見送りリストTAB検索条件退避
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        #endregion
    }
}
