/*
 * Turns messages from an Azure Service Bus processor into scheduled tasks. The constructor binds
 * three of the delegate properties to private handlers, and TriggerManager attaches these to its
 * processor events. The general and BIM360 handlers check the trigger, then call launchTask.
 * launchTask finds the task schedule by web trigger id and drops templates, disabled schedules and
 * those no longer set to web trigger. It then creates server, project or per-file tasks through
 * TaskManager according to the schedule scope. The Dalrafen handler only logs the message and, for
 * manual reports, calls SubscriptionEvents.reply.
 */
using Azure.Messaging.ServiceBus;
using Telsavia.Tasks.DataAccess;
using IntegrationEventContracts;
using log4net;
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace Telsavia.Tasks.IntegrationEvents
{
  class TriggerEventHandlers
  {
    private string _dbConnectionString;
    private SubscriptionEvents _subscriptionEvents;
    private TaskManager _taskManager;

    private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// These are set in the constructor. The internal setters let code in the same assembly replace
    /// a handler before TriggerManager subscribes it.
    /// </summary>
    public Func<TriggerMessageContract, ProcessMessageEventArgs, System.Threading.Tasks.Task> DalrafenTriggerEvent { get; internal set; }
    public Func<ForgeTriggerMessageContract, ProcessMessageEventArgs, System.Threading.Tasks.Task> BIM360TriggerEvent { get; internal set; }

    public Func<GenericTriggerMessageContract, ProcessMessageEventArgs, System.Threading.Tasks.Task> GeneralTriggerEvent { get; }

    public Func<ProcessErrorEventArgs, System.Threading.Tasks.Task> ProcessErrorAsyncEvent { get; internal set; }

    public TriggerEventHandlers(string dbConnectionString, TaskManager taskMgr, SubscriptionEvents subscriptionEvents)
    {
      _dbConnectionString = dbConnectionString;
      DalrafenTriggerEvent = Processor_ProcessDalrafenTriggerAsync;
      BIM360TriggerEvent = Processor_ProcessBIM360TriggerAsync;
      GeneralTriggerEvent = Processor_GeneralTriggerEvent;
      _taskManager = taskMgr;
      _subscriptionEvents = subscriptionEvents;
  }

    /// <summary>
    /// Logging of the trigger is wrapped so that a failure while formatting it does not stop
    /// processing. The payload string is passed on unchanged with isGeneric true, so file-scope
    /// targets come from the schedule's own Target.
    /// </summary>
    private System.Threading.Tasks.Task Processor_GeneralTriggerEvent(GenericTriggerMessageContract trigger, ProcessMessageEventArgs args)
    {

      try
      {
        _log.Info($"Recieved General Trigger: {trigger.Type}.");
        if (args.Message != null)
        {
          _log.Info($"Processing Trigger: '{args.Message}'.");
        }

        if (trigger.Payload != null)
        {
          _log.Info("Processing Trigger Payload: '" + trigger.Payload + "'.");
        }

      }
      catch (Exception ex)
      {
        _log.Warn($"Error reading trigger details: {ex.GetType()} - {ex.Message}");
      }

      // A null payload is rejected here after logging. A completed task is returned, so the
      // handler finishes without creating any work.
      if ((trigger.Payload == null) || string.IsNullOrEmpty(trigger.TriggerId.ToString()))
      {
        _log.Fatal("General Trigger input is invalid!");
        return System.Threading.Tasks.Task.CompletedTask;
      }

      return launchTask(trigger.TriggerId, trigger.Payload, true);
    }

    /// <summary>
    /// The inner payload object is re-serialized to a JSON string, so launchTask receives text in
    /// the same form as from the general trigger. The resourceUrn selects the files for file-scope
    /// schedules.
    /// </summary>
    private System.Threading.Tasks.Task Processor_ProcessBIM360TriggerAsync(ForgeTriggerMessageContract trigger, ProcessMessageEventArgs args)
    {
      _log.Info($"Processing BIM360 Trigger: {trigger.TriggerId}");
      
      if ((trigger.Payload == null) || string.IsNullOrEmpty(trigger.TriggerId.ToString()))
      {
        _log.Fatal("BIM360 Trigger input is invalid!");
        return System.Threading.Tasks.Task.CompletedTask;
      }

      return launchTask(trigger.TriggerId, JsonSerializer.Serialize(trigger.Payload.payload), false, trigger.Payload.resourceUrn);
    }

    /// <summary>
    /// isGeneric chooses how file-scope targets are found: true uses the schedule's Target list,
    /// false uses the resource URN, which is then required. Each rejection logs and returns a
    /// completed task rather than throwing.
    /// </summary>
    private System.Threading.Tasks.Task launchTask(Guid triggerId, string payloadParameter, bool isGeneric, string resourceUrn = "")
    {
      TaskSchedule? taskSchedule;

      using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_dbConnectionString))
      {
        // Guid's default ToString gives hyphenated hex digits without braces, so the trims leave
        // it unchanged. The first schedule whose WebTriggerId equals that text is used.
        taskSchedule = (from x in dc.TaskSchedules
                        where x.WebTriggerId == triggerId.ToString().TrimStart('{').TrimEnd('}')
                        select x).FirstOrDefault();

        if (taskSchedule == null)
        {
          _log.Fatal($"Unable to find task schedule associated with Web Trigger Id '{triggerId}'");
          return System.Threading.Tasks.Task.CompletedTask;
        }

        if (taskSchedule.IsTemplate)
        {
          _log.Fatal($"Unable to Run Template task schedule from Trigger Id '{triggerId}'");
          return System.Threading.Tasks.Task.CompletedTask;
        }

        // validate the trigger is still applicable
        if (taskSchedule.ScheduleOption.ToUpper() != TaskSchedule.ScheduleOptionEnum.WebTrigger.ToString().ToUpper())
        {
          _log.Warn($"NOTE: Received a WebTrigger for Task: {taskSchedule.Id}: {taskSchedule.Name} but it is no longer set to be a web trigger? Ignoring it!");
          return System.Threading.Tasks.Task.CompletedTask;
        }

        if (!taskSchedule.Enabled)
        {
          _log.Warn($" => NOTE: Received a WebTrigger for Task: {taskSchedule.Id}: {taskSchedule.Name} but the task is disabled? Ignoring it!");
          return System.Threading.Tasks.Task.CompletedTask;
        }

        ProjectsDataAccess dataAccess = new ProjectsDataAccess(_dbConnectionString);

        // Scope decides what is created. Server creates a server task through ScheduleManager,
        // Project creates tasks against the schedule's project, and File creates a task for each
        // matching model. Any other scope value leaves the switch with nothing created.
        switch (taskSchedule.GetScope())
        {
          case (Task.TaskScopeEnum.Server):

            ScheduleManager.CreateServerTask(_taskManager, taskSchedule, true, payloadParameter);
            break;
          case (Task.TaskScopeEnum.Project):

            Project project = dataAccess.GetProject(taskSchedule.ProjectId);
            // The builder chain marks the task as web-triggered and attaches the payload, so the
            // created task carries the trigger's data.
            var projTasks = _taskManager.CreateTask(taskSchedule, CreateTaskSpecs.GetTaskSpecs(taskSchedule.GetScope(), taskSchedule.GetProjectTarget(project)).SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.WebTrigger).SetPayload(payloadParameter));

            if ((projTasks == null) || projTasks.Count < 1)
            {
              _log.Error($"Something is very wrong here... Create task did not create a project task from Trigger Id '{triggerId}'.");
            }
            else
            {
              _log.Info($"=> Created {projTasks.Count} Project tasks from Trigger Id '{triggerId}'.");
            }

            break;
          case (Task.TaskScopeEnum.File):

            FindModelsDataAccess fmda = new FindModelsDataAccess(_dbConnectionString);
            project = dataAccess.GetProject(taskSchedule.ProjectId);

            // FileBasedTargets receives a file list only when isGeneric is true, and a URN list
            // only when resourceUrn is non-empty. The general trigger never passes a URN, so it
            // matches on Target alone, while the BIM360 path must have a URN or stops here.
            if (!isGeneric && (String.IsNullOrEmpty(resourceUrn)))
            {
              _log.Fatal($"No BIM360 resource URN was provided for file-scope task schedule with target from Trigger Id '{triggerId}'");
              return System.Threading.Tasks.Task.CompletedTask;
            }

            var fileModels = fmda.GetModelsMatchingTarget(project, new FileBasedTargets(isGeneric ? new FileListTarget { Targets = taskSchedule.Target } : null,
              string.IsNullOrEmpty(resourceUrn) ? null : new UrnListTarget { Urns = UrnListTarget.GetModelId(resourceUrn) }, _dbConnectionString), taskSchedule.TaskType);

            if ((fileModels == null) || (fileModels.Count == 0))
            {
              if (isGeneric)
                _log.Fatal($"Unable to find any models that match the file-scope task schedule with target '{taskSchedule.Target}' from Trigger Id '{triggerId}'");
              else
                _log.Fatal($"Unable to find any models that match the file-scope task schedule with URN target '{resourceUrn}' from Trigger Id '{triggerId}'");

              return System.Threading.Tasks.Task.CompletedTask;
            }

            // Makes one CreateTask call per model, passing its path, external id, database id and
            // version so that each task targets a single file. A failed creation is logged and the
            // loop moves on to the next model.
            foreach (var model in fileModels)
            {
              var fileTasks = _taskManager.CreateTask(taskSchedule, CreateTaskSpecs.GetTaskSpecs(taskSchedule.GetScope(), model.Path)
                                                              .SetTargetId(model.ExternalId)
                                                              .SetDbId(model.Id)
                                                              .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.WebTrigger)
                                                              .SetRevitVersion(model.RevitVersion)
                                                              .SetPayload(payloadParameter));

              if ((fileTasks == null) || fileTasks.Count < 1)
              {
                _log.Error($"Something is very wrong here... Create task did not create a file task from Trigger Id '{triggerId}'.");
              }
              else
              {
                _log.Info($"=> Created {fileTasks?.Count} file tasks from BIM360 Trigger Id '{triggerId}'.");
              }
            }
            break;
        }
      }

      return System.Threading.Tasks.Task.CompletedTask;
    }

    /// <summary>
    /// Model and document update triggers return at once without logging. For other types, the
    /// message body is parsed as GenericPayloadMessage only for logging, and a ManualReport trigger
    /// calls reply. Any exception, such as invalid JSON in the body, is logged as a warning and
    /// swallowed.
    /// </summary>
    private System.Threading.Tasks.Task Processor_ProcessDalrafenTriggerAsync(TriggerMessageContract trigger, ProcessMessageEventArgs args)
    {
      try
      {
        if ((trigger.Type == TriggerTypes.ProjectModelUpdate) ||
          (trigger.Type == TriggerTypes.ProjectDocumentUpdate))
        {
          return System.Threading.Tasks.Task.CompletedTask;
        }

        _log.Info($"Dalrafen Trigger: {trigger.Type} completed.");
        if ((args.Message != null) && (args.Message.Body != null))
        {
          var payload = JsonSerializer.Deserialize<GenericPayloadMessage>(args.Message.Body.ToString());
          _log.Info($"Dalrafen Trigger: '{payload.Payload}' received! Fire Date: {payload.FireDate}.");
        }

        if (trigger.Type == TriggerTypes.ManualReport)
        {
          _subscriptionEvents.reply();
        }
      }
      catch (Exception ex)
      {
        _log.Warn($"Error reading trigger: {ex.GetType()} - {ex.Message}");
      }

      return System.Threading.Tasks.Task.CompletedTask;
    }
  }

  /// <summary>
  /// This is the shape of the JSON body read by the Dalrafen trigger handler. System.Text.Json
  /// matches property names case-sensitively by default, so body fields must use these exact names.
  /// </summary>
  public class GenericPayloadMessage
  {
    public string? Payload { get; set; }
    public int Type { get; set; }
    public string? TriggerId { get; set; }
    public DateTime FireDate { get; set; }

    public GenericPayloadMessage()
    {
    }


  }
}
