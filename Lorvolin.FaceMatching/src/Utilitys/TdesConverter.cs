/*
 * Encrypts a string with Triple DES and gives back lowercase hex text, and turns that text back
 * into the string. Encode converts the text to UTF-16 bytes, encrypts them, and writes each cipher
 * byte as two hex digits; Decode parses the hex pairs back into bytes, decrypts them, and reads
 * the result as UTF-16. The key and the IV both come from GenerateKey run on the same key string,
 * so that string alone is enough to decode.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// トリプルDES暗号を行うクラスです。
    /// </summary>
    public sealed class TdesConverter
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private TdesConverter()
        {
        }

        /// <summary>
        /// エンコードを行います。
        /// </summary>
        /// <param name="key">暗号化キー</param>
        /// <param name="plaintext">暗号化対象</param>
        /// <returns>暗号化済文字列</returns>
        public static string Encode(string key, string plaintext)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            if (plaintext == null)
            {
                throw new ArgumentNullException("plaintext");
            }

            // 暗号化
            byte[] encrybution;
            encrybution = Encrypt(plaintext, key);

            var enbyte = new StringBuilder();
            for (int i = 0; i < encrybution.Length; i++)
            {
                // The x2 format pads to two lowercase digits, so a byte of 10 becomes "0a" and the
                // output is twice as long as the cipher bytes.
                enbyte.Append(string.Format(null, "{0:x2}",
                    Convert.ToInt16(encrybution[i])));
            }

            return enbyte.ToString();
        }

        /// <summary>
        /// デコードを行います。
        /// </summary>
        /// <param name="key">暗号化キー</param>
        /// <param name="encryptedText">暗号化済対象</param>
        /// <returns>複合化済文字列</returns>
        public static string Decode(string key, string encryptedText)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            if (encryptedText == null)
            {
                throw new ArgumentNullException("encryptedText");
            }

            // 復号
            var encryptData = new byte[encryptedText.Length / 2];
            var pos = 0;
            for (int index = 0; index < encryptData.Length; index++)
            {
                String byteValue = encryptedText.Substring(pos, 2);
                pos = pos + 2;
                encryptData[index] = byte.Parse(byteValue, NumberStyles.HexNumber);
            }
            string decrymention = Decrypt(encryptData, key);
            return decrymention;
        }

        /// <summary>
        /// 暗号化します。
        /// 暗号化は暗号化したキー、IVをデコードできる環境でない限り復号できません。
        /// </summary>
        /// <param name="plaintext">暗号化データ</param>
        /// <param name="key">キー</param>
        /// <returns>暗号化済データ</returns>
        private static byte[] Encrypt(string plaintext, string key)
        {
            // トリプルDESサービスプロバイダ作成
            var tdes = new TripleDESCryptoServiceProvider();

            // キー生成
            tdes.Key = GenerateKey(key, tdes.Key.Length);
            // The IV uses the same string with its own length (8 bytes for Triple DES against a
            // 24-byte key), so it equals the first 8 bytes of the key.
            tdes.IV = GenerateKey(key, tdes.IV.Length);

            // 文字列をバイナリ値に変換
            var data = Encoding.Unicode.GetBytes(plaintext);

            // 暗号化ストリーム作成
            var strm = new MemoryStream();
            // Closing the CryptoStream writes the final padded block, so the MemoryStream is read
            // only after that close.
            var crypto = new CryptoStream(strm,
                tdes.CreateEncryptor(tdes.Key, tdes.IV), CryptoStreamMode.Write);

            // データ書き込み
            crypto.Write(data, 0, data.Length);

            // ストリームクローズ
            crypto.Close();

            // 暗号文取得
            var ret = strm.ToArray();

            // メモリストリームクローズ
            strm.Close();

            return ret;
        }

        /// <summary>
        /// 複合化します。
        /// 暗号化は暗号化したキー、IVをデコードできる環境でない限り復号できません。
        /// </summary>
        /// <param name="cryptData">復号化データ</param>
        /// <param name="key">キー</param>
        /// <returns>復号化済データ</returns>
        private static string Decrypt(byte[] cryptData, string key)
        {
            // トリプルDESサービスプロバイダ作成
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();

            // キー生成
            tdes.Key = GenerateKey(key, tdes.Key.Length);
            tdes.IV = GenerateKey(key, tdes.IV.Length);

            // 複号化ストリーム作成
            MemoryStream strm = new MemoryStream();
            // Cipher bytes go through the decrypting transform into the MemoryStream, and the
            // padding is checked and removed when the CryptoStream closes.
            CryptoStream crypto = new CryptoStream(strm,
                tdes.CreateDecryptor(tdes.Key, tdes.IV), CryptoStreamMode.Write);

            // データ書き込み
            crypto.Write(cryptData, 0, cryptData.Length);

            // ストリームクローズ
            crypto.Close();

            // 暗文取得
            byte[] ret = strm.ToArray();

            // メモリストリームクローズ
            strm.Close();

            // 文字列に変換
            return Encoding.Unicode.GetString(ret);
        }

        /// <summary>
        /// キー生成
        /// </summary>
        /// <param name="keyString">生成文字</param>
        /// <param name="len">複合キーの数</param>
        /// <returns>キー文字列バイナリ値</returns>
        private static byte[] GenerateKey(string keyString, int len)
        {
            var gKey = new byte[len];

            for (int i = 0; i < len; i++)
            {
                // Byte i is the key character at index i modulo the key length, plus i, cut to 8
                // bits: the key "ab" with len 4 gives 97, 99, 99, 101. An empty key string makes
                // the modulo throw DivideByZeroException.
                gKey[i] =
                    (byte)(keyString[i % keyString.Length] + i);
            }

            return gKey;
        }
    }
}
