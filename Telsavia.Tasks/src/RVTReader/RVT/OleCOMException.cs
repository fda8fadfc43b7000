/*
 * Serializable exception that can carry the name of the sub-storage involved along with its
 * message and inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace RVTReader.RVT
{
    [Serializable]
    public class OleCOMException : System.Exception
    {
        /// <summary>
        /// Should tell which subfolder caused this exception
        /// </summary>
        public String SubStorageName
        {
            get;
            set;
        }
        public OleCOMException() { }
        public OleCOMException(string message) : base(message) { }
        public OleCOMException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// The sub-storage name comes first, ahead of the message, unlike the other constructors.
        /// </summary>
        public OleCOMException(string substorage, string message, Exception inner) :
            base(message, inner)
        {
            SubStorageName = substorage;
        }
        /// <summary>
        /// Only the base state is restored here, so SubStorageName comes back as null after
        /// deserialization.
        /// </summary>
        protected OleCOMException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}
