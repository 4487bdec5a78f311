using System;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// サーバー無応答例外: a face-matching server gave no answer. ExceptionAfterProc shows the
    /// "no response" dialog for it.
    /// </summary>
    public class NoResponseException : Exception
    {
    }
}
