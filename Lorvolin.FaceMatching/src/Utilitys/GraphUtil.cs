/*
 * Builds twelve months of headcount totals per class code for graphing, starting at the month of
 * the base date. Records in that window are grouped by month and class code and their headcounts
 * summed. Each class code from GetClassCodeArray then gets one value per month, with 0.0 where no
 * records exist. Results are keyed by the numeric class code in ascending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// グラフ化するデータの収集メソッドを行うクラス
    /// </summary>
    partial class GraphUtil
    {
        /// <summary>1か月の集計データを取得する</summary>
        /// <param name="kind">出力する画像の範囲を調整するための文字列</param>
        /// <param name="ymd">基準年月日</param>
        /// <param name="data">出力するデータ</param>
        /// <returns>作成した1か月分の集計データ</returns>
        public Dictionary<int, Dictionary<string, double>> Get1monthData(string kind, string ymd, dynamic[] data)
        {
            try
            {
                DateTime wStartDate = DateTime.Parse(ymd);
                // The window runs from day 1 of the base date's month to the last day of the month
                // eleven months later, e.g. a base on the 15th of month M covers all of M through
                // M+11.
                DateTime startDate = new DateTime(wStartDate.Year, wStartDate.Month, 1);
                DateTime wEndDate = wStartDate.AddMonths(11);
                DateTime endDate = new DateTime(wEndDate.Year,wEndDate.Month,DateTime.DaysInMonth(wEndDate.Year, wEndDate.Month));
                // Month keys use the same "yyyy/MM" format as monthArray, so the lookups below
                // match by string.
                var GListTargetMonth = (from res in data where DateTime.Parse(res.aggregation_date) >= startDate && DateTime.Parse(res.aggregation_date) <= endDate select res).GroupBy(
               res => new { aggregation_date = DateTime.Parse(res.aggregation_date).ToString("yyyy/MM"), res.class_code }).Select(grouping => new { grouping.Key, Summary = grouping.Sum(p => int.Parse(p.headcount)) });

                var aDic = new Dictionary<int, Dictionary<string, double>>();
                string[] classCodeArray = this.GetClassCodeArray(kind);
                string[] monthArray = new string[12];
                int monthIndex = 0;
                // The window always holds exactly twelve month starts, so this fills every slot of
                // monthArray.
                for (DateTime tmp = startDate; tmp <= endDate; tmp = tmp.AddMonths(1))
                {
                    monthArray[monthIndex] = tmp.ToString("yyyy/MM");
                    monthIndex++;
                }

                foreach (var classCode in classCodeArray)
                {
                    var targetClass = GListTargetMonth.Where(grp => grp.Key.class_code == classCode).ToList();
                    var tmpMonthDataDic = new Dictionary<string, double>();

                    foreach (var ymonth in monthArray)
                    {
                        dynamic[] classMonthData = targetClass.Where(cls => cls.Key.aggregation_date == ymonth).ToArray();
                        // Grouping by month and class leaves at most one match, so only the first
                        // element is read; a month with no records gets 0.0.
                        if (tmpMonthDataDic!=null && classMonthData.Length>0 && classMonthData[0]!=null)
                        {
                            tmpMonthDataDic.Add(ymonth, double.Parse(classMonthData[0].Summary.ToString()));
                        }
                        else
                        {
                            tmpMonthDataDic.Add(ymonth, 0.0);
                        }
                    }
                    // A class code that is not an integer, or repeats as a number, throws here.
                    aDic.Add(int.Parse(classCode), tmpMonthDataDic);
                }
                // Passing through a SortedDictionary adds entries to the result in ascending
                // class-code order.
                SortedDictionary<int, Dictionary<string, double>> orderedDic = new SortedDictionary<int, Dictionary<string, double>>(aDic);
                return orderedDic.ToDictionary(e => e.Key, e => e.Value);
            }
            catch (Exception e)
            {
                // Any failure, including a bad date or headcount string, is rethrown wrapped in
                // FaceMatchingException.
                throw new FaceMatchingException(e);
            }
        }

    }
}
