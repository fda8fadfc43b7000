/*
 * Sends and clears system alerts through the host's REST web services. Each call builds a fresh
 * REST client from the settings' web services URL, attaches a newly generated service token and
 * posts the payload as JSON. It returns true only for an accepted status; request errors and
 * exceptions are logged and become false, while a missing host name throws to the caller. The two
 * methods share only the settings and the client field, which each call overwrites, so they need
 * no call order.
 */
using System;
using System.Reflection;
using Telsavia.Tasks.HostApi;
using log4net;
using RestSharp;

namespace Telsavia.Tasks.HostApi
{
    class SystemAlerts
    {
        #region Members

        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private RestClient _restClient;
        private HostApiSettings _settings;

        #endregion

        public SystemAlerts(HostApiSettings settings)
        {
            // Null settings are only logged; either method then throws on its first settings
            // access, before its try block.
            if (settings == null) _log.Error("No Settings passed into the system alerts api!");

            _settings = settings;
        }

        #region public methods

        internal bool Send(SystemAlert alert)
        {
            _log.Debug("Send System Alert");
            // The host check sits outside the try, so this ApplicationException reaches the caller
            // instead of turning into false.
            if (string.IsNullOrEmpty(this._settings.HostName)) throw new ApplicationException("No host passed in to Send System Alerts!");

            _restClient = new RestClient(_settings.WebServicesUrl);

            try
            {
                RestRequest request = new RestRequest("/REST/SystemAlerts/Send", Method.POST);
                request.AddHeader("Token", Dalrafen.Tasks.Helpers.SecurityHelper.GenerateServiceToken());
                request.RequestFormat = DataFormat.Json;
                request.AddJsonBody(alert);

                IRestResponse response = _restClient.Execute(request);

                // Send accepts both 200 and 201, while Clear accepts only 200.
                if (response.StatusCode == System.Net.HttpStatusCode.OK || response.StatusCode == System.Net.HttpStatusCode.Created)
                {
                    _log.Debug("Successfully sent system alert");
                    return true;
                }
                else if (response.ErrorException != null)
                {
                    // A set ErrorException means the request itself failed, so that exception is
                    // logged. Otherwise the server answered, and its body is logged with the
                    // status.
                    _log.Error(String.Format("Unable to send system alert for {0}. Error Exception: {1} Status: {2}",
                                                            this._settings.HostName, response.ErrorException.ToString(), response.StatusCode));
                }
                else
                {
                    _log.Error(String.Format("Unable to send system alert for {0}. Details: {1} Status: {2}",
                                                           this._settings.HostName, response.Content, response.StatusCode));
                }
            }
            catch (Exception e)
            {
                _log.Error("Uncaught error in request send system alerts Api", e);
            }

            return false;
        }

        internal bool Clear(SystemAlertCleared clearedDetails)
        {
            _log.Debug("Clear System Alert");
            if (string.IsNullOrEmpty(this._settings.HostName)) throw new ApplicationException("No host passed in to Clear System Alerts!");

            _restClient = new RestClient(_settings.WebServicesUrl);

            try
            {
                // Clearing uses PUT rather than POST, and a 201 reply here counts as failure.
                RestRequest request = new RestRequest("/REST/SystemAlerts/Clear", Method.PUT);
                request.AddHeader("Token", Dalrafen.Tasks.Helpers.SecurityHelper.GenerateServiceToken());
                request.RequestFormat = DataFormat.Json;
                request.AddJsonBody(clearedDetails);

                IRestResponse response = _restClient.Execute(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    _log.Debug("Successfully cleared system alert");
                    return true;
                }
                else if (response.ErrorException != null)
                {
                    _log.Error(String.Format("Unable to clear system alert for {0}. Error Exception: {1} Status: {2}",
                                                            this._settings.HostName, response.ErrorException, response.StatusCode));
                }
                else
                {
                    _log.Error(String.Format("Unable to clear system alert for {0}. Details: {1} Status: {2}",
                                                           this._settings.HostName, response.Content, response.StatusCode));
                }
            }
            catch (Exception e)
            {
                // Any exception while building or executing the request is logged, and the method
                // falls through to false.
                _log.Error("Uncaught error in request to send system alerts Api", e);
            }

            return false;
        }

        #endregion
    }
}
