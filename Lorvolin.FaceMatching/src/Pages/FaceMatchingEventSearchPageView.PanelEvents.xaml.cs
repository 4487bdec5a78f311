/*
 * Handles user interaction on an event-search page that has two result views: a place-and-time
 * timeline panel and an alarm list panel. Each view has its own video window and canvas. Tab
 * switches and page-change clicks set shared fields (searchTimeline, searchAlarmList,
 * searchOfSaveCond, searchPage, IsSearching) and then call Search, which reads them.
 * IsAlarmListSelected is set on each ModeTab switch and decides which video window and canvas the
 * playback and sizing handlers change; the sizing handlers expect the videoDropInfo that the first
 * playback creates and that closing clears. Other handlers launch PersonRegist.exe with arguments
 * built from the configured servers, keep the search-category control's visibility and enabled
 * state in line with the selection, and pass a clicked face to the know-who search page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Genetec.Sdk.Workspace.Pages;

using Lorvolin.FaceMatching.UserControls;
using UCKnowWhoSearch = Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// FaceMatchingEventSearchPageView.xaml の相互作用ロジック
    /// </summary>
    public partial class FaceMatchingEventSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {
        /// <summary>履歴データからユーザーIDを取得する</summary>
        /// <param name="item">履歴データ</param>
        /// <returns>user_id</returns>
        public string GetUserID(dynamic item)
        {
            string user_id = string.Empty;
            try
            {
                // The item is dynamic, so a missing user_id member fails only at run time; the
                // catch turns that failure into a null return instead of an exception, so callers
                // must handle null as well as a real id.
                user_id = item.user_id;
            }
            catch (Exception)
            {
                user_id = null;
            }
            return user_id;
        }

        private bool CheckPagenumExist(dynamic data)
        {
            bool ret = false;
            try
            {
                // Returns true only when page_num can be read from data and, if it is a string,
                // also parses as an int. For example "3" gives true, "abc" gives false, and a
                // missing member gives false through the catch.
                if (data.page_num is string)
                {
                    int test = int.Parse(data.page_num);
                }
                else
                {
                    dynamic test = data.page_num;
                }
                ret = true;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary> モード変更</summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">SelectionChangedEventArgs</param>
        private void ModeTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged is a routed event and also bubbles up from nested selectors
                // such as the ethnicity combo boxes, so only a change raised by the TabControl
                // named ModeTab counts as a mode switch.
                if (e.OriginalSource.GetType() == typeof(TabControl) && ((TabControl)e.OriginalSource).Name == "ModeTab")
                {
                    //今表示しているビデオウィンドウを消しておく
                    if (IsPlayTimelineVideo)
                        uCTimelineVideoPanel.uCVideoControler1.Pause();
                    if (IsPlayRTAlarmVideo)
                        uCRTAlarmVideoPanel.uCVideoControler1.Pause();

                    // Both panels must exist because the branches below copy slider and ethnicity
                    // settings between them in either direction.
                    if (!object.Equals(uCTimelinePanel1, null) && !object.Equals(uCRTAlarmPanel1, null))
                    {
                        //表示前の検索を行った一覧なら、再検索するのでページ、一覧クリアしない
                        //検索中なら、リクエストを投げないことで検索処理を終了させる。
                        if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "AlarmListTab")
                        {
                            this.IsAlarmListSelected = true;
                        }
                        else
                        {
                            this.IsAlarmListSelected = false;
                        }

                        // First case: the timeline has been searched but the alarm list has not. A
                        // new search runs from page 1 with only searchAlarmList set. IsSearching
                        // being false keeps a running search from starting a second one.
                        if (!this.IsSearching && !uCRTAlarmPanel1.searchedFlg && uCTimelinePanel1.searchedFlg)
                        {
                            string modeTabName = ((TabControl)e.OriginalSource).Name;
                            this.searchTimeline = false;
                            this.searchAlarmList = true;
                            this.searchOfSaveCond = true;
                            // Switching mode always restarts at the first page rather than keeping
                            // the page number of the other view.
                            this.searchPage = "1";

                            // The filter values go from the view being left to the view being
                            // shown. When the alarm list is shown it is also marked as searched,
                            // so the next switch does not meet this case again.
                            if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "AlarmListTab")
                            {
                                uCRTAlarmPanel1.uCSliderbar1.SliderCurrentValue = uCTimelinePanel1.uCSliderbar1.SliderCurrentValue;
                                uCRTAlarmPanel1.uCSliderbar1.SliderSimilarity = uCTimelinePanel1.uCSliderbar1.SliderSimilarity;
                                uCRTAlarmPanel1.uCEthnicity.EthnicityCombo = uCTimelinePanel1.uCEthnicity.EthnicityCombo;
                                uCRTAlarmPanel1.uCEthnicity.EthnicityComboBox.SelectedIndex = uCTimelinePanel1.uCEthnicity.EthnicityComboBox.SelectedIndex;
                                uCRTAlarmPanel1.searchedFlg = true;
                            }
                            else if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "PlaceTimeTab")
                            {
                                uCTimelinePanel1.uCSliderbar1.SliderCurrentValue = uCRTAlarmPanel1.uCSliderbar1.SliderCurrentValue;
                                uCTimelinePanel1.uCSliderbar1.SliderSimilarity = uCRTAlarmPanel1.uCSliderbar1.SliderSimilarity;
                                uCTimelinePanel1.uCEthnicity.EthnicityCombo = uCRTAlarmPanel1.uCEthnicity.EthnicityCombo;
                                uCTimelinePanel1.uCEthnicity.EthnicityComboBox.SelectedIndex = uCRTAlarmPanel1.uCEthnicity.EthnicityComboBox.SelectedIndex;
                            }
                            // Search reads the flags set just above to decide which panel to
                            // query.
                            this.Search();
                        }
                        else if (!this.IsSearching && !uCTimelinePanel1.searchedFlg && uCRTAlarmPanel1.searchedFlg)
                        {
                            // Mirror case: the alarm list has been searched but the timeline has
                            // not, so only searchTimeline is set and the timeline is searched from
                            // page 1.
                            string modeTabName = ((TabControl)e.OriginalSource).Name;
                            this.searchTimeline = true;
                            this.searchAlarmList = false;
                            this.searchOfSaveCond = true;
                            this.searchPage = "1";

                            if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "AlarmListTab")
                            {
                                uCRTAlarmPanel1.uCSliderbar1.SliderCurrentValue = uCTimelinePanel1.uCSliderbar1.SliderCurrentValue;
                                uCRTAlarmPanel1.uCSliderbar1.SliderSimilarity = uCTimelinePanel1.uCSliderbar1.SliderSimilarity;
                                uCRTAlarmPanel1.uCEthnicity.EthnicityCombo = uCTimelinePanel1.uCEthnicity.EthnicityCombo;
                                uCRTAlarmPanel1.uCEthnicity.EthnicityComboBox.SelectedIndex = uCTimelinePanel1.uCEthnicity.EthnicityComboBox.SelectedIndex;
                                uCRTAlarmPanel1.searchedFlg = true;
                            }
                            else if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "PlaceTimeTab")
                            {
                                uCTimelinePanel1.uCSliderbar1.SliderCurrentValue = uCRTAlarmPanel1.uCSliderbar1.SliderCurrentValue;
                                uCTimelinePanel1.uCSliderbar1.SliderSimilarity = uCRTAlarmPanel1.uCSliderbar1.SliderSimilarity;
                                uCTimelinePanel1.uCEthnicity.EthnicityCombo = uCRTAlarmPanel1.uCEthnicity.EthnicityCombo;
                                uCTimelinePanel1.uCEthnicity.EthnicityComboBox.SelectedIndex = uCRTAlarmPanel1.uCEthnicity.EthnicityComboBox.SelectedIndex;
                            }
                            this.Search();
                        }
                        else
                        {
                            // Both or neither panel has been searched, or a search is running.
                            // Only the filter settings are copied to the tab being shown, and no
                            // new search is sent.
                            if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "PlaceTimeTab")
                            {
                                uCTimelinePanel1.uCSliderbar1.SliderCurrentValue = uCRTAlarmPanel1.uCSliderbar1.SliderCurrentValue;
                                uCTimelinePanel1.uCSliderbar1.SliderSimilarity = uCRTAlarmPanel1.uCSliderbar1.SliderSimilarity;
                                uCTimelinePanel1.uCEthnicity.EthnicityCombo = uCRTAlarmPanel1.uCEthnicity.EthnicityCombo;
                                uCTimelinePanel1.uCEthnicity.EthnicityComboBox.SelectedIndex = uCRTAlarmPanel1.uCEthnicity.EthnicityComboBox.SelectedIndex;
                            }
                            else if (((TabItem)((TabControl)e.OriginalSource).SelectedItem).Name == "AlarmListTab")
                            {
                                uCRTAlarmPanel1.uCSliderbar1.SliderCurrentValue = uCTimelinePanel1.uCSliderbar1.SliderCurrentValue;
                                uCRTAlarmPanel1.uCSliderbar1.SliderSimilarity = uCTimelinePanel1.uCSliderbar1.SliderSimilarity;
                                uCRTAlarmPanel1.uCEthnicity.EthnicityCombo = uCTimelinePanel1.uCEthnicity.EthnicityCombo;
                                uCRTAlarmPanel1.uCEthnicity.EthnicityComboBox.SelectedIndex = uCTimelinePanel1.uCEthnicity.EthnicityComboBox.SelectedIndex;
                            }
                        }
                    }
                }
                // Marking the event handled stops this tab change from bubbling further up to
                // other selectors.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                // Any failure during the switch is wrapped in FaceMatchingException and rethrown,
                // not swallowed, so the caller decides how to report it.
                throw new Utilitys.FaceMatchingException(ex);
            }
        }

        #region 再描画通知処理
        /// <summary> 指定したページへの表示イベントを処理</summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">EventArgs</param>
        private void uCTimelinePanel1_PageChangeClickEvent(object sender, EventArgs e)
        {
            // IsSearching stays true while Search runs, so a ModeTab switch during that time skips
            // the automatic re-search branches.
            this.IsSearching = true;
            this.searchTimeline = true;                   // 再検索フラグON（検索実行）
            this.searchOfSaveCond = true;                // 検索条件再検索フラグ
            this.searchPage = uCTimelinePanel1.uCPageControler1.CurrentPageValue.ToString();    // 指定ページセット（これを読んで検索実行処理を呼ぶ）
            this.Search();
            // The flag is cleared only after Search returns normally. If Search throws, this line
            // is not reached.
            this.IsSearching = false;
        }
        /// <summary> 指定したページへの表示イベントを処理</summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">EventArgs</param>
        private void uCRTAlarmPanel1_PageChangeClickEvent(object sender, EventArgs e)
        {
            this.IsSearching = true;
            this.searchAlarmList = true;                   // 再検索フラグON（検索実行）
            this.searchOfSaveCond = true;                // 検索条件再検索フラグ
            this.searchPage = uCRTAlarmPanel1.uCPageControler1.CurrentPageValue.ToString();    // 指定ページセット（これを読んで検索実行処理を呼ぶ）
            this.Search();
            this.IsSearching = false;
        }
        /// <summary>カレンダー情報を初期化</summary>
        public void InitCalendar()
        {
            uCEventTimeStamp1.InitCalendar();
        }
        #endregion
        #region ISearchPage メンバ

        /// <summary> サーバカテゴリー情報</summary>
        /// <param name="categoryItem">カテゴリーリスト</param>
        public void SetDispCategory(List<string> categoryItem)
        {
            // The list reference is stored as given; callers changing it later affect what
            // Category holds.
            this.Category = categoryItem;
        }
        /// <summary> 検索結果リストの取得</summary>
        /// <returns>検索結果リスト</returns>
        public RTAlarmDataList[] GetSearchResult()
        {
            CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "GetSearchResult() ： 検索結果取得処理");
            // Returns the alarm panel's own rtaData array, not a copy, so callers see and share
            // the panel's current results.
            return uCRTAlarmPanel1.rtaData;
        }

        #endregion

        /// <summary>カテゴリー検索の表示／非表示を設定する</summary>
        private void ShowSearchCategory()
        {
            try
            {
                // The category control is shown only when CommonUtil.IsEnableSearchCategory
                // accepts the FM unit currently selected in the camera tree.
                FMUnit target = uCCameraTreeView1.GetSelectedFMUnit();
                if (CommonUtil.IsEnableSearchCategory(target))
                {
                    this.uCRtSearchCategory1.Visibility = Visibility.Visible;
                }
                else
                {
                    // If the lookup throws, the catch below leaves the visibility as it was.
                    this.uCRtSearchCategory1.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
                // 処理なし
            }
        }

        /// <summary>選択項目変更</summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">SelectionChangedEventArgs</param>
        private void Cmb_FaceUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ShowSearchCategory();
        }

        private void CommonUtil_CategoryListChanged(object sender, EventArgs e)
        {
            // The face category list is rebuilt first, so the enable state and visibility applied
            // next act on the new list.
            this.uCRtSearchCategory1.InitFaceCategoryList();
            this.SetCateEnableByCheckSts();

            this.ShowSearchCategory();
        }

        private void ChkRegist_CheckChanged(object sender, RoutedEventArgs e)
        {
            this.SetCateEnableByCheckSts();
        }

        /// <summary>条件が犯罪者の時はカテゴリー使用不可にする</summary>
        private void SetCateEnableByCheckSts()
        {
            try
            {
                // Decision order: start from the area/checkbox rule, then force disabled when no
                // categories exist, then force disabled when f_flg is set. Example: area check
                // off, CategoryList with 3 entries, f_flg false gives enabled.
                bool isEnable = false;
                if (!CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()))
                {
                    isEnable = true;
                }
                else
                {
                    // When the area check is on, categories are enabled only when chkRegist is
                    // checked and chkUnRegist is unchecked. IsChecked is a nullable bool, so an
                    // indeterminate (null) state counts as not checked.
                    if (this.uCRtPersonSearchView1.uCRtSearchControl1.chkRegist.IsChecked == true && this.uCRtPersonSearchView1.uCRtSearchControl1.chkUnRegist.IsChecked == false)
                    {
                        isEnable = true;
                    }
                }

                // An empty CategoryList always disables the control, whatever the checkbox state.
                if (!(CommonUtil.CategoryList.Count > 0))
                {
                    isEnable = false;
                }

                if (isEnable)
                {
                    // f_flg set on the search control overrides every earlier result and disables
                    // the control.
                    if (this.uCRtPersonSearchView1.uCRtSearchControl1.f_flg)
                    {
                        isEnable = false;
                    }
                }

                // A failure anywhere above is swallowed by the catch, and the control keeps its
                // previous enabled state.
                this.uCRtSearchCategory1.SetIsEnable(isEnable);
            }
            catch
            {
                // 処理なし
            }
        }

        private void UCRtSearchControl1_AlarmCondImageUpdateEvent(object sender, EventArgs e)
        {
            SetCateEnableByCheckSts();
        }
        #region TimelinePanelVideo.cs
        // 選択中のタブの動画画面で、クリックされた検知のカメラと時刻から再生する
        private void ThisTimePlayClick(object sender, TimelineIconContextMenuEventArgs e)
        {
            CommonUtil.Log("FaceMatchingEventSearchPageView", CommonUtil.Level.Debug, "TimePlay");
            try
            {
                // Defaults to the timeline video window, canvas and panel, then switches all three
                // to the alarm-list ones when that tab is selected.
                UCVideoWindow target = uCTimelineVideoPanel;
                Canvas canvas = videoWindowCanvas;
                FrameworkElement panel = uCTimelinePanel1;
                if (this.IsAlarmListSelected)
                {
                    target = uCRTAlarmVideoPanel;
                    canvas = videoWindowRTAlarmCanvas;
                    panel = uCRTAlarmPanel1;
                }

                // 初回の再生のみ動画画面の大きさを決める（以後はカメラと時刻だけを変える）
                if (target.videoDropInfo == null)
                {
                    // A null videoDropInfo means no video is open in this window yet, either the
                    // first playback or the first after a close, so the canvas is shown and sized
                    // only here.
                    target.videoDropInfo = new VideoDropInfo();
                    canvas.Visibility = Visibility.Visible;
                    canvas.MinHeight = canvas.Height;
                    canvas.MinWidth = canvas.Width;
                    target.videoDropInfo.maxHeight = panel.ActualHeight;
                    target.videoDropInfo.maxWidth = panel.ActualWidth;
                    // The size-up and size-down step is one seventh of the panel width, for
                    // example 700 / 7 = 100 for a 700-pixel-wide panel.
                    target.videoDropInfo.addWidth = panel.ActualWidth / 7d;
                    target.setVideoDropInrfo(target.videoDropInfo);
                }
                // On later clicks only the camera guid and start time change, and the window keeps
                // its current size.
                target.videoDropInfo.guid = e.PlayGuid;
                target.videoDropInfo.playDateTime = e.PlayDateTime;
                // The video flag is set after PlayArchive, so a failed playback leaves the flag
                // unchanged.
                target.uCVideoControler1.PlayArchive(target.videoDropInfo);

                // タブ切替・登録の前に一時停止するためのフラグ
                if (this.IsAlarmListSelected)
                    IsPlayRTAlarmVideo = true;
                else
                    IsPlayTimelineVideo = true;
            }
            catch (Exception ex)
            {
                // Failures go to ExceptionAfterProc, and the context-menu event is marked handled
                // so it is not processed further.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        // ビデオ画面の最大化を行う
        private void VideoWindowMaximizationButtonClick(object sender)
        {
            UCVideoWindow target;
            Canvas canvas;
            
            // All sizing handlers refresh maxHeight and maxWidth from the panel's current
            // ActualHeight and ActualWidth, so the limits follow panel resizing. They require
            // videoDropInfo to be set, which ThisTimePlayClick does and
            // VideoWindowCloseButtonClick undoes.
            if(this.IsAlarmListSelected)
            {
                target = uCRTAlarmVideoPanel;
                canvas = videoWindowRTAlarmCanvas;
                target.videoDropInfo.maxHeight = uCRTAlarmPanel1.ActualHeight;
                target.videoDropInfo.maxWidth = uCRTAlarmPanel1.ActualWidth;
            }
            else
            {
                target = uCTimelineVideoPanel;
                canvas = videoWindowCanvas;
                target.videoDropInfo.maxHeight = uCTimelinePanel1.ActualHeight;
                target.videoDropInfo.maxWidth = uCTimelinePanel1.ActualWidth;
            }

            // Acts as a toggle: a maximized window goes back to the size saved when it was
            // maximized, and a normal window grows to fill the panel.
            if( target._maxWindow == true )
            {
                target._maxWindow = false;
                canvas.Height = target.previousHeight;
                canvas.Width = target.previousWidth;
                target.maximizeButton.Text = "1";
                target.Width = target.previousWidth;
                target.Height = target.previousHeight;
            }
            else
            {
                // The current size is saved before growing so that the next click can restore it.
                target.previousHeight = target.Height;
                target.previousWidth = target.Width;
                target._maxWindow = true;
                canvas.Height = target.videoDropInfo.maxHeight;
                canvas.Width = target.videoDropInfo.maxWidth;
                target.Height = target.videoDropInfo.maxHeight;
                target.Width = target.videoDropInfo.maxWidth;
                target.maximizeButton.Text = "2";
            }
        }
        //ビデオ画面の最小化を行う
        private void VideoWindowMinimizationButtonClick(object sender)
        {
            UCVideoWindow target;
            Canvas canvas;
            
            if(this.IsAlarmListSelected)
            {
                target = uCRTAlarmVideoPanel;
                canvas = videoWindowRTAlarmCanvas;
                target.videoDropInfo.maxHeight = uCRTAlarmPanel1.ActualHeight;
                target.videoDropInfo.maxWidth = uCRTAlarmPanel1.ActualWidth;
            }
            else
            {
                target = uCTimelineVideoPanel;
                canvas = videoWindowCanvas;
                target.videoDropInfo.maxHeight = uCTimelinePanel1.ActualHeight;
                target.videoDropInfo.maxWidth = uCTimelinePanel1.ActualWidth;
            }

            // Unlike restore, minimizing ignores the saved previous size and always sets the
            // canvas and window to the window's MinHeight and MinWidth, leaving the maximized
            // state.
            canvas.Height = target.MinHeight;
            canvas.Width = target.MinWidth;
            target.Height = target.MinHeight;
            target.Width = target.MinWidth;
            target.maximizeButton.Text = "1";
            target._maxWindow = false;
        }
        //ビデオ画面の終了（ビデオ停止・非表示にする）
        private void VideoWindowCloseButtonClick(object sender)
        {
            UCVideoWindow target;
            Canvas canvas;
            
            if(this.IsAlarmListSelected)
            {
                target = uCRTAlarmVideoPanel;
                canvas = videoWindowRTAlarmCanvas;
            }
            else
            {
                target = uCTimelineVideoPanel;
                canvas = videoWindowCanvas;
            }

            // The video is paused before hiding, and videoDropInfo is set to null last, so the
            // next ThisTimePlayClick sizes the canvas again from the panel.
            target.uCVideoControler1.Pause();
            canvas.Visibility = Visibility.Hidden;
            canvas.Height = target.MinHeight;
            canvas.Width = target.MinWidth;
            target.Height = target.MinHeight;
            target.Width = target.MinWidth;
            target.maximizeButton.Text = "1";
            target._maxWindow = false;
            target.videoDropInfo = null;
        }
        //ビデオ画面のサイズ変更を行う（拡大）
        private void VideoWindowSizeUpButtonClick(object sender)
        {
            UCVideoWindow target;
            Canvas canvas;
            
            if(this.IsAlarmListSelected)
            {
                target = uCRTAlarmVideoPanel;
                canvas = videoWindowRTAlarmCanvas;
                target.videoDropInfo.maxHeight = uCRTAlarmPanel1.ActualHeight;
                target.videoDropInfo.maxWidth = uCRTAlarmPanel1.ActualWidth;
            }
            else
            {
                target = uCTimelineVideoPanel;
                canvas = videoWindowCanvas;
                target.videoDropInfo.maxHeight = uCTimelinePanel1.ActualHeight;
                target.videoDropInfo.maxWidth = uCTimelinePanel1.ActualWidth;
            }

            // While maximized, size-up does nothing. Otherwise width and height both grow by
            // addWidth and are clamped at the panel size. Example: maxWidth 700, addWidth 100,
            // width 300 gives 400; width 650 gives 700, because 750 >= 700.
            if (target._maxWindow == true)
            {
            }
            else
            {
                target.previousHeight = target.Height;
                target.previousWidth = target.Width;
                // The new size is computed from the canvas size, while the saved previous size
                // comes from the window itself.
                double width = canvas.Width;
                double height = canvas.Height;

                // 設定前の幅＋追加幅が最大サイズを超えた場合は、設定前の幅にキャンパスの最大サイズを設定する
                // 超えていなかったら、設定前の幅に追加幅を増やした値を設定する
                if (width + target.videoDropInfo.addWidth >= target.videoDropInfo.maxWidth)
                {
                    canvas.Width = target.videoDropInfo.maxWidth;
                    target.Width = target.videoDropInfo.maxWidth;
                }
                else
                {
                    canvas.Width = width + target.videoDropInfo.addWidth;
                    target.Width = width + target.videoDropInfo.addWidth;
                }
                // 設定前の高さ＋追加幅が最大サイズを超えた場合は、設定前の高さにキャンパスの最大サイズを設定する
                // 超えていなかったら、設定前の高さに追加幅を増やした値を設定する
                if (height + target.videoDropInfo.addWidth >= target.videoDropInfo.maxHeight)
                {
                    canvas.Height = target.videoDropInfo.maxHeight;
                    target.Height = target.videoDropInfo.maxHeight;
                }
                else
                {
                    canvas.Height = height + target.videoDropInfo.addWidth;
                    target.Height = height + target.videoDropInfo.addWidth;
                }
            }

        }
        //ビデオ画面のサイズ変更を行う（縮小）
        private void VideoWindowSizeDownButtonClick(object sender)
        {
            UCVideoWindow target;
            Canvas canvas;
            
            if(this.IsAlarmListSelected)
            {
                target = uCRTAlarmVideoPanel;
                canvas = videoWindowRTAlarmCanvas;
                target.videoDropInfo.maxHeight = uCRTAlarmPanel1.ActualHeight;
                target.videoDropInfo.maxWidth = uCRTAlarmPanel1.ActualWidth;
            }
            else
            {
                target = uCTimelineVideoPanel;
                canvas = videoWindowCanvas;
                target.videoDropInfo.maxHeight = uCTimelinePanel1.ActualHeight;
                target.videoDropInfo.maxWidth = uCTimelinePanel1.ActualWidth;
            }

            // Size-down also does nothing while maximized. Example: MinWidth 200, addWidth 100,
            // width 400 gives 300; width 250 gives 200, because 150 <= 200.
            if (target._maxWindow == true)
            {
            }
            else
            {
                target.previousHeight = target.Height;
                target.previousWidth = target.Width;
                double width = canvas.Width;
                double height = canvas.Height;

                // 設定前の幅－追加幅がキャンパスの最小サイズ以下の場合
                // 処理前の幅にキャンパスの最小サイズを設定する、キャンパスが最小なので、そのまま超える場合
                if (width - target.videoDropInfo.addWidth <= target.MinWidth)
                {
                    canvas.Width = target.MinWidth;
                    target.Width = target.MinWidth;
                }
                else
                {
                    // はみ出していなかったら、設定前の幅から追加幅を減らした値を設定する。
                    canvas.Width = width - target.videoDropInfo.addWidth;
                    target.Width = width - target.videoDropInfo.addWidth;
                }
                // 設定前の高さ－追加幅がキャンパスの最小サイズ以下の場合
                // 処理前の高さにキャンパスの最小サイズを設定する、キャンパスが最小なので、そのまま超える場合
                if (height - target.videoDropInfo.addWidth <= target.MinHeight)
                {
                    canvas.Height = target.MinHeight;
                    target.Height = target.MinHeight;
                }
                else
                {
                    // はみ出していなかったら、設定前の高さから追加幅を減らした値を設定する。
                    canvas.Height = height - target.videoDropInfo.addWidth;
                    target.Height = height - target.videoDropInfo.addWidth;
                }
            }
        }
        #endregion TimelinePanelVideo.cs


        #region UCFaceRegistButton.xaml.cs
        /// <summary>登録ボタン押下時のイベントハンドラ</summary>
        /// <param name="sender">sender object</param>
        private void RegistButtonClick(object sender)
        {
            // Any video playing in either window is paused before the registration program is
            // launched.
            if (IsPlayTimelineVideo)
                uCTimelineVideoPanel.uCVideoControler1.Pause();
            if (IsPlayRTAlarmVideo)
                uCRTAlarmVideoPanel.uCVideoControler1.Pause();
            try
            {
                CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCFaceRegist.UCFaceRegistButton.registButton_Click() START");
                string   serverIP = null;
                string   strPORT = null;
                string   serverKey = null;

                // Server addresses, ports and encrypted keys are joined into three parallel
                // comma-separated lists in the same server order. With servers A and B, serverIP
                // becomes "A,B" and strPORT lists their ports in the same order.
                List<XmlConfig.ServerInfo> serverList = XmlConfig.GetAllServer();
                foreach (var info in serverList)
                {
                    // serverIP is null only before the first server is added, so no comma comes
                    // before the first entry.
                    if (serverIP != null)
                    {
                        serverIP += ",";
                        strPORT += ",";
                        serverKey += ",";
                    }
                    serverIP += info.IpAddr;
                    strPORT += info.Port;

                    string pri_GO = string.Empty;
                    // For each server, selpc fills pri_GO. That value and info.EncryptionKey are
                    // then passed to CryptgraphyAES.Encrypt, and the result is appended to
                    // serverKey.
                    A9EKM_SME_XT02.AE9K.selpc(1, ref pri_GO);
                    serverKey += CryptgraphyAES.Encrypt(info.EncryptionKey, pri_GO);
                }

                string Arg;
                // With no configured servers, serverIP and strPORT stay null, so -a and -p are
                // passed with nothing after them. The -k option is left out because serverKey is
                // null.
                Arg = "-a " + serverIP;
                Arg += " -p " + strPORT;

                if (!string.IsNullOrEmpty(serverKey))
                {
                    Arg += " -k " + serverKey;
                }

                Arg += " -s";
                // processDetailOption is filled on first use, so -d always gets the value that
                // setRegistProcessDetailOption produces.
                if (UCRegistFaceImage.processDetailOption == null) UCRegistFaceImage.setRegistProcessDetailOption();
                Arg += " -d " + UCRegistFaceImage.processDetailOption;
                // -x is added only when an operator user name is known.
                if (!string.IsNullOrEmpty(CommonUtil.OperationUserName))
                {
                    Arg += " -x " + CommonUtil.OperationUserName;
                }

                // SetCategoryFile runs before the process is started.
                CommonUtil.SetCategoryFile();

                string assemblyLocation = Assembly.GetExecutingAssembly().Location;
                // PersonRegist.exe is looked up in the same folder as the running assembly.
                string execpath = Path.Combine(Path.GetDirectoryName(assemblyLocation), "PersonRegist.exe");

                // When StartPersonRegist returns false, a modal warning dialog owned by this
                // page's window is shown, and then ForeGroundPersonRegist is called with the same
                // path.
                if (!CommonUtil.StartPersonRegist(execpath, Arg))
                {
                    UCDialog dg = new UCDialog();
                    string warningMsg = Properties.Resources.STR_PERSON_REGISTRATION_ERR_EXECUTED;
                    string btnMsg = Properties.Resources.STR_01_045;
                    dg.AddMessage(warningMsg, false);
                    dg.SetBtnName(btnMsg);
                    dg.Owner = Window.GetWindow(this);
                    dg.ExcIconVisibility(Visibility.Visible);
                    dg.Topmost = true;
                    dg.ShowDialog();

                    //PersonRegist.exeをION一番前に表示する
                    CommonUtil.ForeGroundPersonRegist(execpath);
                }

                CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCFaceRegist.UCFaceRegistButton.registButton_Click() WindowClose");

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
            // The END log line is outside the try, so it is also written after an exception has
            // been handled.
            CommonUtil.Log("MainAp", CommonUtil.Level.Debug, "UCFaceRegist.UCFaceRegistButton.registButton_Click() END");
        }
        #endregion UCFaceRegistButton.xaml.cs

        #region TimelinePanelIconContextMenu.cs
        private void PeopleSearchByThisFaceEvent(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                // 関係者照合で映像出力する
                Genetec.Sdk.Workspace.Pages.Page page = GenetecSdkUtil.MoveTargetPage(this.Workspace, CommonUtil.GetKnowWhoSearchGuid());
                // MoveTargetPage switches the workspace to the know-who search page; when it
                // returns null, nothing else happens.
                if (page != null)
                {
                    // The page's View is cast directly to KnowWhoSearchPageView; a different view
                    // type throws and ends in the catch below.
                    KnowWhoSearchPageView setUserControl = (KnowWhoSearchPageView)page.View;

                    UCKnowWhoSearch.KnowWhoData cutData = new UCKnowWhoSearch.KnowWhoData(e.face_x, e.face_y, e.face_w, e.face_h);
                    // The face region from the clicked icon goes with the thumbnail so the target
                    // page can cut out the face. This handler passes 5 and then starts the people
                    // search at once.
                    setUserControl.SetKnowWhoImage(e.ThumbnailImg, 5, cutData);
                    setUserControl.PeopleSearch();
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        private void ThisFaceToPeople1Event(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                // 関係者照合で映像出力する
                Genetec.Sdk.Workspace.Pages.Page page = GenetecSdkUtil.MoveTargetPage(this.Workspace, CommonUtil.GetKnowWhoSearchGuid());
                if (page != null)
                {
                    KnowWhoSearchPageView setUserControl = (KnowWhoSearchPageView)page.View;

                    UCKnowWhoSearch.KnowWhoData cutData = new UCKnowWhoSearch.KnowWhoData(e.face_x, e.face_y, e.face_w, e.face_h);
                    // Same as PeopleSearchByThisFaceEvent with 5, but without calling
                    // PeopleSearch, so the image is only loaded.
                    setUserControl.SetKnowWhoImage(e.ThumbnailImg, 5, cutData);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        private void ThisFaceToPeople2Event(object sender, TimelineIconContextMenuEventArgs e)
        {
            try
            {
                // 関係者照合で映像出力する
                Genetec.Sdk.Workspace.Pages.Page page = GenetecSdkUtil.MoveTargetPage(this.Workspace, CommonUtil.GetKnowWhoSearchGuid());
                if (page != null)
                {
                    KnowWhoSearchPageView setUserControl = (KnowWhoSearchPageView)page.View;

                    UCKnowWhoSearch.KnowWhoData cutData = new UCKnowWhoSearch.KnowWhoData(e.face_x, e.face_y, e.face_w, e.face_h);
                    // Differs from ThisFaceToPeople1Event only in passing 6 instead of 5 to
                    // SetKnowWhoImage; no search is started.
                    setUserControl.SetKnowWhoImage(e.ThumbnailImg, 6, cutData);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion TimelinePanelIconContextMenu.cs
    }
}
