/*
 * Checks the AES helper with keys that JsonUtil.createEncryptKey derives, the effect of the static
 * CommonUtil.EncryptHashType on that key, and the DateTimeUtil conversions between the server's
 * UTC strings and local time.
 */
using System;
using System.Globalization;
using Lorvolin.FaceMatching.Utilitys;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// AES of images and personal fields, the key derived from a server's encryption key, and the
    /// server's UTC date strings.
    /// </summary>
    public class CryptoAndDateTests
    {
        [Fact]
        public void AesRoundTripsTextAndBytesWithAFreshIv()
        {
            string key = new JsonUtil().createEncryptKey("server-key");
            string first = CryptgraphyAES.Encrypt("Jane Doe", key);
            string second = CryptgraphyAES.Encrypt("Jane Doe", key);

            // The same text and key give different ciphertexts, so each call uses a new IV; both
            // must still decrypt.
            Assert.NotEqual(first, second);
            Assert.Equal("Jane Doe", CryptgraphyAES.Decrypt(first, key));
            // The byte overload round-trips too; 250 covers a byte above 127.
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, CryptgraphyAES.Decrypt(CryptgraphyAES.Encrypt(new byte[] { 1, 2, 3, 250 }, key), key));
        }

        [Fact]
        public void AesWithAnotherKeyDoesNotGiveTheText()
        {
            string cipher = CryptgraphyAES.Encrypt("Jane Doe", new JsonUtil().createEncryptKey("server-key"));

            string other = null;
            // A wrong key may throw or return other text, and either outcome passes; only getting
            // the plain text back fails.
            try
            {
                other = CryptgraphyAES.Decrypt(cipher, new JsonUtil().createEncryptKey("other-key"));
            }
            catch (Exception)
            {
            }
            Assert.NotEqual("Jane Doe", other);

            string unencrypted = null;
            try
            {
                // A key not made by createEncryptKey may throw or give some output; either passes,
                // as long as the text is not returned unchanged.
                unencrypted = CryptgraphyAES.Encrypt("Jane Doe", "short key");
            }
            catch (Exception)
            {
            }
            Assert.NotEqual("Jane Doe", unencrypted);
        }

        [Fact]
        public void EncryptKeyIsMd5HexOrHalfOfSha256()
        {
            var json = new JsonUtil();
            try
            {
                CommonUtil.EncryptHashType = CommonUtil.EHASHTYPE.E_MD5;
                // MD5 gives the 32-character lowercase hex digest.
                Assert.Equal("9098b617171e5464c43a69093fed6963", json.createEncryptKey("abc"));
                CommonUtil.EncryptHashType = CommonUtil.EHASHTYPE.E_SHA256;
                // SHA-256 gives 64 hex digits, and the key keeps the first 32.
                Assert.Equal("ba0ffa768c58fb0ca765f43c141a13ca", json.createEncryptKey("abc"));
                Assert.Equal("", json.createEncryptKey(""));
            }
            finally
            {
                // Reset to MD5 because every other test derives keys through this static.
                CommonUtil.EncryptHashType = CommonUtil.EHASHTYPE.E_MD5;
            }
        }

        [Fact]
        public void ServerUtcDatesBecomeLocalAndBack()
        {
            // The 250 milliseconds check that fractions of a second survive both ways.
            DateTime utc = new DateTime(2026, 7, 1, 12, 30, 15, 250, DateTimeKind.Utc);
            DateTime local = TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.Local);

            Assert.Equal(local, DateTimeUtil.LocalDateTime("2026-07-01T12:30:15.250"));
            Assert.Equal(utc, DateTimeUtil.LocalToUTCDateTime(local.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)));
            Assert.Equal(new DateTime(), DateTimeUtil.UTCDateTime(""));
            // A trailing Z is not in the accepted pattern, so parsing fails with
            // FaceMatchingException instead of returning a date.
            Assert.Throws<FaceMatchingException>(() => DateTimeUtil.UTCDateTime("2026-07-01T12:30:15Z"));
        }
    }
}
