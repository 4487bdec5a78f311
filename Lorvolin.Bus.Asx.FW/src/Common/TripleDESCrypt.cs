/*
 * Encrypts a string with Triple DES under a key that is rehashed from a fixed text plus the
 * current year and month, and decrypts cipher bytes back to text. Encode takes UTF-8 text and
 * returns the cipher bytes URL-encoded, while Decode takes raw cipher bytes. The two hex helpers
 * convert between bytes and lowercase hex text.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Web;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// passwordを暗号/復号化するためのputility
    /// </summary>
    public sealed class TripleDESCrypt
    {
        /// <summary>
        /// インスタンス化防止
        /// </summary>
        private TripleDESCrypt() { }

        /// <summary>
        /// 暗号化KEY
        /// </summary>
        /// <remarks>
        /// 文字列をSHA。暗号化KEYのサイズに訂正した値を返す。
        /// どこからでも参照できるように定数では実装不可。
        /// 日毎にKEYを訂正する場合はDateTime.Now.ToString("MM")の部分を修正する
        /// </remarks>
        public static byte[] ENCRYPT_KEY
        {
            get
            {
                // The key is recomputed from the local clock on every get. It therefore changes
                // with the month, and a Decode in a later month derives a different key from the
                // one Encode used.
                byte[] byteEncKey = Encoding.ASCII.GetBytes("ENCRYPT_KEY_PLACEHOLDER" + DateTime.Now.ToString( "yyyyMM" ) );
                byte[] byteNewKey = new byte[24]; // 暗号化KEYのサイズに訂正
                SHA256 sha = new SHA256Managed();
                byte[] hash = sha.ComputeHash(byteEncKey);
                // SHA-256 yields 32 bytes, and the first 24 of them form the 192-bit Triple DES
                // key.
                for (int i= 0; i<24; i++ )
                {
                    byteNewKey[i] = hash[i];
                }
                return byteNewKey;
            }
        }

        /// <summary>
        /// 暗号ベクトル
        /// </summary>
        public static byte[] ENCRYPT_IV
        {
            // Eight bytes, which is one 64-bit Triple DES block, the size CBC needs for its IV.
            get { return Encoding.ASCII.GetBytes("12345678"); }
        }

        /// <summary>
        /// passwordを暗号化する
        /// </summary>
        /// <param name="plaintext">暗号化済み文字列</param>
        /// <returns>暗号化したpassword（byte配列）</returns>
        public static string Encode(string plaintext)
        {
            // Null and empty text both give an empty string without touching the cipher.
            if (String.IsNullOrEmpty(plaintext))
                return "";

            byte[] byteplaintext = Encoding.UTF8.GetBytes(plaintext);

            TripleDESCryptoServiceProvider cyptServ = new TripleDESCryptoServiceProvider();
            cyptServ.BlockSize = 64;
            cyptServ.KeySize = 192;
            cyptServ.Mode = CipherMode.CBC;
            cyptServ.Padding = PaddingMode.PKCS7;

            MemoryStream ms = new MemoryStream();
            // ENCRYPT_KEY is read at call time, so the current month fixes the key for this
            // result.
            CryptoStream cs = new CryptoStream(ms, cyptServ.CreateEncryptor(ENCRYPT_KEY, ENCRYPT_IV), CryptoStreamMode.Write);
            cs.Write(byteplaintext, 0, byteplaintext.Length);
            cs.Close();

            byte[] cryptData = ms.ToArray();
            // UrlEncode turns the raw cipher bytes into a string, percent-escaping every byte that
            // is not safe in a URL.
            return System.Web.HttpUtility.UrlEncode(cryptData);
        }

        /// <summary>
        /// passwordを複合化する
        /// </summary>
        /// <param name="cryptData">暗号化したpassword（byte配列）</param>
        /// <returns>複合化済みのpassword（平文）</returns>
        public static string Decode(byte[] cryptData)
        {
            // Null or empty input gives an empty string.
            if (cryptData == null || cryptData.Length == 0)
                return "";

            TripleDESCryptoServiceProvider cyptServ = new TripleDESCryptoServiceProvider();            
            MemoryStream ms = new MemoryStream();
            // The decryptor is built from the current month's key and the fixed IV.
            CryptoStream cs = new CryptoStream(ms, cyptServ.CreateDecryptor(ENCRYPT_KEY, ENCRYPT_IV), CryptoStreamMode.Write);
          
            cyptServ.BlockSize = 64;
            cyptServ.KeySize = 192;
            cyptServ.Mode = CipherMode.CBC;
            cyptServ.Padding = PaddingMode.PKCS7;

            cs.Write(cryptData, 0, cryptData.Length);
            // Close processes the final block and strips the padding; data encrypted under a
            // different key usually makes it throw CryptographicException.
            cs.Close();

            byte[] byteplaintext = ms.ToArray();
            return System.Text.Encoding.UTF8.GetString(byteplaintext);
        }

        /// <summary>
        /// バイト配列を16進文字のバイナリデータに変換
        /// </summary>
        /// <param name="aryQuery">バイト配列</param>
        /// <returns>変換済み文字列</returns>
        private static string ArrayTorHexStrnig(byte[] aryQuery)
        {
            if (aryQuery == null || aryQuery.Length == 0)
                return "";

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < aryQuery.Length; i++)
            {
                // Writes two lowercase hex digits per byte, so { 1, 255 } gives "01ff".
                sb.Append(string.Format("{0:x2}",aryQuery[i]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// 16進文字をバイト配列に変換
        /// </summary>
        /// <param name="sCyptData">変換対象文字列</param>
        /// <returns>変換済みバイト配列</returns>
        private static byte[] HexStrnigToArray(string sCyptData)
        {
            if (String.IsNullOrEmpty(sCyptData))
                return new byte[0];

            // Odd-length input loses its last character to integer division, and a pair that is
            // not hex makes byte.Parse throw FormatException.
            byte[] aryCyptData = new byte[(sCyptData.Length / 2)];
            for (int i = 0; i < aryCyptData.Length; i++)
            {
                string s = sCyptData.Substring(i * 2, 2);
                aryCyptData[i] = byte.Parse(s, System.Globalization.NumberStyles.HexNumber);
            }

            return aryCyptData;
        }
    }
}
