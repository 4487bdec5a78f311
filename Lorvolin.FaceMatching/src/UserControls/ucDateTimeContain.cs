/*
 * Base for user controls that convert between DateTime values and text with one fixed format and
 * culture. Every conversion reads m_strDayFormat, which SetDayFormat rebuilds from GetDateFormat
 * and GetTimeFormat, and takes its culture from GetCultureNameStr. Those helpers return fixed
 * values, so the format is "yyyy/MM/dd HH:mm:ss" and the culture en-US, whatever day, time or
 * language type is set. A summertime flag of 1 turns the space before the hour into a '*', which
 * then appears literally in formatted text and must appear in parsed text.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Linq;
using System.Windows.Controls;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// ucDateTimeContainが継承するクラスです。
    /// </summary>
    public class ucDateTimeContain : UserControl , IDateTimeContain
    {
        /// <summary>言語型</summary>
        protected const int LANG_TYPE = 0;
        /// <summary>日付型</summary>
        protected const int DAY_TYPE = 4;
        /// <summary>時刻型</summary>
        protected const int TIME_TYPE = 0;
        /// <summary>ユーザー用日時フォーマット</summary>
        protected string m_strDayFormat = "yyyy/MM/dd HH:mm:ss";
        /// <summary>言語型</summary>
        protected int m_intLangtype = LANG_TYPE;
        /// <summary>日付型</summary>
        protected int m_intDayType = 0;
        /// <summary>時刻型</summary>
        protected int m_intTimeType = TIME_TYPE;

        /// <summary>コンストラクター</summary>
        public ucDateTimeContain()
        {
        }

        /// <summary>言語型</summary>
        public int LangType
        {
            // The language type is stored, but GetCultureNameStr ignores it, so it changes no
            // conversion in this class.
            get { return m_intLangtype; }
            set { m_intLangtype = value; }
        }

        /// <summary>
        /// プロパティ設定
        /// </summary>
        public void SetCulture(int langType)
        {
            // Writes the same field as LangType and does nothing else.
            m_intLangtype = langType;
        }

        /// <summary>
        /// フォーマット指定処理
        /// </summary>
        public void SetDayFormat(int dayType, int timeType)
        {
            // The types are stored, but GetDateFormat and GetTimeFormat ignore them, so the
            // rebuilt format always equals "yyyy/MM/dd HH:mm:ss".
            m_intDayType = dayType;
            m_intTimeType = timeType;
            m_strDayFormat = GetDateFormat() + " " + GetTimeFormat();
        }

        /// <summary>
        /// サマータイムを考慮した日時文字列を時刻型へ変換する。
        /// </summary>
        /// <param name="dttm">日時文字列</param>
        /// <param name="summertime">サマータイム（非対応時はデフォルト）</param>
        /// <returns>時刻型</returns>
        protected DateTime GetFormatedDateString(String dttm, int summertime)
        {
            //フォーマットをもとに日時変換する
            String sformat = m_strDayFormat;
            // The format holds "yyyy" (four y), so a year is read and written as four digits.
            String sculture = null;
            DateTime dt = DateTime.Now;

            sculture = GetCultureNameStr();
            // Example: with summertime 1 the format becomes "yyyy/MM/dd*HH:mm:ss", so the input
            // needs a '*' between the date and the hour. A format ending in "tt" would mark " hh"
            // instead. Any other summertime value turns each '*' back into a space.
            if (summertime == 1)
            {
                if (!sformat.Contains("*"))
                {
                    if (sformat.EndsWith("tt"))
                    {
                        sformat = sformat.Replace(" hh", "*hh");
                    }
                    else
                    {
                        sformat = sformat.Replace(" HH", "*HH");
                    }
                }
            }
            else
            {
                if (sformat.Contains("*"))
                {
                    sformat = sformat.Replace("*", " ");
                }
            }
            // ParseExact throws FormatException when the text does not match exactly, for example
            // a space where summertime 1 expects '*'. The exception is not caught here.
            dt = DateTime.ParseExact(dttm, sformat, new System.Globalization.CultureInfo(sculture));
            return dt;

        }

        /// <summary>
        /// サマータイムを考慮した日付文字列を時刻型へ変換する。
        /// </summary>
        /// <param name="dttm">日時文字列</param>
        /// <param name="summertime">サマータイム（非対応時はデフォルト）</param>
        /// <returns>時刻型</returns>
        protected DateTime GetFormatedDayString(String dttm, int summertime)
        {
            // The date-only format has no " HH", " hh" or "tt", so the summertime branches below
            // leave it unchanged.
            String sformat = GetDateFormat();
            String sculture = null;
            DateTime dt = DateTime.Now;

            sculture = GetCultureNameStr();
            if (summertime == 1)
            {
                if (!sformat.Contains("*"))
                {
                    if (sformat.EndsWith("tt"))
                    {
                        sformat = sformat.Replace(" hh", "*hh");
                    }
                    else
                    {
                        sformat = sformat.Replace(" HH", "*HH");
                    }
                }
            }
            else
            {
                if (sformat.Contains("*"))
                {
                    sformat = sformat.Replace("*", " ");
                }
            }
            // The parsed value has midnight as its time, since the format holds no time fields.
            dt = DateTime.ParseExact(dttm, sformat, new System.Globalization.CultureInfo(sculture));
            return dt;

        }

        /// <summary>
        /// サマータイムを考慮した日時型を文字列へ変換する。
        /// </summary>
        /// <param name="dttm">時刻型</param>
        /// <param name="summertime">サマータイム（非対応時はデフォルト）</param>
        /// <returns>日時文字列</returns>
        protected string GetFormatedDate(DateTime dttm, int summertime)
        {
            //フォーマットをもとに日時変換する
            String sformat = m_strDayFormat;
            String sculture = null;
            String sDttm = string.Empty;

            // The value read above is replaced by the summertime-adjusted copy. m_strDayFormat
            // itself is not changed.
            sformat = GetFormatedDateStr(summertime);
            sculture = GetCultureNameStr();
            sDttm = dttm.ToString(sformat, new System.Globalization.CultureInfo(sculture));
            return sDttm;
        }

        /// <summary>
        /// サマータイムを考慮したフォーマット文字列を取得する。
        /// </summary>
        /// <param name="summertime">サマータイム（非対応時はデフォルト）</param>
        /// <returns>フォーマット文字列</returns>
        protected string GetFormatedDateStr(int summertime)
        {
            // The adjustment is made on a copy in sformatNow, so later calls start again from the
            // stored format for either summertime value.
            String sformat = m_strDayFormat;
            String sformatNow = sformat;

            if (summertime == 1)
            {
                if (!sformat.Contains("*"))
                {
                    if (sformat.EndsWith("tt"))
                    {
                        sformatNow = sformat.Replace(" hh", "*hh");
                    }
                    else
                    {
                        sformatNow = sformat.Replace(" HH", "*HH");
                    }
                }
            }
            else
            {
                if (sformat.Contains("*"))
                {
                    sformatNow = sformat.Replace("*", " ");
                }
            }
            return sformatNow;
        }

        protected string GetCultureNameStr()
        {
            string sculture = null;
            // The culture is fixed, and LangType does not reach it.
            sculture = "en-US";
            return sculture;
        }

        /// <summary>
        /// 日時付フォーマットを返す
        /// </summary>
        /// <returns></returns>
        protected string GetDateFormat()
        {
            string dateformat = "";

            // Fixed value. m_intDayType is not read, so SetDayFormat always gets this date part.
            dateformat = "yyyy/MM/dd";
            return dateformat;
        }

        /// <summary>
        /// 時刻付フォーマットを返す
        /// </summary>
        /// <returns></returns>
        protected string GetTimeFormat()
        {
            string timeformat = "";

            // Fixed 24-hour pattern. Because it never ends in "tt", only the " HH" summertime
            // branch applies to formats built here.
            timeformat = "HH:mm:ss";

            return timeformat;



        }
    }
}
