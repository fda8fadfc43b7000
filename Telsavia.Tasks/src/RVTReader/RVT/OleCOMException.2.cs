/*
 * Exception that can also record the name of the sub-storage involved. Only the three-argument
 * constructor or the setter fills SubStorageName; the protected constructor rebuilds the base
 * exception state during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace RVTReader.RVT
{
    [Serializable]
    public class OleCOMException : Exception
    {
        public string SubStorageName { get; set; }

        public OleCOMException() { }
        public OleCOMException(string message) : base(message) { }
        public OleCOMException(string message, System.Exception inner) : base(message, inner) { }

        public OleCOMException(string substorage, string message, System.Exception inner) : base(message, inner)
        {
            SubStorageName = substorage;
        }
        protected OleCOMException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { } 


    }
}
