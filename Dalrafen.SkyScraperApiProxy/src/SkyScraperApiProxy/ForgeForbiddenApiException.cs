/*
 * A ForgeApiException subtype for forbidden responses, with the same constructor set. A catch for
 * ForgeApiException also catches it, so a handler meant for it alone must come first.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Dalrafen.SkyScraperApiProxy
{
    [Serializable]
    internal class ForgeForbiddenApiException : ForgeApiException
    {
        public ForgeForbiddenApiException()
        { }

        public ForgeForbiddenApiException(string message)
            : base(message)
        { }

        public ForgeForbiddenApiException(string message, Exception innerException)
            : base(message, innerException)
        { }

        public ForgeForbiddenApiException(string message, JArray jsonArray, string propName)
            : base(jSONMessage(message, jsonArray, propName))
        { }

        public ForgeForbiddenApiException(string message, IRestResponse resp)
            : base(ResponseFormatter.FormatResponseShort(message, resp))
        { }

        /// <summary>
        /// Same text as ForgeApiException's JSON message. The result is passed to the base string
        /// constructor, so both types produce identical messages.
        /// </summary>
        private static string jSONMessage(string message, JArray jsonArray, string propName)
        {
            var props = jsonArray.Children().Select(x => x[propName]);
            return $"{message}{Environment.NewLine}Values :{string.Join(",", props.ToList())}";
        }

        protected ForgeForbiddenApiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
