using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Reflection;
using System.Security.Permissions;
using log4net;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models;
using log4net.Repository.Hierarchy;
using Swashbuckle.Swagger.Annotations;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using CentralServerWebServices.Helpers;
using CentralServerWebServices.Filters;

namespace CentralServerWebServices.Controllers
{
    [AuthenticationFilter(AcceptServiceToken = true)]
    public class TaskServerController : ApiController
    {
        private static ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // GET the list of all TS
        /// <summary>
        /// This operation is used to retrieve the registered task server for the Dalrafen Server.
        /// </summary>
        /// <returns></returns>
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(IOrderedEnumerable<TaskServer>))]
        [RoleAuthorizationFilter(Roles = "Administrator,Project Coordinator")]
        public HttpResponseMessage GetAll(string server = null, string processor = null)
        {
            try
            {
                if (string.IsNullOrEmpty(server) && string.IsNullOrEmpty(processor))
                {
                    _log.Info("Retrieving all Task Servers via REST.");
                }
                else
                {
                    _log.Info($"Retrieving Task Server info for server: {server} processor: {processor}");
                }

                TaskProcessorDataRepository tpDR = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                List<TaskServer> tsList = new List<TaskServer>();
                foreach (var tp in tpDR.GetAllTaskProcessors())
                {
                    // Both filters compare case-insensitively through ToUpper, and an empty filter
                    // matches everything. A server filter alone returns every processor on that
                    // host.
                    if (string.IsNullOrEmpty(server) || tp.Server.ToUpper() == server.ToUpper())
                    {
                        if (string.IsNullOrEmpty(processor) || tp.Name.ToUpper() == processor.ToUpper())
                        {
                            tsList.Add(new TaskServer(tp));
                        }
                    }
                }

                // The 404 message changes with whether any filter was given. No filter means there
                // are no processors registered at all.
                if (tsList.Count == 0)
                {
                    if (string.IsNullOrEmpty(server) && string.IsNullOrEmpty(processor))
                    {
                        return Request.CreateErrorResponse(HttpStatusCode.NotFound, "There are no task servers for this Dalrafen Server (yet)");
                    }

                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "There are no task servers that matched your request");
                }

                return Request.CreateResponse(HttpStatusCode.OK, tsList);
            }
            catch (Exception ex)
            {
                _log.Error("An unexpected error occured processing the taskserver details", ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured processing the taskserver details");
            }
        }

        // GET request for TS details
        /// <summary>
        /// This operation is used to retrieve a task server for the Dalrafen Server.
        /// </summary>
        /// <remarks>
        /// Default: All task servers will be returned.
        ///
        /// The id is used to find the Task Server based on ID, or ServerName\TaskServerName or an entire host's worth of servers.
        ///
        /// Example 1: List all TaskServers
        /// <code>GET REST/TaskServer</code>
        /// Example 2: List all TaskServers for a Server named QABoxname
        /// <code>GET REST/TaskServer?server=QABoxname</code>
        /// Example 3: Get a specific task server, for a ServerProcess
        /// <code>GET REST/TaskServer/QABoxname\SchedDefaultProcess</code>
        /// Example 4: Get all Processes for a particular server
        /// <code>GET REST/TaskServer/QABoxname</code>
        /// Example 5: Get a specific task server by ID:
        /// <code>GET REST/TaskServer/5</code>
        /// </remarks>
        /// <param name="id" required="true" paramType="path" allowMultiple="false" description="ID | ServerName | ServerName\TaskServerName" />
        /// <param name="server" required="false" paramType="query" allowMultiple="false" description="Specify this to limit the list for a given ServerName" />
        /// <param name="processor" required="false" paramType="query" allowMultiple="false" description="Specify this when using "server" to limit the entire list of results to a specific processor" />
        /// <returns></returns>
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(TaskServer))]
        [SwaggerResponse(HttpStatusCode.NotFound, "Task Server Not Found")]
        [RoleAuthorizationFilter(Roles = "Administrator,Project Coordinator")]
        public HttpResponseMessage Get(string id)
        {
            try
            {
                ITaskProcessorDataRepository tpDR = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                List<TaskServer> tsList = new List<TaskServer>();
                _log.Debug($"Retrieving Task Server {id}");

                // The id is read three ways in turn: a number means a processor Id, text with a
                // backslash means server\processor, and anything else means a host name. A host
                // named only with digits is always looked up as an Id.
                int serverProcessId = 0;
                if (int.TryParse(id, out serverProcessId))
                {
                    TaskProcessor tp = tpDR.GetTaskProcessor(serverProcessId);
                    // An unknown numeric Id falls through to the shared 404 below, not the
                    // specific message used for server\processor.
                    if (tp != null)
                    {
                        tsList.Add(new TaskServer(tp));
                    }
                }
                else if (id.Contains("\\"))
                {
                    // Only the first two parts are used. Text after a second backslash is ignored,
                    // and a trailing backslash gives an empty processor name.
                    string[] serverProcessName = id.Split('\\');
                    TaskProcessor tp = tpDR.GetTaskProcessor(serverProcessName[0], serverProcessName[1]);
                    if (tp == null)
                    {
                        return Request.CreateErrorResponse(HttpStatusCode.NotFound, "You have specified a task server that could not be found.");
                    }
                    tsList.Add(new TaskServer(tp));
                }
                else
                {
                    // Find server name based on this name - meaning, return all processes on this server
                    foreach (var tp in tpDR.GetAllTaskProcessors().Where(t => t.Server.ToUpper() == id.ToUpper()))
                    {
                        tsList.Add(new TaskServer(tp));
                    }
                }

                // The body is always a list, even when one processor is found by Id.
                if (tsList.Count == 0)
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, "No task server found with that name");
                }

                return Request.CreateResponse(HttpStatusCode.OK, tsList);
            }
            catch (Exception ex)
            {
                _log.Error("An unexpected error occured processing the taskserver details", ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured processing the taskserver details");
            }
        }

        // PUT request to update Task Server
        /// <summary>
        /// This operation updates an existing Task Server in the Dalrafen Server.
        /// TaskPlugins - will be added if they are not existing.<br/>
        ///
        /// By deviation from most object APIs, this Task Server API will:<br/>
        ///
        /// NOT <b>DELETE</b> any TaskPlugins in the Dalrafen Server DB which were not included in the object.  It's currently thought that TaskPlugin
        /// details will probably be managed separately.<br/>
        /// <br/>
        /// </summary>
        /// <remarks>
        /// Example JSON:
        /// <code>
        /// {
        ///   "id": 12,
        ///   "serverName": "TASKHOST01\\ExtractionProcess",
        ///   "processType": "ExtractionProcess",
        ///   "dalrafenVersion": "3.2.130",
        ///   "updateVersion": "REL2015.10.22.1500.34-CAE02",
        ///   "maxNumberOfProcesses": 1,
        ///   "maxMemoryConsumpionMB": 1024,
        ///   "platformServices": 14,
        ///   "plugins": [
        ///     {
        ///       "id": 27,
        ///       "displayName": "Delete Model",
        ///       "type": "TaskActionAPI.ExtractionTasks.DeleteModelTask",
        ///       "version": "1.5.0",
        ///       "configuration": {
        ///         "MaxRetry": 10,
        ///         "SleepTimeoutMs": 60000
        ///       },
        ///       "configHeader": [
        ///         {
        ///           "Header": "Max Retry",
        ///           "Property": "MaxRetry"
        ///         },
        ///         {
        ///           "Header": "Sleep Timeout",
        ///           "Property": "SleepTimeoutMs"
        ///         }
        ///       ],
        ///       "supportsPostAction": true
        ///     },
        ///     {
        ///       "id": 36,
        ///       "displayName": "Rename Model",
        ///       "type": "TaskActionAPI.ExtractionTasks.RenameModelTask",
        ///       "version": "2.0.0",
        ///       "configuration": {
        ///         "MaxRetry": 10,
        ///         "SleepTimeoutMs": 60000
        ///       },
        ///       "configHeader": [
        ///         {
        ///           "Header": "Max Retry",
        ///           "Property": "MaxRetry"
        ///         },
        ///         {
        ///           "Header": "Sleep Timeout",
        ///           "Property": "SleepTimeoutMs"
        ///         }
        ///       ],
        ///       "supportsPostAction": false
        ///     },
        ///     {
        ///       "id": 26,
        ///       "displayName": "Space Extraction",
        ///       "type": "SpaceHandOverTask.SpaceExtraction.SpaceExtractionTask",
        ///       "version": "4.0.11",
        ///       "configuration": {
        ///         "AllowMultipleRoomsPerSpace": true,
        ///         "Weight": 0.8
        ///       },
        ///       "configHeader": [
        ///         {
        ///           "Header": "Allow Multiple Rooms per Space",
        ///           "Property": "AllowMultipleRoomsPerSpace"
        ///         },
        ///         {
        ///           "Header": "Weight",
        ///           "Property": "Weight"
        ///         }
        ///       ],
        ///       "supportsPostAction": false
        ///     },
        ///     {
        ///       "id": 38,
        ///       "displayName": "Track Model",
        ///       "type": "TaskActionAPI.ExtractionTasks.TrackTask",
        ///       "version": "4.2.2",
        ///       "configuration": {
        ///         "DisableRenameTracking": false,
        ///         "DisableLocationTracking": false,
        ///         "DisablePropertySetTracking": false,
        ///         "DisableUnitTracking": false,
        ///         "MaxRetry": 10,
        ///         "SleepTimeoutMs": 60000
        ///       },
        ///       "configHeader": [
        ///         {
        ///           "Header": "Disable Rename Tracking",
        ///           "Property": "DisableRenameTracking"
        ///         },
        ///         {
        ///           "Header": "Disable Location Tracking",
        ///           "Property": "DisableLocationTracking"
        ///         },
        ///         {
        ///           "Header": "Disable Property Set Tracking",
        ///           "Property": "DisablePropertySetTracking"
        ///         },
        ///         {
        ///           "Header": " Disable Unit Tracking",
        ///           "Property": "DisableUnitTracking"
        ///         },
        ///         {
        ///           "Header": "Max Retry",
        ///           "Property": "MaxRetry"
        ///         },
        ///         {
        ///           "Header": "Sleep Timeout",
        ///           "Property": "SleepTimeoutMs"
        ///         }
        ///       ],
        ///       "supportsPostAction": false
        ///     },
        ///     {
        ///       "id": 44,
        ///       "displayName": "Extract Walls",
        ///       "type": "WallExtractionTask.WallExtractor",
        ///       "version": "7.2.9",
        ///       "configuration": {
        ///         "RegexHandling": "None",
        ///         "ExtractionConfigs": {
        ///           "Configurations": [
        ///             {
        ///               "Type": "WallExtractionTask.Models.WallMappingConfiguration",
        ///               "Weight": 0.6,
        ///               "Description": "Extract Wall (Uses IFC Export Type Mapping)",
        ///               "ExtractorName": "WallMappingExtractor"
        ///             }
        ///           ]
        ///         }
        ///       },
        ///       "configHeader": [
        ///         {
        ///           "Header": "Regex Handling",
        ///           "Property": "RegexHandling"
        ///         },
        ///         {
        ///           "Header": "Extraction Configurations",
        ///           "Property": "ExtractionConfigs"
        ///         }
        ///       ],
        ///       "supportsPostAction": false
        ///     },
        ///     {
        ///       "id": 28,
        ///       "displayName": "Publish",
        ///       "type": "TaskActionAPI.ExtractionTasks.PublishTask",
        ///       "version": "2.0.0",
        ///       "configuration": {
        ///         "MaxRetry": 12,
        ///         "SleepTimeoutMs": 300000
        ///       },
        ///       "configHeader": [
        ///         {
        ///           "Header": "Max Retry",
        ///           "Property": "MaxRetry"
        ///         },
        ///         {
        ///           "Header": "Sleep Timeout",
        ///           "Property": "SleepTimeoutMs"
        ///         }
        ///       ],
        ///       "supportsPostAction": true
        ///     },
        ///     {
        ///       "id": 43,
        ///       "displayName": "Process TrackModel Output",
        ///       "type": "TaskActionAPI.ExtractionTasks.ProcessTrackModelOutputTask",
        ///       "version": "5.1.5",
        ///       "configuration": {
        ///         "AsBuilts": true,
        ///         "OffsetData": false,
        ///         "Locations": false,
        ///         "PropertyMap": true
        ///       },
        ///       "configHeader": [
        ///         {
        ///           "Header": "Process IFC As Built Spaces",
        ///           "Property": "AsBuilts"
        ///         },
        ///         {
        ///           "Header": "Process IFC Offset Data",
        ///           "Property": "OffsetData"
        ///         },
        ///         {
        ///           "Header": "Process IFC Locations As Attributes",
        ///           "Property": "Locations"
        ///         },
        ///         {
        ///           "Header": "Use Property Mapping Table",
        ///           "Property": "PropertyMap"
        ///         }
        ///       ],
        ///       "supportsPostAction": false
        ///     },
        ///     {
        ///       "id": 37,
        ///       "displayName": "Export Model",
        ///       "type": "TaskActionAPI.ExtractionTasks.ExportModelTask",
        ///       "version": "2.0.0",
        ///       "configuration": {
        ///         "MaxRetry": 10,
        ///         "SleepTimeoutMs": 60000
        ///       },
        ///       "configHeader": [
        ///         {
        ///           "Header": "Max Retry",
        ///           "Property": "MaxRetry"
        ///         },
        ///         {
        ///           "Header": "Sleep Timeout",
        ///           "Property": "SleepTimeoutMs"
        ///         }
        ///       ],
        ///       "supportsPostAction": false
        ///     },
        ///     {
        ///       "id": 35,
        ///       "displayName": "Check Out",
        ///       "type": "TaskActionAPI.ExtractionTasks.CheckOutTask",
        ///       "version": "2.0.0",
        ///       "configuration": {
        ///         "MaxRetry": 10,
        ///         "SleepTimeoutMs": 60000
        ///       },
        ///       "configHeader": [
        ///         {
        ///           "Header": "Max Retry",
        ///           "Property": "MaxRetry"
        ///         },
        ///         {
        ///           "Header": "Sleep Timeout",
        ///           "Property": "SleepTimeoutMs"
        ///         }
        ///       ],
        ///       "supportsPostAction": false
        ///     },
        ///     {
        ///       "id": 30,
        ///       "displayName": "Track",
        ///       "type": "TaskActionAPI.ExtractionTasks.TrackTask",
        ///       "version": "4.0.5",
        ///       "configuration": {
        ///         "DisableRenameTracking": false,
        ///         "DisableLocationTracking": false,
        ///         "DisablePropertySetTracking": false,
        ///         "DisableUnitTracking": false,
        ///         "UseAlwaysOnTracking": false,
        ///         "MaxRetry": 10,
        ///         "SleepTimeoutMs": 60000
        ///       },
        ///       "configHeader": [
        ///         {
        ///           "Header": "Disable Rename Tracking",
        ///           "Property": "DisableRenameTracking"
        ///         },
        ///         {
        ///           "Header": "Disable Location Tracking",
        ///           "Property": "DisableLocationTracking"
        ///         },
        ///         {
        ///           "Header": "Disable Property Set Tracking",
        ///           "Property": "DisablePropertySetTracking"
        ///         },
        ///         {
        ///           "Header": " Disable Unit Tracking",
        ///           "Property": "DisableUnitTracking"
        ///         },
        ///         {
        ///           "Header": "Always On Tracking",
        ///           "Property": "UseAlwaysOnTracking"
        ///         },
        ///         {
        ///           "Header": "Max Retry",
        ///           "Property": "MaxRetry"
        ///         },
        ///         {
        ///           "Header": "Sleep Timeout",
        ///           "Property": "SleepTimeoutMs"
        ///         }
        ///       ],
        ///       "supportsPostAction": false
        ///     },
        ///     {
        ///       "id": 33,
        ///       "displayName": "Revit Model Health",
        ///       "type": "ModelHealthTask.ModelHealthTask",
        ///       "version": "2.0.5",
        ///       "configuration": {
        ///         "File Name": "RevitModelHealth2048.txt",
        ///         "File Location": "DataManagement/ModelHealth",
        ///         "Save to Project?": "Yes",
        ///         "Additional Properties to Log": "Tasks Passed/Submitted; Time of Last Task; Time of Least Busy Task",
        ///         "Max Retries to Access Model": "60",
        ///         "Seconds to Sleep Between Retries": "60",
        ///         "Max Minutes Before Lock Abandoned and New Lock Obtained": "360"
        ///       },
        ///       "configHeader": [
        ///         {
        ///           "Header": "File Name",
        ///           "Property": "File Name"
        ///         },
        ///         {
        ///           "Header": "File Location",
        ///           "Property": "File Location"
        ///         },
        ///         {
        ///           "Header": "Save to Project?",
        ///           "Property": "Save to Project?"
        ///         },
        ///         {
        ///           "Header": "Additional Properties to Log",
        ///           "Property": "Additional Properties to Log"
        ///         },
        ///         {
        ///           "Header": "Max Retries to Access Model",
        ///           "Property": "Max Retries to Access Model"
        ///         },
        ///         {
        ///           "Header": "Seconds to Sleep Between Retries",
        ///           "Property": "Seconds to Sleep Between Retries"
        ///         },
        ///         {
        ///           "Header": "Max Minutes Before Lock Abandoned and New Lock Obtained",
        ///           "Property": "Max Minutes Before Lock Abandoned and New Lock Obtained"
        ///         }
        ///       ],
        ///       "supportsPostAction": false
        ///     }
        ///   ]
        /// }
        /// </code>
        /// </remarks>
        /// <param name="id">The Id of the task server to be updated</param>
        /// <param name="ts">TaskServer definition</param>
        /// <returns></returns>
        /// <response code="400">Bad Request: Incorrect data</response>
        /// <response code="404">Task Server doesn't exist</response>
        /// <response code="200">Task Server updated (OK)</response>
        [RoleAuthorizationFilter(Roles = "Administrator,Project Coordinator")]
        public HttpResponseMessage Put(int id, [FromBody] TaskServer ts)
        {
            try
            {
                if (null == ts)
                {
                    RESTHelper.LogModelStateIssues(this, "TaskServer.PUT");
                    return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Must pass the full/valid TaskServer in via body");
                }

                // The body must describe the same processor as the URL. An Id of 0 in the body
                // against /5 is rejected.
                if (ts.Id != id)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Mismatched Ids for URL and body?");
                }

                TaskProcessorDataRepository tpDR = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                TaskPluginDataRepository tpgDR = new TaskPluginDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                OfficeRepository oR = new OfficeRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                // officeId is not read again. ts.OfficeId is the value that is applied.
                var officeId = ts.OfficeId;
                // Office Name, when supplied, determines the OfficeId
                if (!string.IsNullOrEmpty(ts.Office))
                {
                    var office = oR.GetByName(ts.Office);
                    ts.OfficeId = office?.Id ?? null;
                }

                // PUT only updates. An unknown id returns 404 and nothing is created.
                TaskProcessor tp = tpDR.GetTaskProcessor(id);
                // I could create a new one here, but this is a PUT - can't create something not ref'd by URO
                if (tp == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "The specified task server ID does not exist: " + id.ToString());
                }

                _log.Info($"Updating Task Server: {tp.Server}\\{tp.Name}");

                // The processor's Server and Name are not changed from the body. The ServerName
                // and ProcessorType sent in ts are used only in log text.
                createUpdateTaskProcessor(ts, tp, tpDR, tpgDR);

                _log.Info("Task Server Update completed.");

                return Request.CreateResponse(HttpStatusCode.OK, "Task Server was updated.");
            }
            catch (Exception ex)
            {
                _log.Error("Error during TaskServer.Put", ex);
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, "Error during PUT - see logs.");
            }
        }


        // PATCH request to pause or resume a Task Server (the body's Id and Paused)
        [RoleAuthorizationFilter(Roles = "Administrator,Project Coordinator")]
        public HttpResponseMessage Patch([FromBody] TaskServer ts)
        {
            if (null == ts)
            {
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Must pass the TaskServer in via body");
            }
            if (!new TaskProcessorService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString).UpdateTaskProcessorPaused(ts.Id, ts.Paused))
            {
                return Request.CreateErrorResponse(HttpStatusCode.NotFound, "The specified task server ID does not exist: " + ts.Id.ToString());
            }
            return Request.CreateResponse(HttpStatusCode.OK, "Task Server was updated.");
        }

        // POST request to create Task Server
        [RoleAuthorizationFilter]
        public HttpResponseMessage Post(TaskServer ts)
        {
            try
            {
                if (null == ts)
                {
                    _log.Error("TaskServer::Post: input should not be null!");
                    return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "TaskServer is incorrect/empty?");
                }

                // Any positive Id is refused, so POST never targets a processor by Id.
                if (ts.Id > 0)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.Conflict, "The specified Task Server has an ID which is already in use - it cannot be re-posted. Please PUT for changes.");
                }

                // ServerName and ProcessorType together identify the processor, so both are
                // required.
                if (string.IsNullOrEmpty(ts.ServerName) || string.IsNullOrEmpty(ts.ProcessorType))
                {
                    return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Insufficient data");
                }

                _log.Info($"Registering Task Server: {ts.ServerName}\\{ts.ProcessorType} and its {ts.Plugins?.Count} task plugin(s).");

                TaskProcessorDataRepository tpDR = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                TaskPluginDataRepository tpgDR = new TaskPluginDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                OfficeRepository oR = new OfficeRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                var officeId = ts.OfficeId;
                // Office Name, when supplied, determines the OfficeId
                if (!string.IsNullOrEmpty(ts.Office))
                {
                    var office = oR.GetByName(ts.Office);
                    ts.OfficeId = office?.Id;
                }
                // POST works as an upsert keyed on server and processor name. An existing pair is
                // updated and returns 200; a new pair is created and returns 201.
                TaskProcessor tp = tpDR.GetTaskProcessor(ts.ServerName, ts.ProcessorType);
                // now check for whether TS already exists, update, or create
                if (tp != null)
                {
                    createUpdateTaskProcessor(ts, tp, tpDR, tpgDR);
                    return Request.CreateResponse(HttpStatusCode.OK, "Task Server updated.");
                }

                createUpdateTaskProcessor(ts, null, tpDR, tpgDR);
                return Request.CreateResponse(HttpStatusCode.Created, "Task Server created.");
            }
            catch (Exception ex)
            {
                _log.Error("An unexpected error occured posting the task server details", ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured posting the task server details");
            }
        }

        /// <summary>
        /// This operation is used to retrieve the names of the post task actions that have been marked as disabled.
        /// </summary>
        /// <returns></returns>
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(IOrderedEnumerable<string>))]
        [Route("REST/TaskServer/DisabledPostTaskActions")]
        public HttpResponseMessage GetDisabledPostTaskActions()
        {
            try
            {
                _log.Info($"Returning disabled post task actions to client via the API...{Request.RequestUri?.ToString()}");
                IList<DisabledPostTaskAction> disabledPostTaskActions = new DisabledPostTaskActionService(DatabaseConnectionStrings.DatabaseConnectionString).GetAllDisabledPostTaskActions();
                return Request.CreateResponse(HttpStatusCode.OK, disabledPostTaskActions.Select(s => s.Name).ToList());
            }
            catch (Exception ex)
            {
                _log.Error("An unexpected error occured processing the task details", ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured processing the task details");
            }
        }

        /// <summary>
        /// REST Call to get list of all Disabled Post Task Actions by Project Id
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(IOrderedEnumerable<string>))]
        [Route("REST/TaskServer/DisabledPostTaskActions/{projectId}")]
        public HttpResponseMessage GetDisabledPostTaskActionsByProjectId([FromUri]int projectId)
        {
            try
            {
                // Ids below 1 are rejected before any database lookup.
                if(projectId < 1)
                {
                    _log.Warn($"GetDisabledPostTaskActionsByProjectId - Return Bad Request. The project Id must be greater than 0. Original request {this.Request.RequestUri}");
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "The value for projectId must be a postive integer");
                }

                // The project must exist before its list is fetched, so an unknown project gives
                // 404 rather than an empty 200 list.
                if (new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString).GetProjectById(projectId) == null)
                { 
                    _log.Warn($"GetDisabledPostTaskActionsByProjectId - Return Not Found. The project Id {projectId} was not found. Original request {this.Request.RequestUri}");
                    return Request.CreateResponse(HttpStatusCode.NotFound, $"The project with Id {projectId} was not found.");
                }

                _log.Info($"GetDisabledPostTaskActionsByProjectId - Returning disabled post task actions. Request: {this.Request.RequestUri}");
                // Names are sorted so the response and the log line keep a stable order. The
                // overall list returned by GetDisabledPostTaskActions is not sorted.
                List<string> disabledPostTaskActions = new DisabledPostTaskActionService(DatabaseConnectionStrings.DatabaseConnectionString)
                    .GetDisablePostTaskActionsByProjectId(projectId)
                    .Select(x => x.Name)
                    .OrderBy(x => x)
                .ToList();

                _log.Info($"GetDisabledPostTaskActionsByProjectId - Returned disabled post task actions. Request: {this.Request.RequestUri}. Response {string.Join(",", disabledPostTaskActions)}");
                return Request.CreateResponse(HttpStatusCode.OK, disabledPostTaskActions);
            }
            catch (Exception ex)
            {
                _log.Error("An unexpected error occured processing the task details", ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured processing the task details");
            }
        }

        /// <summary>
        /// Shared by PUT and both POST paths. When existing is null a new processor is inserted
        /// from ServerName and ProcessorType first; otherwise the fetched row is changed in place.
        /// The plugin list is then reconciled against ts.Plugins. Types are matched on trimmed,
        /// lower-cased names: matches are updated, unknown types are inserted, and stored plugins
        /// absent from the request are deleted. An empty ts.Plugins therefore removes every stored
        /// plugin of the processor, and a null ts.Plugins throws at the first log line.
        /// </summary>
        private void createUpdateTaskProcessor(TaskServer ts, TaskProcessor existing, TaskProcessorDataRepository tpDR, TaskPluginDataRepository tplugDR)
        {
            TaskProcessor tp = existing;

            if (tp == null)
            {
                tp = new TaskProcessor()
                {
                    Server = ts.ServerName,
                    Name = ts.ProcessorType
                };

                tpDR.Insert(tp);
                _log.Info("Inserting new task server " + ts.ServerName + "\\" + ts.ProcessorType + " with its " + ts.Plugins.Count + " tasks");
            }
            else
            {
                _log.Info("Updating task server " + ts.ServerName + "\\" + ts.ProcessorType + " with its " + ts.Plugins.Count + " tasks.");
            }

            // Kind of a constant question until fixed/rephrased in TA
            if (tp.UpdateVersion != ts.UpdateVersion)
            {
                _log.Info("Clearing task server " + ts.ServerName + "\\" + ts.ProcessorType + " update status");
                tp.UpdateStatus = String.Empty;
            }

            tp.DalrafenVersion = ts.DalrafenVersion;
            tp.UpdateVersion = ts.UpdateVersion;
            tp.OfficeId = ts.OfficeId;
            tp.Environment = ts.Environment.Serialize();
            tp.MaxNumberOfProcesses = ts.MaxNumberOfProcesses;
            // The cast to int truncates any fractional part, for example 1024.7 becomes 1024.
            tp.MaxMemoryConsumption = (int)ts.MaxMemoryConsumption;
            tp.AllowMultipleWinSessions = ts.AllowMultipleWinSessions;
            tp.DateLastUpdated = DateTime.UtcNow;
            tp.TimeZone = ts.TimeZone;

            // This save must come before the plugin loop. A newly inserted processor only has the
            // Id that tpg.ProcessorId copies once it has been saved; reorder these and new plugins
            // get a zero ProcessorId.
            tpDR.Save(""); // Have a processor ID 

            // This is a snapshot taken before any inserts. Plugins inserted below are not in it,
            // so the removal loop at the end only weighs rows that existed before this call.
            IList<TaskPlugin> plugins = tp.TaskPlugins.ToList();
            List<TaskPlugin> pluginUpdates = new List<TaskPlugin>();

            foreach (TaskPluginDefinition plugin in ts.Plugins)
            {
                // Type names are compared after trimming and lower-casing, so " Foo.Task" and
                // "foo.task" count as the same plugin. If two stored plugins differ only in case
                // or spaces, FirstOrDefault takes the first one.
                TaskPlugin tpg = plugins.FirstOrDefault(p => p.TaskType.Trim().ToLower() == plugin.Type.Trim().ToLower());
                bool newPlugin = false;

                if (tpg == null)
                {
                    newPlugin = true;
                    tpg = new TaskPlugin();
                }

                tpg.DisplayName = plugin.DisplayName;
                tpg.ProcessorId = tp.Id;
                // TaskType is kept to at most 250 characters. A 300-character type is stored as
                // its first 250. A later match compares the stored 250 characters against the full
                // incoming name, so such a plugin never matches and is inserted again on every
                // call.
                if (plugin.Type.Length < 250)
                {
                    tpg.TaskType = plugin.Type;
                }
                else
                {
                    tpg.TaskType = plugin.Type.Substring(0, 250);
                }
                tpg.Version = plugin.Version;
                // Configuration is compared as a reference or string here, so this only logs a
                // change. The new value is assigned on the next line in every case.
                if (!newPlugin && tpg.Configuration != plugin.Configuration)
                {
                    _log.Info($"Received new configuration for task: {plugin.Type} Version: {plugin.Version}");
                }
                tpg.Configuration = plugin.Configuration;
                tpg.PlatformParameters = plugin.PlatformParameters;
                tpg.Scopes = plugin.Scopes;
                tpg.ConfigHeader = plugin.ConfigHeader;
                tpg.HelpURL = plugin.HelpURL;
                tpg.SupportsPostAction = plugin.SupportsPostAction;
                // An empty or missing platform list defaults to "REVIT".
                tpg.Platforms = String.IsNullOrEmpty(plugin.Platforms) ? "REVIT" : plugin.Platforms;
                tpg.HasUserSpecificResources = plugin.HasUserSpecificResources;
                tpg.Category = plugin.Category;
                tpg.Extensions = plugin.Extensions;
                if (tpg.IsSecurityAware != plugin.IsSecurityAware)
                {
                    _log.Info($"IsSecurityAware change for plugin {plugin.Type} = {plugin.IsSecurityAware}");
                    tpg.IsSecurityAware = plugin.IsSecurityAware;
                }

                // add it as-is, as we won't enumerate the list again
                if (newPlugin)
                {
                    tplugDR.Insert(tpg);
                }
                else
                {
                    pluginUpdates.Add(tpg);
                }
            }

            if (pluginUpdates.Count > 0)
            {
                // Do bulk update
                _log.Debug($"Updating {pluginUpdates.Count} taskPlugin definitions.");
                // A single save writes every modified existing plugin. It is skipped when every
                // plugin in the request was new.
                tpDR.Save("UpdateMultipleFromTaskService()");
            }

            // remove anything else, which has not yet been handled
            foreach (TaskPlugin taskPlugin in plugins)
            {
                if (ts.Plugins.Where(p => p.Type.Trim().ToLower() == taskPlugin.TaskType.Trim().ToLower()).Count() == 0)
                {
                    _log.Info($"Task plugin {taskPlugin.TaskType} for Processor {tp.Id} removed. ");
                    tplugDR.Delete(tp.Id, taskPlugin.TaskType);
                }
            }
        }
    }
}
