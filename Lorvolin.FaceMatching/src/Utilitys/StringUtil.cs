/*
 * Keeps only the ASCII digits 0–9 of a string, so "a1-2" becomes "12"; null gives an empty string.
 */
using System.Linq;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// 文字列の補助
    /// </summary>
    public class StringUtil
    {
        /// <summary>
        /// 入力から数字以外の文字を取り除く
        /// </summary>
        public static string CleanNumericInput(string input)
        {
            return new string((input ?? "").Where(c => c >= '0' && c <= '9').ToArray());
        }
    }
}
