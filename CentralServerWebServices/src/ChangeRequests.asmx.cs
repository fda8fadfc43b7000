/*
 * Exposes an ASMX SOAP service with three operations for change request editors: list outstanding
 * model change requests by model identifier, list them by project, and set the status of a batch
 * of requests. Each web method first checks the license, then the token in the SOAP header, then
 * resolves the caller to a RevitUser through Active Directory or directly by email. Each refusal
 * is reported as a SoapException carrying its own fault code. Both list methods pass the fetched
 * rows through buildActiveRequests, which drops committed requests already covered by a later
 * model export. Rejecting requests also builds an HTML summary grouped by GroupId and emails it
 * from a template.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;

using CentralServerWebServices.Models.SOAP;

using ChangeRequest = CentralServerWebServices.Models.SOAP.ChangeRequest;

namespace CentralServerWebServices
{
    [WebService(Namespace = "http://www.Dalrafen.com/ChangeRequests")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class ChangeRequests : WebService
    {
        /// <summary>
        /// Static logger named after the declaring type, shared by every instance of the service.
        /// </summary>
        private static readonly log4net.ILog _Log =
            log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ASP.NET fills this public field from the incoming SOAP header for each method marked
        /// SoapHeader("DalrafenServiceHeader"), so the attribute string must match this field name.
        /// </summary>
        public DalrafenServiceHeader DalrafenServiceHeader;


        /// <summary>
        /// Returns the active change requests found by GetAllActiveModelChangeRequests for
        /// projectIdentifier. The checks run in a fixed order: license, token, user lookup, editor
        /// flag, then project access. The first one that fails ends the call with a SoapException.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public ChangeRequest[] GetActiveChangeRequests(string projectIdentifier)
        {
            try
            {
                // Fresh repositories are built for each call from the static connection strings,
                // so nothing is cached on the service between calls.
                var userDataRepository = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
                var securityUserDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                var modelChangeRequestDataRepository = new ModelChangeRequestDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                var projectDataRepository = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                // The license is checked before the token, so an unlicensed server answers every
                // caller with the InvalidLicense fault code.
                if (!LicensingHelper.LicenseAvailable)
                {
                    _Log.Info("A valid Dalrafen license is unavailable");
                    throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
                }

                // DalrafenServiceHeader is null when the caller sends no header, so this line
                // throws NullReferenceException, caught below as unexpected.
                if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
                {
                    _Log.Info("Invalid security token received");
                    throw new SoapException("Invalid security token", new XmlQualifiedName("InvalidToken"));
                }

                RevitUser currentUser = null;
                // A user name without '@' is taken as an Active Directory account and mapped to a
                // RevitUser through its directory email. A name containing '@' is used as the
                // email itself. If either lookup finds nothing, currentUser stays null and the
                // call ends with "Unable to find the current user".
                if (!DalrafenServiceHeader.UserName.Contains("@"))
                {
                    var adUser = userDataRepository.GetActiveDirectoryUser(DalrafenServiceHeader.UserName);
                    if (adUser != null) currentUser = securityUserDataRepository.GetUserByEmail(adUser.Email);
                }
                else
                {
                    currentUser = securityUserDataRepository.GetUserByEmail(DalrafenServiceHeader.UserName);
                }

                if (currentUser != null)
                {
                    if (currentUser.IsChangeRequestEditor)
                    {
                        IList<AdministratorConsole.Core.Models.DB.ModelChangeRequest> modelChangeRequests =
                            new List<AdministratorConsole.Core.Models.DB.ModelChangeRequest>();

                        // Any failure of the fetch is logged and rethrown as a SoapException with
                        // fault code ModelError. The outer SoapException handler then logs it
                        // again before rethrowing.
                        try
                        {
                            _Log.Info("Searching for Model Change Requests related to: " + projectIdentifier);
                            modelChangeRequests = modelChangeRequestDataRepository.GetAllActiveModelChangeRequests(
                                projectIdentifier);

                            _Log.Info("There were " + modelChangeRequests.Count + " changes found initially for model: " + projectIdentifier);
                        }
                        catch (Exception ex)
                        {
                            _Log.Error("GetActiveChangeRequests(" + projectIdentifier + "): " + ex.GetType().Name + ": " + ex.Message);
                            throw new SoapException(ex.Message, new XmlQualifiedName("ModelError"));
                        }

                        // Returning early also keeps First() below from running on an empty list,
                        // where it would throw.
                        if (modelChangeRequests.Count == 0)
                        {
                            return new ChangeRequest[0];
                        }

                        // Administrators skip the project test. For anyone else, access is judged
                        // only by the project of the first request in the list, which must appear
                        // among the projects GetAllProjects returns for the user's id.
                        var isAdmin = currentUser.IsAdministrator;
                        if (isAdmin || projectDataRepository.GetAllProjects(currentUser.Id).Where(p =>
                            p.Id == modelChangeRequests.First().ProjectId).Count() > 0)
                        {
                            _Log.Debug("Finding ModelChangeRequests that have not been superseded"); 

                            IList<ChangeRequest> activeRequests = buildActiveRequests(projectDataRepository,	modelChangeRequests);
                            _Log.Info("There were " + activeRequests.Count + " changes returned finally for model: " + projectIdentifier);
                            return activeRequests.ToArray();
                        }

                        throw new SoapException("Unable to access change requests as you do not have access to the project",
                            new XmlQualifiedName("InvalidUser"));
                    }

                    throw new SoapException("Unable to access change requests as you are not a change request editor",
                        new XmlQualifiedName("InvalidUser"));
                }
                    
                throw new SoapException("Unable to find the current user", new XmlQualifiedName("InvalidUser"));
            }
            catch (SoapException ex)
            {
                _Log.Error(ex.Message, ex);
                // A bare throw keeps the original stack trace and the fault code the client sees.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception, including a NullReferenceException from a missing header,
                // is logged with the identifier and rethrown unchanged. ASP.NET then reports it to
                // the client as a generic SOAP fault.
                _Log.Error("Unexpected Error in GetActiveChangeRequests for " + projectIdentifier, ex);

                throw;
            }
        }

        /// <summary>
        /// Applies the same checks and filtering as GetActiveChangeRequests, but keyed on a project
        /// id: the project must exist and pass CheckProjectAccess before the editor flag is tested.
        /// There is no outer try/catch here, so only the repository fetch logs its own failure and
        /// everything else propagates without being logged.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public ChangeRequest[] GetActiveChangeRequestsByProject(string projectId)
        {
            var userDataRepository = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
            var securityUserDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            var modelChangeRequestDataRepository =
                new ModelChangeRequestDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            var projectDataRepository =
                new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString,
                    DatabaseConnectionStrings.ProjectConnectionString);


            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new XmlQualifiedName("InvalidToken"));
            }

            RevitUser currentUser = null;
            if (!DalrafenServiceHeader.UserName.Contains("@"))
            {
                var adUser = userDataRepository.GetActiveDirectoryUser(DalrafenServiceHeader.UserName);
                if (adUser != null) currentUser = securityUserDataRepository.GetUserByEmail(adUser.Email);
            }
            else
            {
                currentUser = securityUserDataRepository.GetUserByEmail(DalrafenServiceHeader.UserName);
            }

            // The project is looked up before the user is checked, so an unknown projectId yields
            // NoMatchingProject even when the caller could not be resolved.
            var project = projectDataRepository.GetProject(projectId);
            if (project == null)
            {
                throw new SoapException("No project matches the specified id: " + projectId,
                    new XmlQualifiedName("NoMatchingProject"));
            }


            if (currentUser != null)
            {
                // Access is refused with UserCannotAccessProject before the editor flag is tested,
                // so a non-editor without access gets this fault rather than the editor one.
                if (!projectDataRepository.CheckProjectAccess(currentUser, project))
                {
                    throw new SoapException("User: " + currentUser.Email + " does not have access to project: " + project.Name,
                        new XmlQualifiedName("UserCannotAccessProject"));
                }

                if (currentUser.IsChangeRequestEditor)
                {
                    IList<AdministratorConsole.Core.Models.DB.ModelChangeRequest> modelChangeRequests =
                        new List<AdministratorConsole.Core.Models.DB.ModelChangeRequest>();
                    try
                    {
                        _Log.Debug("Searching for Model Change Requests related to project: " + project.Name);
                        modelChangeRequests = modelChangeRequestDataRepository.GetAllProjectChangeRequests(project.Id);
                        
                        _Log.Debug("There were " + modelChangeRequests.Count + " changes found initially");
                    }
                    catch (Exception ex)
                    {
                        _Log.Error("Model Error: " + ex.Message, ex);
                        throw new SoapException(ex.Message, new XmlQualifiedName("ModelError"));
                    }

                    // An empty result returns an empty array, which also keeps First() below from
                    // running on an empty list.
                    if (modelChangeRequests.Count == 0)
                    {
                        return new ChangeRequest[0];
                    }

                    // Administrators pass. Others must have the first request's project among the
                    // projects GetAllProjects returns for their id.
                    var isAdmin = currentUser.IsAdministrator;
                    if (isAdmin || projectDataRepository.GetAllProjects(currentUser.Id).Where(p =>
                        p.Id == modelChangeRequests.First().ProjectId).Count() > 0)
                    {
                        _Log.Debug("Finding ModelChangeRequests that have not been superseded");
                        return buildActiveRequests(projectDataRepository,
                            modelChangeRequests).ToArray();
                    }

                    throw new SoapException("Unable to access change requests as you do not have access to the project",
                        new XmlQualifiedName("InvalidUser"));
                }

                throw new SoapException("Unable to access change requests as you are not a change request editor",
                    new XmlQualifiedName("InvalidUser"));
            }

            throw new SoapException("Unable to find the current user", new XmlQualifiedName("InvalidUser"));
        }

        /// <summary>
        /// Sets status and comment on each listed request the caller may touch, then returns true.
        /// Requests in projects outside the caller's access are skipped without error. A status of
        /// "rejected" (any case, surrounding spaces ignored) also emails an HTML summary of the
        /// rejected requests.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public bool UpdateChangeRequest(string[] requestIds, string status, string comment)
        {
            try
            {

            // The cast to int? lets a null array log as an empty count instead of throwing here.
            _Log.Info("Received " + (requestIds != null ? (int?)requestIds.Length : null) + " change requests to set to " + status + " Comment: " + comment);

            var userDataRepository = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
            var projectDataRepository = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString,  DatabaseConnectionStrings.ProjectConnectionString);
            var securityUserDataRepository =            new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            var modelChangeRequestDataRepository =            new ModelChangeRequestDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            var revitServerModelDataRepository =            new RevitServerModelDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

             if (!LicensingHelper.LicenseAvailable)
            {
                    _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new XmlQualifiedName("InvalidToken"));
            }

            RevitUser currentUser = null;
            if (!DalrafenServiceHeader.UserName.Contains("@"))
            {
                var adUser = userDataRepository.GetActiveDirectoryUser(DalrafenServiceHeader.UserName);
                if (adUser != null) currentUser = securityUserDataRepository.GetUserByEmail(adUser.Email);
            }
            else
            {
                currentUser = securityUserDataRepository.GetUserByEmail(DalrafenServiceHeader.UserName);
            }

            if (currentUser != null)
            {
                if (currentUser.IsChangeRequestEditor)
                {
                    // An empty array only triggers a warning: the loop then does nothing and the
                    // method still returns true.
                    if (requestIds.Length > 0)
                    {
                        _Log.Debug(requestIds.Length + " request IDs sent");
                    }
                    else
                    {
                        _Log.Warn("No request IDs sent");
                    }

                    bool sendEmail = false;
                    if (status.Trim().ToLower() == "rejected")
                    {
                        sendEmail = true;
                    }

                    // Rejected requests are collected per GroupId, so the email shows one summary
                    // row per group.
                    var sendingEmails = new Dictionary<string, List<AdministratorConsole.Core.Models.DB.ModelChangeRequest>>();
                    // This is overwritten on each pass, so the email names the project of the last
                    // request in the array.
                    var projectName = string.Empty;

                    foreach (var requestId in requestIds)
                    {
                        // An unknown id aborts the whole call with BadRequestId. Ids earlier in
                        // the array have already had UpdateStatus called and stay updated.
                        var changeRequest = modelChangeRequestDataRepository.GetModelChangeRequest(requestId);
                        if (changeRequest == null)
                        {
                            _Log.Error("Could not find Model Change Request with Id: '" + requestId + "'");
                            throw new SoapException("Invalid Model Change Request? " + requestId, new XmlQualifiedName("BadRequestId"));
                        }

                        projectName = changeRequest.Project.Name;

                        var isAdmin = currentUser.IsAdministrator;
                        // Administrators may update any request; other users only those whose
                        // project appears in GetAllProjects for them. The test runs per request
                        // because the ids may span several projects.
                        if (isAdmin || projectDataRepository.GetAllProjects(currentUser.Id).Where(p =>
                            p.Id == changeRequest.ProjectId).Count() > 0)
                        {
                            if(sendEmail)
                            {
                                if(!sendingEmails.ContainsKey(changeRequest.GroupId))
                                {
                                    sendingEmails[changeRequest.GroupId] = new List<AdministratorConsole.Core.Models.DB.ModelChangeRequest>();
                                }
                                sendingEmails[changeRequest.GroupId].Add(changeRequest);
                            }
                            modelChangeRequestDataRepository.UpdateStatus(requestId, currentUser.Id, status, comment);
                            // Each update is written to the action log with the request id and the
                            // text "status: comment".
                            LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, changeRequest.Project.Id, changeRequest.Project.Name,currentUser.Id, currentUser.Firstname + " " + currentUser.Lastname, LogType.ChangesRequestedState, changeRequest.Id.ToString(), status + ": " + comment);
                        }
                    }

                    // The requestcount value below is the number of ids sent, which includes any
                    // that were skipped for lack of access.
                    if (sendEmail && requestIds.Length > 0)
                    {
                        // These keys fill placeholders in the ChangeRequestRejected email
                        // template. User-supplied text is HTML-encoded because it is inserted into
                        // markup.
                        var parameters = new Dictionary<string, string>();
                        string recipientEmail = "";
                        parameters["requestcount"] = requestIds.Length.ToString();
                        parameters["servername"] = Environment.MachineName;
                        parameters["projectname"] = HttpUtility.HtmlEncode(projectName);
                        parameters["rejectedby"] = HttpUtility.HtmlEncode(currentUser.Firstname + " " + currentUser.Lastname);
                        parameters["comment"] = HttpUtility.HtmlEncode(comment);

                        // Read the absolute path of the request URL. Strip the path from the URL to get the host server.
                        int iPos = HttpContext.Current.Request.Url.ToString().ToLower().IndexOf(HttpContext.Current.Request.Url.AbsolutePath.ToLower());

                        string host = HttpContext.Current.Request.Url.ToString().Substring(0, iPos);

                        if (host.Substring(host.Length - 2, 1) == "/")
                            host = host.Substring(0, host.Length - 1);

                        // The table starts with a header row and gets one summary row per
                        // non-empty group, each built from that group's first request.
                        parameters["rejecttable"] = "<table id=\"ChangeRequestsSummary\" cellspacing=\"0\" cellpadding=\"0\">";
                            parameters["rejecttable"] += "<th>Changes</th><th>Requested Date</th><th>Comment</th>";
                            foreach(var key in sendingEmails.Keys)
                            {
                                if(sendingEmails[key].Count > 0)
                                {
                                    var initialChange = sendingEmails[key].First();
                                    // The recipient is the RevitUser1 email of the first group
                                    // enumerated, and the single email covers every group.
                                    if(String.IsNullOrEmpty(recipientEmail))
                                    {
                                        recipientEmail = initialChange.RevitUser1.Email;
                                    }
                                    // The summary row shows the model name, the category, the
                                    // element name looked up in the project database, and the part
                                    // of UniqueId after its last colon. The date is written as
                                    // abbreviated month, two-digit day and four-digit year.
                                    parameters["rejecttable"] += "<tr><td class=\"ChangeRequestsSummaryRow\">" +
                                         "Model: " +
                                         HttpUtility.HtmlEncode(revitServerModelDataRepository.GetModelName(initialChange.Project.ProjectDatabase, initialChange.ModelRefId)) +
                                "<br/>Changes to: " + HttpUtility.HtmlEncode(initialChange.Category) + " " + HttpUtility.HtmlEncode(ProjectHelper.GetElementName(DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", initialChange.Project.ProjectDatabase), initialChange.TableName, initialChange.UniqueId)) +
                               " (Id: " + HttpUtility.HtmlEncode(initialChange.UniqueId.Split(':').Last()) + ")</td>" +
                               "<td class=\"ChangeRequestsSummaryRow\">" + initialChange.RequestDate.ToString("MMM dd, yyyy") + "</td>" +
                               "<td class=\"ChangeRequestsSummaryRow\">" + HttpUtility.HtmlEncode(initialChange.Comment) + "</td>" +
                               "</tr>";
                               // A group whose first request has change type "general" gets only
                               // the summary row. Any other type adds a nested table with one row
                               // per request in the group.
                               if(initialChange.ChangeType.Trim().ToLower() != "general")
                               {
                                   parameters["rejecttable"] += "<tr><td colspan=\"3\" class=\"ChangeRequestsDetailRow\">"
                                   + "<table id=\"ChangeRequestsDetails\" cellspacing=\"0\" cellpadding=\"0\">"
                                   + "<td class=\"DetailHeader\">Id</td>"
                                   + "<td class=\"DetailHeader\">Change</td>"
                                   + "<td class=\"DetailHeader\">From</td>"
                                   + "<td class=\"DetailHeader\">To</td>";

                                   foreach(var request in sendingEmails[key])
                                   {
                                       // Each request id links to its change request page on the
                                       // same host, under
                                       // /CentralAdministrator/DataSheet/TypeViewChangeRequest/.
                                       parameters["rejecttable"] += "</tr>" +
                                    "<td><a href=\"" + HttpUtility.HtmlAttributeEncode(host.TrimEnd('/') + "/CentralAdministrator/DataSheet/TypeViewChangeRequest/" + request.Id) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(request.Id.ToString()) + "</a></td>" +
                                       "<td>" + HttpUtility.HtmlEncode(request.ParameterName) + "</td>" +
                                       "<td>" + HttpUtility.HtmlEncode(request.DerivedFromValue) + "</td>" +
                                       "<td>" + HttpUtility.HtmlEncode(request.DerivedToValue) + "</td>" +
                                       "</tr>";
                                   }

                                   parameters["rejecttable"] += "</table></td></tr>";
                                    
                               }
                                }
                            }
                            parameters["rejecttable"] += "</table>";

                        Version appVersion = Assembly.GetExecutingAssembly().GetName().Version;
                        parameters["dalrafenversion"] =
                            appVersion.Major + "." + appVersion.Minor + "." +
                            appVersion.Build;

                        // Without an "Email Template Folder" system setting no email is sent, yet
                        // the status updates above still stand and the method returns true.
                        var templateFolder = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Email Template Folder");

                        if(!String.IsNullOrEmpty(templateFolder))
                        {
                            EmailHelper.SendEmail(DatabaseConnectionStrings.DatabaseConnectionString, templateFolder, EmailType.ChangeRequestRejected, recipientEmail, parameters);
                        }
                    }

                    return true;
                }

                    throw new SoapException("Unable to access change requests as you are not a change request editor",
                        new XmlQualifiedName("InvalidUser"));
            }

                // This is reached when neither the directory lookup nor the email lookup produced
                // a RevitUser.
                throw new SoapException("Unable to find the current user", new XmlQualifiedName("InvalidUser"));
            }
            catch (SoapException ex)
            {
                // Known faults are logged and rethrown as they are.
                _Log.Error(ex.Message, ex);
                throw;
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are logged with their type name and rethrown unchanged.
                _Log.Error("Unexpected Exception during Update Change Request: " +
                    ex.GetType().Name + ": " + ex.Message, ex);
                throw;
            }



}

        /// <summary>
        /// Turns database change requests into SOAP ChangeRequest objects. Every request whose
        /// status is not "committed" is kept; a committed one is kept only while its model's last
        /// export is older than its LastUpdateDate. Example: a request committed and updated at
        /// 10:00 is kept if the model was exported at 09:00 and dropped if it was exported at
        /// 11:00.
        /// </summary>
        private IList<ChangeRequest> buildActiveRequests(ProjectDataRepository projectDataAccess, 
            IList<AdministratorConsole.Core.Models.DB.ModelChangeRequest> modelChangeRequests)
        {
            var currentChangeRequests = new List<ChangeRequest>();
            // Caches last export times keyed by project id, then ModelRefId, so each project and
            // model pair is queried once. A null export time is not stored, so it is queried again
            // for the next request of that model.
            var modelLastExported = new Dictionary<int, Dictionary<int, DateTime>>();

            foreach (var modelChangeRequest in modelChangeRequests)
            {
                if (!modelLastExported.ContainsKey(modelChangeRequest.Project.Id))
                    modelLastExported[modelChangeRequest.Project.Id] = new Dictionary<int, DateTime>();

                if (!modelLastExported[modelChangeRequest.Project.Id].ContainsKey(modelChangeRequest.ModelRefId))
                {
                    var lastExported = projectDataAccess.GetProjectModelLastExported(modelChangeRequest.Project.ProjectDatabase, modelChangeRequest.ModelRefId);
                    if (lastExported != null) modelLastExported[modelChangeRequest.Project.Id][modelChangeRequest.ModelRefId] = lastExported.Value;
                }

                // A committed request whose model has no known export time is dropped, because the
                // ContainsKey test fails.
                if (modelChangeRequest.Status.Trim().ToLower() != "committed" ||
                    (modelChangeRequest.Status.Trim().ToLower() == "committed" &&
                     modelLastExported[modelChangeRequest.Project.Id].ContainsKey(modelChangeRequest.ModelRefId) &&
                     modelLastExported[modelChangeRequest.Project.Id][modelChangeRequest.ModelRefId] <
                     modelChangeRequest.LastUpdateDate)
                    )
                {
                    var cr = new ChangeRequest();
                    // The SOAP Id carries the request's ExternalId, not its database Id.
                    cr.Id = modelChangeRequest.ExternalId;
                    cr.GroupId = modelChangeRequest.GroupId;
                    cr.RoomUniqueId = modelChangeRequest.RoomUniqueId;
                    cr.ProjectName = modelChangeRequest.Project.Name;
                    cr.ElementName = modelChangeRequest.ElementName;
                    cr.Category = modelChangeRequest.Category;
                    cr.ChangeType = modelChangeRequest.ChangeType;
                    cr.UniqueId = modelChangeRequest.UniqueId;
                    cr.ParameterName = modelChangeRequest.ParameterName;
                    cr.FromValue = modelChangeRequest.FromValue;
                    cr.ToValue = modelChangeRequest.ToValue;
                    cr.Comment = modelChangeRequest.Comment;
                    cr.Status = modelChangeRequest.Status;
                    cr.ModelName = modelChangeRequest.ModelName;
                    // Contact fields come from RevitUser when its Id equals RequestingUserId, and
                    // from RevitUser1 otherwise.
                    if (modelChangeRequest.RevitUser.Id == modelChangeRequest.RequestingUserId)
                    {
                        cr.Email = modelChangeRequest.RevitUser.Email;
                        cr.Firstname = modelChangeRequest.RevitUser.Firstname;
                        cr.Lastname = modelChangeRequest.RevitUser.Lastname;
                    }
                    else
                    {
                        cr.Email = modelChangeRequest.RevitUser1.Email;
                        cr.Firstname = modelChangeRequest.RevitUser1.Firstname;
                        cr.Lastname = modelChangeRequest.RevitUser1.Lastname;
                    }
                    cr.DateRequested = modelChangeRequest.RequestDate;
                    
                    currentChangeRequests.Add(cr);
                }
            }
            return currentChangeRequests.ToArray();
        }
    }
}
