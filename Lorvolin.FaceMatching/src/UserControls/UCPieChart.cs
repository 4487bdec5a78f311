/*
 * Draws one summary as WinForms charts hosted in WPF: a doughnut of every series in an outer area
 * and, only for the age-and-gender report, a pie of genders in a smaller inner area laid over it.
 * UpdateChart rebuilds both from scratch on every call, taking values and labels from
 * ChartController and colours from ChartParts, and the subclasses choose only which x position is
 * summed, or the whole period. CleanUp unhooks the click and disposes the chart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms.Integration;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 集計の円グラフ: 外側は系列毎、内側(年代・性別のみ)は性別毎の人数。ラベルは表題・人数・比率
    /// (ChartParameter.RatioChartKind)。クリックで ChartClick を通知する。
    /// </summary>
    public abstract class UCPieChart : UserControl
    {
        public delegate void ChartClickEventHandler(object sender, EventArgs e);
        public event ChartClickEventHandler ChartClick;

        private Chart chart = new Chart();

        protected UCPieChart()
        {
            // The area names must equal the names AddSeries gives each series, because a series is
            // placed in its area by ChartArea name.
            chart.ChartAreas.Add(new ChartArea("outer"));
            // 内側の円は外側の中央に重ねる
            chart.ChartAreas.Add(new ChartArea("inner") { BackColor = System.Drawing.Color.Transparent, Position = new ElementPosition(25, 25, 50, 50) });
            chart.Click += chart_Click;
            // The chart is a WinForms control, so it is shown through a WindowsFormsHost set as
            // the UserControl's content.
            Content = new WindowsFormsHost { Child = chart };
        }

        /// <summary>
        /// 集計する横軸の位置(null なら全体)
        /// </summary>
        protected abstract int? GetSelectIndex(ChartParameter chartParam);

        /// <summary>
        /// グラフ更新
        /// </summary>
        public void UpdateChart(Dictionary<int, Dictionary<string, double>> chartData, ChartParameter chartParam, ChartParts chartParts, string reportKind, ArrayList calendarDate)
        {
            try
            {
                ChartController controller = new ChartController();
                // UCPieChartLeft returns null, meaning the whole period; UCPieChartRight returns
                // the x index selected on the bar chart.
                int? selectIndex = GetSelectIndex(chartParam);
                // Clearing first makes each call replace the drawn series rather than add to them,
                // so old points never remain beside new ones.
                chart.Series.Clear();

                // GetOuterSelectYValue と GetLegendStringRemove は系列を番号の降順に並べる
                double[] outer = controller.GetOuterSelectYValue(chartData, chartParam.VisibleKind, selectIndex);
                string[] outerLabels = controller.GetOuterXValue(chartParam, chartParts.GetLegendStringRemove(chartParts.ColumnChartSet), outer);
                // Colours are taken in the same descending key order as the values, so the i-th
                // colour belongs to the i-th value.
                AddSeries("outer", SeriesChartType.Doughnut, outer, outerLabels,
                    chartParts.ColumnChartSet.OrderByDescending(part => part.Key).Select(part => part.Value.Item3));

                // The inner pie is built only for the age-and-gender report with a gender set; for
                // any other report it disappears, because Series.Clear above already removed it.
                if (reportKind == ChartParameter.MODE_AGEANDGENDER && chartParts.PieChartSet != null)
                {
                    double[] inner = controller.GetInnerSelectYValue(chartData, chartParts.ColumnChartSet, chartParam.VisibleKind, selectIndex);
                    string[] innerLabels = controller.GetInnerXValue(chartParam, chartParts.PieChartSet, inner);
                    AddSeries("inner", SeriesChartType.Pie, inner, innerLabels,
                        chartParts.PieChartSet.OrderByDescending(part => part.Key).Select(part => part.Value.Item3));
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an index error from AddSeries, is rethrown as
                // FaceMatchingException.
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// labels and colors must have at least as many entries as values, since both are indexed
        /// by the value's position; every point uses x 0, as a pie draws only its y value.
        /// </summary>
        private void AddSeries(string area, SeriesChartType chartType, double[] values, string[] labels, IEnumerable<System.Drawing.Color> colors)
        {
            Series series = new Series(area) { ChartType = chartType, ChartArea = area };
            System.Drawing.Color[] colorArray = colors.ToArray();
            for (int i = 0; i < values.Length; i++)
            {
                DataPoint point = new DataPoint(0, values[i]) { Label = labels[i], Color = colorArray[i] };
                series.Points.Add(point);
            }
            chart.Series.Add(series);
        }

        private void chart_Click(object sender, EventArgs e)
        {
            if (ChartClick != null)
            {
                ChartClick(sender, e);
            }
        }

        /// <summary>
        /// After CleanUp the chart is disposed, so UpdateChart must not be called on this control
        /// again.
        /// </summary>
        public void CleanUp()
        {
            chart.Click -= chart_Click;
            chart.Series.Clear();
            chart.Dispose();
        }
    }

    /// <summary>
    /// 期間全体の円グラフ
    /// </summary>
    public class UCPieChartLeft : UCPieChart
    {
        protected override int? GetSelectIndex(ChartParameter chartParam)
        {
            return null;
        }
    }

    /// <summary>
    /// 棒グラフで選択した位置の円グラフ
    /// </summary>
    public class UCPieChartRight : UCPieChart
    {
        protected override int? GetSelectIndex(ChartParameter chartParam)
        {
            return chartParam.SelectedXValueIndex;
        }
    }
}
