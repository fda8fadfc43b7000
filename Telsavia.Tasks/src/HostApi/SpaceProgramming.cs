/*
 * Asks the host's web services to take a space planning snapshot for each active project in the
 * database. Send loads all projects through the project service and posts one tokenised request
 * per active project over a single REST client. It counts the OK replies and reports success only
 * when every active project got one.
 */
using System;
using System.Net;
using System.Reflection;
using Telsavia.Tasks.DataServices;
using log4net;
using RestSharp;

namespace Telsavia.Tasks.HostApi
{
    class SpaceProgramming
    {
        #region members

        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private RestClient _restClient;
        private string _connectionStr;
        private HostApiSettings _settings;

        #endregion

        #region constructor

        /// <summary>
        /// Null settings are logged but kept; Send then throws on its first settings access,
        /// outside any catch.
        /// </summary>
        public SpaceProgramming(string connStr, HostApiSettings settings)
        {
            if (settings == null) _log.Error("No Settings passed into the space planning snapshot!");

            _settings = settings;
            _connectionStr = connStr;
        }

        #endregion

        #region public methods

        internal bool Send()
        {
            _log.Info("Send Space Planning Snapshot");
            // This check and the project load run before the per-project try, so their exceptions
            // reach the caller.
            if (string.IsNullOrEmpty(_settings.HostName)) throw new ApplicationException("No host passed in to Space Planning Snapshot!");

            var projectService = new DataServices.ProjectService(_connectionStr);
            var totalProjects = projectService.GetAllProjects();

            var successCount = 0;
            var totalCount = 0;

            _restClient = new RestClient(_settings.WebServicesUrl);

            foreach (Project project in totalProjects)
            {
                try
                {
                    // Inactive projects are skipped before counting, so they affect neither count.
                    if (!project.Active) continue; // don't snapshot archived

                    totalCount++;

                    RestRequest request = new RestRequest("/REST/SpaceProgramming/" + project.ExternalId + "/snapshot", Method.POST);
                    // A new service token is generated for each request, not once per run.
                    request.AddHeader("Token", Dalrafen.Tasks.Helpers.SecurityHelper.GenerateServiceToken());
                    IRestResponse response = _restClient.Execute(request);

                    // Only 200 counts as success. A failed request shows up in ErrorException; any
                    // other status is logged with the reply body.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        _log.Info("Successfully sent snapshot command for project : " + project.Name);
                        successCount++;
                    }
                    else if (response.ErrorException != null)
                    {
                        _log.Error(String.Format("Unable to send space planning snapshot command for {0}. Project: {1}. Error Exception: {2} Status: {3}",
                                                                _settings.HostName, project.Name, response.ErrorException.ToString(), response.StatusCode));
                    }
                    else
                    {
                        _log.Error(String.Format("Unable to send space planning snapshot command for {0}. Project: {1}. Details: {2} Status: {3}",
                                                               _settings.HostName, project.Name, response.Content, response.StatusCode));
                    }
                }
                catch (Exception e)
                {
                    // A failing project is logged and the loop goes on. If the exception came
                    // after totalCount was raised, the project stays counted but unsent, so the
                    // run returns false.
                    _log.Error("Uncaught error in request to send space planning snapshots", e);
                }
            }

            if (successCount < totalCount)
            {
                _log.Error(String.Format("{0}/{1} projects were sent space snapshots", successCount, totalCount));
            }

            // Five active projects with four OK replies log "4/5" and return false; with no active
            // projects both counts are 0 and the result is true.
            return successCount == totalCount;
        }

        #endregion
    }
}
