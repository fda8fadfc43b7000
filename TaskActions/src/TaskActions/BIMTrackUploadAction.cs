using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using TaskActionAPI;
using RestSharp;
using System.Web;
using Newtonsoft.Json.Linq;

namespace TaskActions
{
  /// <summary>
  /// A class that handles uploading of files to BIM Track.
  /// </summary>
  public class BIMTrackUploadAction : ITaskActionProcessor
  {
    /// <summary>
    /// Gets the name used when invoking the plugin from the command line.
    /// </summary>
    /// <returns>Action name</returns>
    public string GetName()
    {
      return "BIMTrack Upload";
    }

    /// <summary>
    /// Gets the name used for the task in the UI.
    /// </summary>
    /// <returns>Action display name</returns>
    public string GetDisplayName()
    {
      return "Newforma Konekt Upload";
    }

    /// <summary>
    /// Gets a value indicating whether this plugin is synchronous (i.e. can
    /// this plugin be executed as a WAR request, or does it need to run locally)
    /// </summary>
    /// <returns></returns>
    public bool GetIsSynchronous(TaskActionConfig actionConfig)
    {
      return false;
    }

    /// <summary>
    /// Gets the OAuth User "ID" in the eWS UI. If null, this action does not require credentials.
    /// If the action uses OAuth, this function will be used to determine if the "OAuth/Authorize"
    /// link is available.
    /// </summary>
    /// <param name="actionConfig">The action configuration.</param>
    /// <returns>BIM Track username</returns>
    public string GetOAuthUser(TaskActionConfig actionConfig)
    {
      // Caches the token in the field as a side effect, so a later call that reads _oauthToken
      // sees the token for the current project. Null maps to an empty string, not null, so the
      // caller gets "no user" rather than "no credentials needed".
      _oauthToken = actionConfig.GetToken("BIMTrack", actionConfig.CurrentProjectId);
      return _oauthToken == null ? string.Empty : _oauthToken.AuthenticatedBy;
    }

    /// <summary>
    /// Returns true to test before running Upload action (so that we don't waste a resource to upload
    /// to BIM Track just to discover after the upload that it is not properly configured)
    /// </summary>
    /// <returns>True, always</returns>
    public bool TestBeforeExecute()
    {
      return true;
    }

    /// <summary>
    /// Tests whether the configuration works.
    /// </summary>
    /// <param name="action">The action.</param>
    /// <param name="message">The message.</param>
    /// <returns>
    /// True, if new configuration valid
    /// </returns>
    public bool TestConfiguration(TaskActionConfig action, out string message)
    {
      var log = new StringBuilder();  // Log that keeps track of testing
      var result = Initialize(log, action);

      message = log.ToString();

      return result;
    }

    /// <summary>
    /// Performs the upload to BIM Track.
    /// </summary>
    /// <param name="action">The action.</param>
    /// <param name="task">The task.</param>
    /// <param name="message">The message.</param>
    /// <returns>True if successful, otherwise false</returns>
    public bool Execute(TaskActionConfig action, TaskActionAPI.Task task, out string message)
    {
      var builder = new StringBuilder();

      if (Initialize(builder, action))
      {
        foreach (var f in task.OutputFiles)
        {
          // Make sure that the file is IFC
          if (f.EndsWith(".ifc", StringComparison.OrdinalIgnoreCase) ||
              f.EndsWith(".ifczip", StringComparison.OrdinalIgnoreCase))
          {
            // The return value of UploadSimple is ignored; a failure surfaces only as an exception
            // thrown out of Execute.
            UploadSimple(builder, f);
          }
          else
          {
            builder.AppendLine("Unable to upload the file to BIMTrack: " + f);
          }
        }

        message = builder.ToString();
        // Returns true once initialization passed, even when some files were skipped as non-IFC;
        // those files are only reported in the message.
        return true;
      }
      else
      {
        message = builder.ToString();
        return false;
      }
    }

    /// <summary>
    /// Executes a method of an action for the client - typically retrieves configuration variables.
    /// </summary>
    /// <param name="actionConfig">The action config.</param>
    /// <param name="methodName">Method name to execute</param>
    /// <param name="log">Returns logging text</param>
    /// <returns>
    /// JSON as string
    /// </returns>
    public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
    {
      // Build the log
      StringBuilder builder = new StringBuilder();

      // Method names are matched in lower case, so callers may use any casing; an unknown name
      // falls through to the throw at the end.
      switch (methodName.ToLower())
      {
        case "getoauthtokenconfigured":
          {
            _oauthToken = actionConfig.GetToken("BIMTrack", actionConfig.CurrentProjectId);

            log = builder.ToString();
            if (_oauthToken != null)
              return "OAuth token available";

            // Throws instead of returning, so the caller never receives a "not available" string;
            // log is already assigned before the throw.
            throw new Exception("Error loading OAuth token");
          }

        case "gethubs":
          {
            _oauthToken = actionConfig.GetToken("BIMTrack", actionConfig.CurrentProjectId);
            if (_oauthToken == null)
              throw new Exception("Error loading OAuth token for BIM Track");

            // Get list of BIM Track hubs
            var hub = GetHubDetails(builder);

            // Create your Json string result.
            var jArray = new JArray();
            if (hub != null)
            {
              // Create your array
              var jObjOne = new JObject();
              jObjOne["Id"] = hub["Id"];
              jObjOne["Name"] = hub["Name"];

              jArray.Add(jObjOne);
            }

            // The hub count check follows the null check through short-circuit evaluation; a hub
            // dictionary always holds Id and Name, so in practice only null leads to the message.
            if (hub == null || hub.Count==0)
            {
              builder.AppendLine("No BIMTrack hubs accessible?");
            }

            log = builder.ToString();
            return jArray.ToString();
          }

        case "getallprojects":
          {
            _oauthToken = actionConfig.GetToken("BIMTrack", actionConfig.CurrentProjectId);
            if (_oauthToken == null)
              throw new Exception("Error loading OAuth token for BIM Track");

            // The hub id must be passed by the caller as "Id", usually taken from a "gethubs"
            // result.
            if (!actionConfig.Parameters.ContainsKey("Id"))
            {
              throw new Exception("Missing parameter Id which is required for retrieving project");
            }
            
            // Get list of projects
            var projectDetails = GetAllProjects(actionConfig.Parameters["Id"], builder);

            // Create your Json string result.
            var jArray = new JArray();
            // A null result from GetAllProjects (request or parse failure) is treated as an empty
            // list, so the caller gets "[]" with the reason in the log.
            foreach( Dictionary<string,string> projectInfo in projectDetails ?? new List<Dictionary<string, string>>())
            {
              // Create your array
              var jObjOne = new JObject();
              jObjOne["Id"] = projectInfo["Id"];
              jObjOne["Name"] = projectInfo["Name"];

              jArray.Add(jObjOne);
            }

            log = builder.ToString();
            return jArray.ToString();
          }
      }

      throw new Exception("Unable to retrieve action method: " + methodName);
    }

    /// <summary>
    /// Initializes the specified builder.
    /// </summary>
    /// <param name="log">The builder.</param>
    /// <param name="action">The action data</param>
    /// <returns>True if initialized</returns>
    private bool Initialize(StringBuilder log, TaskActionConfig action)
    {
      // Configuration is read before the token because the project id from it is checked first; a
      // missing "projectId" parameter fails here rather than throwing.
      if (!GetConfiguration(action))
      {
        log.AppendLine("A valid configuration cannot be found.");
        return false;
      }

      // An empty project id would produce a URL without a project segment, so it is rejected
      // before any request is made.
      if (string.IsNullOrEmpty(_projectId))
      {
        log.AppendLine("You must specify a project.");
        return false;
      }

      // Get the token
      _oauthToken = action.GetToken("BIMTrack", action.CurrentProjectId);


      if (_oauthToken == null)
      {
        log.AppendLine("You must authenticate Dalrafen with BIMTrack.");
        return false;
      }

      log.AppendLine("Checking BIMTrack Authenticated by " + _oauthToken.AuthenticatedBy);

      // Check for a bad token
      if (_oauthToken.IsInvalid)
      {
        log.AppendLine("Your BIMTrack access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.");
        return false;
      }

      try
      {
        // Get the hub information from BIM Track
        log.AppendLine("Attempting to retrieve token hub from BIMTrack");
        // Hub lookup must come before the project lookup because the project URL needs the hub id.
        _hubDetails = GetHubDetails(log);
        if(_hubDetails == null)
        {
          return false;
        }
      }
      catch (Exception)
      {
        log.AppendLine("The selected BIMTrack hub cannot be accessed.");
        return false;
      }

      try
      {
        // Get the project information from BIM Track
        log.AppendLine("Attempting to retrieve project " +_projectId+ " from BIMTrack");
        // The hub id comes from the first hub returned, not from configuration, so the configured
        // project must live in that hub or this lookup fails.
        _projectDetails = GetProjectDetails(_hubDetails["Id"], _projectId, log);
        if (_projectDetails == null)
        {
          return false;
        }
        return true;
      }
      catch (Exception)
      {
        log.AppendLine("The selected BIMTrack project cannot be accessed.");
        return false;
      }
    }

    /// <summary>
    /// Gets the details of the first BIM Track hub available to the current user
    /// </summary>
    /// <param name="log">The builder  </param>
    /// <returns>A dictionary containing Name=Display Name and ID=Actual ID of the hub/region.  Returns null if an error is encountered.</returns>
    private Dictionary<string,string> GetHubDetails(StringBuilder log)
    {
      log.AppendLine("Retrieving details of the hub from BIMTrack");
      IDictionary<string, string> headers = new Dictionary<string, string>
      {
        { "Authorization", "Bearer " + _oauthToken.AuthToken }
      };

      if (!RestHelper.GetWebRequest(_bimTrackAPI, "/v3/hubs", headers, out string response))
      {
        log.AppendLine(response);
        return null;
      }
      JArray jTokens;
      try
      {
        jTokens = JArray.Parse(response);
      }
      catch (Exception)
      {
        log.AppendLine("Unable to parse the response selected hub data");
        return null;
      }

      // An empty hub array is treated as an error and gives null, which makes Initialize fail.
      if (jTokens != null && jTokens.Count > 0)
      {
        try
        {
          // Note:  We assume only one region exists for the hub.
          var jTokensChildren = (JObject)jTokens[0];

          if (jTokensChildren !=null)
          {
            log.AppendLine("Details of the hub retrieved from BIMTrack");
            return new Dictionary<string, string>()
            {
              { "Id",jTokensChildren["Id"].ToString() },
              { "Name",jTokensChildren["Name"].ToString() }
            };
          }
          else
          {
            log.AppendLine("Hub does not contain expected info");
            return null;
          }
        }
        catch (Exception)
        {
          log.AppendLine("Unable to retrieve individual hub data");
          return null;
        }
      }
      else
      {
        log.AppendLine("Unable to parse the find hub data");
        return null;
      }
    }

    /// <summary>
    /// Retrieves the details of all projects the current user can work with within the BIMTrack Hub
    /// </summary>
    /// <param name="hubId">The id of the hub to find the projects from</param>
    /// <param name="log">The log where the actions are to be written to</param>
    /// <returns>A dictionary list containing Name=Display Name and ID=Actual ID of the projects.  Returns null if an error is encountered.</returns>
    private List<Dictionary<string,string>> GetAllProjects(string hubId, StringBuilder log)
    {
      log.AppendLine("Retrieving all of the projects from BIMTrack hub");
      IDictionary<string, string> headers = new Dictionary<string, string>
      {
        { "Authorization", "Bearer " + _oauthToken.AuthToken }
      };

      if (!RestHelper.GetWebRequest(_bimTrackAPI, "/v3/hubs/"+ hubId + "/projects", headers, out string response))
      {
        log.AppendLine(response);
        return null;
      }
      JArray jTokens;
      try
      {
        jTokens = JArray.Parse(response);
      }
      catch (Exception)
      {
        log.AppendLine("Unable to parse the response projects data");
        return null;
      }

      // Retrieve the projects
      if (jTokens!=null)
      {
        log.AppendLine("All hub projects were retrieved from BIMTrack");
        var allProjects = new List<Dictionary<string, string>>();
        // Each element is cast to JObject and must carry Id and Name; a missing key throws a
        // NullReferenceException here, and this method does not catch it.
        foreach (JObject jTokenChildren in jTokens)
        {
          allProjects.Add(new Dictionary<string, string>() { { "Id", jTokenChildren["Id"].ToString() }, { "Name", jTokenChildren["Name"].ToString() } });
        }
        return allProjects;
      }
      else
      {
        log.AppendLine("Projects were unable to be retrieved");
        return null;
      }
    }

    /// <summary>
    /// Gets the project details from BIM Track.
    /// </summary>
    /// <param name="hubId">Name of the hubId.</param>
    /// <returns>A dictionary containing Name=Display Name and ID=Actual ID of the project.  Returns null if an error is encountered.</returns>
    private Dictionary<string, string> GetProjectDetails(string hubId, string projectId, StringBuilder log)
    {
      log.AppendLine("Retrieving details of the project from BIMTrack");
      IDictionary<string, string> headers = new Dictionary<string, string>
      {
        { "Authorization", "Bearer " + _oauthToken.AuthToken }
      };

      if (!RestHelper.GetWebRequest(_bimTrackAPI, "/v3/hubs/" + hubId + "/projects/"+ projectId , headers,  out string response))
      {
        log.AppendLine(response);
        return null;
      }
      JObject jTokens;
      try
      {
        jTokens = JObject.Parse(response);
      }
      catch (Exception)
      {
        log.AppendLine("Unable to parse the response selected project data");
        return null;
      }

      //If I found the project, let's return it
      if (jTokens !=null)
      {
        log.AppendLine("Details of the project retrieved from BIMTrack");
        return new Dictionary<string, string>()
        {
          { "Id", jTokens["Id"].ToString() },
          { "Name", jTokens["Name"].ToString() }
        };
      }
      else
      {
        log.AppendLine("Project does not contain expected info");
        return null;
      }
    }

    /// <summary>
    /// Gets the project file(s) details from BIM Track.
    /// </summary>
    /// <param name="hubId">Name of the hubId.</param>
    /// <returns>File ID if found or null if filename does not exist in BIMTrack project.</returns>
    private string GetProjectFileId(string hubId, string projectId, string filename, StringBuilder log)
    {
      log.AppendLine("Retrieving details of the project files within BIMTrack");
      IDictionary<string, string> headers = new Dictionary<string, string>
      {
        { "Authorization", "Bearer " + _oauthToken.AuthToken }
      };

      //Get all project files in this project
      if (!RestHelper.GetWebRequest(_bimTrackAPI, "/v3/hubs/" + hubId + "/projects/" + projectId + "/models", headers, out string response))
      {
        log.AppendLine(response);
        return null;
      }
      JArray jTokens;
      try
      {
        jTokens = JArray.Parse(response);
      }
      catch (Exception)
      {
        log.AppendLine("Unable to parse the response selected project files");
        return null;
      }

      if (jTokens !=null)
      {
        log.AppendLine("Checking the details of the project files retrieved from BIMTrack");
        foreach (JObject fileInfo in jTokens)
        {
          //If I find a matching file, I'll return immediately with the id for uploading more revisions
          if ( fileInfo["Name"].ToString().Equals(filename,StringComparison.OrdinalIgnoreCase))
          {
            log.AppendLine(filename + " already exists in BIMTrack");
            // The first name match wins; if two models share a name, later ones are never used for
            // revisions.
            return fileInfo["Id"].ToString();
          }
        }
        log.AppendLine(filename + " does not exist in BIMTrack");
        return null;
      }
      else
      {
        log.AppendLine("Project does not contain expected info");
        return null;
      }
    }

    /// <summary>
    /// Upload the attachment to BIM Track.
    /// </summary>
    /// <param name="log">The builder.</param>
    /// <param name="uploadFilePath">The upload file path.</param>
    /// <returns>True, if successful</returns>
    private bool UploadSimple(StringBuilder log, string uploadFilePath)
    {
      //Determine if this is a new file or a new revision
      var fileInfo = new FileInfo(uploadFilePath);
      // Requires Initialize to have succeeded first: _hubDetails and _projectDetails are only set
      // there, and the file is matched by its bare name (no folder), ignoring case, against model
      // names in the project.
      var fileId = GetProjectFileId(_hubDetails["Id"], _projectDetails["Id"], fileInfo.Name, log);
      //If no file ID, we need to upload a new file.
      if (string.IsNullOrEmpty(fileId))
      {
        log.AppendLine("Uploading the new model " + fileInfo.Name + " to BIMTrack");
        IDictionary<string, string> headers = new Dictionary<string, string>()
        {
          { "Content-Type", "multipart/form-data" },
          { "Accept", "application/json" },
          { "Authorization", "Bearer " + _oauthToken.AuthToken }
        };

        //Upload the new file.
        if (!RestHelper.PostWebRequest(_bimTrackAPI, "/v3/hubs/" + _hubDetails["Id"] + "/projects/" +_projectDetails["Id"]+ "/models", headers, out string response, null, new List<FileInfo> { fileInfo }))
        {
          // Throws rather than returning false, so one failed upload stops the loop in Execute and
          // the remaining output files are not sent.
          throw new SystemException("Error uploading file: " + uploadFilePath + ": " + response);
        }
      }
      else
      {
        log.AppendLine("Uploading the new revision " + fileInfo.Name + " to BIMTrack");
        IDictionary<string, string> headers = new Dictionary<string, string>()
        {
          { "Content-Type", "multipart/form-data" },
          { "Accept", "application/json" },
          { "Authorization", "Bearer " + _oauthToken.AuthToken }
        };

        //Upload the new revision.
        if (!RestHelper.PostWebRequest(_bimTrackAPI, "/v3/hubs/" + _hubDetails["Id"] + "/projects/" + _projectDetails["Id"] + "/models/" +fileId+ "/revisions", headers, out string response, null, new List<FileInfo> { fileInfo }))
        {
          throw new SystemException("Error uploading revision: " + uploadFilePath + ": " + response);
        }
      }
      return true;
    }

    /// <summary>
    /// Gets the configuration.
    /// </summary>
    /// <param name="config">The configuration.</param>
    /// <returns>True, if successful</returns>
    private bool GetConfiguration(TaskActionConfig config)
    {
      try
      {
        // Indexing a missing key throws KeyNotFoundException, which is turned into false; a
        // present but empty value passes here and is caught by Initialize.
        _projectId = config.Parameters["projectId"];
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }


    /// <summary>
    /// OAuth 2.0 token object
    /// </summary>
    private Token _oauthToken;

    /// <summary>
    /// Id of the project we're uploading to
    /// </summary>
    private string _projectId;

    /// <summary>
    /// Full hub information
    /// </summary>
    private Dictionary<string, string> _hubDetails;

    /// <summary>
    /// Full project information
    /// </summary>
    private Dictionary<string, string> _projectDetails;

    /// <summary>
    /// The BIM Track API
    /// </summary>
    private RestClient _bimTrackAPI = new RestClient("https://api.bimtrackapp.co");

  }
}
