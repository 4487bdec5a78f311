/*
 * Builds and refreshes a tabbed set of report views: eight camera slots plus one combined tab,
 * each an UCStatisticalReportMain. DispPanel is the entry point. On its first call it creates the
 * tabs. On every call it copies the selected view's control states into the parent page's
 * ChartParameter and then into ChartParam, splits the data per camera through GraphUtil, fills and
 * shows the used tabs, and blacks out calendar days without data. Tab selection and calendar date
 * changes run SetChartParamFromParent, then SetReportMain and UpdateView, so views follow the
 * parent settings. DispPanel stores its errors in BetweenThreadVariable, while the event handlers
 * report theirs through ExceptionAfterProc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lorvolin.FaceMatching.Utilitys;
using System.Linq;
using Genetec.Sdk;
using System.Globalization;
using Genetec.Sdk.Entities;
using Lorvolin.FaceMatching.Pages;



namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// Interaction logic for UCStatisticalReportPanel.xaml
    /// </summary>
    public partial class UCStatisticalReportPanel :ucDateTimeContain
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCStatisticalReportPanel()
        {
            // Loads the XAML layout, including AgeReportDock, which DispPanel fills with the tab
            // control.
            InitializeComponent();
        }

        /// <summary>
        /// report type
        /// </summary>
        public string ReportKind { get; set; }

        /// <summary>
        /// 日にち指定
        /// </summary>
        public string SelectDate { get; set; }

        /// <summary>
        /// 合算月数
        /// </summary>
        public string SelectMonth { get; set; }

        /// <summary>
        /// グラフパラメータ情報
        /// </summary>
        public ChartParameter ChartParam { get; set; }

        /// <summary>
        /// 親コントロール
        /// </summary>
        public AgeReportPageView parentControl { get; set; }
        
        /// <summary>
        /// 初期画面表示時・検索ボタン押下時に呼ばれます
        /// </summary>
        public void DispPanel(object data, ArrayList cameraList,IEngine sdk)
        {
            // The whole refresh is wrapped so that any failure, such as an unparseable SelectDate
            // or SelectMonth or a camera guid missing from the split data, is recorded rather than
            // thrown to the caller.
            try
            {
                string reportKind = ReportKind;
                // 親画面の日付変更のイベントハンドラ追加
                parentControl.CalenderDateSelect += Calender_DateChange;

                GraphUtil gu = new GraphUtil();

                ChartParts cp = new ChartParts();

                Dictionary<String, object[]> DisplayCameraDatas = new Dictionary<string, object[]>();

                // Age-and-gender mode needs both column and pie part sets, and the other mode gets
                // column parts only; both modes get the total parts set afterwards.
                if (reportKind == ChartParameter.MODE_AGEANDGENDER)
                {
                    // The returned dictionary is keyed by camera guid; each camera's array feeds
                    // its own tab, and the whole dictionary is merged for the combined tab.
                    DisplayCameraDatas = gu.DivideGuidData(GraphUtil.KIND_AGE_GENDER, data, cameraList, SelectDate, SelectMonth, sdk);

                    //年代と性別 各カメラ分の
                    cp.ColumnChartSet = cp.GetAgeColumnParts();
                    cp.PieChartSet = cp.GetAgePieParts();
                }
                else
                {
                    DisplayCameraDatas = gu.DivideGuidData(GraphUtil.KIND_ELAPSED_TIME, data, cameraList, SelectDate, SelectMonth, sdk);
                    cp.ColumnChartSet = cp.GetWaitingColumnParts();
                }
                cp.TotalChartSet = cp.GetTotalParts();

                // Normalises SelectDate to a zero-padded year/month/day string with slashes, using
                // the invariant culture; this string is handed to every view and parsed again for
                // the calendar range.
                string selectDate = DateTime.Parse(SelectDate).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                string selectMonth = SelectMonth;

                // The tab control is built only while the dock is empty, so only the first call
                // creates it; later calls reuse the same nine tabs and only refresh their content.
                if (AgeReportDock.Children.Count <= 0)
                {
                    // Takes chart kind and stack mode from the parent page;
                    // SetChartParamFromParent then copies the remaining button states, so the
                    // first ChartParam mirrors the parent settings.
                    ChartParameter tParam = new ChartParameter(reportKind, parentControl.ParentChartParam.ChartKind, selectDate, parentControl.ParentChartParam.StackButtonMode);
                    //パラメータの初期化
                    SetChartParamFromParent(tParam);
                    ChartParam = tParam;

                    // 親画面の日付変更のイベントハンドラ追加
                    parentControl.CalenderDateSelect += Calender_DateChange;

                    //カメラタブ設定
                    TabControl cameraTabs = new TabControl();
                    // Selecting a tab later, including the IsSelected assignment for the first
                    // filled camera, runs the handler that re-applies parent settings to the newly
                    // shown view.
                    cameraTabs.SelectionChanged += CameraTabs_SelectionChanged;

                    AgeReportDock.LastChildFill = true;
                    // Nine tabs are made: indices 0 to 7 are slots for up to eight cameras, and
                    // index 8 is the combined tab titled with STR_07_039. Each starts with a
                    // placeholder header and empty data and stays collapsed until a camera is
                    // assigned.
                    int fontSizetemp = 12;
                    for (int i = 0; i < 9; i++)
                    {
                        TabItem tabItem = new TabItem();
                        // FindResource throws if "MainTabStyle" cannot be resolved; the outer
                        // catch would then record it.
                        tabItem.Style = (System.Windows.Style)FindResource("MainTabStyle");
                        tabItem.FontSize = fontSizetemp;
                        string strMes = "Dummy" + i.ToString();
                        if (i == 8)
                        {
                            strMes = Properties.Resources.STR_07_039;
                        }
                        tabItem.Header = strMes;
                        object[] GraphData = { };
                        // Each tab owns its own view, built with the shared tParam, part set cp
                        // and parentControl.
                        UCStatisticalReportMain srm = new UCStatisticalReportMain(GraphData, tParam, "Dummy" + i.ToString(), reportKind, cp, selectDate, selectMonth, parentControl);
                        tabItem.Visibility = Visibility.Collapsed;
                        srm.Visibility = Visibility.Collapsed;
                        tabItem.Content = srm;
                        cameraTabs.Items.Add(tabItem);
                    }
                    // The whole control stays hidden until at least one camera is assigned further
                    // down.
                    cameraTabs.Visibility = Visibility.Collapsed;
                    AgeReportDock.Children.Add(cameraTabs);
                }


                // dispIndex counts filled camera slots and is the next slot to fill;
                // cameraTabHeader ensures only the first filled tab is selected.
                int dispIndex = 0;
                bool cameraTabHeader = true;

                TabControl ctabControl;
                // Relies on the tab control added above being the dock's first child; the cast
                // throws otherwise.
                ctabControl = (TabControl)AgeReportDock.Children[0];//タブ

                if (ctabControl != null)
                {
                    // Before redrawing, the states shown in the selected view are written back to
                    // the parent's ChartParameter and then into ChartParam, so the user's choices
                    // carry over to the new data.
                    foreach (TabItem ti in ctabControl.Items)
                    {
                        if (ti != null)
                        {
                            if (ti.IsSelected)
                            {
                                UCStatisticalReportMain statisticalReport = (UCStatisticalReportMain)ti.Content;
                                if (statisticalReport != null)
                                {
                                    // Casting a null IsChecked to bool throws; the empty catch
                                    // swallows it, keeping the values already copied and skipping
                                    // the rest, including SetChartParamFromParent.
                                    try
                                    {
                                        // 画面上のチェック値を取得
                                        parentControl.ParentChartParam.ChartKind = statisticalReport.reportCombo.SelectedIndex;
                                        parentControl.ParentChartParam.ManButtonMode = (bool)statisticalReport.manCheck.IsChecked;
                                        parentControl.ParentChartParam.WomenButtonMode = (bool)statisticalReport.womanCheck.IsChecked;
                                        parentControl.ParentChartParam.UnknownButtonMode = (bool)statisticalReport.unknownCheck.IsChecked;
                                        parentControl.ParentChartParam.StackButtonMode = (bool)statisticalReport.stackButton.IsChecked;
                                        parentControl.ParentChartParam.GenderButtonMode = (bool)statisticalReport.genderButton.IsChecked;
                                        // RatioChartKind 0, 1 and 2 stand for the title, counting
                                        // and ratio radio buttons; if none is checked, the
                                        // previous value stays.
                                        if (statisticalReport.titleRadioButton.IsChecked == true) parentControl.ParentChartParam.RatioChartKind = 0;
                                        else if (statisticalReport.countingRadioButton.IsChecked == true) parentControl.ParentChartParam.RatioChartKind = 1;
                                        else if (statisticalReport.ratioRadioButton.IsChecked == true) parentControl.ParentChartParam.RatioChartKind = 2;
                                        
                                        //パラメータの初期化
                                        SetChartParamFromParent(ChartParam);

                                    }
                                    catch { }
                                    // Only the first selected tab is read.
                                    break;
                                }
                            }
                        }
                    }

                    //各カメラ分設定
                    foreach (TreeInfo tInfo in cameraList)
                    {
                        // Each cameraList entry must be a TreeInfo, or the foreach cast throws;
                        // camera n fills slot n in list order.
                        TabItem ti = (TabItem)ctabControl.Items[dispIndex++];
                        if (ti != null)
                        {
                            // Names shorter than 20 characters are shown whole. Longer ones are
                            // cut to 17 characters plus "...", so a 25-character name becomes a
                            // 20-character header, while the tooltip keeps the full name.
                            if (tInfo.dispName.Length<20)
                            {
                                ti.Header = tInfo.dispName;
                                ti.ToolTip = tInfo.dispName;
                            }
                            else
                            {
                                ti.Header = tInfo.dispName.Substring(0, 17) + "...";
                                ti.ToolTip = tInfo.dispName;

                            }
                            object[] graphDataTemp;
                            // The indexer throws if a camera guid has no entry, which aborts the
                            // rest of the refresh through the outer catch.
                            if (DisplayCameraDatas != null)
                            {
                                graphDataTemp = DisplayCameraDatas[tInfo.guid];
                            }
                            else
                            {
                                graphDataTemp = new object[] { };
                            }
                            UCStatisticalReportMain statisticalReport = (UCStatisticalReportMain)ti.Content;
                            if (statisticalReport != null)
                            {
                                statisticalReport.ShowGraphData(graphDataTemp, tInfo.dispName, selectDate, selectMonth, cp, ChartParam);
                                statisticalReport.Visibility = Visibility.Visible;
                            }
                            ti.Visibility = Visibility.Visible;
                            // Selects the first filled tab, which can raise SelectionChanged and
                            // re-apply the parent settings to that view.
                            if (cameraTabHeader)
                            {
                                cameraTabHeader = false;
                                ti.IsSelected = true;
                            }
                        }
                        // Stops after eight cameras because only eight slots exist. With ten
                        // cameras, slots 0 to 7 are filled, dispIndex ends at 8, and the last two
                        // cameras get no tab.
                        if (dispIndex >= 8)
                        {
                            break;
                        }
                    }
                    // 余りアリの場合
                    for (int i = dispIndex; i < 8; i++)
                    {
                        TabItem ti = (TabItem)ctabControl.Items[i];
                        if (ti != null)
                        {
                            ti.Header = "";
                            ti.ToolTip = "";
                            object[] graphDataTemp = { };
                            UCStatisticalReportMain statisticalReport = (UCStatisticalReportMain)ti.Content;
                            if (statisticalReport != null)
                            {
                                statisticalReport.ShowGraphData(graphDataTemp, "", selectDate, selectMonth, cp, ChartParam);
                                statisticalReport.Visibility = Visibility.Collapsed;
                            }
                            ti.Visibility = Visibility.Collapsed;
                        }
                    }

                    // Index 8 is the combined tab created on the first call.
                    TabItem lTabItem = (TabItem)ctabControl.Items[8];
                    if (lTabItem != null)
                    {
                        // With no cameras, the combined tab and the whole tab control are hidden.
                        if (dispIndex > 0)
                        {
                            object[] graphDataTemp;
                            if (DisplayCameraDatas != null)
                            {
                                // ConcatDivideArray merges the per-camera arrays into the single
                                // data set shown on the combined tab.
                                graphDataTemp = gu.ConcatDivideArray(DisplayCameraDatas);
                            }
                            else
                            {
                                graphDataTemp = new object[] { };
                            }
                            UCStatisticalReportMain statisticalReport = (UCStatisticalReportMain)lTabItem.Content;
                            if (statisticalReport != null)
                            {
                                statisticalReport.ShowGraphData(graphDataTemp, Properties.Resources.STR_07_039, selectDate, selectMonth, cp, ChartParam);
                                statisticalReport.Visibility = Visibility.Visible;
                            }
                            lTabItem.Visibility = Visibility.Visible;
                            ctabControl.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            UCStatisticalReportMain statisticalReport = (UCStatisticalReportMain)lTabItem.Content;
                            if (statisticalReport != null)
                            {
                                statisticalReport.Visibility = Visibility.Collapsed;
                            }
                            lTabItem.Visibility = Visibility.Collapsed;
                            ctabControl.Visibility = Visibility.Collapsed;
                        }
                    }
                }

                // The calendar range runs from the first day of sDate's month to the last day of
                // the month holding the period end. For example, with SelectMonth "3" and sDate on
                // the 15th, eDate is the 14th three months later; eDateTemp2 becomes the last day
                // of that month, and sDateTemp2 the 1st of the start month. int.Parse throws on a
                // non-numeric SelectMonth.
                DateTime sDate = DateTime.Parse(selectDate);      //開始年月日
                DateTime eDate = sDate.AddMonths(int.Parse(selectMonth)).AddDays(-1);        //終了年月日
                DateTime eDateTemp2 = new DateTime(eDate.Year, eDate.Month, DateTime.DaysInMonth(eDate.Year, eDate.Month));   //月末
                DateTime sDateTemp2 = new DateTime(sDate.Year, sDate.Month, 1); //月初


                // 表示日付に明示的にヒットを表示する日付を設定
                bool dateSetFlg = false;
                DateTime? dateSelectTemp = null;


                // Each day in the range is formatted the same way as the parent's CalendarDate
                // entries. Days not listed are blacked out, and the first listed day is remembered
                // for selection.
                if(parentControl.CalendarDate != null)
                {
                    for (DateTime nextday = sDateTemp2; nextday <= eDateTemp2; nextday = nextday.AddDays(1))
                    {
                        string compDate = nextday.ToString("yyyy/MM/dd");
                        if (! parentControl.CalendarDate.Contains(compDate))
                        {
                            parentControl.reportCalendar.BlackoutDates.Add(new CalendarDateRange(new DateTime(nextday.Year,nextday.Month,nextday.Day) ));
                        }
                        else
                        {
                            if(!dateSetFlg)
                            {
                                dateSetFlg = true;
                                dateSelectTemp = new DateTime(nextday.Year, nextday.Month, nextday.Day);
                            }

                        }
                    }
                }
                else
                {
                    // Without a date list, everything from sDate to the end month is blacked out;
                    // any days before sDate in its month stay selectable.
                    parentControl.reportCalendar.BlackoutDates.Add(new CalendarDateRange(sDate, eDateTemp2));
                }


                // Selects the earliest day that has data. dateSelectTemp is always set whenever
                // dateSetFlg is true.
                if (dateSetFlg)
                {
                    if(dateSelectTemp != null)
                        parentControl.reportCalendar.SelectedDate = dateSelectTemp;
                }
            
            }
            catch (Exception er)
            {
                // Stores the wrapped exception in the shared BetweenThreadVariable slot, and
                // DispPanel returns normally.
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(er);
            }
        }

        /// <summary>
        /// グラフモードの状態を表示します
        /// </summary>
        /// <param name="statisticalReport">グラフモード要素</param>
        /// <param name="chartParam">表示サーチパラメータ</param>
        private void SetReportMain(UCStatisticalReportMain statisticalReport, ChartParameter chartParam)
        {
            // Pushes a ChartParameter into one view's controls in this order: chart kind,
            // stack-or-bar toggle, ratio radio, calendar selection, then the mode-specific
            // buttons. Any failure is rethrown wrapped, and both event handlers catch it.
            try
            {
                //グラフ種類
                statisticalReport.reportCombo.SelectedIndex = chartParam.ChartKind;
                //積み上げ棒グラフ
                if (chartParam.StackButtonMode)
                {
                    statisticalReport.stackButton.IsChecked = true;
                    // The stack and ratio buttons alternate, so only the one matching the mode is
                    // visible. Visibility is switched only when the target button is currently
                    // Hidden.
                    if (statisticalReport.stackButton.Visibility == Visibility.Hidden)
                    {
                        statisticalReport.stackButton.Visibility = Visibility.Visible;
                        statisticalReport.ratioButton.Visibility = Visibility.Hidden;
                    }
                }
                //棒グラフ
                else
                {
                    statisticalReport.ratioButton.IsChecked = true;
                    statisticalReport.stackButton.IsChecked = false;
                    if (statisticalReport.ratioButton.Visibility == Visibility.Hidden)
                    {
                        statisticalReport.ratioButton.Visibility = Visibility.Visible;
                        statisticalReport.stackButton.Visibility = Visibility.Hidden;
                    }
                }

                //%表示ボタンモードを選択
                if (chartParam.RatioChartKind == 0)
                {
                    if (statisticalReport.titleRadioButton.IsChecked == false)
                    {
                        statisticalReport.titleRadioButton.IsChecked = true;
                    }
                }
                //カウント
                else if (chartParam.RatioChartKind == 1)
                {
                    if (statisticalReport.countingRadioButton.IsChecked == false)
                    {
                        statisticalReport.countingRadioButton.IsChecked = true;
                    }
                }
                //%
                else if (chartParam.RatioChartKind == 2)
                {
                    if (statisticalReport.ratioRadioButton.IsChecked == false)
                    {
                        statisticalReport.ratioRadioButton.IsChecked = true;
                    }
                }

                // 日付選択
                if (statisticalReport.CalendarDate.Contains(chartParam.SelectDate))
                {
                    DateTime selectDateTemp = DateTime.Parse(chartParam.SelectDate);
                    statisticalReport.parentControl.reportCalendar.SelectedDate = selectDateTemp;
                }
                else
                {
                    statisticalReport.parentControl.reportCalendar.SelectedDate = null;
                }

                //総計ボタン
                if (!statisticalReport.totalButton.IsEnabled)
                {
                    statisticalReport.totalButton.IsEnabled = true;
                }

                //各々のモードのボタンの状態を表示
                //年代と性別の場合
                if (chartParam.ReportKind == ChartParameter.MODE_AGEANDGENDER)
                {
                    //性別ボタン
                    if (chartParam.GenderButtonMode)
                    {
                        // The gender and total buttons alternate the same way as stack and ratio:
                        // only the one matching GenderButtonMode is made visible.
                        statisticalReport.genderButton.IsChecked = true;
                        if (statisticalReport.genderButton.Visibility == Visibility.Hidden)
                        {
                            statisticalReport.genderButton.Visibility = Visibility.Visible;
                            statisticalReport.totalButton.Visibility = Visibility.Hidden;
                        }
                    }
                    //総計ボタン
                    else
                    {
                        statisticalReport.totalButton.IsChecked = true;
                        statisticalReport.genderButton.IsChecked = false;
                        if (statisticalReport.totalButton.Visibility == Visibility.Hidden)
                        {
                            statisticalReport.totalButton.Visibility = Visibility.Visible;
                            statisticalReport.genderButton.Visibility = Visibility.Hidden;
                        }

                        //棒グラフボタンが押されていたら無効
                        if (!chartParam.StackButtonMode)
                        {
                            // In total mode with the plain bar chart, the total button stays
                            // disabled.
                            statisticalReport.totalButton.IsEnabled = false;
                        }
                    }

                    //不明ボタン
                    statisticalReport.unknownCheck.IsChecked = chartParam.UnknownButtonMode;
                    //男ボタン
                    statisticalReport.manCheck.IsChecked = chartParam.ManButtonMode;
                    //女ボタン
                    statisticalReport.womanCheck.IsChecked = chartParam.WomenButtonMode;
                }
                //待ち時間の場合
                else
                {
                    // In waiting-time mode, VisibleKind entries map by enumeration order onto
                    // WaitingCheckBox, so the nth pair sets the nth checkbox. Extra entries
                    // overrun the checkbox list and throw.
                    int count = 0;

                    foreach (KeyValuePair<int, bool> pair in chartParam.VisibleKind)
                    {

                        if (!pair.Value)
                        {
                            statisticalReport.WaitingCheckBox[count].IsChecked = false;
                        }
                        else
                        {
                            statisticalReport.WaitingCheckBox[count].IsChecked = true;
                        }
                        count++;
                    }
                }

            }
            catch (Exception er)
            {
                // Wraps the error so callers receive a FaceMatchingException.
                throw new FaceMatchingException(er);
            }
        }


        /// <summary>
        /// 親ページのチャートパラメータをセットする
        /// </summary>
        /// <param name="ChartPara"></param>
        private void SetChartParamFromParent(ChartParameter ChartPara)
        {
            // Keeps the passed object as ChartParam and overwrites its seven kind and button
            // fields from the parent page. SelectDate, ReportKind and the X-axis values are left
            // as they were.
            ChartParam = ChartPara;
            ChartParam.ChartKind = parentControl.ParentChartParam.ChartKind;
            ChartParam.StackButtonMode = parentControl.ParentChartParam.StackButtonMode;
            ChartParam.GenderButtonMode = parentControl.ParentChartParam.GenderButtonMode;
            ChartParam.ManButtonMode = parentControl.ParentChartParam.ManButtonMode;
            ChartParam.WomenButtonMode = parentControl.ParentChartParam.WomenButtonMode;
            ChartParam.UnknownButtonMode = parentControl.ParentChartParam.UnknownButtonMode;
            ChartParam.RatioChartKind = parentControl.ParentChartParam.RatioChartKind;
        }

        /// <summary>
        /// タブ変更時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CameraTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Re-applies the parent settings to the newly selected view and redraws it with
            // ColumnChangeFlag set. Only the first tab control with selected content is handled.
            try
            {
                foreach (TabControl CameraTab in AgeReportDock.Children)
                {
                    if (CameraTab.SelectedContent != null)
                    {
                        //パラメータの初期化
                        SetChartParamFromParent(ChartParam);

                        ChartParameter chartparam;
                        chartparam = ChartParam;

                        UCStatisticalReportMain statisticalReportMain;
                        // SelectedItem must be a TabItem whose content is a
                        // UCStatisticalReportMain, or the casts throw into the catch below.
                        statisticalReportMain = (UCStatisticalReportMain)((TabItem)CameraTab.SelectedItem).Content;//選択されているタブの要素を取得

                        //グラフパラメータの初期化
                        SetReportMain(statisticalReportMain, chartparam);

                        statisticalReportMain.ColumnChangeFlag = true;
                        statisticalReportMain.UpdateView(statisticalReportMain.GraphData, chartparam, true);

                        break;
                    }
                }
            }
            catch (Exception er)
            {
                // Reports the error and marks the event handled, so it does not propagate further.
                ExceptionAfterProc.AfterProc(er);

                e.Handled = true;

            }
        }

        /// <summary>
        /// カレンダーで日にち移動の場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Calender_DateChange(object sender, SelectionChangedEventArgs e, string SelectDate)
        {
            // Acts only when the calendar date differs from ChartParam's date and that date has
            // been set; before DispPanel assigns ChartParam, the property access throws and the
            // error is reported.
            try
            {
                //親画面からの日付変更の場合
                if (SelectDate != ChartParam.SelectDate && ChartParam.SelectDate != null)
                {
                    //現在選択されている日付指定
                    ChartParam.SelectDate = SelectDate;

                    SetChartParamFromParent(ChartParam);

                    ChartParameter chartparam;
                    chartparam = ChartParam;
                    //11:00～12:00という指定をしている側がX座標要素の配列を再設定する
                    //日別・月別
                    if (chartparam.ChartKind == 3 || chartparam.ChartKind == 4)
                    {
                        #region 変則的な方法ですがやらないと表示がおかしい
                        //日付の要素番号を再計算する
                        int TempNo = 0;
                        for (int i = 0; i < chartparam.TotalXValues.Length; i++)
                        {
                            if (chartparam.TotalXValues[i] == SelectDate)
                            {
                                TempNo = i;
                                break;
                            }
                        }

                        chartparam.SelectedXValueIndex = TempNo;

                        #endregion
                    }

                    //Touchされた日付を表示
                    foreach (TabControl ctabControl in AgeReportDock.Children)
                    {
                        for (int i = 0; i < ctabControl.Items.Count; i++)
                        {
                            UCStatisticalReportMain statisticalReportMain;

                            statisticalReportMain = (UCStatisticalReportMain)((TabItem)ctabControl.Items[i]).Content;//選択されているタブの要素を取得


                            //グラフパラメータの初期化

                            SetReportMain(statisticalReportMain, chartparam);

                            statisticalReportMain.ColumnChangeFlag = true;
                            statisticalReportMain.UpdateView(statisticalReportMain.GraphData, chartparam, true);

                        }
                        break;
                    }
                }

            }
            catch (Exception er)
            {
                ExceptionAfterProc.AfterProc(er);
                e.Handled = true;
            }
        }
    }
}
