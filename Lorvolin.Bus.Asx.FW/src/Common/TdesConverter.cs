/*
 * Encrypts a string with Triple DES under a key and an IV that are both derived from one key
 * string, and returns the result as lowercase hex; it also turns such hex back into the string.
 * Encode and Decode check their arguments and handle the hex. Encrypt and Decrypt run the cipher
 * over UTF-16 bytes, and GenerateKey stretches the key string to the cipher's key and IV lengths.
 * Decode recovers the text only when given the same key string that Encode used.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// passwordを暗号/復号化するためのputility
    /// </summary>
    public sealed class TdesConverter
    {
        /// <summary>
        /// インスタンス化防止
        /// </summary>
        private TdesConverter() { }

        /// <summary>
        /// keyを指定して暗号化する。
        /// </summary>
        /// <param name="key">暗号化キー</param>
        /// <param name="plaintext">暗号化するべきtext</param>
        /// <returns>暗号化したtext</returns>
        public static string Encode(string key, string plaintext)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (plaintext == null)
                throw new ArgumentNullException("plaintext");

            //keyからbyteバッファを取得
            byte[] cryptData = Encrypt(plaintext, key);

            //暗号化したバイトバッファを16進数文字列に変換する
            StringBuilder ret = new StringBuilder();
            // Each byte becomes two lowercase hex digits, so the output is twice as long as the
            // cipher bytes; for example, the byte 10 becomes "0a".
            for (int i = 0; i < cryptData.Length; i++)
            {
                ret.Append(string.Format("{0:x2}", Convert.ToInt16(cryptData[i])));
            }
            return ret.ToString();
        }

        /// <summary>
        /// keyを指定して復号化する。
        /// </summary>
        /// <param name="key">暗号化キー</param>
        /// <param name="encryptedText">暗号化したtext</param>
        /// <returns>復号化(暗号化前)の平文のtext</returns>
        public static string Decode(string key, string encryptedText)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (encryptedText == null)
                throw new ArgumentNullException("encryptedText");

            byte[] cryptData;

            //16進数文字列表記になっているものをそれぞれ変換
            cryptData = new byte[encryptedText.Length / 2];
            int j = 0;
            for (int i = 0; i < cryptData.Length; i++)
            {
                string hexString = encryptedText.Substring(j, 2);
                j += 2;
                cryptData[i] = byte.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
            }

            //keyからbyteバッファを取得
            return Decrypt(cryptData, key);
        }

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="plaintext">暗号化するべき平文のtext</param>
        /// <param name="key">暗号化キー</param>
        /// <returns>暗号化(済み)のtext</returns>
        private static byte[] Encrypt(string plaintext, string key)
        {
            // The provider's default mode and padding (CBC with PKCS7) apply. Its generated key
            // and IV are read only for their lengths, 24 and 8 bytes.
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();

            //byteバッファから秘密鍵,初期ベクトルを作成
            des.Key = GenerateKey(key, des.Key.Length);
            // The IV comes from the same formula as the key, so it equals the key's first eight
            // bytes.
            des.IV = GenerateKey(key, des.IV.Length);

            //暗号化するデータをbyteバッファへ
            byte[] rawData = Encoding.Unicode.GetBytes(plaintext);

            //暗号ストリームを作成
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(des.Key, des.IV), CryptoStreamMode.Write);

            //データを暗号化する
            cs.Write(rawData, 0, rawData.Length);
            // Closing the crypto stream writes the final padded block into ms; reading ms before
            // this would lose that block.
            cs.Close();

            //暗号化されたデータを取得
            byte[] cryptData = ms.ToArray();
            ms.Close();

            return cryptData;
        }

        /// <summary>
        /// 複合化
        /// </summary>
        /// <param name="cryptData">復号化するべき暗号化text</param>
        /// <param name="key">暗号化キー</param>
        /// <returns>複合化済みのtext</returns>
        private static string Decrypt(byte[] cryptData, string key)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();

            //byteバッファから,暗号鍵,初期ベクトルを作成
            des.Key = GenerateKey(key, des.Key.Length);
            des.IV = GenerateKey(key, des.IV.Length);

            //暗号ストリームを作成
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(des.Key, des.IV), CryptoStreamMode.Write);

            //バイトバッファの復号化
            cs.Write(cryptData, 0, cryptData.Length);
            // Close checks the padding, so a wrong key or damaged data usually throws
            // CryptographicException here.
            cs.Close();

            //文字列に変換する
            byte[] rawData = ms.ToArray();
            ms.Close();
            return Encoding.Unicode.GetString(rawData);
        }

        /// <summary>
        /// キーを生成(平均的なキーにするため)
        /// </summary>
        /// <param name="keyString">キー</param>
        /// <param name="len">キー長</param>
        /// <returns>byteバッファのキー</returns>
        private static byte[] GenerateKey(string keyString, int len)
        {
            byte[] key = new byte[len];
            for (int i = 0; i < len; i++)
            {
                // Adds the position to the character code and keeps the low byte, repeating the
                // string as needed; for example, key "ab" with len 4 gives 97, 99, 99, 101. An
                // empty keyString makes the modulo divide by zero.
                key[i] = (byte)(keyString[i % keyString.Length] + i);
            }
            return key;
        }
    }
}
