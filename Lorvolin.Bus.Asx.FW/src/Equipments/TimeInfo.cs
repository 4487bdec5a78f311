/*
 * Carries a time-zone offset together with a summer-time rule, made of a type code and arrays of
 * start and end date-times. The constructor stores every value as given, and the two Get methods
 * hand back the same array objects that were passed in.
 */
namespace Lorvolin.Bus.Asx.FW.Equipments
{
    using System;

    public class TimeInfo
    {
        private int _timeZone;
        private byte _summertimeType;
        private DateTime?[] _summertimeOnDateTimes;
        private DateTime?[] _summertimeOffDateTimes;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="timeZone">0分起算の時差</param>
        /// <param name="summertimeType">0：サマータイムを適用しない
        /// 1：一定間隔、2：第X週、3：特殊形式</param>
        /// <param name="summertimeOnDateTimes">例：1/1</param>
        /// <param name="summertimeOffDateTimes">例：12/31</param>
        public TimeInfo(int timeZone, byte summertimeType,
            DateTime?[] summertimeOnDateTimes, DateTime?[] summertimeOffDateTimes)
        {
            _timeZone = timeZone;
            // The type code is not range-checked here; the documented codes run from 0 to 3, but
            // any byte is stored.
            _summertimeType = summertimeType;
            // The arrays are kept by reference without copying, so any caller that changes them,
            // directly or through the getters, changes them for every holder. Either array may be
            // null, and any element may be null.
            _summertimeOnDateTimes = summertimeOnDateTimes;
            _summertimeOffDateTimes = summertimeOffDateTimes;
        }

        /// <summary>
        /// 0分起算の時差
        /// </summary>
        public int TimeZone
        {
            get { return _timeZone; }
        }

        /// <summary>
        /// 0：サマータイムを適用しない
        /// 1：一定間隔、2：第X週、3：特殊形式
        /// </summary>
        public byte SummertimeType
        {
            get { return _summertimeType; }
        }

        /// <summary>
        /// 例：1/1
        /// </summary>
        public DateTime?[] GetSummertimeOnDateTimes()
        {
            return _summertimeOnDateTimes;
        }

        /// <summary>
        /// 例：12/31
        /// </summary>
        public DateTime?[] GetSummertimeOffDateTimes()
        {
            return _summertimeOffDateTimes;
        }
    }
}
