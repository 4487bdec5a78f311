using System;
using System.Runtime.Serialization;

namespace Lorvolin.Bus.Asx.FW.Exceptions
{
    /// <summary>
    /// IllegalDBDataException
    /// </summary>
    [Serializable()]
    public class IllegalDBDataException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IllegalDBDataException()
            : base()
        {

        }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IllegalDBDataException( string message )
            : base( message )
        {

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IllegalDBDataException( string message, Exception innerException )
            : base( message, innerException )
        {

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected IllegalDBDataException( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {

        }
    }
}
