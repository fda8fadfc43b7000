/*
 * Asks the host's health service to refresh its model metric summaries and logs how long the call
 * took. BuildSummary gets a service client and a login header from the shared service factory and
 * helper. It stops with false if either is missing and turns any exception into a logged false.
 */
using log4net;
using System;
using System.Reflection;

namespace Telsavia.Tasks.HostApi
{
    class ModelMetricSummary
    {
        #region Members

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private HostApiSettings _settings;

        #endregion

        internal ModelMetricSummary(HostApiSettings settings)
        {
            // Null settings are only logged; they are still stored, and BuildSummary then fails
            // inside its try block and returns false.
            if(settings == null) log.Error("No Settings passed into the model metrics summary!");
            this._settings = settings;
        }

        #region Refresh Model Metrics

        public bool BuildSummary()
        {
            try
            {
                if (string.IsNullOrEmpty(this._settings.HostName)) throw new ApplicationException("No host passed in to Model Metrics Summary!");

                log.Info("Updating Model Metric Summaries Request..." + this._settings.HostName);

                // The timer starts before the client and header are created, so the logged span
                // covers login as well as the refresh call.
                DateTime callStart = DateTime.Now;

                HealthService.HealthServicesSoapClient client = Dalrafen.ServiceFactory.GetHealthServices(this._settings.HostName, this._settings.UseSSL);

                HealthService.DalrafenServiceHeader header = (HealthService.DalrafenServiceHeader)DalrafenServiceHelper.GetDalrafenServiceHeader(this._settings.HostName, Dalrafen.ServiceFactory.EndpointTypeEnum.DalrafenHealth);

                if (header == null)
                {
                    log.Warn("Unable to update model metrics summaries because the server login connection failed.");
                    return false;
                }

                if (client == null)
                {
                    log.Warn("Unable to refresh model metric summaries because the health services client connection failed.");
                    return false;
                }

                client.RefreshModelMeticsSummary(header);

                TimeSpan callTime = DateTime.Now - callStart;

                log.Info("Updating Model Metric Summaries Request Completed. TimeSpan: " + callTime.ToString());

            }
            catch(Exception ex)
            {
                // Exceptions end here, including the one thrown for a missing host name, so
                // callers see only true or false.
                log.Error("Exception during refresh of Metrics Summaries Request. Check webservices log for more information.", ex);
                return false;
            }

            return true;
        }

        #endregion
    }
}
