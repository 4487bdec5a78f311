/*
 * Shows one statistical report made of a column chart, two pie charts and their titles, and lets
 * the user refine it with a chart-kind combo box, toggle buttons, gender check boxes, dynamic
 * waiting-time check boxes, a calendar owned by the parent page, and CSV export. Raw records in
 * GraphData are aggregated by GraphUtil at the granularity in ChartParam.ChartKind, and the result
 * is cached in ChartData and passed with ChartParam, ChartParts and CalendarDate to the three
 * chart controls. ChartParam carries the current view settings, and every handler changes it and
 * then calls UpdateView. Most choices are also copied into the parent's ParentChartParam, which a
 * later instance reads back in its constructor. CleanUp unhooks the handlers, clears the shared
 * collections and drops every reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Markup;

using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Pages;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCStatisticalReportMain
    /// </summary>
    public partial class UCStatisticalReportMain : ucDateTimeContain
    {
        #region field
        /// <summary>
        /// Start day as passed to the constructor or ShowGraphData; only CsvexportButton_Click
        /// reads it, to build the export range independently of the calendar.
        /// </summary>
        private string m_InitialSelectedDate;
        /// <summary>
        /// Length of the report period in months, kept as text; CsvexportButton_Click parses it
        /// with int.TryParse, and SetReportCalendar receives the same value separately and parses
        /// it with Int32.Parse.
        /// </summary>
        private string m_InitialSelectedMonth;
        #endregion

        #region constructors
        /// <summary>
        /// Builds only the visual tree: parentControl, ChartParam and the data stay null, so
        /// ShowGraphData, which reads parentControl.ParentChartParam, needs parentControl to be
        /// assigned first.
        /// </summary>
        public UCStatisticalReportMain()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Full setup in a fixed order: hook into the parent, store the inputs, prepare the
        /// mode-specific controls, set up the calendar, select the chart kind, restore the saved
        /// ratio radio button, then draw once with ColumnChangeFlag set so that the column chart is
        /// built too.
        /// </summary>
        public UCStatisticalReportMain(object[] graphData, ChartParameter chartParam, string cameraName, string reportKind, ChartParts chartParts, string selectedDate, string selectedMonth, AgeReportPageView parent)
        {
            try
            {
                this.InitializeComponent();

                // Attaches the parent and subscribes to its TodayButtonClick only while no parent
                // is set, so the handler is not added twice; CleanUp removes the subscription
                // again.
                if (this.parentControl == null)
                {
                    // 親のページ情報
                    this.parentControl = parent;
                    // Clickイベントの登録
                    parent.TodayButtonClick += new AgeReportPageView.TodayButtonClickEventHandler(this.TodayButton_Click);

                    // カレンダーの表示
                    parent.reportCalendar.Visibility = Visibility.Visible;
                }

                // Stored unchanged so that CSV export uses the range the report was opened with,
                // even after the calendar selection moves.
                m_InitialSelectedDate = selectedDate;
                m_InitialSelectedMonth = selectedMonth;

                this.GraphData = graphData;
                this.CameraName = cameraName;
                this.ReportKind = reportKind;
                this.ChartParts = chartParts;
                this.ChartParam = chartParam;

                // The age-and-gender mode uses the radio and gender buttons and hides the waiting
                // check-box panel; any other report kind does the reverse and builds one check box
                // per column series.
                if (reportKind == ChartParameter.MODE_AGEANDGENDER)
                {
                    this.waitingChBoxPanel.Visibility = Visibility.Hidden;   // CheckBoxパネルを非表示

                    // Copies the user's last button choices from the parent's ParentChartParam
                    // into the new chartParam, so a rebuilt report keeps the previous gender,
                    // stack and ratio settings.
                    chartParam.GenderButtonMode = this.parentControl.ParentChartParam.GenderButtonMode;
                    chartParam.UnknownButtonMode = this.parentControl.ParentChartParam.UnknownButtonMode;
                    chartParam.ManButtonMode = this.parentControl.ParentChartParam.ManButtonMode;
                    chartParam.WomenButtonMode = this.parentControl.ParentChartParam.WomenButtonMode;
                    chartParam.StackButtonMode = this.parentControl.ParentChartParam.StackButtonMode;
                    chartParam.RatioChartKind = this.parentControl.ParentChartParam.RatioChartKind;
                    // Reads the gender modes from chartParam and writes the result into
                    // this.ChartParam; both are the same object here because ChartParam was
                    // assigned a few lines above.
                    this.SetAgeVisibleKind(chartParts, chartParam);                     // 年齢別の表示・非表示種別を設定
                    // This sets RatioChartKind from whichever radio button is checked at this
                    // point; when none is checked, the value copied from the parent stays.
                    this.SetRadioButton(chartParam);                                    // ラジオボタン初期設定

                }
                else
                {
                    this.buttonPanel.Visibility = Visibility.Hidden; // RadioButtonパネルを非表示
                    this.SetWaitingCheckBox(chartParts); // 待ち時間CheckBoxの設定
                }
                // ColumnChartFlg is cleared before each full rebuild, as ShowGraphData and
                // ReportCombo_SelectionChanged also do.
                ChartParam.ColumnChartFlg = false;
                // The calendar must be set up before the index is set and before UpdateView,
                // because the titles and charts read CalendarDate, which is filled there.
                this.SetReportCalendar(chartParam, selectedDate, selectedMonth);
                // ReportCombo_SelectionChanged redraws only when the index differs from
                // ChartParam.ChartKind, so assigning a kind equal to ChartParam.ChartKind adds no
                // extra redraw.
                this.reportCombo.SelectedIndex = this.parentControl.ParentChartParam.ChartKind;
                if (reportKind == ChartParameter.MODE_AGEANDGENDER)
                {
                    // ラジオボタンを保存済みの表示種別に合わせる
                    int ratioKind = this.parentControl.ParentChartParam.RatioChartKind;
                    // Maps the saved kind back to the buttons: 0 title, 1 counting, 2 ratio; any
                    // other value leaves the radio buttons as they are.
                    if (ratioKind == 0)
                    {
                        this.titleRadioButton.IsChecked = true;
                    }
                    else if (ratioKind == 1)
                    {
                        this.countingRadioButton.IsChecked = true;
                    }
                    else if (ratioKind == 2)
                    {
                        this.ratioRadioButton.IsChecked = true;
                    }
                }

                // Forces the column chart to be rebuilt on this first draw; UpdateView checks this
                // property, not its third argument.
                this.ColumnChangeFlag = true;
                this.UpdateView(graphData, chartParam, this.ColumnChangeFlag);
            }
            catch (Exception ex)
            {
                // Every failure during construction reaches the caller as a FaceMatchingException
                // that wraps the original exception.
                throw new FaceMatchingException(ex);
            }
        }

        #endregion

        #region Property

        /// <summary>
        /// Raw records; each element is read through dynamic and must expose an aggregation_date
        /// member, which GetStartDate groups on.
        /// </summary>
        public object[] GraphData { get; set; }

        public string CameraName { get; set; }

        public string ReportKind { get; set; }

        /// <summary>
        /// Shared view settings (chart kind, selected date, button modes, VisibleKind); the
        /// handlers change this object and UpdateView reads it.
        /// </summary>
        public ChartParameter ChartParam { get; set; }

        /// <summary>
        /// Result of the last aggregation in UpdateView, cached so that ColumnChart_Changed can
        /// redraw the right pie chart without aggregating again.
        /// </summary>
        public Dictionary<int, Dictionary<string, double>> ChartData { get; set; }

        public ChartParts ChartParts { get; set; }

        /// <summary>
        /// Distinct aggregation dates of GraphData in sorted order, filled by SetReportCalendar;
        /// UpdateChartTitle and TodayButton_Click read it and throw while it is null.
        /// </summary>
        public System.Collections.ArrayList CalendarDate { get; set; }

        /// <summary>
        /// Check boxes created by SetWaitingCheckBox; index i holds the series taken at position i
        /// of the reversed ColumnChartSet.
        /// </summary>
        public System.Windows.Controls.CheckBox[] WaitingCheckBox { get; set; }

        /// <summary>
        /// Decides in UpdateView whether the column chart is redrawn; the handlers shown set it to
        /// true before redrawing.
        /// </summary>
        public bool ColumnChangeFlag { get; set; }

        /// <summary>
        /// Parent page that owns the calendar and ParentChartParam, where settings are kept across
        /// instances; it is set once in the constructor and cleared in CleanUp.
        /// </summary>
        public AgeReportPageView parentControl { get; set; }
        #endregion

        /// <summary>
        /// 月別で取得
        /// </summary>
        /// <returns></returns>
        protected string GetDateFormat_WithoutDay()
        {
            // Axis and label format for monthly data (kind 5): year and month only.
            string format = "yyyy/MM";
            return format;
        }
        /// <summary>
        /// 年なし
        /// </summary>
        /// <returns></returns>
        protected string GetDateFormat_WithoutYear()
        {
            // Axis and label format for daily and weekday data (kinds 3 and 4): month and day
            // without the year.
            string format = "MM/dd";
            return format;
        }
        /// <summary>
        /// 時間の分まで
        /// </summary>
        /// <returns></returns>
        protected string GetTimeFormat_WithoutSecond()
        {
            // Axis and label format for the intraday kinds 0 to 2, and the default in UpdateView.
            string format = "HH:mm";
            return format;
        }
        /// <summary>
        /// UpdateView
        /// </summary>
        /// <param name="graphData">グラフデータ</param>
        /// <param name="chartParam">チャート情報</param>
        /// <param name="mainChartChangeFlag">メインチャート変更フラグ（棒グラフの更新はColumnChangeFlagプロパティで判定）</param>
        public void UpdateView(object[] graphData, ChartParameter chartParam, bool mainChartChangeFlag)
        {
            // Aggregates graphData at the granularity of chartParam.ChartKind, then redraws the
            // column chart (only when ColumnChangeFlag is set), both pie charts and the titles,
            // always in that order.
            try
            {
                // グラフ表示用集計クラスのインスタンス生成
                GraphUtil graphUtil = new GraphUtil();
                // チャート情報の取得
                string reportKind = chartParam.ReportKind;
                string selectDate = chartParam.SelectDate;
                int chartKind = chartParam.ChartKind;

                // Stays empty when ChartKind is outside 0 to 5, for example -1 from a combo box
                // with no selection, so the charts are drawn with no data.
                Dictionary<int, Dictionary<string, double>> chartData = new Dictionary<int, Dictionary<string, double>>();

                // 表示する人数を集計
                if (chartKind == 0)
                {
                    // 15分別
                    // 集計処理を呼び出し
                    chartData = graphUtil.Get15minData(reportKind, selectDate, graphData);

                }
                else if (chartKind == 1)
                {
                    // 30分別
                    // 集計処理を呼び出し
                    chartData = graphUtil.Get30minData(reportKind, selectDate, graphData);

                }
                else if (chartKind == 2)
                {
                    // 1時間別
                    // 集計処理を呼び出し
                    chartData = graphUtil.Get1hourData(reportKind, selectDate, graphData);
                }
                else if (chartKind == 3)
                {
                    // 1日別
                    // 集計処理を呼び出し
                    chartData = graphUtil.Get1dayData(reportKind, selectDate, graphData);
                }
                else if (chartKind == 4)
                {
                    // 曜日別
                    // 集計処理を呼び出し
                    chartData = graphUtil.GetDayOfTheWeekData(reportKind, selectDate, graphData);
                }
                else if (chartKind == 5)
                {
                    // 1ヶ月別 
                    // 集計処理を呼び出し
                    chartData = graphUtil.Get1monthData(reportKind, selectDate, graphData);
                }
                // Cached before drawing so that ColumnChart_Changed can reuse the same aggregation
                // later.
                this.ChartData = chartData;
                ChartParts chartParts = this.ChartParts;
                // The mainChartChangeFlag argument is not consulted; the property decides, and
                // every caller passes that property anyway.
                if (ColumnChangeFlag)
                {
                    String mainFormat = GetTimeFormat_WithoutSecond();
                    // Chooses the axis label format: kinds 3 and 4 get month/day, kind 5 gets
                    // year/month, and kinds 0 to 2 or any other value keep hours:minutes.
                    switch (chartKind)
                    {
                        case 3:
                        case 4:
                            mainFormat = GetDateFormat_WithoutYear();
                            break;
                        case 5:
                            mainFormat = GetDateFormat_WithoutDay();
                            break;
                    }
                    this.uCColumnChart.UpdateChart(chartData, chartParam, chartParts, reportKind, this.CalendarDate, mainFormat); // 棒グラフ更新
                }
                // Both pie charts are redrawn on every call, whatever ColumnChangeFlag says.
                this.uCPieChartLeft.UpdateChart(chartData, chartParam, chartParts, reportKind, this.CalendarDate);       // 円グラフ更新
                this.uCPieChartRight.UpdateChart(chartData, chartParam, chartParts, reportKind, this.CalendarDate);       // 円グラフ更新
                 // The titles are updated last, after CalendarDate and the charts are current.
                 this.UpdateChartTitle(chartParam);              // チャートタイトル更新
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
        /// <summary>
        /// SetRadioButton
        /// </summary>
        /// <param name="chartParam"></param>
        public void SetRadioButton(ChartParameter chartParam)
        {
            try
            {
                // Converts the checked radio button into RatioChartKind (title 0, counting 1,
                // ratio 2); IsChecked is nullable, so == true skips both false and null, and with
                // nothing checked the value is left unchanged.
                if (this.titleRadioButton.IsChecked == true)
                {
                    chartParam.RatioChartKind = 0;
                }
                else if (this.countingRadioButton.IsChecked == true)
                {
                    chartParam.RatioChartKind = 1;
                }
                else if (this.ratioRadioButton.IsChecked == true)
                {
                    chartParam.RatioChartKind = 2;
                }

            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
        /// <summary>
        /// CleanUp
        /// </summary>
        public void CleanUp()
        {
            try
            {
                // Releases the child charts first: each is cleaned, has its event handler removed
                // and is nulled, so a second call skips them.
                if (this.uCColumnChart != null)
                {
                    this.uCColumnChart.CleanUp();
                    this.uCColumnChart.ColumnChartChanged -= new ColumnChartChangedHandler(this.ColumnChart_Changed);
                    this.uCColumnChart = null;
                }
                if (this.uCPieChartLeft != null)
                {
                    this.uCPieChartLeft.CleanUp();
                    this.uCPieChartLeft.ChartClick -= new UCPieChartLeft.ChartClickEventHandler(this.uCPieChart_ChartClick);
                    this.uCPieChartLeft = null;
                }
                if (this.uCPieChartRight != null)
                {
                    this.uCPieChartRight.CleanUp();
                    this.uCPieChartRight.ChartClick -= new UCPieChartRight.ChartClickEventHandler(this.uCPieChart_ChartClick);
                    this.uCPieChartRight = null;
                }
                // Unsubscribes from the parent and empties the parent's CalendarDate, the list
                // SetReportCalendar merged dates into, so the next instance starts it again from
                // null.
                if (parentControl != null)
                {
                    parentControl.TodayButtonClick -= new AgeReportPageView.TodayButtonClickEventHandler(this.TodayButton_Click);

                    if (parentControl.CalendarDate != null)
                    {
                        parentControl.CalendarDate.Clear();
                        parentControl.CalendarDate = null;
                    }

                    parentControl = null;
                }
                this.CameraName = null;
                this.ReportKind = null;
                // These collections belong to the ChartParts object this control was given, so
                // clearing them empties it for anyone else still holding it.
                if (this.ChartParts != null)
                {
                    if (this.ChartParts.ColumnChartSet != null)
                    {
                        this.ChartParts.ColumnChartSet.Clear();
                        this.ChartParts.ColumnChartSet = null;
                    }
                    if (this.ChartParts.PieChartSet != null)
                    {
                        this.ChartParts.PieChartSet.Clear();
                        this.ChartParts.PieChartSet = null;
                    }
                    if (this.ChartParts.TotalChartSet != null)
                    {
                        this.ChartParts.TotalChartSet.Clear();
                        this.ChartParts.TotalChartSet = null;
                    }
                    this.ChartParts = null;
                }
                if (this.ChartParam != null)
                {
                    this.ChartParam = null;
                }
                if (this.CalendarDate != null)
                {
                    this.CalendarDate.Clear();
                    this.CalendarDate = null;
                }
                if (this.ChartData != null)
                {
                    this.ChartData.Clear();
                    this.ChartData = null;
                }
                // Detaching Content drops the visual tree; the named button fields below still
                // reference their controls, so their handlers can still be removed.
                this.Content = null;
                this.GraphData = null;
                // The null check here covers only the combo box; the buttons below are used
                // without a check.
                if (this.reportCombo != null)
                {
                    this.reportCombo.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(this.ReportCombo_SelectionChanged);
                    this.reportCombo.Items.Clear();
                }
                // Handlers come in pairs: the stack and ratio buttons share StackButton_Unchecked,
                // the gender and total buttons share GenderButton_Unchecked, and each check box
                // uses one handler for both Checked and Unchecked.
                this.stackButton.Click -= new RoutedEventHandler(this.StackButton_Unchecked);
                this.ratioButton.Click -= new RoutedEventHandler(this.StackButton_Unchecked);
                this.genderButton.Click -= new RoutedEventHandler(this.GenderButton_Unchecked);
                this.totalButton.Click -= new RoutedEventHandler(this.GenderButton_Unchecked);
                this.manCheck.Checked -= new RoutedEventHandler(this.ManButton_Click);
                this.manCheck.Unchecked -= new RoutedEventHandler(this.ManButton_Click);
                this.womanCheck.Checked -= new RoutedEventHandler(this.WomenButton_Click);
                this.womanCheck.Unchecked -= new RoutedEventHandler(this.WomenButton_Click);
                this.unknownCheck.Unchecked -= new RoutedEventHandler(this.UnknownButton_Click);
                this.unknownCheck.Checked -= new RoutedEventHandler(this.UnknownButton_Click);
                this.csvexportButton.Click -= new RoutedEventHandler(this.CsvexportButton_Click);
                this.titleRadioButton.Unchecked -= new RoutedEventHandler(this.RadioButton_Unchecked);
                this.countingRadioButton.Unchecked -= new RoutedEventHandler(this.RadioButton_Unchecked);
                this.ratioRadioButton.Unchecked -= new RoutedEventHandler(this.RadioButton_Unchecked);
            }
            catch (Exception ex)
            {
                // Failures are only traced, not rethrown, so CleanUp never throws; an exception
                // part-way leaves the later steps undone.
                System.Diagnostics.Trace.WriteLine("UCStatisticalReportMain::CleanUp() Exception=" + ex.Message);
            }
        }
        #region private method

        /// <summary>
        /// チャートタイトル更新
        /// </summary>
        private void UpdateChartTitle(ChartParameter chartParam)
        {
            try
            {
                // チャートタイトルを更新
                this.PercentageLeft.Content = string.Empty;
                // Both labels are emptied first, so a chart kind outside 0 to 5, or a date with no
                // data, leaves the label blank.
                this.PercentageRight.Content = string.Empty;

                string selectDate = chartParam.SelectDate;
                int chartKind = chartParam.ChartKind;
                switch (chartKind)
                {
                    case 0: // 15分別
                    case 1: // 30分別
                    case 2: // 1時間別
                        // SelectDate must match "yyyy/MM/dd" exactly or ParseExact throws; with a
                        // null provider the "/" in the pattern stands for the current culture's
                        // date separator.
                        DateTime temp = DateTime.ParseExact(selectDate, "yyyy/MM/dd", null);
                        this.PercentageLeft.Content = string.Format(Properties.Resources.STR_07_028, temp.ToString(GetDateFormat()));
                        break;

                    case 3: // 1日別
                        // Daily and monthly views cover the whole period, so the left title shows
                        // a fixed resource text instead of a date.
                        this.PercentageLeft.Content = string.Format(Properties.Resources.STR_07_028, Properties.Resources.STR_07_036);
                        break;

                    case 4: // 曜日別
                        // Uses the culture-dependent Parse only to get the weekday of the selected
                        // date.
                        DateTime temp2 = DateTime.Parse(selectDate);
                        string dayOfWeek = temp2.DayOfWeek.ToString();
                        // Replaces the English enum name with the localized resource text; each of
                        // the seven weekdays has a case, so the English name is always replaced.
                        switch (temp2.DayOfWeek)
                        {
                            case System.DayOfWeek.Monday:
                                dayOfWeek = Properties.Resources.STR_07_029;
                                break;
                            case System.DayOfWeek.Tuesday:
                                dayOfWeek = Properties.Resources.STR_07_030;
                                break;
                            case System.DayOfWeek.Wednesday:
                                dayOfWeek = Properties.Resources.STR_07_031;
                                break;
                            case System.DayOfWeek.Thursday:
                                dayOfWeek = Properties.Resources.STR_07_032;
                                break;
                            case System.DayOfWeek.Friday:
                                dayOfWeek = Properties.Resources.STR_07_033;
                                break;
                            case System.DayOfWeek.Saturday:
                                dayOfWeek = Properties.Resources.STR_07_034;
                                break;
                            case System.DayOfWeek.Sunday:
                                dayOfWeek = Properties.Resources.STR_07_035;
                                break;
                        }
                        this.PercentageLeft.Content = string.Format(Properties.Resources.STR_07_028, dayOfWeek);
                        break;

                    case 5: // 1ヶ月別
                        this.PercentageLeft.Content = string.Format(Properties.Resources.STR_07_028, Properties.Resources.STR_07_037);
                        break;
                }

                // The right title appears only when the selected date occurs in the data and the
                // column chart has a selected position (index 0 or above).
                if (this.CalendarDate.Contains(selectDate))
                {
                    int selectedXValueIndex = chartParam.SelectedXValueIndex;

                    if (selectedXValueIndex >= 0)
                    {
                        // For daily and weekday views the index is taken from the position of the
                        // selected date in TotalXValues; if it is not found, the index from the
                        // column chart stays.
                        if (chartParam.ChartKind == 3 || chartParam.ChartKind == 4)
                        {
                            for (int i = 0; i < chartParam.TotalXValues.Length; i++)
                            {
                                string calDate = selectDate;
                                if (chartParam.TotalXValues[i] == calDate)
                                {
                                    selectedXValueIndex = i;
                                    break;
                                }
                            }
                        }
                        // The label is parsed back and reformatted to match the axis format, for
                        // example "09:15" stays "09:15" for the intraday views; a label that does
                        // not match the pattern for its kind throws.
                        string TotalXValue = chartParam.GetPieRightLabel(selectedXValueIndex);
                        DateTime temp1 = DateTime.MinValue;

                        switch (chartKind)
                        {
                            case 0: // 15分別
                            case 1: // 30分別
                            case 2: // 1時間別
                                // Invariant culture keeps ":" literal, so the label must be
                                // exactly two-digit hours and minutes.
                                temp1 = DateTime.ParseExact(TotalXValue, "HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                                TotalXValue = temp1.ToString(GetTimeFormat_WithoutSecond(), System.Globalization.CultureInfo.InvariantCulture);
                                break;

                            case 3: // 1日別
                            case 4: // 曜日別
                                // Daily and weekday labels are full dates reduced to month/day,
                                // the same format as the column chart axis.
                                temp1 = DateTime.ParseExact(TotalXValue, "yyyy/MM/dd", null);
                                TotalXValue = temp1.ToString(GetDateFormat_WithoutYear());
                                break;

                            case 5: // 1ヶ月別
                                // Monthly labels carry no day and are shown as year/month.
                                temp1 = DateTime.ParseExact(TotalXValue, "yyyy/MM", null);
                                TotalXValue = temp1.ToString(GetDateFormat_WithoutDay());
                                break;
                        }
                        this.PercentageRight.Content = string.Format(Properties.Resources.STR_07_028, TotalXValue);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// SetReportCalendar
        /// </summary>
        private void SetReportCalendar(ChartParameter chartParam, string selectedDate, string selectedMonth)
        {
            try
            {
                // カレンダーの表示内容設定
                string lang = string.Empty;

                //OS言語比較
                CultureInfo cl = CultureInfo.CurrentCulture;
                // Detects French from the current culture name by substring, so any culture name
                // containing "fr" switches to French; for others the m_intLangtype already set is
                // used.
                string osLanguage = cl.Name;

                if (!(osLanguage.IndexOf("fr") == -1))
                {
                    this.m_intLangtype = (Int32)LANGUAGE_TYPE.LANGTYPE_FRENCH;
                }

                // Maps the language type to a tag for the calendar; a type without a case leaves
                // lang as an empty string.
                switch (this.m_intLangtype)
                {
                    case (Int32)LANGUAGE_TYPE.LANGTYPE_ENGLISH:
                        {
                            lang = "en-US";
                            break;
                        }
                    case (Int32)LANGUAGE_TYPE.LANGTYPE_CHINESE:
                        {
                            lang = "zh-cn";
                            break;
                        }

                    case (Int32)LANGUAGE_TYPE.LANGTYPE_JAPAN:
                        {
                            // 日本
                            lang = "ja-JP";

                            break;
                        }
                    // ドイツ語
                    case (Int32)LANGUAGE_TYPE.LANGTYPE_GERMAN:
                        {
                            lang = "de";
                            break;
                        }
                    // スペイン語
                    case (Int32)LANGUAGE_TYPE.LANGTYPE_ESPANA:
                        {
                            lang = "es";
                            break;
                        }
                    // フランス語
                    case (Int32)LANGUAGE_TYPE.LANGTYPE_FRENCH:
                        {
                            lang = "fr";
                            break;
                        }
                    // イタリア語
                    case (Int32)LANGUAGE_TYPE.LANGTYPE_ITARIA:
                        {
                            lang = "it";
                            break;
                        }
                    // ロシア語
                    case (Int32)LANGUAGE_TYPE.LANGTYPE_RUSSIA:
                        {
                            lang = "ru";
                            break;
                        }
                }
                // Applies the language to the parent's calendar, turns off today highlighting and
                // lets the parent prepare the date for its today button before the dates are
                // filled in.
                this.parentControl.reportCalendar.Language = System.Windows.Markup.XmlLanguage.GetLanguage(lang);
                // カレンダーの本日のハイライトのチェック
                this.parentControl.reportCalendar.IsTodayHighlighted = false;
                // 本日ボタンで選択する日付設定
                this.parentControl.SetTodayDateforTodayButton();

                // 日付一覧の取得
                ArrayList calDate = this.GetStartDate(this.GraphData);
                // CalendarDate is rebuilt from this.GraphData, so GraphData must be assigned
                // before this method runs, as both callers do.
                this.CalendarDate = calDate;

                // 最初のデータの抽出
                string startDate = string.Empty;

                // 初期表示は選択日付にする
                System.DateTime dtSelectedDate = DateTime.Parse(selectedDate);
                // The calendar shows the selected date by default; showDateTime changes only when
                // the first data date equals selectedDate.
                DateTime showDateTime = dtSelectedDate;

                // calDate[0] is first in sort order, which is the earliest only when the date
                // strings sort in date order.
                if (calDate.Count != 0)
                {
                    // 抽出データ一覧の先頭である絶対に最も古いデータ
                    startDate = (string)calDate[0];

                    // 日付一覧
                    for (int i = 0; i < calDate.Count; i++)
                    {

                        // Merges every date into the parent's list, creating it on first use and
                        // skipping duplicates, so several reports can add to one calendar.
                        if (this.parentControl.CalendarDate == null)
                        {
                            this.parentControl.CalendarDate = new System.Collections.ArrayList();
                            this.parentControl.CalendarDate.Add((string)calDate[i]);
                        }
                        else
                        {
                            if (!this.parentControl.CalendarDate.Contains((string)calDate[i]))
                            {
                                this.parentControl.CalendarDate.Add((string)calDate[i]);
                            }
                        }
                    }

                    // Exact string comparison: the calendar preselects a day only when
                    // selectedDate is written exactly like the first data date.
                    if (startDate == selectedDate)
                    {
                        showDateTime = DateTime.Parse(startDate);

                        // 選択状態にしたい日付を設定
                        this.parentControl.reportCalendar.SelectedDate = showDateTime;
                    }
                }

                // 初期表示する日付を指定する
                this.parentControl.reportCalendar.DisplayDate = new DateTime(showDateTime.Year, showDateTime.Month, showDateTime.Day);

                // 選択可能な日付の開始日
                DateTime dtCalSelDate = DateTime.Parse(selectedDate);
                // Selection opens on the first day of the selected month, whatever day was
                // selected.
                DateTime startSelectableDate = new DateTime(dtCalSelDate.Year, dtCalSelDate.Month, 1);
                this.parentControl.reportCalendar.DisplayDateStart = new DateTime(startSelectableDate.Year, startSelectableDate.Month, 1);

                // 選択可能な日付の終了日
                DateTime dtEndDate = dtCalSelDate.AddMonths(System.Int32.Parse(selectedMonth)).AddDays(-1);
                // End of the range: add selectedMonth months, step back one day, then round up to
                // the end of that month; a start on day 15 with 1 month gives day 14 of the next
                // month, widened to its last day. A non-numeric selectedMonth makes Int32.Parse
                // throw.
                DateTime endSelectableDate = new DateTime(dtEndDate.Year, dtEndDate.Month, System.DateTime.DaysInMonth(dtEndDate.Year, dtEndDate.Month));
                this.parentControl.reportCalendar.DisplayDateEnd = new DateTime(endSelectableDate.Year, endSelectableDate.Month, endSelectableDate.Day);
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// GetStartDate
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private ArrayList GetStartDate(object[] data)
        {
            try
            {
                ArrayList arrayListDate = new ArrayList();

                // Groups records by aggregation_date through dynamic, keeps one anonymous item per
                // distinct value and sorts by it; callers cast the values to string, so they must
                // be strings. Empty data gives an empty list.
                var grouping = data.GroupBy(date => ((dynamic)date).aggregation_date, (date, group) => new { aggregation_date = date })
                .OrderBy(group => group.aggregation_date);

                foreach (var group in grouping)
                {
                    // 配列に追加
                    arrayListDate.Add(group.aggregation_date);
                }
                // Values are added in sorted order, which SetReportCalendar relies on when it
                // reads index 0.
                return arrayListDate;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// ショーケース年齢別の表示・非表示種別を設定
        /// </summary>
        private void SetAgeVisibleKind(ChartParts chartParts)
        {
            // Builds VisibleKind from the gender check boxes on screen; used by the check-box
            // handlers, while the two-argument overload reads the button modes stored in
            // ChartParameter instead.
            try
            {
                // Keys are read as 0 to Count-1, so ColumnChartSet must use those keys or the
                // indexer throws.
                Dictionary<int, Tuple<int, string, System.Drawing.Color>> columnChartSet = chartParts.ColumnChartSet;
                // 各年齢の棒グラフの表示・非表示のブール値配列
                bool[] visibleKind = new bool[columnChartSet.Count];

                for (int i = 0; i < columnChartSet.Count; i++)
                {
                    // 棒の性別・年齢リスト取得
                    int gender = columnChartSet[i].Item1;       // 性別：男性：０ 女性：１ 不明：２

                    // Item1 selects the check box: a series is visible only when the check box for
                    // its gender is checked; unmatched codes stay false.
                    if (unknownCheck.IsChecked == true && gender == 2)
                    {
                        visibleKind[i] = true;
                    }
                    else if (womanCheck.IsChecked == true && gender == 1)
                    {
                        visibleKind[i] = true;
                    }
                    else if (manCheck.IsChecked == true && gender == 0)
                    {
                        visibleKind[i] = true;
                    }
                }
                // Example: genders 0,1,2,0 with only the man box checked give
                // {0:true,1:false,2:false,3:true}.
                Dictionary<int, bool> visible = new Dictionary<int, bool>();
                for (int i = 0; i < visibleKind.Length; i++)
                {
                    visible.Add(i, visibleKind[i]);
                }

                // Written to this.ChartParam, not to any argument, so ChartParam must be assigned
                // already.
                this.ChartParam.VisibleKind = visible;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// SetAgeVisibleKind
        /// </summary>
        /// <param name="chartParts"></param>
        /// <param name="chartParam"></param>
        private void SetAgeVisibleKind(ChartParts chartParts, ChartParameter chartParam)
        {
            try
            {
                // Same rule as the overload above, but the gender modes come from chartParam, so
                // it works before the check boxes reflect the restored settings.
                Dictionary<int, Tuple<int, string, System.Drawing.Color>> columnChartSet = chartParts.ColumnChartSet;
                // 各年齢の棒グラフの表示・非表示のブール値配列
                bool[] visibleKind = new bool[columnChartSet.Count];
                for (int i = 0; i < columnChartSet.Count; i++)
                {
                    // 棒の性別・年齢リスト取得
                    int gender = columnChartSet[i].Item1;       // 性別：男性：０ 女性：１ 不明：２
                    // A series is visible only when its gender's mode is true; the modes are
                    // nullable-free bools compared to true.
                    if (chartParam.UnknownButtonMode == true && gender == 2)
                    {
                        visibleKind[i] = true;
                    }
                    else if (chartParam.WomenButtonMode == true && gender == 1)
                    {
                        visibleKind[i] = true;
                    }
                    else if (chartParam.ManButtonMode == true && gender == 0)
                    {
                        visibleKind[i] = true;
                    }
                }
                Dictionary<int, bool> visible = new Dictionary<int, bool>();
                for (int i = 0; i < visibleKind.Length; i++)
                {
                    visible.Add(i, visibleKind[i]);
                }

                // The result goes to this.ChartParam; both callers pass that same object as
                // chartParam.
                this.ChartParam.VisibleKind = visible;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// SetWaitingVisibleKind
        /// </summary>
        private void SetWaitingVisibleKind()
        {
            try
            {
                // Reads the waiting check boxes back into VisibleKind; IsChecked.Value throws if a
                // box is ever in the indeterminate (null) state.
                System.Windows.Controls.CheckBox[] checkBox = WaitingCheckBox;
                Dictionary<int, bool> visibleKind = new Dictionary<int, bool>();
                // Check boxes were created in reverse key order, so box i maps to key Length-1-i:
                // with three boxes, box 0 becomes key 2 and box 2 becomes key 0.
                int count = checkBox.Length - 1;
                for (int i = 0; i < checkBox.Length; i++)
                {
                    // With ColumnChartSet keys 0 to n-1 this reverse mapping sends each box back
                    // to the key it was built from.
                    visibleKind.Add(count, checkBox[i].IsChecked.Value);
                    count--;
                }

                ChartParam.VisibleKind = visibleKind;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
        /// <summary>
        /// SetWaitingCheckBox
        /// </summary>
        /// <param name="chartParts"></param>
        private void SetWaitingCheckBox(ChartParts chartParts)
        {
            try
            {
                // チェックボックスのコンテンツ設定
                Dictionary<int, Tuple<int, string, System.Drawing.Color>> columnChartSet = this.ChartParts.ColumnChartSet;
                // Reads this.ChartParts rather than the argument; callers assign that property
                // first.
                Dictionary<int, bool> visibleKind = new Dictionary<int, bool>();
                System.Windows.Controls.CheckBox[] checkBox = new System.Windows.Controls.CheckBox[columnChartSet.Count];
                int count = 0;
                // Removes the boxes from any earlier call before new ones are added, so
                // ShowGraphData does not stack duplicates in the panel.
                if (this.WaitingCheckBox != null)
                {
                    foreach (System.Windows.Controls.CheckBox oldCheck in this.WaitingCheckBox)
                    {
                        this.waitingChBoxPanel.Children.Remove(oldCheck);
                    }
                }
                // Iterates in reverse of the dictionary's enumeration order; the label is the
                // series name in Item2.
                foreach (KeyValuePair<int, Tuple<int, string, System.Drawing.Color>> x in columnChartSet.Reverse())
                {
                    System.Windows.Controls.CheckBox chkWaiting = new System.Windows.Controls.CheckBox();
                    // コンテンツ（チェックボックスの横に表示される文言）の登録
                    chkWaiting.Content = x.Value.Item2;
                    chkWaiting.IsChecked = true;    // top being checked
                    chkWaiting.Margin = new System.Windows.Thickness(4.0, 1.0, 0.0, 0.0);
                    chkWaiting.FontSize = 10;
                    chkWaiting.Foreground = System.Windows.Media.Brushes.Black;
                    // Names are waitingCheck0, waitingCheck1 and so on in creation order, matching
                    // the array index.
                    chkWaiting.Name = "waitingCheck" + count; // name
                    chkWaiting.Click += new RoutedEventHandler(this.WaitingCheckBox_Click); // click handler
                    checkBox[count] = chkWaiting;
                    // stack the dynamic checkbox
                    this.waitingChBoxPanel.Children.Add(chkWaiting);

                    // Every series starts visible; these keys follow creation order, not the
                    // reversed mapping that SetWaitingVisibleKind uses later.
                    visibleKind.Add(count, true);

                    count++;
                }
                // The array is kept so that the next call can remove these boxes and so that
                // SetWaitingVisibleKind can read their state.
                this.WaitingCheckBox = checkBox;
                this.ChartParam.VisibleKind = visibleKind;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// ShowGraphData
        /// </summary>
        /// <param name="graphData"></param>
        /// <param name="cameraName"></param>
        public void ShowGraphData(object[] graphData, string cameraName, string selectedDate, string selectedMonth, ChartParts chartParts, ChartParameter chartParam)
        {
            try
            {
                // Reloads the control with new data but keeps the ReportKind from construction;
                // unlike the constructor it does not copy button modes from the parent, and it
                // selects the chart kind before the calendar is set up.
                this.GraphData = graphData;
                this.CameraName = cameraName;
                this.ChartParts = chartParts;
                this.ChartParam = chartParam;
                this.m_InitialSelectedDate = selectedDate;
                this.m_InitialSelectedMonth = selectedMonth;

                // Same mode split as in the constructor: age-and-gender uses the radio buttons,
                // other kinds rebuild the waiting check boxes.
                if (this.ReportKind == ChartParameter.MODE_AGEANDGENDER)
                {
                    this.waitingChBoxPanel.Visibility = Visibility.Hidden;  // CheckBoxパネルを非表示

                    this.SetAgeVisibleKind(this.ChartParts, this.ChartParam);         // 年齢別の表示・非表示種別を設定
                    this.SetRadioButton(this.ChartParam);                             // ラジオボタン初期設定
                }
                else
                {
                    this.buttonPanel.Visibility = Visibility.Hidden; // RadioButtonパネルを非表示
                    this.SetWaitingCheckBox(this.ChartParts);          // 待ち時間CheckBoxの設定

                }
                ChartParam.ColumnChartFlg = false;
                // May fire ReportCombo_SelectionChanged, which redraws only when the index differs
                // from ChartParam.ChartKind.
                this.reportCombo.SelectedIndex = this.parentControl.ParentChartParam.ChartKind;
                // Recomputes CalendarDate and the calendar range from the new GraphData before the
                // final draw reads them.
                this.SetReportCalendar(this.ChartParam, selectedDate, selectedMonth);
                this.ColumnChangeFlag = true;
                this.UpdateView(this.GraphData, this.ChartParam, this.ColumnChangeFlag);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("UCStatisticalReportMain::ShowGraphData() Exepction=" + ex.Message);
                throw new FaceMatchingException(ex);
            }
        }
        #endregion

        #region イベントメソッド

        /// <summary>
        /// ReportCombo_SelectionChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReportCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Reacts only to a real change of the chart kind and stores it in both ChartParam and
            // the parent's ParentChartParam so that the next instance opens at the same kind.
            try
            {
                // チャート選択の処理
                if (this.reportCombo.SelectedIndex != ChartParam.ChartKind)
                {
                    // 選択インデックスを取得
                    ChartParam.ChartKind = this.reportCombo.SelectedIndex;
                    // Kept in the parent so that the constructor of a later instance can restore
                    // the same kind.
                    this.parentControl.ParentChartParam.ChartKind = this.reportCombo.SelectedIndex;
                    ChartParam.ColumnChartFlg = false;
                    this.ColumnChangeFlag = true;
                    // 棒グラフを更新
                    this.UpdateView(this.GraphData, this.ChartParam, ColumnChangeFlag);
                }
            }
            catch (Exception ex)
            {
                // Handler errors go to ExceptionAfterProc and the event is marked handled instead
                // of propagating.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// ReportCalendar_SelectedDatesChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReportCalendar_SelectedDatesChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e, string SelectDate)
        {
            try
            {
                // Redraws only for a different date, and only once ChartParam.SelectDate has a
                // value.
                if (SelectDate != ChartParam.SelectDate && ChartParam.SelectDate != null)
                {
                    ChartParam.SelectDate = SelectDate;
                    this.ColumnChangeFlag = true;

                    // 棒グラフを更新
                    this.UpdateView(this.GraphData, this.ChartParam, ColumnChangeFlag);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// TodayButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TodayButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Looks for today's date in the data; when it is found the calendar jumps to it
                // and the report redraws, otherwise nothing changes.
                DateTime nowDt = DateTime.Now;
                ArrayList calDate = this.CalendarDate;
                string ltDate = string.Empty;
                foreach (string x in calDate)
                {

                    string nowDate = nowDt.ToString("yyyy/MM/dd");
                    // Substring match against each data date; today is formatted with the current
                    // culture, so its separator follows that culture.
                    if (x.Contains(nowDate))
                    {
                        this.parentControl.reportCalendar.DisplayDate = new DateTime(nowDt.Year, nowDt.Month, nowDt.Day);
                        ChartParam.SelectDate = nowDate;
                        ltDate = nowDate;
                        DateTime now = DateTime.Parse(ltDate);
                        this.parentControl.reportCalendar.SelectedDate = now;
                        break;
                    }
                }
                // ltDate stays empty when today has no data, which skips the redraw.
                if (ltDate != string.Empty)
                {
                    this.ColumnChangeFlag = true;
                    // 棒グラフを更新
                    this.UpdateView(this.GraphData, this.ChartParam, ColumnChangeFlag);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// StackButton_Unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackButton_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shared by the stack and ratio buttons: whichever is visible was clicked, and it
                // is swapped with the hidden one.
                if (this.stackButton.Visibility == Visibility.Hidden)
                {
                    // 積み上げラジオボタンの表示/非表示
                    this.stackButton.Visibility = Visibility.Visible;
                    this.ratioButton.Visibility = Visibility.Hidden;
                    // チェックON
                    this.stackButton.IsChecked = true;
                    this.parentControl.ParentChartParam.StackButtonMode = true;
                    // 性別毎ラジオボタンの値を見て、
                    // Visibilityを切り替える
                    if (this.totalButton.IsEnabled == false)
                    {
                        this.totalButton.IsEnabled = true;
                    }
                }
                else if (this.ratioButton.Visibility == Visibility.Hidden)
                {
                    // 比率ラジオボタンの表示/非表示
                    this.ratioButton.Visibility = Visibility.Visible;
                    // Switching to ratio forces the total view: the total button is shown and
                    // checked, gender mode is turned off in both parameter objects, and then the
                    // total button is disabled.
                    this.stackButton.Visibility = Visibility.Hidden;
                    // チェックON
                    this.ratioButton.IsChecked = true;
                    this.stackButton.IsChecked = false;
                    this.parentControl.ParentChartParam.StackButtonMode = false;
                    // 性別毎ラジオボタンの値を見て、
                    // Visibilityを切り替える
                    if (this.totalButton.Visibility == Visibility.Hidden)
                    {
                        if (this.totalButton.Visibility == Visibility.Hidden)
                        {
                            this.totalButton.Visibility = Visibility.Visible;
                            this.genderButton.Visibility = Visibility.Hidden;
                            // チェックON
                            this.totalButton.IsChecked = true;
                            this.parentControl.ParentChartParam.GenderButtonMode = false;
                            // genderButton is unchecked here, so its IsChecked value is what
                            // ends up in ChartParam.GenderButtonMode.
                            this.genderButton.IsChecked = false;
                            ChartParam.GenderButtonMode = (bool)this.genderButton.IsChecked;

                        }
                    }
                    // Disabled while in ratio mode so that the total view cannot be switched back
                    // to per gender; switching back to stack enables it again.
                    this.totalButton.IsEnabled = false;
                }

                // The cast assumes stackButton.IsChecked is never null; the stacking mode follows
                // that button in both branches.
                ChartParam.StackButtonMode = (bool)stackButton.IsChecked;

                // 棒グラフを更新
                this.ColumnChangeFlag = true;
                this.UpdateView(this.GraphData, this.ChartParam, ColumnChangeFlag);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// GenderButton_Unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GenderButton_Unchecked(object sender, RoutedEventArgs e)
        {

            try
            {
                // Shared by the gender and total buttons: the visible one was clicked and is
                // swapped with the hidden one, and the choice is saved in the parent.
                if (this.genderButton.Visibility == Visibility.Hidden)
                {
                    // 性別ラジオボタンの表示/非表示
                    this.genderButton.Visibility = Visibility.Visible;
                    this.totalButton.Visibility = Visibility.Hidden;

                    // チェックON
                    this.genderButton.IsChecked = true;

                    this.parentControl.ParentChartParam.GenderButtonMode = true;
                }
                else if (this.totalButton.Visibility == Visibility.Hidden)
                {   // 合計ラジオボタンの表示/非表示
                    // Total view: genderButton is unchecked explicitly because the next line
                    // copies its state into GenderButtonMode.
                    this.totalButton.Visibility = Visibility.Visible;
                    this.genderButton.Visibility = Visibility.Hidden;

                    // チェックON
                    this.totalButton.IsChecked = true;
                    this.genderButton.IsChecked = false;
                    this.parentControl.ParentChartParam.GenderButtonMode = false;

                }
                // GenderButtonMode follows the gender button after either branch; the redraw then
                // rebuilds the column chart.
                ChartParam.GenderButtonMode = (bool)genderButton.IsChecked;
                // 棒グラフを更新
                this.ColumnChangeFlag = true;
                this.UpdateView(this.GraphData, ChartParam, this.ColumnChangeFlag);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// ManButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The null check makes the handler do nothing while ChartParam is unset, as before
                // the constructor assigns it or after CleanUp; it runs for both Checked and
                // Unchecked.
                if (ChartParam != null)
                {
                    ChartParam.ManButtonMode = (bool)this.manCheck.IsChecked;

                    // Saved in the parent for later instances, then VisibleKind is rebuilt from
                    // all three gender check boxes, not just this one.
                    this.parentControl.ParentChartParam.ManButtonMode = (bool)manCheck.IsChecked;
                    this.SetAgeVisibleKind(this.ChartParts);
                    // 棒グラフを更新
                    this.ColumnChangeFlag = true;
                    this.UpdateView(this.GraphData, this.ChartParam, ColumnChangeFlag);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// WomenButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WomenButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ChartParam != null)
                {
                    // Same pattern as ManButton_Click for the women check box.
                    ChartParam.WomenButtonMode = (bool)this.womanCheck.IsChecked;

                    this.parentControl.ParentChartParam.WomenButtonMode = (bool)womanCheck.IsChecked;
                    this.SetAgeVisibleKind(this.ChartParts);
                    this.ColumnChangeFlag = true;

                    // 棒グラフを更新
                    this.UpdateView(this.GraphData, this.ChartParam, ColumnChangeFlag);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// UnknownButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UnknownButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ChartParam != null)
                {

                    // Same pattern as ManButton_Click for the unknown-gender check box.
                    ChartParam.UnknownButtonMode = (bool)this.unknownCheck.IsChecked;

                    this.parentControl.ParentChartParam.UnknownButtonMode = (bool)this.unknownCheck.IsChecked;
                    this.SetAgeVisibleKind(this.ChartParts);
                    this.ColumnChangeFlag = true;
                    // 棒グラフを更新
                    this.UpdateView(this.GraphData, this.ChartParam, ColumnChangeFlag);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// RadioButton_Unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // When a radio button in a group gets checked, WPF unchecks the previous one, and
                // by then the new one is already checked, so SetRadioButton reads the new choice;
                // ColumnChangeFlag is reused as it is.
                this.SetRadioButton(this.ChartParam);
                // 棒グラフを更新
                this.UpdateView(this.GraphData, this.ChartParam, ColumnChangeFlag);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }

        }
        /// <summary>
        /// WaitingCheckBox_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WaitingCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads all waiting check boxes into VisibleKind and redraws, including the column
                // chart.
                this.SetWaitingVisibleKind();
                // 棒グラフを更新
                this.ColumnChangeFlag = true;
                this.UpdateView(this.GraphData, this.ChartParam, ColumnChangeFlag);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// 棒グラフ変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColumnChart_Changed(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Runs after a click in the column chart: only the titles and the right pie chart are
            // refreshed, from the cached ChartData, without aggregating again.
            try
            {
                // チャートタイトルを更新
                this.UpdateChartTitle(this.ChartParam);
                // 円グラフを更新
                this.uCPieChartRight.UpdateChart(ChartData, ChartParam, ChartParts, ReportKind, CalendarDate);
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// CsvexportButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CsvexportButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // CSV出力クラスのインスタンス生成
                CsvExport csvExport = new CsvExport();

                // DateTime.TryParse and int.TryParse below always write their out argument, so
                // these calendar values are replaced; a failed parse leaves DateTime.MinValue or 0
                // instead.
                System.DateTime dtSelectedStartDate = this.parentControl.reportCalendar.DisplayDateStart.Value;
                System.DateTime dtSelectedEndDate = this.parentControl.reportCalendar.DisplayDateEnd.Value;

                // 最初のカレンダーの日
                DateTime.TryParse(m_InitialSelectedDate, out dtSelectedStartDate);

                // The range is built from the stored initial values, so it does not follow later
                // changes in the calendar.
                int nMonthString = 1;
                int.TryParse(m_InitialSelectedMonth, out nMonthString);
                dtSelectedEndDate = dtSelectedStartDate.AddMonths(nMonthString);
                // When the computed end is the last day of its month, it is moved to the first day
                // of the next month; a start on the 31st followed by a 30-day month is clamped to
                // the 30th by AddMonths and becomes the 1st of the month after.
                if (dtSelectedEndDate.AddDays(1).Day == 1)
                {
                    dtSelectedEndDate = dtSelectedEndDate.AddDays(1);
                }

                // Both bounds are passed as six-digit yyMMdd text.
                string startDate = dtSelectedStartDate.ToString("yyMMdd");
                string endDate = dtSelectedEndDate.ToString("yyMMdd");

                // Exports all of GraphData for this camera; the chart kind and filters do not
                // affect the export.
                csvExport.ReportCsvExport(this.GraphData, this.CameraName, startDate, endDate);

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Clicking either pie chart cycles the ratio radio buttons title, counting, ratio and back
        /// to title, and saves the new kind in the parent; this method does not redraw itself.
        /// </summary>
        void uCPieChart_ChartClick(object sender, System.EventArgs e)
        {
            // Only one branch runs per click, so checking the next button here does not also
            // advance it further in the same call.
            if (titleRadioButton.IsChecked == true)
            {
                countingRadioButton.IsChecked = true;
                this.parentControl.ParentChartParam.RatioChartKind = 1;
            }
            else if (countingRadioButton.IsChecked == true)
            {
                ratioRadioButton.IsChecked = true;
                this.parentControl.ParentChartParam.RatioChartKind = 2;
            }
            else if (ratioRadioButton.IsChecked == true)
            {
                titleRadioButton.IsChecked = true;
                this.parentControl.ParentChartParam.RatioChartKind = 0;
            }
        }

        #endregion
    }
}
