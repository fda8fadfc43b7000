/*
 * Abstract base for RestSharp clients that supplies a shared 30-minute timeout value and a
 * response check that turns an unacceptable status code into an exception. Subclasses supply the
 * client through getRESTClient and call checkResponse with the status codes they accept.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Net;
using System.Text;
using RestSharp;

namespace Telsavia.Tasks
{
    public abstract class RestClientBase
    {
        // Global request timeout setting for Rest Service Client
        private static readonly int _requestTimeout = 1800000; // 30 minutes (30 x 60 x 1000 ms) = 1800000

        protected RestClient _restClient;

        public RestClientBase()
        {
        }

        // This is used in validating the response of the server.
        protected void checkResponse(string reqName, IRestRequest request, IRestResponse response, params HttpStatusCode[] acceptable)
        {
            // With no acceptable codes passed, every response fails this check.
            if (acceptable.Contains(response.StatusCode))
                return;

            String msg = reqName + " Error: " + response.StatusDescription + ": " + response.Content + Environment.NewLine;
            if (response.ErrorException != null) msg += " Exception: " + response.ErrorException.GetType().Name + ": " + response.ErrorException.Message;
            if (!String.IsNullOrEmpty(response.ErrorMessage)) msg += " Message: " + response.ErrorMessage;
            logResponse(msg, request, response);
            // A status of 0 means no HTTP response arrived, so a TimeoutException is thrown; any
            // other code gives an ApplicationException, and both carry ErrorException as the inner
            // exception.
            if (response.StatusCode == 0) // no response was received
                throw new TimeoutException(msg + " Timeout/Connectivity", response.ErrorException);
            throw new System.ApplicationException(msg, response.ErrorException);
        }

        /// <summary>
        /// Assembles the method, resource, message, and the request and response serialized as
        /// JSON.
        /// </summary>
        protected void logResponse(string msg, IRestRequest req, IRestResponse response)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("REST ERROR ON: " + req.Method + ": " + req.Resource);
            sb.AppendLine("ERROR: " + msg);
            sb.AppendLine("---------RequestData-------");
            sb.AppendLine(Newtonsoft.Json.JsonConvert.SerializeObject(req));
            sb.AppendLine("---------ResponseData--------");
            sb.AppendLine(Newtonsoft.Json.JsonConvert.SerializeObject(response));
        }

        protected abstract RestClient getRESTClient();

        #region Public members

        /// <summary>
        /// Read-only and static, so every subclass sees the same 1,800,000 ms value.
        /// </summary>
        public static int RequestTimeout
        {
            get { return _requestTimeout; }
        }

        #endregion

    }
}
