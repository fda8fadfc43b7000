/*
 * Sends a PUT request to a fixed base address, with the caller's payload as a plain-text body and
 * a caller-supplied resource path, optionally narrowed by a dateAfter query built from the last
 * scan time. Get hands back the raw RestSharp response through its ref argument.
 * GetChangedProjects instead deserializes a 200 body into a list of ChangedProjects. Both return
 * true only on HTTP 200, and false on 403, on any other status, or when an exception is caught.
 * The flag set in the constructor decides whether request and response details are logged through
 * FormatResponseShort.
 */
using log4net;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Reflection;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.Globalization;
using Telsavia.Tasks.HostApi.Models;
using Dalrafen.SkyScraperApiProxy;

namespace Telsavia.Tasks.HostApi
{

  public class BIM360SyncToCentralChanges
  {
    private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Read by both request methods. When true, they log the outgoing payload and a summary of the
    /// response, and that summary can include response content.
    /// </summary>
    private readonly bool _enableVerboseLoggingOfRequestApis;

    public BIM360SyncToCentralChanges(bool enableVerboseReqResponseLogging)
    {
      _enableVerboseLoggingOfRequestApis = enableVerboseReqResponseLogging;
    }

    /// <summary>
    /// The ref response is assigned only after Execute returns, so an exception thrown earlier
    /// leaves the caller's value as it was passed in. Callers should rely on the returned bool,
    /// which is true only for 200.
    /// </summary>
    internal bool Get(string payload, string clientSiteReq, DateTime? dateTimeLastScanned, ref IRestResponse response)
    {
      try
      {
        var baseUrl = "https://auth.company.example";
        var webServicesClient = new RestClient(baseUrl);
        var startTime = DateTime.Now;

        if (_enableVerboseLoggingOfRequestApis)
        {
          _log.Info($"Sending {baseUrl} request for modified projects " + payload);
        }

        string requestDetails = clientSiteReq;
        if (dateTimeLastScanned.HasValue)
        {
          // Subtracting one day widens the window, so changes made on the day before the last scan
          // are requested again. Only the date part is sent, formatted with the invariant culture
          // so the text is yyyy-MM-dd whatever the machine locale.
          var dateAfter = dateTimeLastScanned.Value.AddDays(-1);
          var formatterString = dateAfter.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
          // The query is appended with '?', so clientSiteReq must not already carry a query
          // string.
          requestDetails += string.Format("?dateAfter={0}", formatterString);
        }
        var request = new RestRequest(requestDetails, Method.PUT);
        request.AddHeader("Content-Type", "text/plain");
        request.AddParameter("text/plain", payload, ParameterType.RequestBody);

        response = webServicesClient.Execute(request);

        if (_enableVerboseLoggingOfRequestApis)
        {
          _log.Info(FormatResponseShort($"Received {baseUrl} Response", response));
        }

        if (response.StatusCode == HttpStatusCode.OK)
        {
          return true;
        }
        if (response.StatusCode == HttpStatusCode.Forbidden)
        {
          _log.Warn($"Request is forbidden.  No retry.", response.ErrorException);
          return false;
        }
      }
      catch (Exception ex)
      {
        _log.Error("Uncaught error in request to project web hooks modification dates Api", ex);
      }

      return false;
    }

    internal bool GetChangedProjects(string payload, string clientSiteReq, DateTime? dateTimeLastScanned, ref List<ChangedProjects>? data)
    {
      try
      {
        var baseUrl = "https://auth.company.example";
        var webServicesClient = new RestClient(baseUrl);
        var startTime = DateTime.Now;

        if (_enableVerboseLoggingOfRequestApis)
        {
          _log.Info($"Sending {baseUrl} request for modified projects " + payload);
        }

        string requestDetails = clientSiteReq;
        if (dateTimeLastScanned.HasValue)
        {
          var dateAfter = dateTimeLastScanned.Value.AddDays(-1);
          var formatterString = dateAfter.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
          requestDetails += string.Format("?dateAfter={0}", formatterString);
        }
        var request = new RestRequest(requestDetails, Method.PUT);
        request.AddHeader("Content-Type", "text/plain");
        request.AddParameter("text/plain", payload, ParameterType.RequestBody);

        var response = webServicesClient.Execute(request);

        if (_enableVerboseLoggingOfRequestApis)
        {
          _log.Info(FormatResponseShort($"Received {baseUrl} Response", response));
        }

        if (response.StatusCode == HttpStatusCode.OK)
        {
          // A 200 body is read as a JSON array. A body of the literal null sets data to null while
          // true is still returned. Malformed JSON throws, lands in the catch and gives false.
          data = JsonConvert.DeserializeObject<List<ChangedProjects>>(response.Content);
          return true;
        }
        if (response.StatusCode == HttpStatusCode.Forbidden)
        {
          _log.Warn($"Request is forbidden.  No retry.", response.ErrorException);
          return false;
        }

        // Any status other than 200 or 403 reaches this line and is logged with its content before
        // false is returned.
        _log.Warn($"Request returned bad response data. Response Status = {response.StatusCode}, Content = {response.Content}");
      }
      catch (Exception ex)
      {
        _log.Error("Uncaught error in request to project web hooks modification dates Api", ex);
      }
      return false;
    }

    /// <summary>
    /// Builds a multi-line log summary of the URI, status and filtered content, followed by up to
    /// three error lines. Any exception while building it, such as a null ResponseUri, is
    /// swallowed, and a short fallback built only from msg is returned instead.
    /// </summary>
    public string FormatResponseShort(string msg, IRestResponse response)
    {      
      try
      {        
        var cleanContent = ResponseFormatter.getFilteredResponseContent(response.ContentType, response.Content);
        var responseUri = response.ResponseUri.IsAbsoluteUri ? response.ResponseUri.AbsoluteUri.ToString() : response.ResponseUri.ToString();
        string retVal = $"{msg} {Environment.NewLine}     Response: {responseUri} {Environment.NewLine}     Status: {response.StatusDescription}({response.StatusCode}) {Environment.NewLine}      Content: {cleanContent}";

        var serverErrorMessage = ResponseFormatter.GetJSONErrorFromResponse(response.Content);
        if (!string.IsNullOrEmpty(serverErrorMessage))
        {
          retVal += $"{Environment.NewLine}     Error Message: {serverErrorMessage}";
        }

        if (!string.IsNullOrEmpty(response.ErrorMessage))
        {
          retVal += $"{Environment.NewLine}     Error Message: {response.ErrorMessage}"; ;
        }

        if (response.ErrorException != null)
        {
          retVal += $"{Environment.NewLine}     Error Exception: {response.ErrorException.Message}";
        }

        return retVal;
      }
      catch
      {
        return string.IsNullOrEmpty(msg) ? "Unknown response" : $"{msg} - Unknown Response";
      }
    }

  }
}
