/*
 * Encrypts and decrypts byte arrays, strings and memory streams with AES in CBC mode with PKCS7
 * padding, using the UTF-8 bytes of a key string. Every Encrypt overload writes the provider's
 * newly generated IV, unencrypted, ahead of the ciphertext. Every Decrypt overload reads the IV
 * back from those leading bytes and decrypts the rest. The byte-array and stream forms share one
 * layout, and the string pair wraps it in UTF-8 and Base64. Encrypt failures reach the caller,
 * while Decrypt failures return the input as it was given.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Lorvolin.FaceMatching.AlarmPlugin.Utilitys
{
    /// <summary>
    /// AES暗号化クラス
    /// </summary>
    public class CryptgraphyAES
    {
        /// <summary>
        /// Chunk size for copying through the CryptoStream; it changes only how many reads are
        /// made, not the output.
        /// </summary>
        private const int buf_siz = 1024;

        /// <summary>
        /// データ暗号化
        /// </summary>
        /// <param name="src">暗号化するデータ</param>
        /// <param name="key">暗号化する際に使用するKEY</param>
        /// <returns>暗号化後のデータ</returns>
        public static byte[] Encrypt(byte[] src, string key)
        {
            // A null src returns null rather than throwing. An empty array still yields a 16-byte
            // IV plus one full padding block, 32 bytes in all.
            if (src != null)
            {
                try
                {
                    using (AesCryptoServiceProvider aesProvider = GetAesCryptoServiceProviderBase(Encoding.UTF8.GetBytes(key)))
                    {
                        using (MemoryStream srcStream = new MemoryStream(src))
                        using (MemoryStream dstStream = new MemoryStream())
                        {
                            byte[] ivBuff = new byte[aesProvider.IV.Length];
                            aesProvider.IV.CopyTo(ivBuff, 0);

                            // The IV goes first so Decrypt can recover it. A 20-byte input gives
                            // 16 IV bytes plus 32 ciphertext bytes (20 rounded up to the next
                            // multiple of 16 by PKCS7), 48 bytes.
                            dstStream.Write(ivBuff, 0, ivBuff.Length);
                            // The CryptoStream reads plaintext from srcStream and yields
                            // ciphertext, including the final padded block once the source is
                            // exhausted.
                            using (ICryptoTransform cryptoTransform = aesProvider.CreateEncryptor())
                            using (CryptoStream cryptoStream = new CryptoStream(srcStream, cryptoTransform, CryptoStreamMode.Read))
                            {
                                int readSize = 0;
                                byte[] buf = new byte[buf_siz];
                                do
                                {
                                    readSize = cryptoStream.Read(buf, 0, buf.Length);
                                    if (readSize > 0)
                                    {
                                        dstStream.Write(buf, 0, readSize);
                                    }
                                } while (readSize > 0);

                                // ToArray copies the whole stream whatever its position, so the IV
                                // prefix and every chunk are included.
                                return dstStream.ToArray();
                            }
                        }
                    }
                }
                catch
                {
                    // Rethrowing keeps the original stack trace, so encryption errors such as an
                    // illegal key length reach the caller unchanged.
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// データ暗号化
        /// </summary>
        /// <param name="src">暗号化する文字列</param>
        /// <param name="key">暗号化する際に使用するKEY</param>
        /// <returns>暗号化後のデータ</returns>
        public static string Encrypt(string src, string key)
        {
            if (src != null)
            {
                try
                {
                    using (AesCryptoServiceProvider aesProvider = GetAesCryptoServiceProviderBase(Encoding.UTF8.GetBytes(key)))
                    {
                        using (MemoryStream srcStream = new MemoryStream(Encoding.UTF8.GetBytes(src)))
                        using (MemoryStream dstStream = new MemoryStream())
                        {
                            byte[] ivBuff = new byte[aesProvider.IV.Length];
                            aesProvider.IV.CopyTo(ivBuff, 0);

                            dstStream.Write(ivBuff, 0, ivBuff.Length);
                            using (ICryptoTransform cryptoTransform = aesProvider.CreateEncryptor())
                            using (CryptoStream cryptoStream = new CryptoStream(srcStream, cryptoTransform, CryptoStreamMode.Read))
                            {
                                int readSize = 0;
                                byte[] buf = new byte[buf_siz];
                                do
                                {
                                    readSize = cryptoStream.Read(buf, 0, buf.Length);
                                    if (readSize > 0)
                                    {
                                        dstStream.Write(buf, 0, readSize);
                                    }
                                } while (readSize > 0);

                                // The result is Base64 of the IV plus the ciphertext, the form
                                // Decrypt(string) expects. A 5-byte UTF-8 string gives 32 bytes
                                // and so 44 Base64 characters.
                                return Convert.ToBase64String(dstStream.ToArray());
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
        /// <param name="src">暗号化するデータ</param>
        /// <param name="key">暗号化する際に使用するKEY</param>
        /// <returns>暗号化後のデータ</returns>
        public static MemoryStream Encrypt(MemoryStream src, string key)
        {
            if (src != null)
            {
                try
                {
                    using (AesCryptoServiceProvider aesProvider = GetAesCryptoServiceProviderBase(Encoding.UTF8.GetBytes(key)))
                    {
                        // Encryption starts from the beginning of src, whatever position the
                        // caller left it at.
                        src.Position = 0;

                        MemoryStream stream = new MemoryStream();

                        MemoryStream srcStream = src;

                        stream.Write(aesProvider.IV, 0, aesProvider.IV.Length);
                        // Disposing the CryptoStream, created here without leaveOpen, also closes
                        // the caller's src stream.
                        using (ICryptoTransform cryptoTransform = aesProvider.CreateEncryptor())
                        using (CryptoStream cryptoStream = new CryptoStream(srcStream, cryptoTransform, CryptoStreamMode.Read))
                        {
                            byte[] buf = new byte[buf_siz];
                            int readSize = 0;
                            do
                            {
                                readSize = cryptoStream.Read(buf, 0, buf.Length);
                                if (readSize > 0)
                                {
                                    stream.Write(buf, 0, readSize);
                                }
                            } while (readSize > 0);
                        }
                        // The returned stream is left positioned at its end, so a reader must set
                        // Position to 0 before reading.
                        return stream;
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
        /// データ復号
        /// </summary>
        /// <param name="src">暗号化データ</param>
        /// <param name="key">復号化する際に使用するKEY</param>
        /// <returns>復号化されたデータ</returns>
        public static byte[] Decrypt(byte[] src, string key)
        {
            if (src != null)
            {
                try
                {
                    using (AesCryptoServiceProvider aesProvider = GetAesCryptoServiceProviderBase(Encoding.UTF8.GetBytes(key)))
                    {
                        using (MemoryStream srcStream = new MemoryStream(src))
                        {
                            // Input no longer than one IV cannot hold any ciphertext, so the same
                            // array instance is returned as it is.
                            if (srcStream.Length <= aesProvider.IV.Length)
                            {
                                return src;
                            }
                            byte[] ivBuff = new byte[aesProvider.IV.Length];
                            // The first 16 bytes restore the IV written by Encrypt, and the
                            // CryptoStream then reads only the bytes after them.
                            srcStream.Read(ivBuff, 0, ivBuff.Length);
                            aesProvider.IV = ivBuff;
                            using (MemoryStream dstStream = new MemoryStream())
                            using (ICryptoTransform cryptoTransform = aesProvider.CreateDecryptor())
                            using (CryptoStream cryptoStream = new CryptoStream(srcStream, cryptoTransform, CryptoStreamMode.Read))
                            {
                                byte[] buf = new byte[buf_siz];
                                int readSize = 0;
                                do
                                {
                                    readSize = cryptoStream.Read(buf, 0, buf.Length);
                                    if (readSize > 0)
                                    {
                                        dstStream.Write(buf, 0, readSize);
                                    }
                                }
                                while (readSize > 0);

                                return dstStream.ToArray();
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure, such as bad padding from a wrong key or an illegal key length,
                    // returns the input array unchanged instead of throwing.
                    return src;
                }
            }
            return null;
        }

        /// <summary>
        /// データ復号
        /// </summary>
        /// <param name="src">暗号化データ</param>
        /// <param name="key">復号化する際に使用するKEY</param>
        /// <returns>復号化されたデータ</returns>
        public static string Decrypt(string src, string key)
        {
            if (src != null)
            {
                try
                {
                    using (AesCryptoServiceProvider aesProvider = GetAesCryptoServiceProviderBase(Encoding.UTF8.GetBytes(key)))
                    {
                        // Text that is not valid Base64 throws FormatException here, and the catch
                        // then returns src unchanged.
                        using (MemoryStream srcStream = new MemoryStream(Convert.FromBase64String(src)))
                        {
                            if (srcStream.Length <= aesProvider.IV.Length)
                            {
                                return src;
                            }

                            byte[] ivBuff = new byte[aesProvider.IV.Length];
                            srcStream.Read(ivBuff, 0, ivBuff.Length);
                            aesProvider.IV = ivBuff;

                            using (ICryptoTransform cryptoTransform = aesProvider.CreateDecryptor())
                            using (CryptoStream cryptoStream = new CryptoStream(srcStream, cryptoTransform, CryptoStreamMode.Read))
                            using (StreamReader sr = new StreamReader(cryptoStream))
                            {
                                // StreamReader decodes as UTF-8 by default, which matches the
                                // encoding Encrypt(string) used before encrypting.
                                return sr.ReadToEnd();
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
        /// データ復号
        /// </summary>
        /// <param name="src">暗号化データ</param>
        /// <param name="key">復号化する際に使用するKEY</param>
        /// <returns>復号化されたデータ</returns>
        public static MemoryStream Decrypt(MemoryStream src, string key)
        {
            if (src != null)
            {
                try
                {
                    using (AesCryptoServiceProvider aesProvider = GetAesCryptoServiceProviderBase(Encoding.UTF8.GetBytes(key)))
                    {
                        // Position is rewound so that the length check and the IV read start from
                        // the first byte.
                        src.Position = 0;

                        if (src.Length <= aesProvider.IV.Length)
                        {
                            // Here the caller's own stream is returned, positioned at 0.
                            return src;
                        }
                        byte[] ivBuff = new byte[aesProvider.IV.Length];
                        src.Read(ivBuff, 0, ivBuff.Length);
                        aesProvider.IV = ivBuff;

                        // The CryptoStream below is created with leaveOpen true, so src stays
                        // usable after disposal, which the catch relies on when it returns src.
                        using (ICryptoTransform cryptoTransform = aesProvider.CreateDecryptor())
                        using (CryptoStream cryptoStream = new CryptoStream(src, cryptoTransform, CryptoStreamMode.Read, true))
                        {
                            MemoryStream stream = new MemoryStream();
                            byte[] buf = new byte[buf_siz];
                            int readSize = 0;
                            do
                            {
                                readSize = cryptoStream.Read(buf, 0, buf.Length);
                                if (readSize > 0)
                                {
                                    stream.Write(buf, 0, readSize);
                                }
                            }
                            while (readSize > 0);

                            // As with Encrypt, the result is positioned at its end.
                            return stream;
                        }
                    }
                }
                catch
                {
                    // src is returned at whatever position the failed attempt left it, so a caller
                    // should rewind it before reading.
                    return src;
                }
            }
            return null;
        }

        /// <summary>
        /// Each call builds a new provider, whose IV is generated randomly the first time it is
        /// read. Setting Key after KeySize adopts the key's own length if it is 16, 24 or 32 bytes
        /// and throws for any other length.
        /// </summary>
        private static AesCryptoServiceProvider GetAesCryptoServiceProviderBase(byte[] key)
        {
            return new AesCryptoServiceProvider
            {
                BlockSize = 128,
                KeySize = 256,
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                Key = key
            };
        }
    }
}
