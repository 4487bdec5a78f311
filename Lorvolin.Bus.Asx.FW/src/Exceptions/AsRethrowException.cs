/*
 * Exception that wraps another one and takes its message, or an empty message when the inner
 * exception is null.
 */
using System;

namespace Lorvolin.Bus.Asx.FW.Exceptions
{    /// <summary>
    /// ASが再スローしていることを示す例外
    /// </summary>
    [Serializable]
    public class AsRethrowException : Exception
    {
        public AsRethrowException(Exception innerException)
            : base(innerException == null ? "" : innerException.Message, innerException)
        {
        }
    }
}
