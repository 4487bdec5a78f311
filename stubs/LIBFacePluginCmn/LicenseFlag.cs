// Stand-in for the native licence library LIBFacePluginCmn, which cannot be had: the licence flag
// always answers unlicensed and expired. It holds no key and offers no way to pass one.
using System;

namespace LIBFacePluginCmn
{
    /// <summary>
    /// Licence flag of the face plug-in. No licence and no trial period are ever granted.
    /// </summary>
    public static class LicenseFlag
    {
        /// <summary>
        /// Gets the date the licence or trial ran out: no period was granted, so it lies in the past.
        /// </summary>
        public static DateTime ExpiredDate
        {
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Counts the elapsed seconds against the trial period.
        /// </summary>
        /// <param name="elapsedSeconds">seconds used since the last call</param>
        /// <returns>false: the trial period is over</returns>
        public static bool UpdateTrialPeriod(int elapsedSeconds)
        {
            return false;
        }
    }
}
