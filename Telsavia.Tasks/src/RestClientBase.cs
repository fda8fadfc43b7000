/*
 * Base class for REST clients built on RestSharp. Subclasses supply the client, and checkResponse
 * turns any response whose status is not in the accepted list into an exception carrying the
 * status, the body and the error details.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using RestSharp;
using Newtonsoft.Json;


namespace Telsavia.Tasks
{
	public abstract class RestClientBase
	{
		protected RestClient _restClient;
		protected abstract RestClient getRESTClient();

		/// <summary>
		/// 1,800,000 ms is 30 minutes, exposed read-only through RequestTimeout.
		/// </summary>
		static readonly int _requestTimeout = 1800000; // 1,800 seconds ~ 30 minutes

		public static int RequestTimeout
		{
			get { return _requestTimeout; }
		}

		public RestClientBase() { }

		protected void checkResponse(string reqName, IRestRequest request, IRestResponse response, params HttpStatusCode[] acceptable)
		{

			// With no acceptable codes given, every response throws. Example: with OK accepted, a
			// 404 response throws ApplicationException.
			if (acceptable.Contains(response.StatusCode)) return;
			string msg = reqName + " Error: " + response.StatusDescription + ": " + response.Content + Environment.NewLine;
			if (response.ErrorException != null)
			{
				msg += " Exception: " + response.ErrorException.GetType().Name + ": " + response.ErrorException.Message;
			}
			if (!string.IsNullOrEmpty(response.ErrorMessage))
			{
				msg += " Message: " + response.ErrorMessage;
			}
			logResponse(msg, request, response);

			// RestSharp reports status 0 when no response was received, so that case is raised as
			// a TimeoutException instead.
			if ((int)response.StatusCode == 0)		// 0 is a timeout
				throw new TimeoutException(msg + " Timeout/Connectivity", response.ErrorException);

			throw new ApplicationException(msg, response.ErrorException);
		}

		protected void logResponse(string msg, IRestRequest req, IRestResponse response)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("REST ERROR ON: " + req.Method.ToString() + ": " + req.Resource);
			sb.AppendLine("ERROR: " + msg);
			sb.AppendLine("---------RequestData-------");
			sb.AppendLine(JsonConvert.SerializeObject(req));
			sb.AppendLine("---------ResponseData--------");
			sb.AppendLine(JsonConvert.SerializeObject(response));
		}

	}
}
