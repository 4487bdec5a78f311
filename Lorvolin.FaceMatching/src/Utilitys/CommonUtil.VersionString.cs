using System;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// CommonUtil: the version-string conversion that the user controls call.
    /// </summary>
    public static partial class CommonUtil
    {
        /// <summary>
        /// サーババージョン文字列("5.0.1")を数値(major*100 + minor、501ではなく500)に変換する。
        /// 空や数字で始まらない文字列は0。
        /// </summary>
        public static int _versionStringToInt(string version)
        {
            string[] parts = (version ?? string.Empty).Trim().TrimStart('V', 'v').Split('.');
            int major, minor = 0;
            if (!int.TryParse(parts[0], out major))
            {
                return 0;
            }
            if (parts.Length > 1)
            {
                int.TryParse(parts[1], out minor);
            }
            return major * 100 + minor;
        }
    }
}
