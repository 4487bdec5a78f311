/*
 * Window base that converts between DateTime values and text using a selectable format and
 * culture. SetDayFormat combines a date pattern chosen by day type 0–4 and a time pattern chosen
 * by time type 0–1 into m_strDayFormat. Until it is called, the format is "dd/MMM/yyyy HH:mm:ss".
 * The parse and format methods map LangType 0–7 to a culture name and apply the same summertime
 * rule: a flag of 1 puts a '*' in place of the space before the hour, and other values turn '*'
 * back into a space. The culture also decides the month names for MMM and the AM/PM designator for
 * tt.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Windows;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// ucDateTimeContainWindowが継承するクラスです。
    /// </summary>
    public class ucDateTimeContainWindow : Window , IDateTimeContain
    {
        #region C#->COM時言語コード取得

        /// <summary>
        /// 言語コード取得プロパティ
        /// </summary>
        public int LangType
        {
            get
            {
                return m_intLangtype;
            }
            set
            {
                m_intLangtype = value;
            }
        }

        /// <summary>ユーザー用日時フォーマット</summary>
        private string m_strDayFormat = "dd/MMM/yyyy HH:mm:ss";
        /// <summary>言語型</summary>
        protected int m_intLangtype = 0;
        /// <summary>日付型</summary>
        protected int m_intDayType = 0;
        /// <summary>時刻型</summary>
        protected int m_intTimeType = 0;

        #endregion

        /// <summary>
        /// コンストラクター
        /// </summary>
        public ucDateTimeContainWindow()
        {
        }

        /// <summary>
        /// プロパティ設定
        /// </summary>
        /// <param name="langType"></param>
        public void SetCulture(int langType)
        {
            // Writes the same field as LangType. Conversions read it on every call, so a change
            // applies from the next call.
            m_intLangtype = langType;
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
            String sculture = null;
            DateTime dt = DateTime.Now;
            // An unlisted LangType leaves sculture null, and creating a CultureInfo from null
            // throws ArgumentNullException. GetFormatedDate returns an empty string in the same
            // case.
            switch (LangType)
            {
                case 0:
                    sculture = "en-US";
                    break;
                case 1:
                    sculture = "zh-cn";
                    break;
                case 2:
                    sculture = "ja-JP";
                    break;
                case 3:
                    sculture = "de";
                    break;
                case 4:
                    sculture = "es";
                    break;
                case 5:
                    sculture = "fr";
                    break;
                case 6:
                    sculture = "it";
                    break;
                case 7:
                    sculture = "ru";
                    break;
            }
            // Example: after SetDayFormat(0, 1) the format is "dd/MM/yyyy hh:mm:ss tt". It ends in
            // "tt", so summertime 1 gives "dd/MM/yyyy*hh:mm:ss tt". With time type 0, " HH" is
            // replaced instead.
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
            // The text must match the adjusted format and the culture's month names and AM/PM
            // designators, or ParseExact throws FormatException. That exception is not caught
            // here.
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
            // sformatNow receives the adjusted copy, leaving m_strDayFormat untouched for later
            // calls.
            String sformatNow = sformat;
            
            String sculture = null;
            String sDttm = "";
            switch (LangType)
            {
                case 0:
                    sculture = "en-US";
                    break;
                case 1:
                    sculture = "zh-cn";
                    break;
                case 2:
                    sculture = "ja-JP";
                    break;
                case 3:
                    sculture = "de";
                    break;
                case 4:
                    sculture = "es";
                    break;
                case 5:
                    sculture = "fr";
                    break;
                case 6:
                    sculture = "it";
                    break;
                case 7:
                    sculture = "ru";
                    break;
                // Unlike GetFormatedDateString, an unlisted LangType yields an empty string here
                // instead of an exception.
                default:
                    return sDttm;
            }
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
            // Example: with format "dd/MMM/yyyy HH:mm:ss", LangType 0 writes the month as its
            // en-US abbreviation and LangType 3 writes the German one.
            sDttm = dttm.ToString(sformatNow, new System.Globalization.CultureInfo(sculture));
            return sDttm;
        }

        /// <summary>
        /// フォーマット指定処理
        /// </summary>
        /// <param name="dayType">日形式</param>
        /// <param name="timeType">時刻形式</param>
        public void SetDayFormat(int dayType, int timeType)
        {
            // The types are stored before the format is rebuilt, because GetDateFormat and
            // GetTimeFormat read these fields.
            m_intDayType = dayType;
            m_intTimeType = timeType;
            String dateFormat = GetDateFormat();
            String timeFormat = GetTimeFormat();
            //日付＋時刻でフォーマットする。
            m_strDayFormat = dateFormat + " " + timeFormat;
        }

        /// <summary>
        /// 日時付フォーマットを返す
        /// </summary>
        /// <returns></returns>
        protected string GetDateFormat()
        {
            string dateformat = "";

            // A day type outside 0–4 gives an empty date part, so the combined format starts with
            // a space. For example, dayType 9 with timeType 0 gives " HH:mm:ss".
            switch (m_intDayType)
            {
                case 0:
                    dateformat = "dd/MM/yyyy";                                            
                    break;
                case 1:
                    dateformat = "dd/MMM/yyyy";
                    break;
                case 2:
                    dateformat = "MM/dd/yyyy";
                    break;
                case 3:
                    dateformat = "MMM/dd/yyyy";
                    break;
                case 4:
                    dateformat = "yyyy/MM/dd";
                    break;
            }

            return dateformat;
        }

        /// <summary>
        /// 時刻付フォーマットを返す
        /// </summary>
        /// <returns></returns>
        protected string GetTimeFormat()
        {
            string timeformat = "";

            // Time type 1 gives a 12-hour clock with AM/PM, which switches the summertime rule to
            // the " hh" form. Any value other than 0 or 1 gives an empty time part, leaving the
            // format ending in a space.
            switch (m_intTimeType)
            {
                case 0:
                    timeformat = "HH:mm:ss";                                            
                    break;
                case 1:
                    timeformat = "hh:mm:ss tt";
                    break;
            }

            return timeformat;

        }

    }
}
