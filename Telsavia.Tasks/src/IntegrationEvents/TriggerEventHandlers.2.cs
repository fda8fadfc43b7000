/*
 * Turns trigger messages from the integration event processor into tasks. The constructor binds
 * three handlers: general and BIM360 triggers are checked and passed to launchTask, while Dalrafen
 * triggers are only logged. launchTask finds the non-template task schedule whose WebTriggerId
 * matches the trigger and creates server, project or file tasks through TaskManager, handing the
 * payload along as a string. All work runs synchronously, and each handler returns an already
 * completed task, so problems found by the checks are logged rather than reported through the
 * task.
 */
using Azure.Messaging.ServiceBus;
using Telsavia.Tasks.DataAccess;
using log4net;
using System;
using System.Linq;
using IntegrationEventContracts;
using System.Reflection;
using System.Threading.Tasks;
using System.Text.Json;
using System.Collections.Generic;

namespace Telsavia.Tasks.IntegrationEvents
{
    internal class TriggerEventHandlers
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string _dbConnectionString;
        private TaskManager _taskManager;

        public Func<TriggerMessageContract, ProcessMessageEventArgs, System.Threading.Tasks.Task> DalrafenTriggerEvent { get; internal set; }
        public Func<ForgeTriggerMessageContract, ProcessMessageEventArgs, System.Threading.Tasks.Task> BIM360TriggerEvent { get; internal set; }
        /// <summary>
        /// This property has no setter, so only the constructor can assign it.
        /// </summary>
        public Func<GenericTriggerMessageContract, ProcessMessageEventArgs, System.Threading.Tasks.Task> GeneralTriggerEvent { get; }
        /// <summary>
        /// The constructor does not assign this one, so it stays null unless it is set elsewhere in
        /// the assembly.
        /// </summary>
        public Func<ProcessErrorEventArgs, System.Threading.Tasks.Task> ProcessErrorAsyncEvent { get; internal set; }

        public TriggerEventHandlers(string dbConnectionString, TaskManager taskMgr)
        {
            _dbConnectionString = dbConnectionString;
            //Event Handlers
            DalrafenTriggerEvent = Processor_ProcessDalrafenTriggerAsync;
            BIM360TriggerEvent = Processor_ProcessBIM360TriggerAsync;
            GeneralTriggerEvent = Processor_GeneralTriggerEvent;
            _taskManager = taskMgr;
        }   

        /// <summary>
        /// The generic payload is already a string and is passed unchanged. isGeneric set to true
        /// makes a file-scope schedule match on its own target list.
        /// </summary>
        private System.Threading.Tasks.Task Processor_GeneralTriggerEvent(GenericTriggerMessageContract arg1, ProcessMessageEventArgs arg2)
        {        
            _log.Info($"Processing General Trigger: {arg1.TriggerId}");
            if (arg1.Payload == null || String.IsNullOrEmpty(arg1.TriggerId.ToString()))
            {
                _log.Fatal("General Trigger input is invalid!");            
                return System.Threading.Tasks.Task.CompletedTask;
            }
            return launchTask(arg1.TriggerId, arg1.Payload, true);
        }

        /// <summary>
        /// Only the inner payload is serialized to JSON for the task. resourceUrn is passed
        /// separately so a file-scope schedule can match the model it names.
        /// </summary>
        private System.Threading.Tasks.Task Processor_ProcessBIM360TriggerAsync(ForgeTriggerMessageContract arg1, ProcessMessageEventArgs arg2)
        {
            _log.Info($"Processing BIM360 Trigger: {arg1.TriggerId}");
            if (arg1.Payload == null || String.IsNullOrEmpty(arg1.TriggerId.ToString()))
            {
                _log.Fatal("BIM360 Trigger input is invalid!");            
                return System.Threading.Tasks.Task.CompletedTask;
            }
            return launchTask(arg1.TriggerId, JsonSerializer.Serialize(arg1.Payload.payload), false, arg1.Payload.resourceUrn);
        }

        /// <summary>
        /// A missing or template schedule ends the call after a fatal log. Server scope creates a
        /// server task, and project scope creates tasks for the schedule's project target. File
        /// scope creates tasks for each matched model. Any other scope does nothing.
        /// </summary>
        private System.Threading.Tasks.Task launchTask(Guid triggerId, string payloadParameter, bool isGeneric, string resourceUrn = "")
        {
            //Look up task to create
            using (var dbCtx = new TaskDataClassesDataContext(_dbConnectionString))
            {
                // Guid.ToString() with no format gives the hyphenated form without braces, so the
                // trims leave it unchanged; that text is compared with the stored WebTriggerId.
                var schedule = dbCtx.TaskSchedules.FirstOrDefault(x => x.WebTriggerId == triggerId.ToString().TrimStart('{').TrimEnd('}'));
                if (schedule == null)
                {
                    _log.Fatal($"Unable to find task schedule associated with Web Trigger Id '{triggerId}'");
                    return System.Threading.Tasks.Task.CompletedTask;
                }
                else if (schedule.IsTemplate)
                {
                    _log.Fatal($"Unable to Run Template task schedule from Trigger Id '{triggerId}'");
                    return System.Threading.Tasks.Task.CompletedTask;
                }

                ProjectsDataAccess projectsDA = new ProjectsDataAccess(_dbConnectionString);
                switch (schedule.GetScope())
                {
                    case Task.TaskScopeEnum.Server:
                        // Trigger-started server tasks always pass true for
                        // overrideUsePRojectLastRun, along with the payload.
                        ScheduleManager.CreateServerTask(_taskManager, schedule, overrideUsePRojectLastRun: true, payloadParameter);
                        break;
                    case Task.TaskScopeEnum.Project:
                        // The schedule's project supplies the target for the task specs. The specs
                        // mark the task as created by a web trigger and carry the payload.
                        Project sourceProject = projectsDA.GetProject(projectId: schedule.ProjectId);
                        List<Task> newProjectTasks = _taskManager.CreateTask(
                            schedule,
                            CreateTaskSpecs.GetTaskSpecs(schedule.GetScope(), schedule.GetProjectTarget(sourceProject))
                            .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.WebTrigger)
                            .SetPayload(payloadParameter)
                            );
                        if (newProjectTasks == null || newProjectTasks.Count < 1)
                        {
                            _log.Error($"Something is very wrong here... Create task did not create a project task from Trigger Id '{triggerId}'.");                        
                        }
                        else
                        {
                            _log.Info($"=> Created {newProjectTasks.Count} Project tasks from Trigger Id '{triggerId}'.");
                        }
                        break;
                    case Task.TaskScopeEnum.File:
                        FindModelsDataAccess findModelsDA = new FindModelsDataAccess(_dbConnectionString);
                        Project sourceFileProject = projectsDA.GetProject(projectId: schedule.ProjectId);
                        // A BIM360 trigger must name a resource, because its file match relies on
                        // the URN; a general trigger may omit it.
                        if (!isGeneric && string.IsNullOrEmpty(resourceUrn))
                        {
                            _log.Fatal($"No BIM360 resource URN was provided for file-scope task schedule with target from Trigger Id '{triggerId}'");
                            return System.Threading.Tasks.Task.CompletedTask;

                        }
                        // A general trigger matches on the schedule's Target as a file list, plus
                        // the URN when one is given. A BIM360 trigger passes no file list and
                        // matches only on the model id taken from the URN.
                        List<RevitServerModel> newFiles = findModelsDA.GetModelsMatchingTarget(sourceFileProject,
                                new FileBasedTargets(
                                        isGeneric ? new FileListTarget { Targets = schedule.Target } : null,
                                        string.IsNullOrEmpty(resourceUrn) ? null : new UrnListTarget { Urns = UrnListTarget.GetModelId(resourceUrn) }),
                                schedule.TaskType
                        );
                        if (newFiles == null || newFiles.Count == 0)
                        {
                            if (isGeneric)
                            {
                                _log.Fatal($"Unable to find any models that match the file-scope task schedule with target '{schedule.Target}' from Trigger Id '{triggerId}'");
                            }
                            else
                            {
                                _log.Fatal($"Unable to find any models that match the file-scope task schedule with URN target '{resourceUrn}' from Trigger Id '{triggerId}'");
                            }
                            return System.Threading.Tasks.Task.CompletedTask;
                        }
                        // Each model gets its own task carrying its path, external id and Revit
                        // version, so one trigger can yield several file tasks.
                        foreach (RevitServerModel file in newFiles)
                        {
                            List<Task> newFileTasks = _taskManager.CreateTask(
                                     schedule,
                                     CreateTaskSpecs.GetTaskSpecs(schedule.GetScope(), file.Path)
                                     .SetTargetId(file.ExternalId)
                                     .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.WebTrigger)
                                     .SetRevitVersion(file.RevitVersion)
                                     .SetPayload(payloadParameter)
                             );
                            if (newFileTasks == null || newFileTasks.Count < 1)
                            {
                                _log.Error($"Something is very wrong here... Create task did not create a file task from Trigger Id '{triggerId}'.");                            
                            }
                            else
                            {
                                _log.Info($"=> Created {newFileTasks?.Count} file tasks from BIM360 Trigger Id '{triggerId}'.");
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Only logs the trigger id; no task is created for this message type.
        /// </summary>
        private System.Threading.Tasks.Task Processor_ProcessDalrafenTriggerAsync(TriggerMessageContract arg1, ProcessMessageEventArgs arg2)
        {
            _log.Info($"Dalrafen Trigger: {arg1.TriggerId} completed.");
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
