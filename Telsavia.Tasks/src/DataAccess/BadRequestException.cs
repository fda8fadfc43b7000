/*
 * Exception type with the four standard constructors, including the serialization one, so it can
 * carry a message, an inner exception or serialized state.
 */
using System;
using System.Runtime.Serialization;


namespace Telsavia.Tasks.DataAccess
{
    [Serializable]
    internal class BadRequestException : Exception
    {
        public BadRequestException()
        {
        }

        public BadRequestException(string message) : base(message)
        {
        }

        public BadRequestException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected BadRequestException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
