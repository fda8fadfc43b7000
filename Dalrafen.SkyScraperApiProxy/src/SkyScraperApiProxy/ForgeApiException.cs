/*
 * Exception for Forge API failures. Its message is built from plain text, from one property of
 * each element in a JSON array, or from a REST response through ResponseFormatter. It derives from
 * ApplicationException, so BIM360Download's ApplicationException handlers catch it.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Dalrafen.SkyScraperApiProxy
{
    [Serializable]
    internal class ForgeApiException : ApplicationException
    {
        public ForgeApiException()
        { }

        public ForgeApiException(string message)
            : base(message)
        { }

        public ForgeApiException(string message, Exception innerException)
            : base(message, innerException)
        { }

        public ForgeApiException(string message, JArray jsonArray, string propName)
            : base(jSONMessage(message, jsonArray, propName))
        { }

        public ForgeApiException(string message, IRestResponse resp)
            : base(ResponseFormatter.FormatResponseShort(message, resp))
        { }

        /// <summary>
        /// For example, "Bad items" with the array [{"id":"a"},{"id":"b"}] and propName "id" gives
        /// "Bad items", a new line, then "Values :a,b".
        /// </summary>
        private static string jSONMessage(string message, JArray jsonArray, string propName)
        {
            var props = jsonArray.Children().Select(x => x[propName]);
            return $"{message}{Environment.NewLine}Values :{string.Join(",", props.ToList())}";
        }

        protected ForgeApiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
