/*
 * Exception type for failures in KnowWho communication. Every constructor except the parameterless
 * one writes a Debug entry to the "KnowWho" log through CommonUtil.Log as soon as it runs, so
 * creating the exception logs even if it is never thrown.
 */
using System;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Utilitys
{
    //-----------------------------------------
    // KnowWho通信用Exception
    //-----------------------------------------

    public class KnowWhoException : Exception
    {

        public KnowWhoException()
            : base()
        {
        }


        public KnowWhoException(string message)
            : base(message)
        {
            CommonUtil.Log("KnowWho", CommonUtil.Level.Debug,
                    "KnowWhoException() : Message = " + message);

        }

        /// <summary>
        /// Uses the fixed message "KnowWhoSystemException" and logs the inner exception's message
        /// and stack trace instead.
        /// </summary>
        public KnowWhoException(Exception innerException)
            : base("KnowWhoSystemException", innerException)
        {
            CommonUtil.Log("KnowWho", CommonUtil.Level.Debug,
                    "KnowWhoException() : Message = " + innerException.Message
                    + ", StackTrace = " + innerException.StackTrace);


        }

        public KnowWhoException(string message, Exception innerException)
            : base(message, innerException)
        {
            // Logs the inner exception's text, not the message passed in.
            CommonUtil.Log("KnowWho", CommonUtil.Level.Debug,
                    "KnowWhoException() : Message = " + innerException.Message
                    + ", StackTrace = " + innerException.StackTrace);
        }
    }
}
