/*
 * Exception type for access token failures, with the usual four constructors. It derives from
 * Exception rather than ApplicationException, so catch blocks written for ApplicationException do
 * not handle it.
 */
using System;
using System.Runtime.Serialization;

namespace Dalrafen.SkyScraperApiProxy
{
    [Serializable]
    public class AccessTokenException : Exception
    {
        public AccessTokenException()
        { }

        public AccessTokenException(string message)
            : base(message)
        { }

        public AccessTokenException(string message, Exception innerException)
            : base(message, innerException)
        { }

        protected AccessTokenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
