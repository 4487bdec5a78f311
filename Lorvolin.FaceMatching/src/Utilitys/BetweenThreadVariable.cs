/*
 * Holds one process-wide error slot: code that fails sets IsException and Exception, and another
 * caller later runs CheckException to rethrow that exception. Initialize clears both so an old
 * error is not rethrown.
 */
using System.Windows;

namespace Lorvolin.FaceMatching.Utilitys
{
    public static class BetweenThreadVariable
    {
        /// <summary> ExceptionのState判定プロパティ </summary>
        public static bool IsException
        {
            get; set;
        }

        /// <summary> Exceptionクラス </summary>
        public static FaceMatchingException Exception
        {
            get; set;
        }

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        public static void Initialize()
        {
            IsException = false;
            Exception = null;
        }

        /// <summary>
        /// Exceptionが起きたかを判定するメソッド
        /// </summary>
        public static void CheckException()
        {
            if (IsException)
            {
                // throwで投げるのはFaceMatchingException型
                throw Exception;
            }
        }
    }
}
