/*
 * Encrypts and decrypts byte arrays, strings and memory streams with AES in CBC mode and PKCS7
 * padding. Every variant builds its provider through GetAesCryptoServiceProviderBase, passing the
 * UTF-8 bytes of the key string. Encryption writes the provider's IV first and then the
 * ciphertext, and decryption reads that IV back from the front of its input. Each variant copies
 * through a CryptoStream in Read mode, 1024 bytes at a time. On failure, encryption rethrows the
 * exception, while decryption returns its input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// Rinjdael(AES)暗号化クラス
    /// </summary>
    public class CryptgraphyAES
    {
        /// <summary>
        /// Size of the chunk each loop reads from the CryptoStream; it sets only how many reads are
        /// made, not the output, which is the same for any positive size.
        /// </summary>
        private const int buf_siz = 1024;

        /// <summary>
        /// データ暗号化
        /// </summary>
        /// <param name="src">暗号化を行う対象のデータ</param>
        /// <param name="key">暗号化処理に使用するキー</param>
        /// <returns>引数srcのデータを暗号化したデータ</returns>
        public static byte[] Encrypt(byte[] src, string key)
        {
            // A null src returns null. Any other src gives the IV followed by the ciphertext, so
            // the output is always 16 bytes longer than the padded input. For example, an empty
            // array gives 16 + 16 = 32 bytes, because PKCS7 always adds at least one byte of
            // padding.
            if (src != null)
            {
                try
                {     
                    // The UTF-8 byte count of key must be a legal AES key size (16, 24 or 32
                    // bytes), or assigning Key inside GetAesCryptoServiceProviderBase throws, and
                    // the catch below passes that exception on.
                    using (AesCryptoServiceProvider aes = GetAesCryptoServiceProviderBase(Encoding.UTF8.GetBytes(key)))
                    {
                        using (var inputStream = new MemoryStream(src))
                        {
                            using (var outputStream = new MemoryStream())
                            {
                                // The IV here is the one the new provider generated for itself, so
                                // two calls with the same data and key give different output;
                                // Decrypt can only work because this IV is stored with the
                                // ciphertext.
                                byte[] iv = new byte[aes.IV.Length ];
                                aes.IV.CopyTo(iv, 0);
                                //IVの長さの分だけ、暗号化したデータの先頭に付加する
                                outputStream.Write(iv, 0, iv.Length);
                                using (var encryptor = aes.CreateEncryptor())
                                {
                                    // In Read mode the CryptoStream pulls plaintext from
                                    // inputStream and hands back ciphertext; the last, padded
                                    // block comes out only once inputStream is exhausted.
                                    using (var cryptStream = new CryptoStream(inputStream, encryptor, CryptoStreamMode.Read))
                                    {
                                        int size = 0;
                                        byte[] buf = new byte[buf_siz];
                                        //暗号化されたデータを 1024byte ずつ取り出して
                                        //のこりが無くなるまでoutputStreamに書き込む
                                        do
                                        {
                                            // Read returns 0 only when the ciphertext, including
                                            // the final padded block, has all been delivered, and
                                            // that ends the loop.
                                            size = cryptStream.Read(buf, 0, buf.Length);
                                            if (size > 0)
                                            {
                                                outputStream.Write(buf, 0, size);
                                            }
                                        } while (size > 0);

                                        // Worked size: 20 bytes of input are padded to 32, so the
                                        // array returned is 16 + 32 = 48 bytes.
                                        return outputStream.ToArray();
                                    }
                                }
                            }
                        }
                    }
                }
                catch 
                {
                    // A bare throw passes on the original exception and its stack trace, so key
                    // and stream errors reach the caller.
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// データ暗号化
        /// </summary>
        /// <param name="src">暗号化を行う対象のデータ</param>
        /// <param name="key">暗号化処理に使用するキー</param>
        /// <returns>引数srcのデータを暗号化したデータ</returns>
        public static string Encrypt(string src, string key)
        {
            // Same layout as the byte array variant, applied to the UTF-8 bytes of src and
            // returned as Base64. For example, "abc" is 3 bytes, padded to 16, plus a 16-byte IV,
            // giving 32 bytes and a 44-character Base64 string.
            if (src != null)
            {
                try
                {
                    using (AesCryptoServiceProvider aes = GetAesCryptoServiceProviderBase(Encoding.UTF8.GetBytes(key)))
                    {
                        using (var inputStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(src)))
                        {
                            using (var outputStream = new MemoryStream())
                            {
                                byte[] iv = new byte[aes.IV.Length ];
                                aes.IV.CopyTo(iv, 0);

                                //IVの長さの分だけ、暗号化したデータの先頭に付加する
                                outputStream.Write(iv, 0, iv.Length);

                                using (var encryptor = aes.CreateEncryptor())
                                {
                                    using (var cryptStream = new CryptoStream(inputStream, encryptor, CryptoStreamMode.Read))
                                    {
                                        int size = 0;
                                        byte[] buf = new byte[buf_siz];
                                        //暗号化されたデータを 1024byte ずつ取り出して
                                        //のこりが無くなるまでoutputStreamに書き込む
                                        do
                                        {
                                            size = cryptStream.Read(buf, 0, buf.Length);
                                            if (size > 0)
                                            {
                                                outputStream.Write(buf, 0, size);
                                            }
                                        } while (size > 0);

                                        // Base64 keeps the binary IV and ciphertext printable;
                                        // Decrypt(string) expects exactly this encoding.
                                        return Convert.ToBase64String(outputStream.ToArray());
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// データ暗号化
        /// </summary>
        /// <param name="src">暗号化を行う対象のデータ</param>
        /// <returns>引数srcのデータを暗号化したデータ</returns>
        public static MemoryStream Encrypt(MemoryStream src, string key)
        {
            // Reads src from its start and returns a new stream that the caller owns; a null src
            // returns null.
            if (src != null)
            {
                try
                {
                    using (AesCryptoServiceProvider aes = GetAesCryptoServiceProviderBase(Encoding.UTF8.GetBytes(key)))
                    {
                        // Rewinding makes the whole content get encrypted, whatever position the
                        // caller left src at.
                        src.Position = 0;
                        // This stream is not in a using block, because it is the return value and
                        // must stay open.
                        MemoryStream outputStream = new MemoryStream();
                        MemoryStream inputStream = src;
                        //IVの長さの分だけ、暗号化したデータの先頭に付加する
                        outputStream.Write(aes.IV, 0, aes.IV.Length);

                        using (var encryptor = aes.CreateEncryptor())
                        {
                            // This CryptoStream is created without leaveOpen, so disposing it also
                            // closes src; the caller cannot read src after this method returns.
                            using (var cryptStream = new CryptoStream(inputStream, encryptor, CryptoStreamMode.Read))
                            {
                                byte[] buf = new byte[buf_siz];
                                int size = 0;
                                //暗号化されたデータを 1024byte ずつ取り出して
                                //のこりが無くなるまでoutputStreamに書き込む
                                do
                                {
                                    size = cryptStream.Read(buf, 0, buf.Length);
                                    if (size > 0)
                                    {
                                        outputStream.Write(buf, 0, size);
                                    }
                                } while (size > 0);
                            }
                        }
                        // Its Position is at the end after the writes, so a caller must set
                        // Position to 0 before reading it.
                        return outputStream;
                    }
                }
                catch
                {
                    throw;
                }
            }
            return null;
        }

    
        /// <summary>
        /// データ復号化
        /// </summary>
        /// <param name="src">復号化を行う対象のデータ</param>
        /// <param name="key">復号化処理に使用するキー</param>
        /// <returns>引数srcのデータを復号化したデータ</returns>
        public static byte[] Decrypt(byte[] src, string key)
        {
            // Mirror of Encrypt(byte[], string). Input of 16 bytes or fewer, and any failure,
            // returns src itself; null returns null.
            if (src != null)
            {
                try
                {
                    using (AesCryptoServiceProvider aes = GetAesCryptoServiceProviderBase(Encoding.UTF8.GetBytes(key)))
                    {
                        using (var inputStream = new MemoryStream(src))
                        { 
                            //暗号化されたデータのサイズを調べる。
                            //IVの長さ以下であれば復号化できないので、srcを返す
                            if (inputStream.Length <= aes.IV.Length)
                                return src;
                            //暗号化されたデータの前部分にIVの値が格納されているので取り出す
                            byte[] iv = new byte[aes.IV.Length];
                            // Taking the first 16 bytes leaves the stream positioned at the
                            // ciphertext, which is where the CryptoStream below starts reading.
                            inputStream.Read(iv, 0, iv.Length);
                            // The IV has to be set before CreateDecryptor, because the decryptor
                            // uses the IV the provider holds when it is created.
                            aes.IV = iv;

                            using (var outputStream = new MemoryStream())
                            {
                                using (var decryptor = aes.CreateDecryptor())
                                {
                                    using (var cryptStream = new CryptoStream(inputStream, decryptor, CryptoStreamMode.Read))
                                    {
                                        byte[] buf = new byte[buf_siz];
                                        int size = 0;
                                        do
                                        {
                                            size = cryptStream.Read(buf, 0, buf.Length);
                                            if (size > 0)
                                            {
                                                outputStream.Write(buf, 0, size);
                                            }
                                        } while (size > 0);

                                        // Padding is removed by the decryptor, so a 48-byte input
                                        // made from 20 bytes of data returns exactly those 20
                                        // bytes.
                                        return outputStream.ToArray();
                                    }
                                }
                            } 
                        } 
                    }
                }
                catch
                {
                    // Any exception, such as a bad key length or a padding CryptographicException,
                    // is swallowed and the input array is returned as it was, so callers get data
                    // back even when nothing was decrypted.
                    return src;
                }
            }
            return null;
        }


        /// <summary>
        /// データ復号化
        /// </summary>
        /// <param name="src">暗号化を行う対象のデータ</param>
        /// <param name="key">暗号化処理に使用するキー</param>
        /// <returns>引数srcのデータを復号化したデータ</returns>
        public static string Decrypt(string src, string key)
        {
            // Takes the Base64 text made by Encrypt(string, string). Decoded input of 16 bytes or
            // fewer, and any failure, returns src unchanged; null returns null.
            if (src != null)
            {
                try
                {
                    using (AesCryptoServiceProvider aes = GetAesCryptoServiceProviderBase(Encoding.UTF8.GetBytes(key)))
                    {
                        // Text that is not valid Base64 makes FromBase64String throw a
                        // FormatException, which the catch below turns into returning src.
                        using (var inputStream = new MemoryStream(Convert.FromBase64String(src)))
                        {
                            //暗号化されたデータのサイズを調べる。
                            //IVの長さ以下であれば復号化できないので、srcを返す
                            if (inputStream.Length <= aes.IV.Length)
                                return src;

                            //暗号化されたデータの前部分にIVの値が格納されているので取り出す
                            byte[] iv = new byte[aes.IV.Length];
                            inputStream.Read(iv, 0, iv.Length);
                            aes.IV = iv;
                            using (var dec = aes.CreateDecryptor())
                            {
                                using (var cs = new CryptoStream(inputStream, dec, CryptoStreamMode.Read))
                                {
                                    // StreamReader decodes as UTF-8 by default, matching the UTF-8
                                    // encoding Encrypt(string, string) applies before encrypting.
                                    using (var sr = new StreamReader(cs))
                                    {
                                        return sr.ReadToEnd();
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    return src;
                }
            }
            return null;
        }

        /// <summary>
        /// データ復号化
        /// </summary>
        /// <param name="src">暗号化を行う対象のデータ</param>
        /// <returns>引数srcのデータを復号化したデータ</returns>
        public static MemoryStream Decrypt(MemoryStream src, string key)
        {
            // Decrypts src from its start into a new stream. When src is 16 bytes or shorter, or
            // decryption fails, the same src object is returned instead.
            if (src != null)
            {
                try
                {
                    using (AesCryptoServiceProvider aes = GetAesCryptoServiceProviderBase(Encoding.UTF8.GetBytes(key)))
                    {
                        src.Position = 0;
                        //暗号化されたデータのサイズを調べる。
                        //IVの長さ以下であれば復号化できないので、srcを返す
                        if (src.Length <= aes.IV.Length)
                            return src;
                        //暗号化されたデータの前部分にIVの値が格納されているので取り出す
                        byte[] iv = new byte[aes.IV.Length];
                        src.Read(iv, 0, iv.Length);
                        aes.IV = iv;
                        using (var dec = aes.CreateDecryptor())
                        {
                            // The true argument is leaveOpen, which keeps src open after this
                            // CryptoStream is disposed; src still has to be usable because the
                            // catch returns it.
                            using (var cs = new CryptoStream(src, dec, CryptoStreamMode.Read, true))
                            {
                                // Returned to the caller undisposed, with Position at its end, so
                                // it must be rewound before reading.
                                MemoryStream outputStream = new MemoryStream();
                                byte[] buf = new byte[buf_siz];
                                int size = 0;
                                do
                                {
                                    size = cs.Read(buf, 0, buf.Length);
                                    if (size > 0)
                                    {
                                        outputStream.Write(buf, 0, size);
                                    }
                                } while (size > 0);

                                return outputStream;
                            }
                        }
                    }
                }
                catch
                {
                    // src comes back at whatever position the failed read left it, not at 0.
                    return src;
                }
            }
            return null;

        }

        /// <summary>
        /// 暗号アクセスを　Rinjdael(AES) 暗号化アルゴリズムにアクセスさせる
        /// </summary>
        /// <returns>Rinjdael(AES) アルゴリズム</returns>
        private static AesCryptoServiceProvider GetAesCryptoServiceProviderBase(byte[] key)
        {
            //AESオブジェクトの作成
            AesCryptoServiceProvider cryptoRJ = new AesCryptoServiceProvider();
            //暗号化ブロックサイズの設定（128bits固定）
            cryptoRJ.BlockSize = 128;
            //AESで利用するキーの長さのビットを設定
            cryptoRJ.KeySize = 256;
            //ブロック暗号モードの設定
            cryptoRJ.Mode = CipherMode.CBC;
            //パディング方法の設定
            cryptoRJ.Padding = PaddingMode.PKCS7;
            //秘密鍵の取得
            cryptoRJ.Key = key;
            // Assigning Key replaces the KeySize of 256 set above with the length of the key
            // given, so a 16-byte key means AES-128 and 32 ASCII characters mean AES-256. The
            // 128-bit block size fixes the IV at 16 bytes, which the encrypt and decrypt methods
            // rely on.
            return cryptoRJ;
        }
    }
}
