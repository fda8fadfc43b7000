/*
 * Registers task processor hosts and serves their data over SOAP. A host can check in, report its
 * version and upgrade status, check out, and read back its stored plugin capabilities, and
 * header-authenticated callers can resolve a model identifier to its project. Every web method
 * first checks that a license is available and then validates a token, throwing a SoapException
 * with its own fault code before any repository is created. The token is either a service token
 * passed as an argument or the user, machine and token carried in the DalrafenServiceHeader SOAP
 * header. Each call builds fresh repositories from the shared connection strings, so nothing is
 * kept between requests. CheckIn creates or refreshes the processor row and synchronises its
 * plugin rows, which LookupProcessorCapabilities later maps back into Plugin objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Configuration;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Data;
using CentralServerWebServices.Models.SOAP;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Helpers;
using CentralServerWebservices.Helpers;

namespace CentralServerWebServices
{
    [WebService(Namespace = "http://www.Dalrafen.com/TaskService")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public partial class TaskService : System.Web.Services.WebService
    {
        /// <summary>
        /// The SOAP runtime fills this from the request header only for methods marked
        /// [SoapHeader("DalrafenServiceHeader")], whose argument must match this field's name. The
        /// two project lookups read it; the other methods take their token as an argument instead.
        /// </summary>
        public DalrafenServiceHeader DalrafenServiceHeader;

        private string _projectArtifactPath;
        private string _masterServerLocation;

        /// <summary>
        /// The XmlInclude list makes these types known to the XML serializer for this method, so
        /// they are described by the service even though the signature names only Plugin among
        /// them. CheckIn returns true after a full create-or-refresh, returns false if the
        /// processor cannot be read even after cleanup, and raises a DataError fault for any other
        /// failure.
        /// </summary>
        [XmlInclude(typeof(TaskErrorType))]
        [XmlInclude(typeof(WebTask))]
        [XmlInclude(typeof(WebTaskParameter))]
        [XmlInclude(typeof(FileUploadDestination))]
        [XmlInclude(typeof(WebTaskProcessorStatus))]
        [XmlInclude(typeof(WebTaskScope))]
        [XmlInclude(typeof(WebTaskEventLog))]
        [XmlInclude(typeof(Plugin))]
        [XmlInclude(typeof(WebTaskStatus))]
        [XmlInclude(typeof(Processor))]
        [XmlInclude(typeof(WebPaperSize))]
        [WebMethod]
        public bool CheckIn(string serviceToken, string server, string name, string dalrafenVersion, string updateVersion, string otherInfo, List<Plugin> pluginsSupported, int maxProcesses, int maxMemoryUsage, bool allowMultipleWinSessions)
        {
            // The license and token checks sit outside the try block below, so their
            // SoapExceptions reach the caller with the InvalidLicense and InvalidToken fault codes
            // instead of being rewrapped as DataError by the final catch.
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }
            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new XmlQualifiedName("InvalidToken"));
            }

            // Any exception not handled by an inner catch ends in the outer catch, which logs it
            // and returns a generic DataError fault, so callers never see database details.
            try
            {
                TaskProcessorDataRepository processorRepository = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                TaskPluginDataRepository pluginRepository = new TaskPluginDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                OfficeRepository officeRepository = new OfficeRepository(DatabaseConnectionStrings.DatabaseConnectionString);

                // Fault Tolerance - if a sql exception occurs while looking up the task servers, the issue may
                // well be the server or another is bad... so clean up task servers and try again
                TaskProcessor processor = null;
                // The lookup is retried once: a failure triggers CleanTaskServers for this server
                // and name, then a second lookup. If the cleanup or the second lookup throws, the
                // method returns false rather than a fault. A null result means the host is not
                // registered yet and leads to an insert below.
                try
                {
                    processor = processorRepository.GetTaskProcessor(server, name);
                }
                catch (Exception ex)
                {
                    _Log.Error("CheckIn(" + server + ", " + name + "): An exception occured retrieving the processor", ex);

                    TaskProcessorService taskProcessServ = new TaskProcessorService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                    try
                    {
                        taskProcessServ.CleanTaskServers(server, name);
                        processor = processorRepository.GetTaskProcessor(server, name);
                    }
                    catch (Exception ex2)
                    {
                        _Log.Error("CheckIn(" + server + ", " + name + "): An exception occured cleaning task processors", ex2);
                        return false;
                    }
                }

                // environment related fields
               string office = null;
                string timeZone = null;
                Office officeRow = null;
                // otherInfo is optional XML whose /Environment/Office and /Environment/TimeZone
                // elements are read. For example,
                // "<Environment><TimeZone>UTC</TimeZone></Environment>" yields timeZone "UTC",
                // office null and officeRow null, so OfficeId is stored as null. The raw string is
                // also stored unchanged as the processor's Environment.
                if (!String.IsNullOrEmpty(otherInfo))
                {
                    XmlDocument env = new XmlDocument();
                    // With the resolver set to null, LoadXml does not fetch external DTDs or
                    // entities referenced by the incoming document.
                    env.XmlResolver = null;
                    // A parse failure is only logged. The document then stays empty, both
                    // SelectSingleNode calls return null, and the check-in continues with office
                    // and time zone left null.
                    try
                    {
                        env.LoadXml(otherInfo);
                    }
                    catch (Exception ex)
                    {
                        _Log.Error("Error parsing environment XML:" + otherInfo, ex);
                    }
                    try
                    {
                        // Errors from the office lookup are logged and swallowed. If no office row
                        // comes back, OfficeId ends up null rather than failing the check-in.
                        XmlNode officeNode = env.SelectSingleNode("/Environment/Office");
                        if (officeNode != null)
                        {
                            office = officeNode.InnerText;
                            officeRow = officeRepository.GetByName(office);
                        }
                    }
                    catch (Exception ex)
                    {
                        _Log.Error("Error loading office", ex);
                    }

                    try
                    {
                        XmlNode tzNode = env.SelectSingleNode("/Environment/TimeZone");
                        if (tzNode != null)
                        {
                            timeZone = tzNode.InnerText;
                        }
                    }
                    catch (Exception ex)
                    {
                        _Log.Error("Error loading time zone", ex);
                    }
                }


                // A first check-in creates the row with every reported value. DateLastUpdated uses
                // the web server's local clock, not the host's reported time zone.
                if (processor == null)
                {
                    processor = new TaskProcessor { 
                        Server = server, 
                        Name = name, 
                        DalrafenVersion = dalrafenVersion, 
                        UpdateVersion = updateVersion,
                        Environment = otherInfo, 
                        DateLastUpdated = DateTime.Now, 
                        MaxNumberOfProcesses = maxProcesses, 
                        MaxMemoryConsumption = maxMemoryUsage, 
                        AllowMultipleWinSessions = allowMultipleWinSessions,
                        OfficeId = (officeRow == null) ? null : (int?)officeRow.Id,
                        TimeZone = timeZone
                    };
                    processorRepository.Insert(processor);
                }
                else
                {
                    // Every field is overwritten on each check-in, including OfficeId and
                    // TimeZone. A check-in that omits the environment data therefore clears values
                    // stored earlier.
                    processor.DalrafenVersion = dalrafenVersion;
                    // The upgrade status is cleared only when the reported update version differs,
                    // so a status set through UpdateTaskServerStatus is not carried over to a new
                    // version. Example: stored "2.1" with status "Failed" and incoming "2.2" gives
                    // an empty status; incoming "2.1" keeps "Failed".
                    if (processor.UpdateVersion != updateVersion)
                    {
                        processor.UpdateStatus = String.Empty;
                    }
                    processor.UpdateVersion = updateVersion;
                    processor.Environment = otherInfo;
                    processor.DateLastUpdated = DateTime.Now;
                    processor.MaxNumberOfProcesses = maxProcesses;
                    processor.MaxMemoryConsumption = maxMemoryUsage;
                    processor.AllowMultipleWinSessions = allowMultipleWinSessions;
                    processor.OfficeId = (officeRow == null) ? null : (int?)officeRow.Id;
                    processor.TimeZone = timeZone;

                    processorRepository.Save("");
                }

                // Sync TaskPlugins
                IList<TaskPlugin> existingPlugins = new List<TaskPlugin>(processor.TaskPlugins);
                
                // existingPlugins is a snapshot copied from processor.TaskPlugins before any
                // change, so the removal loop further down walks a stable list while rows are
                // deleted. pluginsToUpdate only counts edited rows for the log and decides whether
                // the save below runs.
                List<TaskPlugin> pluginsToUpdate = new List<TaskPlugin>();
                // Reported plugins are matched to stored rows by type, trimmed and compared
                // case-insensitively, so " Export " matches a stored "export". A null
                // pluginsSupported makes the foreach throw, which surfaces as a DataError fault.
                foreach (Plugin plugin in pluginsSupported)
                {
                    TaskPlugin taskPlugin = existingPlugins
                        .FirstOrDefault(tp => (tp.TaskType.Trim().ToLower() == plugin.Type.Trim().ToLower()));
                    bool inserting = false;
                    if (taskPlugin == null)
                    {
                        inserting = true;
                        taskPlugin = new TaskPlugin();
                    }

                    // For a brand-new processor this relies on the Insert above having already
                    // run, so that processor.Id is set.
                    taskPlugin.ProcessorId = processor.Id;
                    // Types are capped at 250 characters: a 300-character type is stored as its
                    // first 250 characters, and shorter types are stored as-is.
                    if (plugin.Type.Length < 250)
                    {
                        taskPlugin.TaskType = plugin.Type;
                    }
                    else
                    {
                        taskPlugin.TaskType = plugin.Type.Substring(0, 250);
                    }
                    
                    taskPlugin.Version = plugin.Version;
                    taskPlugin.Configuration = plugin.Configuration;
                    taskPlugin.PlatformParameters = plugin.PlatformParameters;

                    if (!inserting && taskPlugin.Configuration != plugin.Configuration)
                    {
                        _Log.Info(("Received new configuration for task: " + plugin.Type + " Version: " + plugin.Version));
                    }

                    taskPlugin.Scopes = plugin.Scopes;
                    taskPlugin.ConfigHeader = plugin.ConfigHeader;
                    taskPlugin.HelpURL = plugin.HelpURL;
                    taskPlugin.SupportsPostAction = plugin.SupportsPostAction;
                    // An empty or missing platform list falls back to a fixed default platform
                    // string, so the stored value is never empty.
                    taskPlugin.Platforms = String.IsNullOrEmpty(plugin.Platforms) ? "REVIT" : plugin.Platforms;
                    taskPlugin.HasUserSpecificResources = plugin.HasUserSpecificResources;
                    taskPlugin.Category = plugin.Category;

                    // New plugin rows are inserted one at a time right away. Existing ones were
                    // edited in place on objects loaded with the processor and are persisted
                    // together by the single save below.
                    if (inserting)
                    {
                        pluginRepository.Insert(taskPlugin);
                    }
                    else
                    {
                        pluginsToUpdate.Add(taskPlugin);
                    }
                }

                if (pluginsToUpdate.Count > 0)
                {
                    _Log.Debug("Updating " + pluginsToUpdate.Count.ToString() + " taskPlugin definitions.");
                    // The edited plugins came from processor.TaskPlugins, which
                    // processorRepository loaded, so that repository's Save is used rather than
                    // the plugin repository's.
                    processorRepository.Save("UpdateMultipleFromTaskService()");
                }

                //Removal of obsolete plugins
                foreach (TaskPlugin taskPlugin in existingPlugins)
                {
                    // A stored plugin whose type no longer appears in the reported list, under the
                    // same trimmed, case-insensitive comparison, is deleted by processor id and
                    // stored type. Example: stored "Export" and "Print" with reported "export"
                    // deletes only "Print". An empty reported list removes every stored plugin.
                    if (pluginsSupported
                        .Where(tp => tp.Type.Trim().ToLower() == taskPlugin.TaskType.Trim().ToLower()).Count()==0)
                    {
                        _Log.Info(String.Format("Task plugin {0} for Processor {1} removed. ", taskPlugin.TaskType, processor.Id));
                        pluginRepository.Delete(processor.Id, taskPlugin.TaskType);

                    }
                }
                processorRepository.Dispose();
                pluginRepository.Dispose();

                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("CheckIn(): An unexpected error occured", ex);
                // Internal errors reach the caller only as this generic DataError fault; the
                // exception itself goes to the log above.
                throw new SoapException("Error Checking In. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Records the upgrade status a host reports. Past the license and token checks this method
        /// never throws: every failure is logged and swallowed, and since it returns void, callers
        /// cannot tell whether the status was stored. Unlike CheckIn, a failed lookup is not
        /// retried after cleanup, and an unregistered host is ignored, so CheckIn must have created
        /// the row first.
        /// </summary>
        [WebMethod]
        public void UpdateTaskServerStatus(string serviceToken, string server, string name, string upgradeStatus)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }
            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new XmlQualifiedName("InvalidToken"));
            }

            try
            {
                TaskProcessorDataRepository processorRepository = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                TaskProcessor processor = null;
                try
                {
                    processor = processorRepository.GetTaskProcessor(server, name);
                }
                catch (Exception ex)
                {
                    _Log.Error("UpdateTaskServerStatus(" + server + ", " + name + ", " + upgradeStatus + "): An exception occured retrieving the processor", ex);
                    return;
                }

                if (processor == null)
                {
                    _Log.Info("UpdateTaskServerStatus(" + server + ", " + name + ", " + upgradeStatus + "): Received Update Info, but no task server with that name exists (yet).");
                    return;
                }

                try
                {
                    // The stored status persists until CheckIn or UpdateVersion reports a
                    // different update version, which clears it.
                    processor.UpdateStatus = upgradeStatus;
                    processorRepository.Save("");
                }
                catch(Exception ex)
                {
                    _Log.Error("UpdateTaskServerStatus(" + server + ", " + name + ", " + upgradeStatus + "): Exception while updating status.", ex);
                }

            }
            catch (Exception ex)
            {
                _Log.Error("UpdateTaskServerStatus(" + server + ", " + name + ", " + upgradeStatus + "): General Exception.", ex);
            }
        }

        /// <summary>
        /// Updates only the two version fields of an already registered processor and leaves all
        /// other fields as they are. It uses the same cleanup-and-retry lookup as CheckIn, but on a
        /// second failure it returns silently instead of returning false. All later errors are
        /// logged and swallowed.
        /// </summary>
        [WebMethod]
        public void UpdateVersion(string serviceToken, string server, string name, string dalrafenVersion, string updateVersion)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }
            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new XmlQualifiedName("InvalidToken"));
            }

            try
            {
                TaskProcessorDataRepository processorRepository = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                TaskProcessor processor = null;
                try
                {
                    processor = processorRepository.GetTaskProcessor(server, name);
                }
                catch (Exception ex)
                {
                    _Log.Error("UpdateVersion(" + server + ", " + name + "): An exception occured retrieving the processor", ex);

                    TaskProcessorService taskProcessServ = new TaskProcessorService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                    try
                    {
                        taskProcessServ.CleanTaskServers(server, name);
                        processor = processorRepository.GetTaskProcessor(server, name);

                    }
                    catch (Exception ex2)
                    {
                        _Log.Error("UpdateVersion(" + server + ", " + name + "): An exception occured cleaning task processors", ex2);
                        return;
                    }
                }

                if (processor == null)
                {
                    _Log.Info("UpdateVersion(" + server + ", " + name + ", " + dalrafenVersion + ", " + updateVersion + "): Received Update Info, but no task server with that name exists (yet).");
                    return;
                }

                try
                {
                    processor.DalrafenVersion = dalrafenVersion;
                    // As in CheckIn, a change of update version clears the upgrade status so that
                    // a status reported for the old version does not stay attached.
                    if (processor.UpdateVersion != updateVersion)
                    {
                        processor.UpdateStatus = String.Empty;
                    }
                    processor.UpdateVersion = updateVersion;

                    processorRepository.Save("");
                }
                catch(Exception ex)
                {
                    _Log.Error("UpdateVersion(" + server + ", " + name + "): Exception while updating.", ex);
                }

            }
            catch (Exception ex)
            {
                _Log.Error("UpdateVersion(" + server + ", " + name + "): General Exception.", ex);
            }
        }

        /// <summary>
        /// Unregisters a host by deleting its processor row by server and name. It returns true
        /// when the delete completes and raises a DataError fault otherwise.
        /// </summary>
        [WebMethod]
        public Boolean CheckOut(String serviceToken, String server, String name)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }
            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new XmlQualifiedName("InvalidToken"));
            }

            try
            {
                TaskProcessorDataRepository dbRepo = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                dbRepo.Delete(server, name);

                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("CheckOut(): An unexpected error occured", ex);
                throw new SoapException("Error Checking Out. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Returns the stored plugins of a processor as Plugin objects. A lookup that still fails
        /// after the cleanup retry, an unknown processor and a missing plugin collection all return
        /// null instead of a fault. A processor with zero plugins gets an empty array, so callers
        /// can tell null from empty.
        /// </summary>
        [WebMethod]
        public Plugin[] LookupProcessorCapabilities(String serviceToken, String server, String name)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }
            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new XmlQualifiedName("InvalidToken"));
            }

            // The repository is created outside any try block, so a failure while constructing it
            // is not converted into a DataError fault.
            TaskProcessorDataRepository dbRepo = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            // Fault Tolerance - if a sql exception occurs while looking up the task servers, the issue may
            // well be the server or another is bad... so clean up task servers and try again
            TaskProcessor processor = null;
            try
            {
                processor = dbRepo.GetTaskProcessor(server, name);
            }
            catch (Exception ex)
            {
                _Log.Error("LookupProcessorCapabilities(" + server + ", " + name + "): An exception occured retrieving the processor", ex);

                TaskProcessorService taskProcessServ = new TaskProcessorService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                try
                {
                    taskProcessServ.CleanTaskServers(server, name);
                    processor = dbRepo.GetTaskProcessor(server, name);
                }
                catch (Exception ex2)
                {
                    _Log.Error("LookupProcessorCapabilities(" + server + ", " + name + "): An exception occured cleaning task processors", ex2);
                    return null;
                }
            }

            if (processor == null)
            {
                return null;
            }

            // This distinguishes a plugin collection that was never loaded (null) from an empty
            // one, which falls through and yields an empty array.
            if (processor.TaskPlugins == null)
            {
                return null;
            }
            try
            {
                List<Plugin> plugins = new List<Plugin>();

                foreach (TaskPlugin taskPlugin in processor.TaskPlugins)
                {
                    // Each stored row is mapped field by field back to the shape hosts send in
                    // CheckIn, using the possibly truncated stored type.
                    Plugin plugin = new Plugin { 
                        Type = taskPlugin.TaskType, 
                        Version = taskPlugin.Version, 
                        Configuration = taskPlugin.Configuration, 
                        ConfigHeader = taskPlugin.ConfigHeader,
                        Scopes=taskPlugin.Scopes,
                        SupportsPostAction = taskPlugin.SupportsPostAction ,
                        HasUserSpecificResources = taskPlugin.HasUserSpecificResources,
                        HelpURL = taskPlugin.HelpURL,
                        Platforms = taskPlugin.Platforms,
                        Category = taskPlugin.Category
                    };
                    plugins.Add(plugin);
                }

                return plugins.ToArray();

            }
            catch (Exception ex)
            {
                _Log.Error("LookupProcessorCapabilities(): An unexpected error occured", ex);
                throw new SoapException("Error Looking Up Processor Capabilities. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Lists the task schedules visible to the calling user for the project owning a model. The
        /// caller is authenticated by the user, machine and token in the SOAP header, and the user
        /// name is then resolved to a stored user record. The project is found first by the model
        /// identifier and then, as a fallback, by treating the identifier as a model path.
        /// GetProjectTasks builds the result; if no project is found, an empty array is returned.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public CentralServerWebServices.Models.SOAP.WebTaskSchedule[] GetProjectModelTaskSchedules(string projectIdentifier){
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

            try
            {
                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
                RevitUserDataRepository revitUserDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                ProjectDataRepository projectDataRepository = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                TasksDataRepository taskRepository = new TasksDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                RevitModelService revitModelService = new RevitModelService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                RevitUser revitUser = null;
                // A user name without "@" is treated as a directory account: it is looked up there
                // and the directory email is used to find the user record. A name containing "@"
                // is used directly as the email. Example: "abc" goes through the directory lookup,
                // while "abc@host" goes straight to GetUserByEmail.
                if (!this.DalrafenServiceHeader.UserName.Contains("@"))
                {
                    ActiveDirectoryUser adUser = userService.GetActiveDirectoryUser(this.DalrafenServiceHeader.UserName);
                    // If the directory has no such account, revitUser stays null and the request
                    // is rejected below as an unknown user.
                    if (adUser != null)
                    {
                        revitUser = revitUserDataRepository.GetUserByEmail(adUser.Email);
                    }
                }
                else
                {
                    revitUser = revitUserDataRepository.GetUserByEmail(this.DalrafenServiceHeader.UserName);
                }

                if (revitUser != null)
                {
                    // This list is never filled; it only supplies the empty array returned when no
                    // project can be found.
                    List<WebTaskSchedule> schedules = new List<WebTaskSchedule>();
                    // This is the first attempt, matching the identifier against server model
                    // records. The fallback below parses it as a path through FindModelByPath and,
                    // when that succeeds, loads the project by the returned model id.
                    Project project = projectDataRepository.GetProjectByRevitServerModel(projectIdentifier);
                    if (project != null)
                    {
                        
                        _Log.Info("GetProjectModelTaskSchedules: Found: " + projectIdentifier + " is from project: " + project.Name);
                        return this.GetProjectTasks(revitUser, project);
                    }
                    else
                    {
                        _Log.Info("Fallback for looking for " + projectIdentifier);
                        int? model_id;
                        int server_id;
                        string model_path;
                        if (revitModelService.FindModelByPath(projectIdentifier, out model_id, out server_id, out model_path))
                        {
                            project = projectDataRepository.GetProject((int)model_id);
                            if (project != null)
                            {
                                _Log.Info("GetProjectModelTaskSchedules: Fallback Found: " + projectIdentifier + " is from project: " + project.Name);
                                return this.GetProjectTasks(revitUser, project);
                            }
                        }

                        _Log.Info("GetProjectModelTaskSchedules: Project Identifier: " + projectIdentifier + " could not find the associated project.");
                        // An unknown project is not an error: the caller receives an empty
                        // schedule array, and only the log records the miss.
                        return schedules.ToArray();
                    }
                }
                else
                {
                    _Log.Info("Unable to load Revit user");
                    throw new SoapException("Unable to load Revit user", new XmlQualifiedName("InvalidUser"));
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetProjectModelTaskSchedules(): An unexpected error occured", ex);
                throw new SoapException("Error Getting Project Model Task Schedules. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }
        }

        /// <summary>
        /// Returns the external id of the project that owns a model, or an empty string if none is
        /// found. A header user name equal to "monitoringservice", compared case-insensitively so
        /// "MonitoringService" matches, is checked against the service token alone and skips the
        /// user lookup. All other callers must pass the user, machine and token check and must
        /// resolve to a stored user record.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public string GetModelProject(string modelIdentifier)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }
            if (this.DalrafenServiceHeader.UserName.ToLower() == "monitoringservice")
            {
                if (!SecurityHelper.ServiceTokenValid(DalrafenServiceHeader.Token))
                {
                    _Log.Info("Invalid service token received");
                    throw new SoapException("Invalid service token", new XmlQualifiedName("InvalidToken"));
                }
            }
            else if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new XmlQualifiedName("InvalidToken"));
            }

            try
            {
                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
                RevitUserDataRepository revitUserDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                ProjectDataRepository projectDataRepository = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                // The user record is looked up here only to confirm that the caller is a known
                // user; it plays no part in finding the project.
                if (this.DalrafenServiceHeader.UserName.ToLower() != "monitoringservice")
                {

                    RevitUser revitUser = null;
                    if (!this.DalrafenServiceHeader.UserName.Contains("@"))
                    {
                        ActiveDirectoryUser adUser = userService.GetActiveDirectoryUser(this.DalrafenServiceHeader.UserName);
                        if (adUser != null)
                        {
                            revitUser = revitUserDataRepository.GetUserByEmail(adUser.Email);
                        }
                    }
                    else
                    {
                        revitUser = revitUserDataRepository.GetUserByEmail(this.DalrafenServiceHeader.UserName);
                    }

                    if (revitUser == null)
                    {
                        _Log.Info("Unable to load Revit user");
                        throw new SoapException("Unable to load Revit user", new XmlQualifiedName("InvalidUser"));
                    }
                }

                List<WebTaskSchedule> schedules = new List<WebTaskSchedule>();
                // The project is resolved in the same two steps as in
                // GetProjectModelTaskSchedules: first by server model identifier, then by model
                // path.
                Project project = projectDataRepository.GetProjectByRevitServerModel(modelIdentifier);
                if (project != null)
                {
                    return project.ExternalId;
                }
                else
                {
                    _Log.Info("Fallback Looking for: " + modelIdentifier);
                    RevitModelService revitModelService = new RevitModelService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                    int? model_id;
                    int server_id;
                    string model_path;
                    if (revitModelService.FindModelByPath(modelIdentifier, out model_id, out server_id, out model_path))
                    {
                        project = projectDataRepository.GetProject((int)model_id);
                        if (project != null)
                        {
                            _Log.Info("Found model project: " + project.Name);
                            return project.ExternalId;
                        }
                    }
                    // An empty string signals that no project owns this model, which callers must
                    // distinguish from a fault.
                    return String.Empty;
                }
            }
            catch (Exception ex)
            {
                // Every failure inside the try, including a caller who is not a known user,
                // reaches the client as the generic DataError fault, with the details kept in the
                // log.
                _Log.Error("GetModelProject(): An unexpected error occured", ex);
                throw new SoapException("Error Getting Project Model. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }
        }

    }
}
