/*
 * Manages the real-time alarm list panel. SetAlarmParts places a UCRTAlarmParts in RTAlarmDock, or
 * reuses the first one already there, and empties it. The panel subscribes to that part's
 * context-menu, double-click and sort events and re-raises each through its own public event. When
 * the tab selection, the similarity slider or a header sort changes, each part's visible rows are
 * rebuilt from its allDataList by combining PageChange, SimilarityChange and Sort. These rebuilds
 * read uCPageControler1's page values and uCSliderbar1's similarity, which the part also keeps in
 * tabRelatedInfo. Handler exceptions go to ExceptionAfterProc.AfterProc, while SetAlarmParts and
 * GetSelectedViewItem rethrow them as FaceMatchingException.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCRTAlarmPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRTAlarmPanel : ucDateTimeContain
    {
        #region CameraTabs「SelectionChanged」イベント
        /// <summary>
        /// SelectionChangedイベント
        /// </summary>
        /// <param name="sender">{object} イベント発生元</param>
        /// <param name="e">{SelectionChangedEventArgs} 選択変更情報</param>
        private void cameraTabs1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An exception here is reported through AfterProc and the event is marked handled, so
            // it does not travel further up the routed-event chain.
            try
            {
                // Each child of RTAlarmDock is cast to TabControl here, while the other handlers
                // cast the same children to UCRTAlarmParts.
                foreach (System.Windows.Controls.TabControl tcreltab in this.RTAlarmDock.Children)
                {
                    //選択されたタブが無い場合は実行しない
                    if (tcreltab.SelectedContent != null)
                    {
                        //現在選択中のタブとページ番号を共通にする
                        UCRTAlarmParts ucrtArt = (UCRTAlarmParts)tcreltab.SelectedContent;
                        // The page controller's current values are written into the selected
                        // part's tabRelatedInfo first. The controller is then loaded back from the
                        // part's tabRelatedInfo, so the controller and the part end up agreeing.
                        ucrtArt.tabRelatedInfo.MaxPage = this.uCPageControler1.MaxPageValue;
                        ucrtArt.tabRelatedInfo.CurrentPageValue = this.uCPageControler1.CurrentPageValue;
                        //SelectedIndexによって切り替える
                        UCRTAlarmParts fst = (UCRTAlarmParts)((System.Windows.Controls.TabItem)tcreltab.SelectedItem).Content;
                        // Reads the page values back from the content of the selected TabItem and
                        // makes them the controller's current state before the rows are rebuilt.
                        this.uCPageControler1.MaxPageValue = fst.tabRelatedInfo.MaxPage;
                        this.uCPageControler1.CurrentPageValue = fst.tabRelatedInfo.CurrentPageValue;
                        // CurrentPage and SliderSimilarity are read only after the controller has
                        // been updated, so the rebuild uses the values that were just synced.
                        string currentPage = this.uCPageControler1.CurrentPage;
                        string similarity = this.uCSliderbar1.SliderSimilarity;
                        // The order matters. PageChange first cuts allDataList down to the current
                        // page, SimilarityChange then filters that page by the slider value, and
                        // Sort runs with null keys and false on what is left. Because sorting
                        // happens last, it only reorders rows within the page.
                        fst.SetDataContext(fst.Sort(fst.SimilarityChange(fst.PageChange(fst.allDataList, currentPage), similarity), null, null, false));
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

        #region Sliderbar「SimilarityChanged」イベント
        /// <summary>
        /// Sliderbar「SimilarityChanged」イベント
        /// </summary>
        /// <param name="sender">{object} Sliderbar</param>
        private void uCSliderbar1_SimilarityChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Same error path as the other handlers: AfterProc reports the exception, then the
            // routed event is marked handled.
            try
            {
                //各グリッドに表示する（アイドル（メインタブ）含むリアルタブ分繰り返す）
                string currentPage = this.uCPageControler1.CurrentPage;
                // Page and similarity are read once and applied to every part, so all lists show
                // the same page and threshold.
                string similarity = this.uCSliderbar1.SliderSimilarity;
                // Every child of RTAlarmDock is treated as a UCRTAlarmParts; after SetAlarmParts
                // has run, that is the kind of child it adds.
                foreach (UCRTAlarmParts fst in this.RTAlarmDock.Children)
                {
                    // Keeps the list currently bound to LV1st so the new result can be compared
                    // with it.
                    RTAlarmDataList[] beforeSource = (RTAlarmDataList[])fst.LV1st.ItemsSource;
                    // Rebuilds the rows in the same page, similarity, sort order used for a tab
                    // change.
                    RTAlarmDataList[] afterSource = fst.Sort(fst.SimilarityChange(fst.PageChange(fst.allDataList, currentPage), similarity), null, null, false);
                    // Enumerable.SequenceEqual compares element by element with the default
                    // equality. If ItemsSource is still null, it throws ArgumentNullException, and
                    // the catch below reports that.
                    if (!Enumerable.SequenceEqual(beforeSource, afterSource))
                    {
                        // ItemsSource is only replaced when the contents differ, so a slider move
                        // that changes no rows does not rebind the list view.
                        fst.LV1st.ItemsSource = afterSource;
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

        #region PageChangeイベント
        /// <summary>
        /// Pageページ変更時イベント
        /// </summary>
        /// <param name="sender">{object} イベント発生元</param>
        /// <param name="e">{EventArgs} イベント発生情報</param>
        private void uCPageControler1_CurrentPageValueChanged(object sender, EventArgs e)
        {
            // Page changes are not applied here. They are only passed on through
            // PageChangeClickEvent, so whoever subscribes does the reload. EventArgs has no
            // Handled flag, so the catch only reports the error.
            try
            {
                //ページ変更を通知
                if (PageChangeClickEvent != null)
                {
                    // Forwards the page controller as sender, unchanged.
                    PageChangeClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }
        #endregion

        #region ヘッダソートイベント
        /// <summary>
        /// ヘッダソート時イベント
        /// </summary>
        /// <param name="sender">{object} クリックしたヘッダー</param>
        /// <param name="e">{RoutedEventArgs} イベント発生情報</param>
        private void parts_SortPageChangeEvent(object sender, RoutedEventArgs e)
        {
            // A header click resets the page controller to page 1 before anything else, so the
            // re-sorted list always starts from its first page.
            try
            {
                //ページ番号を初期化
                this.uCPageControler1.CurrentPageValue = 1;
                //共通の値を保持
                string currentPage = this.uCPageControler1.CurrentPage;//表示中のページ
                // The page string is read after the reset, so it stands for page 1.
                string similarity = this.uCSliderbar1.SliderSimilarity;//表示中の類似度
                // The clicked GridViewColumnHeader's Tag holds the sort key that is passed to
                // Sort. The sender must be that header, or the cast throws and the catch reports
                // it.
                string tag = (string)((GridViewColumnHeader)sender).Tag;//クリックしたヘッダー情報
                //各UCRTAlarmPartsをソートして再表示
                foreach (UCRTAlarmParts tabs in this.RTAlarmDock.Children)
                {
                    // Parts with no data loaded are skipped and keep their current list.
                    if (tabs.allDataList != null)
                    {
                        // Unlike the tab and slider paths, this one sorts the whole allDataList by
                        // tag first, with true as the last argument, and only then cuts out the
                        // page and filters by similarity. The sort therefore applies across all
                        // pages.
                        tabs.LV1st.ItemsSource = tabs.SimilarityChange(tabs.PageChange(tabs.Sort(tabs.allDataList, tag, null, true), currentPage), similarity);//LV
                        // Stores the reset page number in the part's shared info so that a later
                        // tab change restores page 1.
                        tabs.tabRelatedInfo.CurrentPageValue = this.uCPageControler1.CurrentPageValue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and the click's routed event is marked handled.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// Makes sure RTAlarmDock holds an alarm part and clears it. It can be called again: later
        /// calls reuse the existing part instead of adding another, and empty it the same way.
        /// </summary>
        private void SetAlarmParts()
        {
            // Any failure is wrapped in FaceMatchingException and rethrown to the caller, not
            // reported locally.
            try
            {
                UCRTAlarmParts obj = null;
                // Takes the first child only; the break stops after one element.
                foreach (UCRTAlarmParts tab in RTAlarmDock.Children)
                {
                    obj = tab;
                    break;
                }
                // A part is created and wired only when the dock is empty, so its handlers are
                // attached once and not duplicated on later calls.
                if (obj == null)
                {
                    // With LastChildFill set, the single part added below fills the remaining dock
                    // space.
                    RTAlarmDock.LastChildFill = true;
                    // Built on this panel's workspace; the second argument is true.
                    obj = new UCRTAlarmParts(this.workspace, true);
                    // The frozen row count comes from the "RTAlarmFixCount" setting read through
                    // CommonUtil.GetAsInt.
                    obj.FrozenRowCount = Lorvolin.FaceMatching.Utilitys.CommonUtil.GetAsInt("RTAlarmFixCount");
                    // The part's sort request is routed to parts_SortPageChangeEvent, which resets
                    // paging and re-sorts every part.
                    obj.SortPageChangeEvent += new UCRTAlarmParts.SortPageChange(parts_SortPageChangeEvent);
                    // The part's events are routed to this panel's handlers, each of which
                    // re-raises the matching public event.
                    obj.ImageDoubleClickEvent += new UCRTAlarmParts.ImageDoubleClick(MathcingFace_MouseDoubleClick);
                    obj.ThisFaceClickEvent += new UCRTAlarmParts.ContextMenuSelection(ThisFace_Click);
                    obj.ThisFaceTo1ClickEvent += new UCRTAlarmParts.ContextMenuSelection(ThisFaceTo1_Click);
                    obj.ThisFaceTo2ClickEvent += new UCRTAlarmParts.ContextMenuSelection(ThisFaceTo2_Click);
                    obj.ThisTimePlayClickEvent += new UCRTAlarmParts.ContextMenuSelection(ThisTimePlay_Click);
                    obj.ThisFaceToAlarmSearchEvent+= new UCRTAlarmParts.ContextMenuSelection(parts_ThisFaceToAlarmSearchEvent);
                    obj.OnFaceRegistWindowClosed += this.FaceRegistWindowClosed;
                    // The part gets the same owner window as this panel; the value is copied once,
                    // here.
                    obj.Owner = this.Owner;
                    obj.PeopleSearchByThisFaceEvent += new UCRTAlarmParts.ContextMenuSelection(this.Parts_PeopleSearchByThisFaceEvent);
                    obj.ThisFaceToPeople1Event += new UCRTAlarmParts.ContextMenuSelection(this.Parts_ThisFaceToPeople1Event);
                    obj.ThisFaceToPeople2Event += new UCRTAlarmParts.ContextMenuSelection(this.Parts_ThisFaceToPeople2Event);
                    // The part is added only after all its subscriptions and properties are set.
                    RTAlarmDock.Children.Add(obj);
                }
                // A zero-length array, not null, so the rebuild paths that check allDataList for
                // null still process this part.
                RTAlarmDataList[] dataList = new RTAlarmDataList[0];
                // Clears the cached alarm data and ReleaseAlarm along with the list.
                this.rtaData = null;
                this.ReleaseAlarm = null;
                // A fresh TabCommonInfo drops any page values saved earlier.
                obj.tabRelatedInfo = new TabCommonInfo();
                obj.allDataList = dataList;
                // Shows the empty list so stale rows disappear immediately.
                obj.SetDataContext(dataList);
            }
            catch (Exception ex)
            {
                // The original exception is passed into FaceMatchingException.
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// 映像エリアダブルクリックイベント
        /// </summary>
        public event ImageDoubleClick ImageDoubleClickEvent;

        /// <summary>
        /// face Click event
        /// </summary>
        public event ContextMenuSelection ThisFaceClickEvent;

        /// <summary>
        /// face to1 Click event
        /// </summary>
        public event ContextMenuSelection ThisFaceTo1ClickEvent;

        /// <summary>
        /// face to2 Click event
        /// </summary>
        public event ContextMenuSelection ThisFaceTo2ClickEvent;

        /// <summary>
        /// face to face alarm event
        /// </summary>
        public event ContextMenuSelection ThisFaceToAlarmSearchEvent;

        /// <summary>
        /// Face to time play Click event
        /// </summary>
        public event ContextMenuSelection ThisTimePlayClickEvent;

        /// <summary>
        /// オーナー
        /// </summary>
        public Window Owner { get; set; }
        /// <summary>
        /// Non Release(Join) this face Click event
        /// </summary>
        public event ContextMenuSelection PeopleSearchByThisFaceEvent;

        /// <summary>
        /// Non Release(Join) People Click event
        /// </summary>
        public event ContextMenuSelection ThisFaceToPeople1Event;

        /// <summary>
        /// Non Release(Join) People Click event
        /// </summary>
        public event ContextMenuSelection ThisFaceToPeople2Event;

        #region FaceViewPanel各パーツイベント
        /// <summary>
        /// 人物検索イベント(ALL)
        /// </summary>
        /// <param name="sender">イベント発生元パーツ</param>
        /// <param name="e">コンテキストメニュー用イベント引数情報</param>
        private void Parts_PeopleSearchByThisFaceEvent(object sender, TimelineIconContextMenuEventArgs e)
        {
            // Same error path as the other handlers: AfterProc reports the exception, then the
            // event is marked handled.
            try
            {
                if (this.PeopleSearchByThisFaceEvent != null)
                {
                    this.PeopleSearchByThisFaceEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// この顔で検索(1枚)イベント
        /// </summary>
        /// <param name="sender">イベント発生元パーツ</param>
        /// <param name="e">コンテキストメニュー用イベント引数情報</param>
        private void Parts_ThisFaceToPeople1Event(object sender, TimelineIconContextMenuEventArgs e)
        {
            // Same error path as the other handlers: AfterProc reports the exception, then the
            // event is marked handled.
            try
            {
                if (this.ThisFaceToPeople1Event != null)
                {
                    this.ThisFaceToPeople1Event(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// この顔で検索(2枚)イベント
        /// </summary>
        /// <param name="sender">イベント発生元パーツ</param>
        /// <param name="e">コンテキストメニュー用イベント引数情報</param>
        private void Parts_ThisFaceToPeople2Event(object sender, TimelineIconContextMenuEventArgs e)
        {
            // Same error path as the other handlers: AfterProc reports the exception, then the
            // event is marked handled.
            try
            {
                if (this.ThisFaceToPeople2Event != null)
                {
                    this.ThisFaceToPeople2Event(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        #region FaceViewPanelのイベント
        /// <summary>
        /// 映像エリアダブルクリックイベント
        /// </summary>
        /// <param name="sender">イベント発生元パーツ</param>
        /// <param name="e">イベント発生情報</param>
        private void MathcingFace_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same error path as the other handlers: AfterProc reports the exception, then the
            // event is marked handled.
            try
            {
                // The double-click MouseButtonEventArgs are passed on unchanged, so subscribers
                // see the original mouse event.
                if (this.ImageDoubleClickEvent != null)
                {
                    this.ImageDoubleClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// this faceイベント
        /// </summary>
        /// <param name="sender">イベント発生元パーツ</param>
        /// <param name="e">コンテキストメニュー用イベント引数情報</param>
        private void ThisFace_Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            // Same error path as the other handlers: AfterProc reports the exception, then the
            // event is marked handled.
            try
            {
                if (this.ThisFaceClickEvent != null)
                {
                    this.ThisFaceClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// この顔に関する情報を登録(1枚)イベント
        /// </summary>
        /// <param name="sender">イベント発生元パーツ</param>
        /// <param name="e">コンテキストメニュー用イベント引数情報</param>
        private void ThisFaceTo1_Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            // Same error path as the other handlers: AfterProc reports the exception, then the
            // event is marked handled.
            try
            {
                if (this.ThisFaceTo1ClickEvent != null)
                {
                    this.ThisFaceTo1ClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// この顔に関する情報を登録(2枚)イベント
        /// </summary>
        /// <param name="sender">イベント発生元パーツ</param>
        /// <param name="e">コンテキストメニュー用イベント引数情報</param>
        private void ThisFaceTo2_Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            // Same error path as the other handlers: AfterProc reports the exception, then the
            // event is marked handled.
            try
            {
                if (this.ThisFaceTo2ClickEvent != null)
                {
                    this.ThisFaceTo2ClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// この顔に関するアラーム(照合結果)を表示イベント
        /// </summary>
        /// <param name="sender">イベント発生元パーツ</param>
        /// <param name="e">コンテキストメニュー用イベント引数情報</param>
        private void parts_ThisFaceToAlarmSearchEvent(object sender, TimelineIconContextMenuEventArgs e)
        {
            // Same error path as the other handlers: AfterProc reports the exception, then the
            // event is marked handled.
            try
            {
                if (this.ThisFaceToAlarmSearchEvent != null)
                {
                    this.ThisFaceToAlarmSearchEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 撮影日時からの再生イベント
        /// </summary>
        /// <param name="sender">イベント発生元パーツ</param>
        /// <param name="e">コンテキストメニュー用イベント引数情報</param>
        private void ThisTimePlay_Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            // Same error path as the other handlers: AfterProc reports the exception, then the
            // event is marked handled.
            try
            {
                if (this.ThisTimePlayClickEvent != null)
                {
                    this.ThisTimePlayClickEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// 両フレームの選択データを取得
        /// </summary>
        /// <returns>{RTAlarmDataList} 選択データ</returns>
        public RTAlarmDataList GetSelectedViewItem()
        {
            // Stays null when the dock has no parts.
            RTAlarmDataList data = null;
            try
            {
                // The loop overwrites data on every pass, so the returned value is the selection
                // of the last part in the dock. GetCurrentSelectedItem's result is cast, and a
                // wrong type throws and is wrapped below.
                foreach (UCRTAlarmParts tab in RTAlarmDock.Children)
                {
                    data = (RTAlarmDataList)tab.GetCurrentSelectedItem();
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            return data;
        }

        /// <summary>
        /// ユーザコントロールのactive設定
        /// </summary>
        /// <param name="active">{bool} 有効（true）無効（false）</param>
        private void IsActive(bool active)
        {
            // The slider's text box, slider and four buttons all follow the active flag.
            uCSliderbar1.SimularityText.IsEnabled = active;
            uCSliderbar1.SimilaritySlider.IsEnabled = active;
            uCSliderbar1.LowButton.IsEnabled = active;
            uCSliderbar1.HighButton.IsEnabled = active;
            uCSliderbar1.UpButton.IsEnabled = active;
            uCSliderbar1.DownButton.IsEnabled = active;

            uCPageControler1.textMaxPage.IsEnabled = active;
            uCPageControler1.pageBoder.IsEnabled = active;
            // The max-page box stays read-only whatever the flag is; only its enabled state
            // follows active.
            uCPageControler1.textMaxPage.IsReadOnly = true;
            uCPageControler1.textMaxPage.IsEnabled = active;
            uCPageControler1.pageBoder.IsEnabled = active;

            // The ethnicity combo box follows the same flag.
            uCEthnicity.EthnicityComboBox.IsEnabled = active;

            //データ数を表示
            uCPageControler1.textDataCount.Visibility = Visibility.Visible;
            // The data-count labels and border are made visible in both the active and the
            // inactive case.
            uCPageControler1.label1.Visibility = Visibility.Visible;
            uCPageControler1.label2.Visibility = Visibility.Visible;
            uCPageControler1.dataCntborder.Visibility = Visibility.Visible;
        }
        #region クローズ
        /// <summary>
        /// 顔登録画面クローズ時処理
        /// </summary>
        private void FaceRegistWindowClosed()
        {
            // When the face registration window closes, CautionFaceSearch is raised if anyone
            // subscribes, so the subscriber can react to the new registration.
            if (CautionFaceSearch != null)
            {
                CautionFaceSearch();
            }
        }
        #endregion
        /// <summary>
        /// 画面幅調整
        /// </summary>
        /// <param name="baseWidth">{double} 基準項目幅</param>
        public void AdjustWidth(double baseWidth)
        {
            // Applies the same base width to every part in the dock.
            foreach (UCRTAlarmParts tab in RTAlarmDock.Children)
            {
                tab.AdjustWidth(baseWidth);
            }
        }

        /// <summary>
        /// Finds an Area entity whose HierarchicalChildren include the camera. Each child's
        /// ToString() is compared with camera, so camera must be in that exact text form. FindIndex
        /// returns -1 when there is no match, which is why the test is &gt;= 0.
        /// </summary>
        private string GetAreaName(Lorvolin.FMGenetec.Sdk.IEngine sdk, string camera)
        {
            //エリアネーム = Genetecのエリアで使われているラベル
            var area = sdk.GetEntity(Lorvolin.FMGenetec.Sdk.Entities.EntityType.Area).Find(x =>
                x.HierarchicalChildren.FindIndex(guid => guid.ToString() == camera) >= 0);
            // Returns an empty string when no area contains the camera, so callers never get null.
            return area != null ? area.Name : "";
        }

        /// <summary>
        /// 類似度の文字列取得
        /// </summary>
        /// <param name="degree_of_similarity">{string} 類似度</param>
        /// <param name="detectstatus">{string} GPU処理状況（1:処理中）</param>
        /// <returns>{string} 登録画像切替（類似度）</returns>
        public string SimilaritySetting(string degree_of_similarity, string detectstatus)
        {
            // detectstatus "1" means GPU processing is still running; the similarity is then
            // hidden.
            string similarity = "";
            // Only the exact string "1" hides the value. Null or any other status falls through to
            // formatting.
            if (detectstatus == "1") //GPU処理中
            {
                similarity = "";
                return similarity;
            }
            else
            {
                // CommonUtil.GetSimilarityString decides how the similarity is turned into display
                // text.
                similarity = Utilitys.CommonUtil.GetSimilarityString(degree_of_similarity);
                return similarity;
            }
        }

        /// <summary>
        /// 名前の取得
        /// </summary>
        /// <param name="firstname">{string} ファーストネーム</param>
        /// <param name="lastname">{string} ラストネーム</param>
        /// <param name="detectstatus">{string} GPU処理状況（1:処理中）</param>
        /// <returns>{string} 名前</returns>
        public string NameSetting(string firstname, string lastname, string detectstatus)
        {
            // Uses the same "1" status rule as SimilaritySetting, so names and similarity are
            // hidden together while processing runs.
            string similarity = "";
            if (detectstatus == "1") //GPU処理中
            {
                similarity = "";
                return similarity;
            }
            else
            {
                // Joins with one space. C# concatenation treats null as empty, so a missing first
                // name gives " X" for last name "X", and two nulls give " ".
                similarity = firstname + " " + lastname;
                return similarity;
            }
        }
    }
}
