/*
 * Turns an AsDateTime into display text: a date part whose field order comes from the AsDateFormat
 * given at construction, a space, and a time part in 12- or 24-hour form. Both parts compute local
 * time the same way, Gmt plus TimeZone minutes plus one hour when Summertime is set. The date
 * therefore follows the shifted clock across midnight. A summer-time value gets a leading * on its
 * time part, as in 2006/01/01 *10:10:20.
 */
using System;

namespace Lorvolin.Bus.Asx.FW.DateLib
{
  /// <summary>
  /// ASX用の日付フォーマッターのクラスです。
  /// </summary>
  public class AsDateFormatter
  {
    private AsDateFormat _format;
    private bool _hour12Mode;

    /// <summary>
    /// 初期化を行います。
    /// </summary>
    /// <param name="format">フォーマット</param>
    /// <param name="hour12Mode">12時間表示モードならtrue 24時間表示モードならfalse</param>
    public AsDateFormatter(AsDateFormat format, bool hour12Mode)
    {
      _format = format;
      _hour12Mode = hour12Mode;
    }

    /// <summary>
    /// 日付をステータスバー等で使用する表記に変換します。
    /// ex)2006/01/01 09:10:20
    /// </summary>
    /// <param name="date">日付</param>
    /// <param name="dateSeparator">日付の区切り</param>
    /// <param name="timeSeparator">時間の区切り</param>
    /// <returns>変換後文字列</returns>
    public string FormatDateTime(AsDateTime date, string dateSeparator, string timeSeparator)
    {
      if (date == null)
      {
        throw new ArgumentNullException("date");
      }
      if (dateSeparator == null)
      {
        throw new ArgumentNullException("dateSeparator");
      }
      if (timeSeparator == null)
      {
        throw new ArgumentNullException("timeSeparator");
      }
      // Example with Yyyymmdd in 24-hour mode: Gmt 2006/01/01 00:10:20, TimeZone 540 and no summer
      // time give 2006/01/01 09:10:20.
      return this.MakeDateSeparator(date, dateSeparator) + " " + this.MakeTimeSeparator(date, timeSeparator, true);
    }

    /// <summary>
    /// 日付をステータスバー等で使用する表記に変換します。
    /// ex)2006/01/01 09:10:20
    /// </summary>
    /// <param name="date">日付</param>
    /// <returns>変換後文字列</returns>
    public string FormatDateTime(AsDateTime date)
    {
      if (date == null)
      {
        throw new ArgumentNullException("date");
      }
      return FormatDateTime(date, "/", ":");
    }

    /// <summary>
    /// 日付をバックアップ一覧等で使用する表記に変換します。（秒省略）
    /// ex)2006/01/01 09:10
    /// </summary>
    /// <param name="date">日付</param>
    /// <returns>変換後文字列</returns>
    public string FormatTimeWithoutSecond(AsDateTime date)
    {
      if (date == null)
      {
        throw new ArgumentNullException("date");
      }
      // Uses the same separators as the one-argument FormatDateTime but passes false, which drops
      // the seconds: 2006/01/01 09:10.
      return this.MakeDateSeparator(date, "/") + " " + this.MakeTimeSeparator(date, ":", false);
    }

    private string MakeTimeSeparator(AsDateTime date, string timeSeparator, bool withoutSecond)
    {
      // サマータイムなら、1時間の補正を行う
      TimeSpan timeZone;
      if (date.Summertime)
      {
        // TimeSpan normalizes the minute argument. TimeZone 540 gives 9 hours, and with summer
        // time TimeZone -300 gives (1, -300, 0), which is -4 hours.
        timeZone = new TimeSpan(1, date.TimeZone, 0);
      }
      else
      {
        timeZone = new TimeSpan(0, date.TimeZone, 0);
      }
      DateTime localTime = date.Gmt.Add(timeZone);
      timeZone = TimeSpan.Zero;

      int hour = localTime.Hour;
      string am_pm = "";
      // In 12-hour mode, hour 0 becomes 12 AM, 12 stays 12 PM and 13 becomes 1 PM; the suffix is
      // appended after a space.
      if (_hour12Mode)
      {
        if ((0 <= hour && hour < 12) || hour == 24)
        {
          am_pm = " AM";
        }
        else
        {
          am_pm = " PM";
        }

        // 12時間表示
        if (12 < hour && hour < 24)
        {
          hour -= 12;
        }
        else if (hour == 24 || hour == 0)
        {
          hour = 12;
        }
      }
      string strHour = hour.ToString();
      // Single-digit fields get a leading zero, so 9 becomes 09.
      if (strHour.Length == 1)
      {
        strHour = "0" + hour.ToString();
      }
      string strMinute = localTime.Minute.ToString();
      if (strMinute.Length == 1)
      {
        strMinute = "0" + strMinute;
      }
      string strSecond = localTime.Second.ToString();
      if (strSecond.Length == 1)
      {
        strSecond = "0" + strSecond;
      }
      // A true flag keeps the seconds, as FormatDateTime requests; false, passed by
      // FormatTimeWithoutSecond, returns hours and minutes only.
      if (withoutSecond)
      {
        if (date.Summertime)
        {
          return "*" + strHour + timeSeparator + strMinute + timeSeparator + strSecond + am_pm;
        }
        else
        {
          return strHour + timeSeparator + strMinute + timeSeparator + strSecond + am_pm;
        }
      }
      if (date.Summertime)
      {
        return "*" + strHour + timeSeparator + strMinute + am_pm;
      }
      return strHour + timeSeparator + strMinute + am_pm;
    }

    private string MakeDateSeparator(AsDateTime date, string dateSeparator)
    {
      string[] monthArray = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

      // サマータイムなら、1時間の補正を行う
      TimeSpan timeZone;
      if (date.Summertime)
      {
        timeZone = new TimeSpan(1, date.TimeZone, 0);
      }
      else
      {
        timeZone = new TimeSpan(0, date.TimeZone, 0);
      }
      DateTime localTime = date.Gmt.Add(timeZone);
      timeZone = TimeSpan.Zero;

      string strYear = localTime.Year.ToString();
      string strMonth = localTime.Month.ToString();
      if (strMonth.Length == 1)
      {
        strMonth = "0" + strMonth;
      }
      string strDay = localTime.Day.ToString();
      if (strDay.Length == 1)
      {
        strDay = "0" + strDay;
      }
      string result = "";
      // An AsDateFormat value with no case here yields an empty date part.
      switch (_format)
      {
        case AsDateFormat.Yyyymmdd:
          result = strYear + dateSeparator + strMonth + dateSeparator + strDay;
          break;
        case AsDateFormat.Mmddyyyy:
          result = strMonth + dateSeparator + strDay + dateSeparator + strYear;
          break;
        case AsDateFormat.Ddmmyyyy:
          result = strDay + dateSeparator + strMonth + dateSeparator + strYear;
          break;
        case AsDateFormat.Mmmddyyyy:
          // Month 1 maps to monthArray[0], so for 5 January 2006 with separator /, Mmmddyyyy gives
          // Jan/05/2006.
          result = monthArray[int.Parse(strMonth) - 1] + dateSeparator + strDay + dateSeparator + strYear;
          break;
        case AsDateFormat.Ddmmmyyyy:
          result = strDay + dateSeparator + monthArray[int.Parse(strMonth) - 1] + dateSeparator + strYear;
          break;
      }
      return result;
    }
  }

}
