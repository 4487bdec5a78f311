/*
 * Static helpers that parse date-time strings, convert them between UTC and the machine's local
 * time zone, and build or apply display patterns selected by numeric codes. The conversion methods
 * read a fixed "yyyy-MM-ddTHH:mm:ss.fff" invariant-culture pattern, get the zone from
 * TimeZoneInfo.Local, and wrap any failure in FaceMatchingException. The formatting and parsing
 * methods take a pattern from GetDateFormat and GetTimeFormat, or from the caller. Then a
 * summertime flag swaps the space before the hour specifier with "*" or back, and the pattern is
 * applied with a named culture. The class keeps no state, and the methods depend on each other
 * only through direct calls.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// date time utility
    /// </summary>
    public class DateTimeUtil
    {
        /// <summary>
        /// UTCDateTime
        /// </summary>
        /// <param name="s_shot_date"></param>
        /// <returns></returns>
        public static DateTime UTCDateTime(string s_shot_date)
        {
            DateTime retDate;
            try
            {
                // The default DateTime (ticks 0, Kind Unspecified) is the result for null or empty
                // input, so these cases return a value instead of throwing.
                retDate = new DateTime();
                if (!string.IsNullOrEmpty(s_shot_date))
                {
                    // ParseExact needs exactly this shape, with a literal "T" and three
                    // millisecond digits. The parsed value has Kind Unspecified.
                    // NoCurrentDateDefault has no effect here because the pattern always contains
                    // a date.
                    retDate = DateTime.ParseExact(s_shot_date, "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture.DateTimeFormat,
                        DateTimeStyles.NoCurrentDateDefault);

                }
            }
            catch (Exception exp)
            {
                // A FormatException from a malformed string reaches callers as
                // FaceMatchingException.
                throw new FaceMatchingException(exp);
            }
            return retDate;
        }

        /// <summary>
        /// 指定されたタイムゾーンに変換
        /// </summary>
        /// <param name="s_shot_date"></param>
        /// <returns></returns>
        public static DateTime LocalDateTime(string s_shot_date)
        {
            DateTime retDate;
            try
            {
                retDate = new DateTime();
                if (!string.IsNullOrEmpty(s_shot_date))
                {
                    //既定の（「ローカル」）タイム ゾーンを取得
                    TimeZoneInfo tst = TimeZoneInfo.Local;

                    // ConvertTimeFromUtc treats the Unspecified value from UTCDateTime as UTC. For
                    // example, with a local zone of UTC+9, "…T00:00:00.000" becomes 09:00 local. A
                    // FaceMatchingException thrown inside UTCDateTime is caught below and wrapped
                    // again.
                    retDate = TimeZoneInfo.ConvertTimeFromUtc(UTCDateTime(s_shot_date), tst);
                }
            }
            catch (Exception exp)
            {
                throw new FaceMatchingException(exp);
            }
            return retDate;
        }

        /// <summary>
        /// ローカル時刻をUTCに変換
        /// </summary>
        /// <param name="s_shot_date"></param>
        /// <returns></returns>
        public static DateTime LocalToUTCDateTime(string s_shot_date)
        {
            DateTime retDate;
            try
            {
                // ConvertTimeToUtc treats the Unspecified parsed value as local wall-clock time. A
                // local time that does not exist in the zone, such as one inside a daylight-saving
                // gap, makes it throw ArgumentException, which is then wrapped.
                DateTime localDate = new DateTime();
                retDate = new DateTime();
                if (!string.IsNullOrEmpty(s_shot_date))
                {
                    //指定した書式と文化固有の書式情報を使用して、日付と時刻の文字列に等価な DateTime に変換する
                    localDate = DateTime.ParseExact(s_shot_date, "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture.DateTimeFormat,
                        DateTimeStyles.NoCurrentDateDefault);
                    //TimeZoneInfo.Local	        既定の（「ローカル」）タイム ゾーンを表す TimeZoneInfo オブジェクトを取得します。
                    TimeZoneInfo tst = TimeZoneInfo.Local;
                    //指定したタイム ゾーンの時刻を世界協定時刻 (UTC) に変換します。
                    retDate = TimeZoneInfo.ConvertTimeToUtc(localDate, tst);

                }
            }
            catch (Exception exp)
            {
                throw new FaceMatchingException(exp);
            }
            return retDate;
        }

        /// <summary>
        /// カメラ端末送信用時刻に変換(ローカル時刻 → UTC)
        /// </summary>
        /// <param name="s_shot_date"></param>
        /// <returns></returns>
        public static DateTime ConvLocalToUTCDateTime(string s_shot_date)
        {
            DateTime retDate;
            try
            {
                DateTime localDate = new DateTime();
                retDate = new DateTime();
                if (!string.IsNullOrEmpty(s_shot_date))
                {
                    //指定した書式と文化固有の書式情報を使用して、日付と時刻の文字列に等価な DateTime に変換する
                    s_shot_date = DateTime.Parse(s_shot_date).ToString("yyyy-MM-ddTHH:mm:ss.fff");
                    // The line above lets DateTime.Parse accept any current-culture form and
                    // rewrites it into the fixed pattern that ParseExact needs. Precision below
                    // one millisecond is dropped. A string carrying "Z" or an offset is first
                    // shifted to local time by Parse, so the final result is that same instant in
                    // UTC.
                    localDate = DateTime.ParseExact(s_shot_date, "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture.DateTimeFormat,
                        DateTimeStyles.NoCurrentDateDefault);
                    //TimeZoneInfo.Local	        既定の（「ローカル」）タイム ゾーンを表す TimeZoneInfo オブジェクトを取得します。
                    TimeZoneInfo tst = TimeZoneInfo.Local;
                    //指定したタイム ゾーンの時刻を世界協定時刻 (UTC) に変換します。
                    retDate = TimeZoneInfo.ConvertTimeToUtc(localDate, tst);

                }
            }
            catch (Exception exp)
            {
                throw new FaceMatchingException(exp);
            }
            return retDate;
        }

        /// <summary>
        /// カメラ端末からのUTC時刻送信文字列を日時(ローカル時刻)に変換
        /// </summary>
        /// <param name="s_shot_date"></param>
        /// <returns></returns>
        public static DateTime ConvUTCToLocalDateTime(string s_shot_date)
        {
            DateTime retDate;
            try
            {
                retDate = new DateTime();
                // AssumeUniversal reads a string without an offset as UTC, and AdjustToUniversal
                // converts one with an offset to UTC. The result is reformatted into the fixed
                // pattern that UTCDateTime expects. Parse runs before the empty check, so null or
                // empty input throws here and is wrapped, unlike in the other converters.
                s_shot_date = DateTime.Parse(s_shot_date, CultureInfo.CurrentCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal).ToString("yyyy-MM-ddTHH:mm:ss.fff");

                if (!string.IsNullOrEmpty(s_shot_date))
                {
                    //既定の（「ローカル」）タイム ゾーンを取得
                    TimeZoneInfo tst = TimeZoneInfo.Local;
                    retDate = TimeZoneInfo.ConvertTimeFromUtc(UTCDateTime(s_shot_date), tst);
                }

            }
            catch (Exception exp)
            {
                throw new FaceMatchingException(exp);
            }
            return retDate;
        }


        /// <summary>
        /// GetCultureNameStr
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        public static string GetCultureNameStr(int lang)
        {
            string cltStr = null;
            // The returned "en-US" culture gives English abbreviated month names for "MMM",
            // "AM"/"PM" for "tt", and "/" and ":" as separators.
            cltStr = "en-US";

            return cltStr;
        }


        /// <summary>
        /// 与えられた年月日時分秒文字列をフォーマット文字列をもとに、
        /// サマータイムフラグと言語に沿って日時に変換して返す。
        /// </summary>
        /// <param name="dttm">年月日時分秒文字列</param>
        /// <param name="summertime"></param>
        /// <param name="format"></param>
        /// <param name="clt"></param>
        /// <returns></returns>
        public static DateTime GetFormatedDateString(string dttm, int summertime, string format, string clt)
        {
            string tmpfmt = format;
            string cltStr = clt;
            DateTime tmpDateTime = DateTime.Now;
            // With flag 1, a pattern ending in "tt" (12-hour) has " hh" changed to "*hh", and any
            // other pattern has " HH" changed to "*HH". For example, "dd/MM/yyyy HH:mm:ss" becomes
            // "dd/MM/yyyy*HH:mm:ss", so the input must have a literal "*" between date and time.
            // Any other flag value turns each "*" back into a space.
            if (summertime == 1)
            {
                if (!tmpfmt.Contains("*"))
                {
                    if (tmpfmt.EndsWith("tt"))
                        tmpfmt = tmpfmt.Replace(" hh", "*hh");
                    else
                        tmpfmt = tmpfmt.Replace(" HH", "*HH");
                }
            }
            else
            {
                if (tmpfmt.Contains("*"))
                {
                    tmpfmt = tmpfmt.Replace("*", " ");
                }
            }
            // An unknown or null clt makes the CultureInfo constructor throw, and a mismatched
            // dttm makes ParseExact throw FormatException. Neither is wrapped here.
            tmpDateTime = DateTime.ParseExact(dttm, tmpfmt, new CultureInfo(cltStr));
            return tmpDateTime;
        }

        /// <summary>
        /// GetFormatedDayString
        /// </summary>
        /// <param name="dttm"></param>
        /// <param name="summertime"></param>
        /// <param name="day"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
        public static DateTime GetFormatedDayString(string dttm, int summertime, int day, int lang)
        {
            // Only a date pattern is used, so dttm must hold no time part. An unknown day code
            // yields "", and ParseExact then throws FormatException.
            string format = GetDateFormat(day);
            string cltStr = null;
            DateTime tmpDateTime = DateTime.Now;
            cltStr = GetCultureNameStr(lang);
            if (summertime == 1)
            {
                if (!format.Contains("*"))
                {
                    if (format.EndsWith("tt"))
                        format = format.Replace(" hh", "*hh");
                    else
                        format = format.Replace(" HH", "*HH");
                }
            }
            else
            {
                if (format.Contains("*"))
                {
                    format = format.Replace("*", " ");
                }
            }
            tmpDateTime = DateTime.ParseExact(dttm, format, new CultureInfo(cltStr));
            return tmpDateTime;
        }

        /// <summary>
        /// 引数で与えられたサマータイムフラグに沿ってフォーマット文字列を変換する。
        /// </summary>
        /// <param name="summertime"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string GetFormatedDateStr(int summertime, string format)
        {
            string tmpfmt = format;
            // Starting from the input means a pattern that no branch changes is returned as it is.
            string retString = tmpfmt;

            /////サマータイムを考慮する
            if (summertime == 1)  //サマータイム
            {
                if (!tmpfmt.Contains("*"))
                {
                    if (tmpfmt.EndsWith("tt"))
                        retString = tmpfmt.Replace(" hh", "*hh");
                    else
                        retString = tmpfmt.Replace(" HH", "*HH");
                }
            }
            else
            {
                if (tmpfmt.Contains("*"))
                {
                    retString = tmpfmt.Replace("*", " ");
                }
            }
            /////
            return retString;
        }


        /// <summary>
        /// 引数で与えられたサマータイムフラグと年月日時分秒を文字列化する。
        /// </summary>
        /// <param name="dttm"></param>
        /// <param name="summertime"></param>
        /// <param name="day"></param>
        /// <param name="time"></param>
        /// <param name="clt"></param>
        /// <returns></returns>
        public static string GetFormatedDate(DateTime dttm, int summertime, int day, int time, string clt)
        {

            // The joining space is the one the summertime step replaces. For example, day 2 and
            // time 1 give "MM/dd/yyyy hh:mm:ss tt", which ends in "tt", so flag 1 formats with
            // "MM/dd/yyyy*hh:mm:ss tt". Unknown codes contribute "": day 9 with time 0 gives "
            // HH:mm:ss".
            string format = GetDateFormat(day) + " " + GetTimeFormat(time);

            // Passing a string pattern selects the four-argument overload below.
            string retDate = GetFormatedDate(dttm, summertime, format, clt);

            return retDate;
        }

        /// <summary>
        /// 引数で与えられたサマータイムフラグと年月日時分秒をフォーマット文字列をもとに
        /// 文字列化する。
        /// </summary>
        /// <param name="dttm">年月日時分秒</param>
        /// <param name="summertime"></param>
        /// <param name="format">フォーマット文字列</param>
        /// <param name="clt"></param>
        /// <returns></returns>
        public static string GetFormatedDate(DateTime dttm, int summertime, string format, string clt)
        {
            // The "*" that the summertime step puts in the pattern is not a format specifier, so
            // ToString writes it literally. An empty pattern makes ToString use the culture's
            // general "G" format.
            string tmpfmt = format;
            string cltStr = clt;
            string retDate = "";

            /////サマータイムを考慮する
            if (summertime == 1)  //サマータイム
            {
                if (!tmpfmt.Contains("*"))
                {
                    if (tmpfmt.EndsWith("tt"))
                        tmpfmt = tmpfmt.Replace(" hh", "*hh");
                    else
                        tmpfmt = tmpfmt.Replace(" HH", "*HH");
                }
            }
            else
            {
                if (tmpfmt.Contains("*"))
                {
                    tmpfmt = tmpfmt.Replace("*", " ");
                }
            }
            /////
            retDate = dttm.ToString(tmpfmt, new CultureInfo(cltStr));
            return retDate;
        }

        /// <summary>
        /// 引数で与えられたサマータイムフラグと年月日時分秒をもとに文字列化する。
        /// </summary>
        /// <param name="dttm"></param>
        /// <param name="summertime"></param>
        /// <param name="day"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
        public static string GetFormatedDay(DateTime dttm, int summertime, int day, int lang)
        {
            // Date patterns contain neither " HH" nor " hh", and they contain no "*", so the
            // summertime flag leaves them unchanged. An unknown day code gives "" and therefore
            // "G" output in en-US.
            string format = GetDateFormat(day);
            string cltStr = GetCultureNameStr(lang);

            string retDate = GetFormatedDate(dttm, summertime, format, cltStr);


            return retDate;
        }

        /// <summary>
        /// GetDateFormat
        /// </summary>
        /// <param name="day"></param>
        /// <returns></returns>
        public static string GetDateFormat(int day)
        {
            string retFormat = "";

            // Codes 0 to 4 select day-first, day-first with an abbreviated month name,
            // month-first, month-first abbreviated, and year-first order. Any other value returns
            // "". In a custom pattern "/" is the culture's date separator, not a literal; for
            // example, de-DE prints "." instead.
            switch (day)
            {
                case 0:
                    retFormat = "dd/MM/yyyy";
                    break;
                case 1:
                    retFormat = "dd/MMM/yyyy";
                    break;
                case 2:
                    retFormat = "MM/dd/yyyy";
                    break;
                case 3:
                    retFormat = "MMM/dd/yyyy";
                    break;
                case 4:
                    retFormat = "yyyy/MM/dd";
                    break;
            }
            return retFormat;
        }

        /// <summary>
        /// GetTimeFormat
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetTimeFormat(int time)
        {
            string retFormat = "";

            // Code 0 is 24-hour and code 1 is 12-hour with an AM/PM designator. Any other value
            // returns "". The trailing "tt" is what the summertime step checks to choose " hh"
            // over " HH", and ":" is the culture's time separator.
            switch (time)
            {
                case 0:
                    retFormat = "HH:mm:ss";
                    break;
                case 1:
                    retFormat = "hh:mm:ss tt";
                    break;
            }
            return retFormat;
        }

    }
}
