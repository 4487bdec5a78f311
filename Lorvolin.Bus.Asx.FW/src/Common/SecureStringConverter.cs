/*
 * Moves a password between a plain string and a SecureString in both directions, turning any
 * failure into an empty result instead of an exception.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// passwordをセキュアストリングにエンコード、デコードするユーティリティ
    /// </summary>
    public sealed class SecureStringConverter
    {
        /// <summary>
        /// インスタンス化防止
        /// </summary>
        private SecureStringConverter() { }

        /// <summary>
        /// passwordをセキュアストリングにエンコードする
        /// </summary>
        /// <param name="plainText">password</param>
        /// <returns>セキュアストリングにエンコードされたpassword</returns>
        public static SecureString Encode(string plainText)
        {
            SecureString result = new SecureString();

            try
            {
                // A null plainText makes the foreach throw, which the catch turns into an empty
                // SecureString.
                foreach (char c in plainText)
                {
                    result.AppendChar(c);
                }
                return result;
            }
            catch
            {
                return new SecureString();
            }
        }

        /// <summary>
        /// セキュアストリングにエンコードされたpasswordをデコードする
        /// </summary>
        /// <param name="encryptedText">セキュアストリングにエンコードされたpassword</param>
        /// <returns>password</returns>
        public static string Decode(SecureString encryptedText)
        {
            IntPtr headerPointer = IntPtr.Zero;

            try
            {
                // Length counts UTF-16 characters, matching the Unicode copy below, so the array
                // holds exactly the secret with no terminator.
                char[] chars = new char[encryptedText.Length];

                //var返りのポインタを生成
                headerPointer = Marshal.SecureStringToCoTaskMemUnicode(encryptedText);

                //unmanage領域を管理状態にコピー
                Marshal.Copy(headerPointer, chars, 0, chars.Length);
                // The returned value is an ordinary managed string; only the unmanaged buffer is
                // wiped.
                return new string(chars);
            }
            catch
            {
                return String.Empty;
            }
            finally
            {
                //ポインタがあれば、メモリを解放
                if (headerPointer != IntPtr.Zero)
                {
                    // Zeroes the unmanaged buffer before freeing it; this runs on both the success
                    // path and the failure path.
                    Marshal.ZeroFreeCoTaskMemUnicode(headerPointer);
                }
            }
        }
    }
}
