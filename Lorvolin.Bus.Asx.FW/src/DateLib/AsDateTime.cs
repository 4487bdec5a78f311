/*
 * Holds a moment as a UTC DateTime plus the local offset in minutes and a summer-time flag, so
 * both UTC and local clock time can be recovered. Local time is Gmt plus TimeZone minutes plus one
 * hour when Summertime is set; LocalTime, FromLocalTime and AsDateFormatter all follow that rule.
 * The constructor from a DateTime and FromNow strip the summer hour back out of the machine's
 * offset to match it. The string helpers write yyyy/MM/dd HH:mm:ss with an optional :fff, the
 * fixed layout that GetDateTimeFromString reads back.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;


namespace Lorvolin.Bus.Asx.FW.DateLib
{
  /// <summary>
  /// ロードレコーダ独自の日時クラス
  /// タイムゾーンとサマータイム情報が含まれる為、世界標準時の日時と現地の日時の双方が取得できる。
  /// </summary>
  [SerializableAttribute()]
  public sealed class AsDateTime : ISerializable
  {
    //世界標準時の日時
    private DateTime _gmt;

    //タイムゾーン
    private int _timeZone;

    //サマータイム採用の有無
    private bool _summerTime;

    /// <summary>
    /// 世界標準時、タイムゾーン、サマータイム情報を指定して初期化を行う。
    /// </summary>
    /// <param name="gmt">世界標準時</param>
    /// <param name="timeZone">タイムゾーン</param>
    /// <param name="summertime">サマータイム情報</param>
    public AsDateTime(DateTime gmt, int timeZone, bool summertime)
    {
      _gmt = gmt;
      _timeZone = timeZone;
      _summerTime = summertime;
    }

    /// <summary>
    /// ローカルの日時を指定して初期化を行う。
    /// タイムゾーンとサマータイム情報は、実行環境の設定から求める。
    /// </summary>
    /// <param name="gmt"></param>
    public AsDateTime(DateTime gmt)
    {
      // Unspecified and Local values are treated as machine-local time by IsDaylightSavingTime and
      // ToUniversalTime.
      DateTime local = gmt;
      bool st = local.IsDaylightSavingTime();
      DateTime gmtTime = local.ToUniversalTime();

      //タイムゾーンの設定
      //世界標準時からの時間差分を設定
      TimeSpan ts = local - gmtTime;
      int tz = 0;
      if (st == true)
      {
        //ｻﾏｰﾀｲﾑを採用している場合は差分が1時間多くなっているので補正する。
        tz = (int)ts.TotalMinutes - 60;
      }
      else
      {
        tz = (int)ts.TotalMinutes;
      }

      _gmt = gmtTime;
      _timeZone = tz;
      _summerTime = st;
    }

    #region ISerializable メンバ

    /// <summary>
    /// AsDateTime クラスのデータを、指定された SerializationInfo に設定します。
    /// </summary>
    /// <param name="info">値をシリアル化するために必要なデータを格納する SerializationInfo。</param>
    /// <param name="context">このシリアル化の送信先に関連する StreamingContext。</param>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      if (info == null) throw new ArgumentNullException("info");

      // These three key names must match the ones the private deserialization constructor reads.
      info.AddValue("gmt", _gmt);
      info.AddValue("timeZone", _timeZone);
      info.AddValue("summertime", _summerTime);
    }

    /// <summary>
    /// デコード用コンストラクタ
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    private AsDateTime(SerializationInfo info, StreamingContext context)
    {
      // Called during deserialization; GetValue throws if a key is missing.
      _gmt = (DateTime)info.GetValue("gmt", typeof(DateTime));
      _timeZone = (int)info.GetValue("timeZone", typeof(int));
      _summerTime = (bool)info.GetValue("summertime", typeof(bool));
    }
    #endregion

    /// <summary>
    /// 世界標準時を取得する。
    /// </summary>
    public DateTime Gmt
    {
      get { return _gmt; }
    }

    /// <summary>
    /// サマータイム情報を取得する。
    /// </summary>
    public bool Summertime
    {
      get { return _summerTime; }
    }

    /// <summary>
    /// タイムゾーンを取得する。
    /// </summary>
    public int TimeZone
    {
      get { return _timeZone; }
    }

    /// <summary>
    /// 現在地での日時を取得する。
    /// </summary>
    public DateTime LocalTime
    {
      get
      {
        // Example: Gmt 2006/01/01 00:00 with TimeZone 540 gives 09:00, or 10:00 with summer time.
        DateTime local = _gmt.AddMinutes((double)_timeZone);
        if (_summerTime == true)
        {
          //ｻﾏｰﾀｲﾑを採用しているので1時間足す。
          local = local.AddHours(1);
        }
        return local;
      }
    }

    /// <summary>
    /// 文字列から日時を取得する。
    /// </summary>
    public static DateTime GetDateTimeFromString(string time, bool ignoreMillisecond)
    {
      // Reads fixed positions, not separators: year 0-3, month 5-6, day 8-9, hour 11-12, minute
      // 14-15, second 17-18 and milliseconds 20-22. That is the layout GetGmtString writes, for
      // example 2006/01/01 09:10:20:123.
      if (!string.IsNullOrEmpty(time) && time.Length >= 19)
      {
        int year, month, day, hour, min, second;

        if (int.TryParse(time.Substring(0, 4), out year)
          && int.TryParse(time.Substring(5, 2), out month)
          && int.TryParse(time.Substring(8, 2), out day)
          && int.TryParse(time.Substring(11, 2), out hour)
          && int.TryParse(time.Substring(14, 2), out min)
          && int.TryParse(time.Substring(17, 2), out second))
        {
          // With ignoreMillisecond, anything after position 18 is ignored. Otherwise the string
          // needs at least 23 characters and numeric milliseconds.
          if (ignoreMillisecond)
          {
            // The result has Kind Unspecified. Out-of-range parts such as month 13 throw
            // ArgumentOutOfRangeException from the DateTime constructor.
            return new DateTime(year, month, day, hour, min, second);
          }
          else if (time.Length >= 23)
          {
            int millisecond;
            if (int.TryParse(time.Substring(20, 3), out millisecond))
            {
              return new DateTime(year, month, day, hour, min, second, millisecond);
            }
          }
        }
      }
      // Reached for null, short or non-numeric input, and when milliseconds are required but
      // missing.
      throw new System.ArgumentException("時刻:" + time + "が不正");
    }


    /// <summary>
    /// 現在地での日時からAsDateTimeを生成する。
    /// </summary>
    /// <param name="localTime">現在地での日時</param>
    /// <param name="timeZone">タイムゾーン</param>
    /// <param name="summertime">サマータイム情報</param>
    /// <returns></returns>
    public static AsDateTime FromLocalTime(DateTime localTime, int timeZone, bool summertime)
    {
      // Inverse of LocalTime: 10:00 local with TimeZone 540 and summer time gives 10:00 - 9 h - 1
      // h = 00:00 UTC.
      DateTime gmt = localTime.AddMinutes(0 - timeZone);
      if (summertime)
      {
        gmt = gmt.AddHours(-1);
      }
      return new AsDateTime(gmt, timeZone, summertime);
    }
    
    /// <summary>
    /// 現在日時の情報を返します。
    /// </summary>
    /// <returns></returns>
    public static AsDateTime FromNow()
    {
      DateTime local = DateTime.Now;
      bool st = local.IsDaylightSavingTime();
      DateTime gmt = local.ToUniversalTime();

      //タイムゾーンの設定
      //世界標準時からの時間差分を設定
      TimeSpan ts = local - gmt;
      // Same derivation as the DateTime constructor, applied to the current machine time.
      int tz = (int)ts.TotalMinutes;
      if (st == true)
      {
        //ｻﾏｰﾀｲﾑを採用している場合は差分が1時間多くなっているので補正する。
        tz -= 60;
      }

      return new AsDateTime(gmt, tz, st);
    }

    /// <summary>
    /// 世界標準時を文字列で取得する。
    /// </summary>
    /// <param name="ignoreMillisecond">ミリ秒を無視するか</param>
    /// <returns></returns>
    public string GetGmtString(bool ignoreMillisecond)
    {
      if (ignoreMillisecond)
      {
        return string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2}",
          _gmt.Year, _gmt.Month, _gmt.Day, _gmt.Hour, _gmt.Minute, _gmt.Second);
      }
      // Milliseconds follow a colon, not a dot, as in 2006/01/01 00:10:20:123, which is what
      // GetDateTimeFromString expects.
      return string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2}:{6:D3}",
        _gmt.Year, _gmt.Month, _gmt.Day, _gmt.Hour, _gmt.Minute, _gmt.Second, _gmt.Millisecond);
    }

    /// <summary>
    /// 現地標準時を文字列で取得する。
    /// </summary>
    /// <param name="ignoreMillisecond">ミリ秒を無視するか</param>
    /// <returns></returns>
    public string GetLocalTimeString(bool ignoreMillisecond)
    {
      DateTime local = LocalTime;
      if (ignoreMillisecond)
      {
        return string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2}",
          local.Year, local.Month, local.Day, local.Hour, local.Minute, local.Second);
      }
      return string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2}:{6:D3}",
        local.Year, local.Month, local.Day, local.Hour, local.Minute, local.Second, local.Millisecond);
    }
  }
}
