/*
 * Turns the statistics rows into chart series. DivideGuidData keeps the rows inside the period,
 * rewrites each row's class_code to a series number and splits the rows by camera guid.
 * ConcatDivideArray merges the cameras for the total tab. The Get*Data methods pass one camera's
 * rows, or the merged rows, to GetTimeData or GetDayData, which fix the x-axis labels and hand the
 * rows to Aggregate for summing. Aggregate reads class_code as an already-mapped number laid out
 * like GetClassCodeArray, so rows must come through DivideGuidData first. Failures in
 * DivideGuidData and the time and day methods are rethrown as FaceMatchingException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Genetec.Sdk;
using Lorvolin.FaceMatching.UserControls;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// グラフ化するデータの収集: 統計情報(sect_result: guid, aggregation_date, class_code, sex_code, age_code,
    /// HHMM, headcount)をカメラ毎に分け、系列(class_code)と横軸(時間帯・日・月)毎に人数を合計する。
    /// 系列の番号は ChartParts が作る系列と同じ: 年代・性別は 0 が不明、1..N が女性、N+1..2N が男性
    /// (各々 ParameterInfo の notes を文字列の降順に並べた順)、待ち時間は aggregate_class_notes の降順。
    /// </summary>
    public partial class GraphUtil
    {
        /// <summary>年代・性別(ChartParameter.MODE_AGEANDGENDER と同じ値)</summary>
        public const string KIND_AGE_GENDER = "1";
        /// <summary>待ち時間(ChartParameter.MODE_WAITINGTIME と同じ値)</summary>
        public const string KIND_ELAPSED_TIME = "2";

        /// <summary>
        /// 統計情報をカメラ毎に分ける。各行の class_code は系列の番号に置き換え、系列に当たらない行と
        /// 集計期間(date から month か月)外の行は除く。cameraList の全カメラがキーになる。
        /// </summary>
        /// <param name="sdk">(使用しない)</param>
        public Dictionary<string, object[]> DivideGuidData(string kind, object data, ArrayList cameraList, string date, string month, IEngine sdk)
        {
            try
            {
                // The period is half-open: it starts at midnight of date and ends at the same day
                // month months later, which is excluded, so month "1" from the first of a month
                // covers exactly that calendar month. A non-numeric month or an unparsable date
                // throws and is wrapped below.
                DateTime startDate = DateTime.Parse(date).Date;
                DateTime endDate = startDate.AddMonths(int.Parse(month));
                // The three orders are read once and reused for every row; only the first
                // man.Count entries of the women's order are ever used (see GetSeriesCode).
                List<string> man = GetSeriesOrder("man_age_code_notes");
                List<string> women = GetSeriesOrder("women_age_code_notes");
                List<string> classes = GetSeriesOrder(ParameterInfo.KEY1_AGGREGATE_CLASS_NOTES);
                List<dynamic> rows = new List<dynamic>();
                dynamic result = data;
                // Null data, or a result without sect_result, leaves rows empty, so each camera
                // still gets an empty array.
                if (result != null && result.IsDefined("sect_result"))
                {
                    foreach (dynamic res in result.sect_result)
                    {
                        DateTime day = DateTime.Parse(res.aggregation_date);
                        string classCode = GetSeriesCode(kind, res, man, women, classes);
                        // A null code marks an elapsed-time row whose class_code is not among the
                        // notes; such rows, and rows dated outside the period, are dropped.
                        if (classCode != null && day >= startDate && day < endDate)
                        {
                            // The row object itself is changed, and Aggregate later parses this
                            // value as the series number.
                            res.class_code = classCode;
                            rows.Add(res);
                        }
                    }
                }

                Dictionary<string, object[]> divided = new Dictionary<string, object[]>();
                // Each camera key gets the rows whose guid matches ignoring case. Rows for guids
                // not in cameraList are left out, and a repeated camera guid just writes the same
                // array again.
                foreach (TreeInfo camera in cameraList)
                {
                    divided[camera.guid] = rows.Where(res => string.Equals((string)res.guid, camera.guid, StringComparison.OrdinalIgnoreCase)).ToArray();
                }
                return divided;
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// カメラ毎のデータを一つにまとめる(全カメラ合計のタブ用)
        /// </summary>
        public object[] ConcatDivideArray(Dictionary<string, object[]> divideData)
        {
            // The arrays are joined in the dictionary's enumeration order, and the rows are the
            // same objects, not copies.
            return divideData.Values.SelectMany(rows => rows).ToArray();
        }

        /// <summary>ymd の日の15分毎の集計データ(横軸 "HH:mm")</summary>
        public Dictionary<int, Dictionary<string, double>> Get15minData(string kind, string ymd, dynamic[] data)
        {
            return GetTimeData(kind, ymd, data, 15);
        }

        /// <summary>ymd の日の30分毎の集計データ(横軸 "HH:mm")</summary>
        public Dictionary<int, Dictionary<string, double>> Get30minData(string kind, string ymd, dynamic[] data)
        {
            return GetTimeData(kind, ymd, data, 30);
        }

        /// <summary>ymd の日の1時間毎の集計データ(横軸 "HH:mm")</summary>
        public Dictionary<int, Dictionary<string, double>> Get1hourData(string kind, string ymd, dynamic[] data)
        {
            return GetTimeData(kind, ymd, data, 60);
        }

        /// <summary>ymd の月の日毎の集計データ(横軸 "yyyy/MM/dd")</summary>
        public Dictionary<int, Dictionary<string, double>> Get1dayData(string kind, string ymd, dynamic[] data)
        {
            return GetDayData(kind, ymd, data, false);
        }

        /// <summary>ymd の月の、ymd と同じ曜日の日毎の集計データ(横軸 "yyyy/MM/dd")</summary>
        public Dictionary<int, Dictionary<string, double>> GetDayOfTheWeekData(string kind, string ymd, dynamic[] data)
        {
            return GetDayData(kind, ymd, data, true);
        }

        /// <summary>
        /// 系列の番号(class_code)の一覧
        /// </summary>
        public string[] GetClassCodeArray(string kind)
        {
            // Age/gender has one unknown series plus one series per male age note for each sex,
            // e.g. 5 male notes give 11 codes, "0" to "10". The female count is not used, which is
            // why GetSeriesCode keeps female indexes below man.Count.
            int count = kind == KIND_AGE_GENDER
                ? 1 + 2 * GetSeriesOrder("man_age_code_notes").Count
                : GetSeriesOrder(ParameterInfo.KEY1_AGGREGATE_CLASS_NOTES).Count;
            return Enumerable.Range(0, count).Select(code => code.ToString()).ToArray();
        }

        private Dictionary<int, Dictionary<string, double>> GetTimeData(string kind, string ymd, dynamic[] data, int minutes)
        {
            try
            {
                DateTime day = DateTime.Parse(ymd).Date;
                // There are 24*60/minutes labels, each "HH:mm" at the start of its slot: 96 for
                // 15, 48 for 30 and 24 for 60.
                string[] xValues = Enumerable.Range(0, 24 * 60 / minutes)
                    .Select(i => string.Format("{0:00}:{1:00}", i * minutes / 60, i * minutes % 60)).ToArray();
                // The date filter and the slot lambda run lazily inside Aggregate's loop, which is
                // still within this try, so their parse errors are wrapped too.
                return Aggregate(kind, xValues, data.Where(res => DateTime.Parse(res.aggregation_date).Date == day), res =>
                {
                    // HHMM: "0915" (or "09:15")
                    string hhmm = ((string)res.HHMM).Replace(":", "").PadLeft(4, '0');
                    // Example with minutes 15: HHMM "915" pads to "0915", giving 9*60+15 = 555
                    // minutes, slot 555/15 = 37 and label "09:15"; with minutes 30 it is slot 18,
                    // "09:00". A time of 24:00 or later indexes past xValues and throws.
                    int minute = int.Parse(hhmm.Substring(0, 2)) * 60 + int.Parse(hhmm.Substring(2, 2));
                    return xValues[minute / minutes];
                });
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        private Dictionary<int, Dictionary<string, double>> GetDayData(string kind, string ymd, dynamic[] data, bool sameDayOfWeek)
        {
            try
            {
                DateTime selectDate = DateTime.Parse(ymd);
                // Labels cover every day of ymd's month; with sameDayOfWeek only the days sharing
                // ymd's weekday remain, which is 4 or 5 labels.
                string[] xValues = Enumerable.Range(1, DateTime.DaysInMonth(selectDate.Year, selectDate.Month))
                    .Select(d => new DateTime(selectDate.Year, selectDate.Month, d))
                    .Where(d => !sameDayOfWeek || d.DayOfWeek == selectDate.DayOfWeek)
                    .Select(d => d.ToString("yyyy/MM/dd")).ToArray();
                // Rows are not filtered by month here; a row from another month gets a label that
                // is not on the axis, and Aggregate skips it.
                return Aggregate(kind, xValues, data, res => DateTime.Parse(res.aggregation_date).ToString("yyyy/MM/dd"));
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        /// <summary>
        /// 系列毎・横軸毎に headcount を合計する。データの無い所は 0。
        /// </summary>
        private Dictionary<int, Dictionary<string, double>> Aggregate(string kind, string[] xValues, IEnumerable<dynamic> data, Func<dynamic, string> xValueOf)
        {
            // Every series code and every label start at 0, so the chart gets a point even where
            // no row falls.
            SortedDictionary<int, Dictionary<string, double>> aDic = new SortedDictionary<int, Dictionary<string, double>>();
            foreach (string classCode in GetClassCodeArray(kind))
            {
                aDic.Add(int.Parse(classCode), xValues.ToDictionary(x => x, x => 0.0));
            }
            foreach (dynamic res in data)
            {
                string xValue = xValueOf(res);
                int classCode;
                // Rows are skipped silently if their class_code is not a number or not a known
                // series, or if their label is not on this axis. headcount is still parsed
                // strictly, and a non-numeric value throws.
                if (int.TryParse((string)res.class_code, out classCode) && aDic.ContainsKey(classCode) && aDic[classCode].ContainsKey(xValue))
                {
                    aDic[classCode][xValue] += int.Parse((string)res.headcount);
                }
            }
            // The result is a plain Dictionary, filled from the SortedDictionary in ascending
            // series number.
            return aDic.ToDictionary(e => e.Key, e => e.Value);
        }

        /// <summary>
        /// 行の系列の番号。年代・性別は sex_code と age_code から(性別か年代が不明なら「不明」の系列 0)、
        /// 待ち時間は class_code から(当たらなければ null)。
        /// </summary>
        private static string GetSeriesCode(string kind, dynamic res, List<string> man, List<string> women, List<string> classes)
        {
            // Any kind other than "1" is treated as elapsed time.
            if (kind != KIND_AGE_GENDER)
            {
                int order = classes.IndexOf((string)res.class_code);
                return order < 0 ? null : order.ToString();
            }
            string sex = res.sex_code;
            string age = res.age_code;
            if (sex == FaceMatchingConst.MAN && man.IndexOf(age) >= 0)
            {
                // Example with 5 male notes: a male row whose age is at index 2 in man gets 1+5+2
                // = 8, and a female row at index 2 gets 3. Unknown sex, an unlisted age or a
                // female index of 5 or more fall through to "0".
                return (1 + man.Count + man.IndexOf(age)).ToString();
            }
            if (sex == FaceMatchingConst.WOMAN && women.IndexOf(age) >= 0 && women.IndexOf(age) < man.Count)
            {
                return (1 + women.IndexOf(age)).ToString();
            }
            return "0";
        }

        /// <summary>
        /// ParameterInfo の節のキーを、ChartParts が系列を並べる順(notes の文字列の降順)に返す
        /// </summary>
        private static List<string> GetSeriesOrder(string key1)
        {
            // A missing section gives an empty order, so age/gender has no series beyond "0" and
            // elapsed time has none at all.
            Hashtable notes = ParameterInfo.GetParameterSelectKey(key1) ?? new Hashtable();
            ArrayList values = new ArrayList(notes.Values);
            // ArrayList.Sort compares the strings with the default comparer, which is
            // culture-sensitive, and Reverse then makes the order descending.
            values.Sort();
            values.Reverse();
            // Each sorted note is mapped back to the first key holding it, so if two keys share a
            // note, one key appears twice and the other never.
            return values.Cast<string>().Select(value => notes.Keys.Cast<string>().First(key => (string)notes[key] == value)).ToList();
        }
    }
}
