/*
 * Supplies data holders, an image control and the chart helpers used by the face matching screens.
 * ChartParts reads label and colour settings through ParameterInfo and returns series definitions
 * keyed by series index, each carrying a group id, a label and a colour. ChartController combines
 * three inputs: per-series value tables (a series key mapped to an ordered label-to-value
 * dictionary), a visibility map and those definitions. From them it produces axis labels,
 * per-position totals, per-series and per-group pie values and their display labels, according to
 * the mode held in a ChartParameter. Several of its methods size their output from series 0, and
 * those that take a visibility map expect it to cover every series key. Every method of
 * ChartController, ChartParts and ChartParameter rethrows any failure as FaceMatchingException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using Lorvolin.FaceMatching;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;
using System.Windows.Forms.DataVisualization.Charting;
using System.Runtime.Serialization.Json;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// ドラッグアンドドロップ設定用クラス
    /// </summary>
    public class PersonDropInfo
    {
        /// <summary>
        /// 顔画像情報
        /// </summary>
        public BitmapImage faceImage { get; set; }

        /// <summary>
        /// ユーザーID
        /// </summary>
        public string userId { get; set; }

        /// <summary>
        /// 名前
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 年齢
        /// </summary>
        public string age { get; set; }

        /// <summary>
        /// 性別
        /// </summary>
        public string sex { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        public string remarks { get; set; }

        /// <summary>
        /// カテゴリー
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// パス指定
        /// </summary>
        public string imagePath { get; set; }

        /// <summary>
        /// 座標X
        /// </summary>
        public string face_x { get; set; }

        /// <summary>
        /// 座標Y
        /// </summary>
        public string face_y { get; set; }

        /// <summary>
        /// 幅
        /// </summary>
        public string face_w { get; set; }

        /// <summary>
        /// 高さ
        /// </summary>
        public string face_h { get; set; }
        /// <summary>
        /// 未登録フラグ true:未登録から Draggable:false
        /// </summary>
        public bool unregist { get; set; }
    }

    /// <summary>
    /// An Image whose two SetSource overloads hook ImageFailed before assigning the source, so a
    /// source that cannot be fetched or decoded is replaced by a bundled placeholder picture.
    /// </summary>
    public class FaceMatchingImage : System.Windows.Controls.Image
    {
        /// <summary>
        /// Assigns an already built ImageSource; subscribing before the assignment lets a failure
        /// raised for this source reach the fallback handler.
        /// </summary>
        public void SetSource(ImageSource Source)
        {
            // Each call subscribes again, so after several calls one failure runs the handler once
            // per subscription; every run sets the same placeholder, so what is shown is the same.
            ImageFailed += ImageLoadFailed;
            this.Source = Source;
        }

        /// <summary>
        /// SourcePath must be an absolute path or URI string, because the single-argument Uri
        /// constructor rejects relative text; the time stamp is appended as a query so each call
        /// builds a different URI.
        /// </summary>
        public void SetSource(string SourcePath)
        {
            ImageFailed += ImageLoadFailed;
            //WorkspaceのUpdateInterval以下のタイミングでサムネイルを表示すると、
            //ユーザーパスにある画像データを取得してこないみたい。。。
            //バイナリステートをキャッシュを許可しないで取得すべく、
            //画像URLのパスに現在時刻をクエリとして付加することにした
            string date = "?thumb=" + DateTime.UtcNow.ToString("HHmmssfff");
            // For example, a call at 13:05:07.123 UTC loads SourcePath + "?thumb=130507123"; the
            // stamp holds only the time of day down to milliseconds, so two calls in the same
            // millisecond share one URI.
            Source = new BitmapImage(new System.Uri(SourcePath + date)); 
        }

        /// <summary>
        /// Runs on ImageFailed and casts the sender back to FaceMatchingImage, so it is attached
        /// only through the SetSource overloads of this class.
        /// </summary>
        private void ImageLoadFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {
            // 本当は画像をコンストラクターで指定できるようにしてあげたかったが無理みたい・・・
            FaceMatchingImage obj = (FaceMatchingImage)sender;
            // The pack URI names an image resource compiled into the Lorvolin.FaceMatching
            // assembly; assigning it replaces the source that failed.
            obj.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png", System.UriKind.RelativeOrAbsolute));
        }
    }

    /// <summary>
    /// Data holder with no behaviour; areaName starts as an empty string, so it can be read without
    /// a null check, while the other string properties start as null.
    /// </summary>
    public class TreeInfo
    {
        /// <summary>
        /// GUID
        /// </summary>
        public string guid { get; set; }

        /// <summary>
        /// 入室GUID
        /// </summary>
        public string inGuid { get; set; }

        /// <summary>
        /// 退室GUID
        /// </summary>
        public string outGuid { get; set; }

        /// <summary>
        /// 表示名
        /// </summary>
        public string dispName { get; set; }

        /// <summary>
        /// 並び順
        /// </summary>
        public int sortNum { get; set; }

        /// <summary>
        /// カメラID
        /// </summary>
        public string camId { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public int DispNumber { get; set; }

        /// <summary>
        /// エリア名
        /// </summary>
        public string areaName { get; set; } = "";
    }

    /// <summary>
    /// Stateless helpers that turn per-series value tables into the arrays a chart needs; no state
    /// is kept between calls, so they can be called in any order. Missing keys and index overruns
    /// surface as FaceMatchingException.
    /// </summary>
    public class ChartController
    {
        /// <summary>
        /// グラフのX軸値を取得
        /// </summary>
        /// <returns>X軸値</returns>
        public string[] GetXValue(Dictionary<int, Dictionary<string, double>> chartData)
        {
            try
            {
                // Indexing key 0 throws when chartData has no series 0; when that entry exists,
                // the array made here is replaced below by its labels.
                var xValue = new string[chartData[0].Values.Count];

                // 男性の配列を取得
                var dict = chartData.Where(entry => entry.Key == 0).Select(entry => entry.Value).Select(x => x.Keys);
                // The query yields at most one sequence, the labels of series 0, so the loop
                // copies them once in that dictionary's enumeration order.
                foreach (var xItem in dict)
                {
                    xValue = xItem.ToArray();
                }

                return xValue;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// Returns the values of the series whose key equals index, in its enumeration order;
        /// chartData[0] must still exist because it sizes the fallback array.
        /// </summary>
        public double[] GetColumnYValue(Dictionary<int, Dictionary<string, double>> chartData, int index)
        {
            try
            {
                // If no series has key index, this zero-filled array is returned, e.g. series 0
                // with five labels gives five zeros.
                var yValue = new double[chartData[0].Values.Count];


                var dict = chartData.Where(entry => entry.Key == index).Select(entry => entry.Value).Select(x => x.Values);
                foreach (var yItem in dict)
                {
                    yValue = yItem.ToArray();
                }

                return yValue;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// Adds values position by position across the visible series, e.g. series 0 {a:1, b:2} and
        /// series 1 {a:3, b:4}, both visible, give [4, 6].
        /// </summary>
        public double[] GetTotalYValue(Dictionary<int, Dictionary<string, double>> chartData, Dictionary<int, bool> visibleKind)
        {
            try
            {
                var total = new double[chartData[0].Values.Count];

                foreach (var entry in chartData)
                {
                    // The position restarts for every series, so the nth value of each series adds
                    // into total[n].
                    int i = 0;
                    // visibleKind must hold every key of chartData; a hidden series adds nothing,
                    // and a visible series longer than series 0 overruns total and throws.
                    if (visibleKind[entry.Key])
                    {
                        foreach (KeyValuePair<string, double> total_entry in entry.Value)
                        {
                            total[i] += total_entry.Value;
                            i++;
                        }
                    }
                }

                return total;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// 外円グラフのY値を取得
        /// </summary>
        /// <returns>グラフのY値</returns>
        public double[] GetOuterSelectYValue(Dictionary<int, Dictionary<string, double>> chartData,
            Dictionary<int, bool> visibleKind, int? selectIndex = null)
        {
            try
            {
                // One slot per series, filled from the last slot backwards, so slot order is the
                // reverse of chartData's enumeration order, e.g. series sums 5, 7, 9 give [9, 7,
                // 5].
                var outerValue = new double[chartData.Count];
                int i = outerValue.Length - 1;

                foreach (var entry in chartData)
                {
                    int j = 0;
                    double sum = 0;
                    // A hidden series leaves its slot at 0, but i still moves on below, so every
                    // slot stays tied to its series.
                    if (visibleKind[entry.Key])
                    {
                        foreach (KeyValuePair<string, double> total_entry in entry.Value)
                        {
                            // With selectIndex set, only the value at that position is taken, e.g.
                            // selectIndex 1 on {a:4, b:6, c:1} gives 6, and an index past the end
                            // gives 0; with null the whole series is summed, giving 11.
                            if (selectIndex != null && selectIndex == j)
                            {
                                sum += total_entry.Value;
                                break;
                            }
                            else if (selectIndex == null)
                            {
                                sum += total_entry.Value;
                            }
                            j++;
                        }
                        outerValue[i] = sum;
                    }
                    i--;
                }

                return outerValue;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// 内円グラフのY値を取得(Excel形式にあわせた内円グラフ)
        /// </summary>
        /// <returns>グラフのY値</returns>
        public double[] GetInnerSelectYValue(Dictionary<int, Dictionary<string, double>> chartData, 
            Dictionary<int, Tuple<int, string, System.Drawing.Color>> seriesParts, Dictionary<int, bool> visibleKind, 
            int? selectIndex = null)
        {
            try
            {
                // Three buckets indexed by Item1 of each series' definition; in GetAgeColumnParts
                // output, group 0 holds the man_list series, group 1 the women_list series and
                // group 2 the unknown series, so each bucket totals one group across its series.
                var innerValue = new double[3];

                foreach (var entry in chartData)
                {
                    int i = 0;
                    // seriesParts must hold every chartData key and Item1 must be 0, 1 or 2, or
                    // the lookup or the bucket index throws; the lookup comes before the
                    // visibility test, so hidden series need an entry too.
                    int j = seriesParts[entry.Key].Item1;
                    if (visibleKind[entry.Key])
                    {
                        foreach (KeyValuePair<string, double> total_entry in entry.Value)
                        {
                            // Same position filter as GetOuterSelectYValue, e.g. selectIndex 0
                            // adds only the first value of each visible series into its group's
                            // bucket.
                            if (selectIndex != null && selectIndex == i)
                            {
                                innerValue[j] += total_entry.Value;
                                break;
                            }
                            else if (selectIndex == null)
                            {
                                innerValue[j] += total_entry.Value;
                            }
                            i++;
                        }
                    }
                }
                return innerValue;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// グラフの外側のX値を取得
        /// </summary>
        /// <returns>X値</returns>
        public string[] GetOuterXValue(ChartParameter chartParam, ArrayList chartLegend, double[] outerValue)
        {
            try
            {
                // The legend names are the default labels; they are kept as they are when
                // RatioChartKind is RATIO_CHART_KIND_TITLE or any value the switch does not
                // handle.
                string[] outerXValue = chartLegend.ToArray(typeof(string)) as string[];
                
                switch (chartParam.RatioChartKind)
                {
                    case ChartParameter.RATIO_CHART_KIND_NUMBER:
                        // Number mode shows the values themselves, e.g. [2, 0, 5] gives "2", "0",
                        // "5" before zero blanking.
                        outerXValue = CastDoubleArrayToString(outerValue);
                        break;
                    case ChartParameter.RATIO_CHART_KIND_PERCENT:
                        // Percent mode shows each slot's share of the sum of all slots, e.g. [1,
                        // 3] gives "25%" and "75%".
                        double outerNum = outerValue.Sum();
                        outerXValue = GetPercent(outerValue, outerNum);
                        break;
                }

                // Zero slots get no text so empty slices are unlabeled; outerValue needs at least
                // chartLegend.Count entries, and when all values are zero the non-numeric text
                // from dividing by a zero sum is blanked along with them.
                for (int i = 0; i < chartLegend.Count; i++)
                {
                    if (outerValue[i] == 0)
                    {
                        outerXValue[i] = string.Empty;
                    }
                }

                return outerXValue;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// グラフの内側のX値を取得
        /// </summary>
        /// <returns>X値</returns>
        public string[] GetInnerXValue(ChartParameter chartParam, 
            Dictionary<int, Tuple<int, string, System.Drawing.Color>> chartLegend, double[] totalValue)
        {
            try
            {
                // Names are written from the last index down, so the first legend entry enumerated
                // gets the last label.
                string[] innerXValue = new string[chartLegend.Count];
                int index = innerXValue.Length - 1;

                foreach (var entry in chartLegend)
                {
                    innerXValue[index] = entry.Value.Item2;
                    index -= 1;
                }

                // Number and percent modes replace the whole array, so the legend names survive
                // only in title mode or an unhandled mode.
                switch (chartParam.RatioChartKind)
                {
                    case ChartParameter.RATIO_CHART_KIND_NUMBER:
                        innerXValue = CastDoubleArrayToString(totalValue);
                        break;
                    case ChartParameter.RATIO_CHART_KIND_PERCENT:
                        double totalNum = totalValue.Sum();
                        innerXValue = GetPercent(totalValue, totalNum);
                        break;
                }

                // In title mode the length is chartLegend.Count, so totalValue needs at least that
                // many entries, e.g. three legend entries with totals [0, 5, 2] leave the first
                // label blank.
                for (int i = 0; i < innerXValue.Length; i++)
                {
                    if (totalValue[i] == 0)
                    {
                        innerXValue[i] = string.Empty;
                    }
                }
                return innerXValue;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// グラフの合計値を取得
        /// </summary>
        /// <returns>合計値</returns>
        public double GetTotalValue(double[] totalValue)
        {
            try
            {
                // Plain sum of the array; an empty array gives 0.
                double total = 0;
                foreach (double value in totalValue)
                {
                    total += value;
                }
                return total;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// Chartオブジェクトの実数値を合わせる
        /// </summary>
        /// <param name="doubleArray">double型の配列</param>
        public Nullable<double>[] CastYValue(double[] doubleArray)
        {
            try
            {
                var nullableArray = new Nullable<double>[doubleArray.Length];

                for (int i = 0; i < doubleArray.Length; i++)
                {
                    // Only positive values are kept; zero, negative and NaN become null, e.g. [3,
                    // 0, -1] becomes [3, null, null], so those points carry no value.
                    if (doubleArray[i] > 0)
                    {
                        nullableArray[i] = doubleArray[i];
                    }
                    else
                    {
                        nullableArray[i] = default(Nullable<double>);
                    }
                }
                return nullableArray;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        public string[] CastDoubleArrayToString(double[] doubleArray)
        {
            try
            {
                var stringArray = new string[doubleArray.Length];

                for (int i = 0; i < doubleArray.Length; i++)
                {
                    // Formats with the current culture's default number format, so a fraction's
                    // decimal mark follows that culture.
                    stringArray[i] = doubleArray[i].ToString();
                }
                return stringArray;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// Enables series i according to visibleKind[i], so visibleKind must hold keys 0 to
        /// Series.Count - 1; the result is true when at least one series is enabled and false when
        /// none is or the chart has no series.
        /// </summary>
        public bool SetVisibleChart(System.Windows.Forms.DataVisualization.Charting.Chart mainChart, Dictionary<int, bool> visibleKind)
        {
            try
            {
                bool IsVisibleAllChart = false;
                for (int i = 0; i < mainChart.Series.Count; i++)
                {
                    if (visibleKind[i]) IsVisibleAllChart = true;
                    mainChart.Series[i].Enabled = visibleKind[i];
                }
                return IsVisibleAllChart;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        public string[] GetPercent(double[] totalYValue, double totalNum)
        {
            try
            {
                string[] percentArray = new string[totalYValue.Length];
                for (int i = 0; i < totalYValue.Length; i++)
                {
                    // Math.Round without a mode rounds halves to the even neighbour (2.5 gives 2);
                    // [1, 2] over a total of 3 gives "33%" and "67%", so the labels need not add
                    // to 100.
                    percentArray[i] = (Math.Round((totalYValue[i] * 100 / totalNum)).ToString() + "%");
                }

                return percentArray;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }
    }

    /// <summary>
    /// Holds the report and chart selections passed to the chart code, plus code values for report
    /// kinds, time groupings and label modes; the four-argument constructor only copies its
    /// arguments, so VisibleKind and TotalXValues stay null until set.
    /// </summary>
    public class ChartParameter
    {
        public ChartParameter() { }

        public ChartParameter(string reportKind, int chartKind, string selectDateTime, bool stackButtonCheck)
        {
            try
            {
                ReportKind = reportKind;
                ChartKind = chartKind;
                SelectDate = selectDateTime;
                StackButtonMode = stackButtonCheck;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        // 円グラフのY値
        public Dictionary<int, bool> VisibleKind { get; set; }

        // 選択された円グラフ
        public int SelectedXValueIndex { get; set; }

        // 表示するのは 縦=true,横=false
        public bool ColumnChartFlg { get; set; }

        //円グラフの凡例
        public string[] TotalXValues { get; set; }

        // レポートの種類
        public string ReportKind { get; set; }

        //グラフの種類
        public int ChartKind { get; set; }                  

        // 割合グラフの種類
        public int RatioChartKind { get; set; }

        // 日付
        public string SelectDate { get; set; }

        // 積み上げのボタンの押下状態
        public bool StackButtonMode { get; set; }

        // 性別のボタンの押下状態
        public bool GenderButtonMode { get; set; }

        // 性別-男性のボタンの押下状態
        public bool ManButtonMode { get; set; }

        // 性別-女性のボタンの押下状態
        public bool WomenButtonMode { get; set; }

        // 不明のボタンの押下状態
        public bool UnknownButtonMode { get; set; }

        //レポート 年代別の人数
        public static readonly string MODE_AGEANDGENDER = "1";
        //レポート 待ち時間
        public static readonly string MODE_WAITINGTIME = "2";
        //グラフの種類 クォーター
        public const int CHART_KIND_QUARTER_INDEX = 0;
        //グラフの種類 ハーフ
        public const int CHART_KIND_HALF_INDEX = 1;
        //グラフの種類 時間
        public const int CHART_KIND_HOUR_INDEX = 2;
        //グラフの種類 週
        public const int CHART_KIND_WEEKLY_INDEX = 3;
        //グラフの種類 曜日
        public const int CHART_KIND_DAY_OF_WEEK_INDEX = 4;
        //グラフの種類 月
        public const int CHART_KIND_MONTHLY_INDEX = 5;
        //グラフの種類 表題
        public const int RATIO_CHART_KIND_TITLE = 0;
        //グラフの種類 数値
        public const int RATIO_CHART_KIND_NUMBER = 1;
        //グラフの種類 パーセント
        public const int RATIO_CHART_KIND_PERCENT = 2;
        // 縦棒グラフ
        public const string CHARTKIND_COLUMN = "COLUMN";
        // 円グラフ
        public const string CHARTKIND_PIE = "PIE";

        /// <summary>
        /// 円グラフの文字列を取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetPieRightLabel(int index)
        {
            try
            {
                // A null TotalXValues or an index outside it throws, and the error is wrapped.
                return this.TotalXValues[index];
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }
    }

    /// <summary>
    /// Builds series definitions from settings read through ParameterInfo; each result maps a
    /// series key to a group id, a label and a colour, and ChartController uses the group id to
    /// bucket values. The three ID constants are the group ids GetAgeColumnParts assigns.
    /// </summary>
    public class ChartParts
    {
        //不明のID
        public const int UNKNOWNID = 2;
        //女性のID
        public const int WOMENID = 1;
        //男性のID
        public const int MANID = 0;

        // カラムチャートのセット
        public Dictionary<int, Tuple<int, string, System.Drawing.Color>> ColumnChartSet { get; set; }

        // 合計グラフのセット
        public Dictionary<int, Tuple<string, System.Drawing.Color>> TotalChartSet { get; set; }

        // 円グラフのセット
        public Dictionary<int, Tuple<int, string, System.Drawing.Color>> PieChartSet { get; set; }

        /// <summary>
        /// カラムチャートを組み立てる
        /// </summary>
        /// <returns>キーがグループIndex、Item1にシリーズ、Item2に値セット、Item3に書体の色</returns>
        public Dictionary<int, Tuple<int, string, System.Drawing.Color>> GetAgeColumnParts()
        {
            try
            {
                // 設定した年代をDictionaryで受け取る
                Hashtable man_region = ParameterInfo.GetParameterSelectKey("man_age_code_notes");
                Hashtable man_notes_region = new Hashtable();
                // A missing setting table leaves the notes table empty, so that group gets no
                // series.
                if (man_region != null)
                {
                    foreach (string key in man_region.Keys)
                    {
                        try 
                        {
                            // A value that is not a string fails this cast and is skipped by the
                            // empty catch; otherwise the placeholder word is replaced by a
                            // localized resource string.
                            var value = (string)man_region[key];
                            string notes_value = value.Replace("man", Resources.STR_01_046);
                            man_notes_region.Add(key, notes_value);
                        }
                        catch
                        { }
                    }
                }

                // 設定した年代をDictionaryで受け取る
                Hashtable women_region = ParameterInfo.GetParameterSelectKey("women_age_code_notes");
                Hashtable women_notes_region = new Hashtable();
                if (women_region != null)
                {
                    foreach (string key in women_region.Keys)
                    {
                        try
                        {
                            var value = (string)women_region[key];
                            string notes_value = value.Replace("women", Resources.STR_01_047);
                            women_notes_region.Add(key, notes_value);
                        }
                        catch
                        { }
                    }
                }

                // 設定した年代をDictionaryで受け取る
                Hashtable unknown_region = ParameterInfo.GetParameterSelectKey("unknown_age_code_notes");
                Hashtable unknown_notes_region = new Hashtable();
                if (unknown_region != null)
                {
                    foreach (string key in unknown_region.Keys)
                    {
                        try
                        {
                            var value = (string)unknown_region[key];
                            string notes_value = value.Replace("Unknown", Resources.STR_01_048);
                            unknown_notes_region.Add(key, notes_value);
                        }
                        catch
                        { }
                    }
                }

                // 色設定取得
                Hashtable manGraphColor = ParameterInfo.GetParameterSelectKey("man_graph_color");
                Hashtable womenGraphColor = ParameterInfo.GetParameterSelectKey("women_graph_color");
                Hashtable unknownGraphColor = ParameterInfo.GetParameterSelectKey("unknown_graph_color");

                ArrayList man_list = new ArrayList(man_notes_region.Values);
                // Sorted ascending then reversed, so labels run in descending text order,
                // independently of their setting keys.
                man_list.Sort();
                man_list.Reverse();

                ArrayList women_list = new ArrayList(women_notes_region.Values);
                women_list.Sort();
                women_list.Reverse();

                // Unknown labels keep hashtable order and only the first is used, so an empty
                // unknown table throws at unknown_list[0].
                ArrayList unknown_list = new ArrayList(unknown_notes_region.Values);

                // SortedList orders colours by setting key, and GetChartColorList then reverses
                // them, so the first label pairs with the colour of the largest key; a missing
                // colour table makes this constructor throw.
                SortedList man_color_list = new SortedList(manGraphColor);
                SortedList women_color_list = new SortedList(womenGraphColor);
                SortedList unknown_color_list = new SortedList(unknownGraphColor);

                System.Drawing.Color[] man_colors = GetChartColorList(man_color_list);
                System.Drawing.Color[] women_colors = GetChartColorList(women_color_list);
                System.Drawing.Color[] unknown_colors = GetChartColorList(unknown_color_list);

                var series_info = new Dictionary<int, Tuple<int, string, System.Drawing.Color>>();

                int j = 0;
                // Series key 0 is the single unknown series, placed in group UNKNOWNID (2).
                var item_unknown = new Tuple<int, string, System.Drawing.Color>(UNKNOWNID, (string)unknown_list[0], unknown_colors[0]);
                series_info.Add(j, item_unknown);

                // Column.のAddの仕方を工夫しないとおかしくなる。。。
                int i = 1;
                // The women loop is bounded by man_list.Count, so women labels and colours must be
                // at least as many as man labels; e.g. two of each give keys 0 unknown, 1 to 2
                // women (group 1), 3 to 4 man (group 0).
                for (int w = 0; w < man_list.Count; w++)
                {
                    j++;
                    var item_women = new Tuple<int, string, System.Drawing.Color>(i, (string)women_list[w], women_colors[w]);
                    series_info.Add(j, item_women);
                }

                int k = 0;
                for (int l = 0; l < man_list.Count; l++)
                {
                    j++;
                    var item_man = new Tuple<int, string, System.Drawing.Color>(k, (string)man_list[l], man_colors[l]);
                    series_info.Add(j, item_man);
                }

                // 不要になった処理を、消す。。
                man_notes_region = null;
                women_notes_region = null;
                unknown_notes_region = null;

                return series_info;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// 円グラフを組み立てる
        /// </summary>
        /// <returns>キーがグループIndex、Item1にシリーズ、Item2に値セット、Item3に書体の色</returns>
        public Dictionary<int, Tuple<int, string, System.Drawing.Color>> GetAgePieParts()
        {
            try
            {
                var series_info = new Dictionary<int, Tuple<int, string, System.Drawing.Color>>();

                // The two-key overload returns a single colour string; man and women colours come
                // from the total colour table, unknown from the unknown table.
                string man_color = ParameterInfo.GetParameterSelectKey("total_graph_color", ParameterInfo.KEY2_MAN_TOTAL);
                string women_color = ParameterInfo.GetParameterSelectKey("total_graph_color", ParameterInfo.KEY2_WOMEN_TOTAL);
                string unknown_color = ParameterInfo.GetParameterSelectKey("unknown_graph_color", ParameterInfo.KEY2_UNKNOWN);

                System.Drawing.Color man_colors = GetChartColor(man_color);
                System.Drawing.Color women_colors = GetChartColor(women_color);
                System.Drawing.Color unknown_colors = GetChartColor(unknown_color);

                // Here keys and group ids run 0 unknown, 1 women, 2 man, while GetAgeColumnParts
                // puts unknown in group 2 and man in group 0.
                var item_unknown = new Tuple<int, string, System.Drawing.Color>(0, Resources.STR_07_023, unknown_colors);
                series_info.Add(0, item_unknown);

                var item_women = new Tuple<int, string, System.Drawing.Color>(WOMENID, Resources.STR_07_022, women_colors);
                series_info.Add(1, item_women);

                var item_man = new Tuple<int, string, System.Drawing.Color>(2, Resources.STR_07_021, man_colors);
                series_info.Add(2, item_man);

                return series_info;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// カラムチャートを組み立てる
        /// </summary>
        /// <returns>キーがグループIndex、Item1にシリーズ、Item2に値セット、Item3に書体の色</returns>
        public Dictionary<int, Tuple<int, string, System.Drawing.Color>> GetWaitingColumnParts()
        {
            try
            {
                // 設定したスロット名を受け取る
                Hashtable time_region = ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_AGGREGATE_CLASS_NOTES);

                // 設定した色を受け取る
                Hashtable graph_color = ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_AGGREGATE_GRAPH_COLOR);

                // time_region must not be null; slot names are sorted descending as in
                // GetAgeColumnParts, and both key and group id are the list position, e.g. three
                // names give keys 0, 1, 2.
                ArrayList timelist = new ArrayList(time_region.Values);
                timelist.Sort();
                timelist.Reverse();

                SortedList color_list = new SortedList(graph_color);
                System.Drawing.Color[] colors = GetChartColorList(color_list);

                var series_info = new Dictionary<int, Tuple<int, string, System.Drawing.Color>>();

                for (int i = 0; i < timelist.Count; i++)
                {
                    // colors needs at least as many entries as timelist, or indexing throws.
                    var item = new Tuple<int, string, System.Drawing.Color>(i, (string)timelist[i], colors[i]);
                    series_info.Add(i, item);
                }

                return series_info;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// 合計グラフを組み立てる
        /// </summary>
        /// <returns>キーがグループIndex、Item1にシリーズ、Item2に値セット、Item3に書体の色</returns>
        public Dictionary<int, Tuple<string, System.Drawing.Color>> GetTotalParts()
        {
            try
            {
                var series_info = new Dictionary<int, Tuple<string, System.Drawing.Color>>();

                // One total series under key 0, coloured by the line entry of the total colour
                // table.
                string color = ParameterInfo.GetParameterSelectKey("total_graph_color", ParameterInfo.KEY2_LINE);
                System.Drawing.Color colors = GetChartColor(color);

                var total = new Tuple<string, System.Drawing.Color>(Resources.STR_07_039, colors);
                series_info.Add(0, total);

                return series_info;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// スロット名を取得
        /// </summary>
        /// <returns>スロット名リスト</returns>
        public ArrayList GetLegendStringRemove(Dictionary<int, Tuple<int, string, System.Drawing.Color>> legendAllList)
        {
            try
            {
                ArrayList str = new ArrayList();
                // Keys descend, so with GetAgeColumnParts output the man series come first, then
                // the women series, and the unknown series (key 0) last.
                var values = legendAllList.OrderByDescending(i => i.Key).ToDictionary(v => v.Key, v => v.Value);
                foreach (var entry in values)
                {
                    var wk = entry.Value;
                    // Everything up to and including the first colon is removed, e.g. "3:abc"
                    // becomes "abc"; a label without a colon is kept whole.
                    int num = wk.Item2.IndexOf(":");

                    if (num >= 0)
                    {
                        str.Add(wk.Item2.Remove(0, num + 1));
                    }
                    else
                    {
                        str.Add(wk.Item2);
                    }
                }

                return str;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// リストのグラフの色を取得
        /// </summary>
        /// <param name="chartList"></param>
        /// <returns></returns>
        public System.Drawing.Color[] GetChartColorList(SortedList chartList)
        {
            System.Drawing.Color[] colors;
            try
            {
                // Each value must be "R,G,B" with integers 0 to 255; fewer than three parts,
                // non-integer text or an out-of-range component throws, and extra parts are
                // ignored.
                colors = new System.Drawing.Color[chartList.Count];
                for(int i = 0; i < chartList.Count ; i ++)
                {
                    string chartColor = (string)chartList.GetByIndex(i);
                    string[] color = chartColor.Split(',');
                    colors[i] =  System.Drawing.Color.FromArgb(int.Parse(color[0]), int.Parse(color[1]), int.Parse(color[2]));
                }

                // Reversal puts the colour of the largest key first, e.g. key a "255,0,0" and key
                // b "0,0,255" give [blue, red].
                System.Array.Reverse(colors);

            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
            return colors;
        }

        /// <summary>
        /// 引数のグラフの色を取得
        /// </summary>
        /// <param name="chartList"></param>
        /// <returns></returns>
        public System.Drawing.Color GetChartColor(string chartList)
        {
            System.Drawing.Color colors;
            try
            {
                colors = new System.Drawing.Color();
                // Same "R,G,B" parsing as GetChartColorList for a single value; a null string
                // throws and is wrapped.
                string[] color = chartList.Split(',');
                colors = System.Drawing.Color.FromArgb(int.Parse(color[0]), int.Parse(color[1]), int.Parse(color[2]));
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
            return colors;
        }
    }
}
