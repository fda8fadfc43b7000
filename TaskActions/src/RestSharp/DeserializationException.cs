/*
 * Wraps a failure to deserialize a response in an exception that keeps the originating response
 * for inspection.
 */
using System;

namespace RestSharp
{
    class DeserializationException : Exception
    {
        public DeserializationException(IRestResponse response, Exception innerException)
            : base("Error occured while deserializing the response", innerException)
        {
            Response = response;
        }

        public IRestResponse Response { get; }
    }
}
