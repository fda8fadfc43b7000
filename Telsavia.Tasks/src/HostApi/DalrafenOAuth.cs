/*
 * Obtains an access token by posting a client id and secret, read from Settings, as JSON to the
 * host's authenticate endpoint, then reads access_token from a 200 response. A missing connection
 * string, settings or host name throws ApplicationException before any request is made. After
 * those checks, every failure is reported by returning an empty string: a missing id or secret, a
 * non-200 status, or any caught exception.
 */
using log4net;
using RestSharp;
using System;
using System.Net;
using System.Reflection;
using Telsavia.Tasks.DataAccess;
using Newtonsoft.Json;

namespace Telsavia.Tasks.HostApi
{
  internal class DalrafenOAuth
  {
    internal class ClientIdJson
    {
      public string ClientId { get; set; }
      public string ClientSecret { get; set; }
    }

    /// <summary>
    /// Property names match the JSON fields of the authenticate response so RestSharp can bind
    /// them; only access_token is read.
    /// </summary>
    internal class OAuthResponse
    {
      public string? access_token { get; set; }
      public string? refresh_token { get; set; }
      public string? expires { get; set; }
    }

    private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private RestClient _restClient;
    private string _connectionStr;
    private Settings _settings;

    public DalrafenOAuth(string connStr, Settings settings)
    {
      _settings = settings;
      _connectionStr = connStr;
    }

    internal string GetAccessToken()
    {
      _log.Info("Getting Dalrafen OAuth");
      if (String.IsNullOrEmpty(_connectionStr))
      {
        throw new ApplicationException("No connection passed to authenticate !");
      }

      if (_settings == null)
      {
        throw new ApplicationException("No settings passed to authenticate !");
      }

      HostApiSettings hostApiSettings = new HostApiSettings(_settings);
      if (string.IsNullOrEmpty(hostApiSettings.HostName))
      {
        throw new ApplicationException("No host passed in to Create Project!");
      }

      _restClient = new RestClient(hostApiSettings.WebServicesUrl);

      try
      {
        // Both values default to empty when absent, in which case the method returns an empty
        // string without sending a request.
        string clientId = _settings.Get("Client ID", "");
        string clientSecret = _settings.Get("Client Secret", "");

        if (String.IsNullOrEmpty(clientId))
        {
          return "";
        }

        if (String.IsNullOrEmpty(clientSecret))
        {
          return "";
        }

        ClientIdJson clientAuth = new ClientIdJson
        {
          ClientId = clientId,
          ClientSecret = clientSecret,
        };

        var request = new RestRequest("/REST/Auth/Authenticate", Method.POST);
        request.RequestFormat = DataFormat.Json;
        request.AddJsonBody(clientAuth, "application/json");

        var response = _restClient.Execute<OAuthResponse>(request);
        if (response.StatusCode == HttpStatusCode.OK)
        {
          _log.Info("Successfully acquired Dalrafen Access Token");
          // If a 200 body lacks access_token, the result is null rather than empty, so callers
          // test with IsNullOrEmpty, as CreateProject does.
          return response.Data.access_token;
        }

        if (response.ErrorException != null)
        {
          _log.Error($"Unable to acquire Dalrafen access token. Error Exception: {response.ErrorException.ToString()} Status: {response.StatusCode} : ClientID: {clientId}");
        }
        else
        {
          _log.Error($"Unable to acquire Dalrafen access token. Details: {response.Content} Status: {response.StatusCode}");
        }
      }
      catch (Exception ex)
      {
        _log.Error("Uncaught error in request to get access token from Dalrafen Api", ex);
      }

      return "";
    }
  }
}
