/*
 * Declares enums for date order, language and 12/24-hour time, a plain event delegate, and an
 * interface for setting a component's culture and date/time display.
 */
using System;

namespace Lorvolin.FaceMatching
{
    public enum DAYFORMAT
    {
        /// <summary>
        /// Values are implicit, running 0 to 4 in declared order, so DDMMYYYY is 0 and YYYYMMDD is
        /// 4.
        /// </summary>
        DDMMYYYY,
        DDMmmYYYY,
        MMDDYYYY,
        MmmDDYYYY,
        YYYYMMDD
    }

    public enum LANGUAGE
    {
        Englich,
        Chinese,
        Japanese,
        Custom
    }

    public enum TIMEFORMAT
    {
        is24H,
        is12H,
    }

    public delegate void ChangeDateTime(object sender, EventArgs e);

    public interface IDateTimeContain
    {
        int LangType
        {
            get;
            set;
        }

        void SetCulture(int langType);

        void SetDayFormat(int dayType, int timeType);
    }
}
