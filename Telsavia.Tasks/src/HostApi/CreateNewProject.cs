/*
 * Posts a new project as JSON to the host web services, after validating it and obtaining an
 * access token through DalrafenOAuth. CreateProject builds its RestClient from HostApiSettings on
 * each call and sends the token in a Token header. It returns true only for 200 or 201. Validation
 * failures and a missing token are raised as ApplicationException and turned into a logged false
 * within the same method. NewBIM360Project presets the project type and a normalized version value
 * for callers building that kind of project.
 */
using log4net;
using RestSharp;
using System;
using System.Net;
using System.Reflection;
using Telsavia.Tasks.DataAccess;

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

    internal bool CreateProject(NewProject project)
    {
      _log.Info("Create Project : Started");

      // A missing host name is thrown before the try block. Unlike the other failures, it
      // therefore propagates to the caller instead of becoming false.
      HostApiSettings hostApiSettings = new HostApiSettings(_settings);
      if (string.IsNullOrEmpty(hostApiSettings.HostName))
      {
        throw new ApplicationException("No host passed in to Create Project!");
      }

      _restClient = new RestClient(hostApiSettings.WebServicesUrl);

      try
      {
        // validate reports each failure by throwing ApplicationException, which the first catch
        // below logs before the method returns false.
        if (!validate(project))
        {
          return false;
        }

        // A new token is requested for every project created. An empty token means the client id
        // or secret is missing, or authentication failed.
        DalrafenOAuth dalrafenOAuth = new DalrafenOAuth(_connectionStr, _settings);
        string accessToken = dalrafenOAuth.GetAccessToken();
        if (string.IsNullOrEmpty(accessToken))
        {
          throw new ApplicationException("Unable to get access token for client api");
        }

        var request = new RestRequest("/REST/Project", Method.POST);
        request.AddHeader("Token", accessToken);
        request.RequestFormat = DataFormat.Json;
        request.AddJsonBody(project, "application/json");

        var response = _restClient.Execute(request);
        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
        {
          _log.Info($"Successfully added new project {project.Name}");
          return true;
        }

        if (response.ErrorException != null)
        {
          _log.Error($"Unable to add new project {project.Name} to Dalrafen. Error Exception: {response.ErrorException.ToString()} Status: {response.StatusCode}");
        }
        else
        {
          _log.Error($"Unable to add new project {project.Name} to Dalrafen. Details: {response.Content} Status: {response.StatusCode}");
        }
      }
      catch (ApplicationException ax)
      {
        _log.Error("Unable to add new project", ax);
      }
      catch (Exception ex)
      {
        _log.Error("Uncaught error in request to add new project Api", ex);
      }

      return false;
    }


    /// <summary>
    /// Checks run in order and stop at the first failure. The project type is compared in upper
    /// case, so a type of "bim360docs" also requires BIM360Project to be set.
    /// </summary>
    private bool validate(NewProject project)
    {
      if (string.IsNullOrEmpty(project.Name))
      {
        throw new ApplicationException("Must specify Projec Name!");
      }

      if (string.IsNullOrEmpty(project.ProjectType))
      {
        throw new ApplicationException("Must specify Project Type!");
      }

      if ((project.ProjectType.ToUpper() == "BIM360DOCS") && string.IsNullOrEmpty(project.BIM360Project))
      {
        throw new ApplicationException("Must specify BIM360 Project!");
      }

      if (string.IsNullOrEmpty(project.ExternalProjectRevitVersion))
      {
        throw new ApplicationException("Must specify Revit Version!");
      }

      return true;
    }

  }


  internal class NewBIM360Project : NewProject
  {

    public NewBIM360Project(string name, string bim360Project, string revitVersion, string projectTemplate) : base(name, projectTemplate)
    {
      BIM360Project = bim360Project;
      ProjectType = "BIM360Docs";
      ExternalProjectRevitVersion = validateRevitVersion(revitVersion);
    }

    /// <summary>
    /// Uses long.Parse. A value below 2020, such as "2019", becomes "2026", while "2025" is kept as
    /// it is. Null, empty or non-numeric input throws and falls through to the final return of
    /// "2023".
    /// </summary>
    private string validateRevitVersion(string revitVersion)
    {
      try
      {
        if (long.Parse(revitVersion) < 2020)
        {
          return "2026";
        }

        return revitVersion;
      }
      catch
      {
        // fall through to default rather than handle it
      }

      return "2023";
    }

  }


}
