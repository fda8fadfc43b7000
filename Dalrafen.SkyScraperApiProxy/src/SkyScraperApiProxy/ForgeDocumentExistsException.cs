/*
 * Exception for a document that already exists. It adds nothing beyond the four standard
 * constructors, including the serialization constructor that [Serializable] types use.
 */
using System;
using System.Runtime.Serialization;

namespace Dalrafen.SkyScraperApiProxy
{
    [Serializable]
    internal class ForgeDocumentExistsException : Exception
    {
        public ForgeDocumentExistsException()
        {
        }

        public ForgeDocumentExistsException(string message) : base(message)
        {
        }

        public ForgeDocumentExistsException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ForgeDocumentExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
