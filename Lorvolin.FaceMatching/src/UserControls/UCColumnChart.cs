/*
 * Hosts a Windows Forms chart inside a WPF control and rebuilds all of its series on each
 * UpdateChart call. The x labels are parsed back from the controller's x strings with a format
 * chosen by ChartKind, then reformatted with the caller's display format. UpdateChart also stores
 * the ChartParameter that later clicks write into, so clicks before the first update do nothing.
 * CleanUp detaches the click handler and disposes the chart, after which the control cannot be
 * redrawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms.Integration;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 集計の棒グラフ: 横軸は集計の単位(時間帯・日・月)、系列は ChartParts の系列(総計ボタン時は合計のみ)。
    /// 積み上げ(StackButtonMode)か比率(100%積み上げ)。棒をクリックすると選択位置を ChartParameter に
    /// 入れて ColumnChartChanged を通知する。
    /// </summary>
    public class UCColumnChart : UserControl
    {
        public event ColumnChartChangedHandler ColumnChartChanged;

        /// <summary>
        /// Created with the control and shown through a WindowsFormsHost; the constructor adds one
        /// chart area, and every series is drawn in it.
        /// </summary>
        private Chart chart = new Chart();
        /// <summary>
        /// Null until UpdateChart runs; the click handler checks it before writing a selection.
        /// </summary>
        private ChartParameter chartParam;

        public UCColumnChart()
        {
            chart.ChartAreas.Add(new ChartArea());
            chart.MouseClick += chart_MouseClick;
            Content = new WindowsFormsHost { Child = chart };
        }

        /// <summary>
        /// グラフ更新
        /// </summary>
        /// <param name="mainFormat">横軸の表示書式</param>
        public void UpdateChart(Dictionary<int, Dictionary<string, double>> chartData, ChartParameter chartParam, ChartParts chartParts, string reportKind, ArrayList calendarDate, string mainFormat)
        {
            try
            {
                this.chartParam = chartParam;
                ChartController controller = new ChartController();
                // Replaced on every update, so a SelectedXValueIndex from an earlier click refers
                // to the previous x list.
                chartParam.TotalXValues = controller.GetXValue(chartData);
                // 横軸の値は集計の単位毎に "HH:mm"、"yyyy/MM/dd"、"yyyy/MM"
                string xFormat = chartParam.ChartKind <= ChartParameter.CHART_KIND_HOUR_INDEX ? "HH:mm"
                    : chartParam.ChartKind == ChartParameter.CHART_KIND_MONTHLY_INDEX ? "yyyy/MM" : "yyyy/MM/dd";
                // Each x string must match xFormat exactly, or ParseExact throws and the call
                // fails with FaceMatchingException; for example, an hourly value "09:30" shown
                // with mainFormat "H:mm" becomes "9:30".
                string[] labels = chartParam.TotalXValues
                    .Select(x => DateTime.ParseExact(x, xFormat, CultureInfo.InvariantCulture).ToString(mainFormat)).ToArray();
                // StackButtonMode shows absolute stacked heights; otherwise each column is scaled
                // to 100 percent to show shares.
                SeriesChartType chartType = chartParam.StackButtonMode ? SeriesChartType.StackedColumn : SeriesChartType.StackedColumn100;

                // No series from an earlier call survives a rebuild.
                chart.Series.Clear();
                if (reportKind == ChartParameter.MODE_AGEANDGENDER && !chartParam.GenderButtonMode)
                {
                    // Only the first total entry is used; an empty TotalChartSet throws here.
                    Tuple<string, System.Drawing.Color> total = chartParts.TotalChartSet[0];
                    AddSeries(total.Item1, total.Item2, chartType, labels, controller.GetTotalYValue(chartData, chartParam.VisibleKind));
                }
                else
                {
                    foreach (KeyValuePair<int, Tuple<int, string, System.Drawing.Color>> part in chartParts.ColumnChartSet)
                    {
                        AddSeries(part.Value.Item2, part.Value.Item3, chartType, labels, controller.GetColumnYValue(chartData, part.Key));
                    }
                    // Visibility by VisibleKind is applied only to the per-part series; the total
                    // branch passes VisibleKind into the y values instead.
                    controller.SetVisibleChart(chart, chartParam.VisibleKind);
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        private void AddSeries(string name, System.Drawing.Color color, SeriesChartType chartType, string[] labels, double[] values)
        {
            Series series = new Series(name) { ChartType = chartType, Color = color };
            // Labels and values are paired by index, so the two arrays are expected to have the
            // same length.
            series.Points.DataBindXY(labels, values);
            chart.Series.Add(series);
        }

        /// <summary>
        /// 棒のクリック: 選択位置を設定して通知
        /// </summary>
        private void chart_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                HitTestResult hit = chart.HitTest(e.X, e.Y);
                // Clicks on axes, legend or empty space are ignored; PointIndex is the column's
                // position, which follows TotalXValues order.
                if (hit.ChartElementType == ChartElementType.DataPoint && chartParam != null)
                {
                    chartParam.SelectedXValueIndex = hit.PointIndex;
                    if (ColumnChartChanged != null)
                    {
                        ColumnChartChanged(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the hit test or from subscribers go to ExceptionAfterProc instead of
                // leaving the event handler.
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        public void CleanUp()
        {
            // Unsubscribes before disposing; the host still holds the disposed chart, so a later
            // UpdateChart would work on a disposed object.
            chart.MouseClick -= chart_MouseClick;
            chart.Series.Clear();
            chart.Dispose();
        }
    }
}
