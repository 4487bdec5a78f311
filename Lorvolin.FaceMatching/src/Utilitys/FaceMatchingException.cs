/*
 * Exception type for the face matching plug-in, used among other things to wrap parsing failures
 * with the cause kept as InnerException.
 */
using System;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// 顔認証プラグイン例外処理用クラス
    /// </summary>
    public class FaceMatchingException : Exception
    {
        public FaceMatchingException() { }
        public FaceMatchingException(string message) : base(message) { }
        /// <summary>
        /// Gives a fixed message and keeps the real cause as the inner exception.
        /// </summary>
        public FaceMatchingException(Exception innerException) : base("FaceMatchingSystemException", innerException) { }
        public FaceMatchingException(string message, Exception innerException) : base(message, innerException) { }
    }
}
