using System;
using System.Diagnostics;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// ログ出力 (CommonUtil.Log): writes one line per message to the trace listeners.
    /// </summary>
    public static class FaceMatchingLogger
    {
        /// <summary>
        /// Same order as CommonUtil.Level, which is cast to it.
        /// </summary>
        public enum LogLevel
        {
            Error,
            Warning,
            Information,
            Debug
        }

        public static void Print(string title, LogLevel level, string msg)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " [" + level + "] " + title + " " + msg);
        }
    }
}
