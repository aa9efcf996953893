/*
 * Exception that carries a numeric error code and a separate error text alongside the usual
 * message and optional inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace ВидеоКлиент.Imp.DahuaRegistrator.SDK
{
    [Serializable]
    public class DahuaRegLoginException : Exception
    {
        public int ErrorCode { get; }
        public string ErrorMessage { get; }

        /// <summary>
        /// With no message argument, Message is the base Exception's default text, not
        /// errorMessage.
        /// </summary>
        public DahuaRegLoginException(int errorCode, string errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public DahuaRegLoginException(string message, int errorCode, string errorMessage)
            : base(message)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public DahuaRegLoginException(string message, Exception inner, int errorCode, string errorMessage)
            : base(message, inner)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Restores only base exception state; ErrorCode and ErrorMessage aren't read from info, so
        /// they stay 0 and null.
        /// </summary>
        protected DahuaRegLoginException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
