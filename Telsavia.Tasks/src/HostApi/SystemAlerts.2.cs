/*
 * Raises and clears system alerts on the host web service. Send POSTs a SystemAlert to
 * /REST/SystemAlerts/Send, and Clear PUTs a SystemAlertCleared to /REST/SystemAlerts/Clear. Each
 * request carries a service token in the Token header and a JSON body. Both methods rely on the
 * HostApiSettings given to the constructor and report success as a bool, logging request failures
 * rather than throwing. Each call creates its own RestClient from the settings' web services URL.
 */
using Dalrafen.Tasks.Helpers;
using log4net;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Net;
using System.Reflection;

namespace Telsavia.Tasks.HostApi
{
    internal class SystemAlerts
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private RestClient _restClient;
        private HostApiSettings _settings;

        /// <summary>
        /// A null settings is logged but still stored, so Send and Clear need a non-null value when
        /// they read HostName.
        /// </summary>
        public SystemAlerts(HostApiSettings settings)
        {

            if(settings == null)
            {
                _log.Error("No Settings passed into the system alerts api!");
            }
            _settings = settings;

        }

        /// <summary>
        /// Accepts 200 or 201 as success. Any other status, including a transport failure recorded
        /// in ErrorException, is logged with the host name and returns false.
        /// </summary>
        internal bool Send(SystemAlert alert)
        {
            _log.Info("Send System Alert");
            // This check sits outside the try block, so its exception goes to the caller instead
            // of becoming false.
            if (String.IsNullOrEmpty(_settings.HostName))
            {
                throw new ApplicationException("No host passed in to Send System Alerts!");
            }

            _restClient = new RestClient(_settings.WebServicesUrl);
            try
            {                
                var request = new RestRequest("/REST/SystemAlerts/Send", Method.POST);
                // The token comes from SecurityHelper rather than DalrafenOAuth, so no client ID
                // or secret is read here.
                request.AddHeader("Token", SecurityHelper.GenerateServiceToken());
                request.RequestFormat = DataFormat.Json;
                request.AddJsonBody(alert);

                IRestResponse response = _restClient.Execute(request);

                if (response.StatusCode == HttpStatusCode.OK ||
                    response.StatusCode == HttpStatusCode.Created)
                {
                    _log.Info("Successfully sent system alert");
                    return true;
                }
                else
                {
                    if (response.ErrorException != null)
                    {
                        _log.Error($"Unable to send system alert for {_settings.HostName}. Error Exception: {response.ErrorException.ToString()} Status: {response.StatusCode}");
                    }
                    else
                    {
                        _log.Error($"Unable to send system alert for {_settings.HostName}. Details: {response.Content} Status: {response.StatusCode}");
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error("Uncaught error in request send system alerts Api", e);
            }
            return false;
        }

        /// <summary>
        /// Unlike Send, only 200 counts as success, so a 201 reply is logged as a failure and
        /// returns false.
        /// </summary>
        internal bool Clear(SystemAlertCleared clearedDetails)
        {
            _log.Info("Clear System Alert");
            if (String.IsNullOrEmpty(_settings.HostName))
            {
                throw new ApplicationException("No host passed in to Clear System Alerts!");
            }

            _restClient = new RestClient(_settings.WebServicesUrl);
            try
            {
                var request = new RestRequest("/REST/SystemAlerts/Clear", Method.PUT);
                request.AddHeader("Token", SecurityHelper.GenerateServiceToken());
                request.RequestFormat = DataFormat.Json;                
                request.AddJsonBody(clearedDetails);

                IRestResponse response = _restClient.Execute(request);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    _log.Info("Successfully cleared system alert");
                    return true;
                }
                else
                {
                    if (response.ErrorException != null)
                    {
                        _log.Error($"Unable to clear system alert for {_settings.HostName}. Error Exception: {response.ErrorException.ToString()} Status: {response.StatusCode}");
                    }
                    else
                    {
                        _log.Error($"Unable to clear system alert for {_settings.HostName}. Details: {response.Content} Status: {response.StatusCode}");
                    }                    
                }
            }
            catch (Exception e)
            {
                _log.Error("Uncaught error in request to send system alerts Api", e);
            }
            return false;
        }
    }
}
