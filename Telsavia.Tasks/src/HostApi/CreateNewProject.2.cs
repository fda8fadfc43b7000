/*
 * Sends a new project to the host web service. CreateProject reads the host settings, checks the
 * project fields, fetches an access token through DalrafenOAuth, and POSTs the project as JSON to
 * /REST/Project. The outcome comes back as a bool, and failures are logged rather than thrown. The
 * one exception is a missing host name, which throws before any request is made. Each call builds
 * its own RestClient, so the stored client only holds the one from the latest call.
 */
using Telsavia.Tasks.DataAccess;
using log4net;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Net;
using System.Reflection;

namespace Telsavia.Tasks.HostApi
{
    internal class CreateNewProject
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private RestClient _restClient;
        private string _connectionStr;
        private Settings _settings;

        public CreateNewProject(string connStr, Settings settings)
        {
            _connectionStr = connStr;
            _settings = settings;
        }

        /// <summary>
        /// Returns true only for an HTTP 200 or 201 reply. Validation errors and an empty token
        /// arrive as ApplicationException, and every other exception is caught as well, so all of
        /// them end in a logged error and false. A transport failure shows up as a non-success
        /// status with ErrorException set.
        /// </summary>
        internal bool CreateProject(NewProject project)
        {
            _log.Info($"Create Project : Started");
            HostApiSettings hostApiSettings = new HostApiSettings(_settings);

            // This check runs before the try block, so its exception reaches the caller instead of
            // being turned into false.
            if (String.IsNullOrEmpty(hostApiSettings.HostName))
            {
                throw new ApplicationException("No host passed in to Create Project!");
            }

            _restClient = new RestClient(hostApiSettings.WebServicesUrl);

            try
            {
                // A failed check throws an ApplicationException, which the first catch below logs
                // before the method returns false.
                if (!validate(project))
                {
                    return false;
                }
                // A fresh token is requested for each project. GetAccessToken reports failures
                // inside its request as an empty string, and this code turns that into an
                // exception.
                DalrafenOAuth dalrafenOAuth = new DalrafenOAuth(_connectionStr, _settings);
                string accessToken = dalrafenOAuth.GetAccessToken();
                if (string.IsNullOrEmpty(accessToken))
                {
                    throw new ApplicationException("Unable to get access token for client api");
                }
                RestRequest request = new RestRequest("/REST/Project", Method.POST);
                request.AddHeader("Token", accessToken);
                request.RequestFormat = DataFormat.Json;
                request.AddJsonBody(project);

                IRestResponse response = _restClient.Execute(request);

                if (response.StatusCode == HttpStatusCode.OK || 
                    response.StatusCode == HttpStatusCode.Created )
                {
                    _log.Info("Successfully added new project " + project.Name);
                    return true;
                }
                else
                {
                    if (response.ErrorException != null)
                    {
                        _log.Error($"Unable to add new project {project.Name} to Dalrafen. Error Exception: {response.ErrorException.ToString()} Status: {response.StatusCode}");
                    }
                    else
                    {
                        _log.Error($"Unable to add new project {project.Name} to Dalrafen. Details: {response.Content} Status: {response.StatusCode}");
                    }
                }
            }
            catch (ApplicationException e)
            {
                _log.Error("Unable to add new project", e);
            }
            catch (Exception e)
            {
                _log.Error("Uncaught error in request to add new project Api", e);
            }
            return false;
        }

        /// <summary>
        /// Checks the fields the host needs: name, project type, Revit version, and a BIM360
        /// project when the type is BIM360Docs in any letter case. Any missing value throws an
        /// ApplicationException that names it, so true is the only value returned.
        /// </summary>
        private bool validate(NewProject project)
        {
            if (String.IsNullOrEmpty(project.Name))
            {
                throw new ApplicationException("Must specify Projec Name!");
            }
            if (String.IsNullOrEmpty(project.ProjectType))
            {
                throw new ApplicationException("Must specify Project Type!");
            }
            if ((project.ProjectType.ToUpper() == "BIM360DOCS") && (String.IsNullOrEmpty(project.BIM360Project)))
            {
                throw new ApplicationException("Must specify BIM360 Project!");
            }
            if (String.IsNullOrEmpty(project.ExternalProjectRevitVersion))
            {
                throw new ApplicationException("Must specify Revit Version!");
            }
            
            return true;
        }
    }
}
