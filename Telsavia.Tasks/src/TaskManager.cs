/*
 * Turns task schedules into stored tasks with their run parameters, lets a server claim a stored
 * task, and on completion records an activity item and mails an HTML report. CreateTasks chooses
 * targets by the schedule's scope and calls CreateTask once per target. CreateTask inserts the
 * task with name/value parameters taken from the schedule, the project settings, and the project
 * and model records, and recurses into the children of a task sequence. NotifyComplete calls
 * addActivityFromTask, getTaskUsersToNotify and buildTaskReport, which find the schedule and
 * project again through the task's DefinitionId. Each method opens its own short-lived data
 * context from the connection string kept at construction. buildTaskReport reads _serverUrl, so
 * when construction defers it, InitializeServerInfo must run before NotifyComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.DataServices;
using Telsavia.Tasks.ProjectServices;

namespace Telsavia.Tasks {
  public class TaskManager : ITaskTestRunner {
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private readonly string _connString;
    /// <summary>
    /// Held as given. The constructor rejects null only while ProjectScanManager.DebugTest is set.
    /// It is read by key with a default for credential copying, the SMTP sender and the public
    /// server name.
    /// </summary>
    private readonly DataAccess.Settings _settings;

    private ScheduledTasksDataAccess _scheduleDA;
    private string _dbInstance = null;

    /// <summary>
    /// Null until InitializeServerInfo runs. The completion report builds its links from it.
    /// </summary>
    private ServerUrl _serverUrl;

    /// <summary>
    /// Supplies the project settings in the TaskParameters category, which CreateTask copies into
    /// each task it creates for a found schedule.
    /// </summary>
    private ProjectSettingsService _projectSettingsDataService = null;

    /// <summary>
    /// With deferInitialization true, the caller must call InitializeServerInfo before any
    /// completion report is built.
    /// </summary>
    public TaskManager(string conn, DataAccess.Settings settings, bool deferInitialization) {
      _connString = conn;
      // A context is opened only to read the database server name. It is sent to every
      // non-sequence task as Dalrafen.Database.
      using (var ta = new TaskDataClassesDataContext(conn)) {
        _dbInstance = ta.Connection.DataSource;
      }
      // The check runs before the settings are stored, so during debug testing a missing settings
      // object fails at construction rather than on first use.
      if (settings == null && ProjectScanManager.DebugTest) {
        throw new Debug.DebugTestingException("InitializeServerInfo(): No settings!");
      }
      _settings = settings;
      _scheduleDA = new ScheduledTasksDataAccess(_connString);
      if (!deferInitialization) {
        InitializeServerInfo();
      }

      _projectSettingsDataService = new ProjectSettingsService(_connString);
    }

    /// <summary>
    /// Can be called more than once. Each call replaces the previous helper, built from the stored
    /// settings.
    /// </summary>
    public void InitializeServerInfo() {
      if (_settings == null && ProjectScanManager.DebugTest) {
        throw new Debug.DebugTestingException("InitializeServerInfo(): No settings!");
      }
      _serverUrl = new ServerUrl(_settings);
    }

    public IList<Task> RetrieveAll() {
      IList<Task> result = new List<Task>();
      using (var db = new TaskDataClassesDataContext(_connString)) {
        result = db.Tasks.ToList();
        // Reading TaskParameters inside the using block loads each task's parameter set while the
        // context is open, so callers can read the parameters after it is disposed. The list
        // itself is discarded.
        foreach (var task in result) {
          var getParams = task.TaskParameters.ToList();
        }
      }

      return result;
    }

    /// <summary>
    /// Returns the child schedules of a task sequence in SequenceNo order. Any exception yields an
    /// empty list, so a caller cannot tell a failed lookup from a sequence with no children.
    /// </summary>
    public IList<TaskSchedule> GetTaskSequenceChildren(int taskScheduleId) {
      using (var db = new TaskDataClassesDataContext(_connString)) {
        try {
          var childIds = db.TaskSequences.Where(ts => ts.ParentId == taskScheduleId).ToList();
          // Example: links (SequenceNo 2 to child 7) and (SequenceNo 1 to child 4) give ids [4,
          // 7]. The ordering is done here because the schedule query on the next line returns rows
          // in database order.
          var childTaskScheduleIds = childIds.OrderBy(ts => ts.SequenceNo).Select(ts => ts.ChildId).ToList();
          List<TaskSchedule> schedules = db.TaskSchedules.Where(ts => childTaskScheduleIds.Contains(ts.Id)).ToList();
          IList<TaskSchedule> result = new List<TaskSchedule>();

          // Walking the ordered id list, not schedules, restores sequence order. An id listed
          // twice in TaskSequences adds the same schedule twice.
          foreach (int cid in childTaskScheduleIds) {
            if (schedules.FirstOrDefault(t => t.Id == cid) != null) {
              result.Add(schedules.FirstOrDefault(t => t.Id == cid));
            }
          }
          // A mismatch means at least one child id had no schedule row. Such children are dropped,
          // not returned as null.
          if (childTaskScheduleIds.Count != result.Count) {
            log.Warn($"Some of the children of the task sequence Id {taskScheduleId} in task seqence were missing.");
          }

          return result;
        }
        catch (Exception e) {
          log.Error("Failure getting children for parent task (" + taskScheduleId + "): An exception occured retrieving TaskSequences", e);
          return new List<TaskSchedule>();
        }
      }
    }

    /// <summary>
    /// Creates and saves one task for the schedule. For a task sequence it then creates one task
    /// per child schedule by recursion and returns the parent first, followed by the children in
    /// sequence order. Parameters are appended in this order: schedule parameters, project
    /// settings, payload, project identity, and then, for non-sequences only, database, security
    /// flag, hub data, model list and target model data.
    /// </summary>
    public List<Task> CreateTask(TaskSchedule sched, CreateTaskSpecs createTaskSpecs) {
      var tasksList = new List<Task>();

      // The schedule supplies name, type and priority. The specs supply scope, target and creator.
      // Server records the machine that created the task. DefinitionId links the task back to its
      // schedule, which the report and lookupProjectFromTask depend on.
      var task = new Task {
        TypeName = sched.TaskType,
        Name = sched.Name,
        Priority = sched.Priority,
        Scope = createTaskSpecs.Scope.ToString(),
        Target = createTaskSpecs.Target,
        DateCreated = DateTime.Now,
        DefinitionId = sched.Id,
        Server = Environment.MachineName,
        Status = Task.TaskStatusEnum.New.ToString(),
        LaunchedByType = createTaskSpecs.Creator.ToString(),
      };
      // A ProjectId of zero or below leaves the task's project unset.
      if (sched.ProjectId > 0) {
        task.ProjectId = sched.ProjectId;
      }

      log.Info("Setting task values...");
      // Called after the initializer, so any field the specs set on the task replaces the value
      // assigned above.
      createTaskSpecs.SetTaskValues(task);


      // Credentials are copied from the schedule only when this setting is on. A missing setting
      // counts as on.
      if (_settings.GetBool("Allow Task Creators to Enter Windows Credentials", true)) {
        task.SpecificUserCredentials = sched.SpecificUserCredentials;
        task.Username = sched.Username;
        task.Password = sched.Password;
      }

      log.InfoFormat("Creating Task {0} - {1}", task.Name, task.Target);

      // The new set collects parameters on the unsaved entity. They are inserted together with the
      // task by the InsertOnSubmit further down.
      task.TaskParameters = new System.Data.Linq.EntitySet<TaskParameter>();

      var projectParams = new List<TaskParameter>();

      // Settings are read for sched.ProjectId even when it is zero or below. They are attached
      // only if the schedule row is found below.
      foreach (var projectSetting in _projectSettingsDataService.GetSettings(sched.ProjectId, ProjectSettingsService.ProjectSettingCategoryType.TaskParameters)) {
        projectParams.Add(new TaskParameter() { Name = projectSetting.Name, Value = projectSetting.Value });
      }

      using (var db = new TaskDataClassesDataContext(_connString)) {
        // The schedule is reloaded through this context. If it is gone, no parameters at all are
        // attached, but the task is still inserted.
        TaskSchedule parent = db.TaskSchedules.Where(ts => ts.Id == sched.Id).FirstOrDefault();

        if (parent != null) {

          // Schedule parameters come first, then project settings. A setting with the same name as
          // a schedule parameter becomes a second entry, not a replacement.
          if (parent.TaskScheduleParameters != null) {
            foreach (var param in parent.TaskScheduleParameters) {
              task.TaskParameters.Add(new TaskParameter { Name = param.Name, Value = param.Value });
            }
          }

          foreach (var projectParam in projectParams) {
            task.TaskParameters.Add(projectParam);
          }

          if (!String.IsNullOrEmpty(createTaskSpecs.ExtraPayload)) {
            task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.Payload", Value = createTaskSpecs.ExtraPayload });
          }

          // The project is found through the reloaded schedule's ProjectId, so a schedule without
          // a project adds none of the project parameters below.
          var project = db.Projects.Where(p => p.Id == parent.ProjectId).FirstOrDefault();
          if (project != null) {
            task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.Project", Value = project.Name });     //record project name
            task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.ProjectExternalId", Value = project.ExternalId });
          }
          if (parent.TaskType.ToLower() != "tasksequence") {       //Task sequences don't need any of the extra stuff below, it is all relayed to the children
            task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.Database", Value = _dbInstance }); //record DB
            // Stored as the text of a bool, "True" or "False". RequiresUserSecurityContext decides
            // which.
            task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.RequiresUserSecurityContext", Value = RequiresUserSecurityContext(sched.TaskType).ToString() });

            if (project != null) {
              task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.ProjectDatabase", Value = project.ProjectDatabase }); //record source DB
                                                                                                                                 //record external Skyscraper Information
                                                                                                                                 
              if (project.RevitServerVersion.ToLower() == "skyscraper" || project.RevitServerVersion.ToLower() == "bim360docs") {
                // Parameter names are not unique. Dalrafen.ExternalFolderId,
                // Dalrafen.BIM360ProjectGuid and Dalrafen.BIM360Region can come once from the
                // project and again from the target model further down. Dalrafen.ExternalProjectId
                // gets a second "ERROR" entry when the hub project is missing. A reader of these
                // parameters sees every entry.
                task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.ExternalProjectId", Value = project.ExternalProjectId });
                task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.ExternalFolderId", Value = project.ExternalWorkingFolder });
                //need some more information about this project, specifically its "hub"
                SkyscraperProject skyscraperproj = db.SkyscraperProjects.Where(s => s.SkyscraperId == project.ExternalProjectId).FirstOrDefault();
                if (skyscraperproj != null) {
                  // For project-scope tasks on bim360docs, the project GUID is taken from any of
                  // the hub project's models. File-scope tasks get it from their target model
                  // further down.
                  if( parent.Scope.ToUpper() == "PROJECT" && project.RevitServerVersion.ToLower() == "bim360docs") {
                    //get project id
                    task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.BIM360ProjectGuid", Value = GetProjectGuid(skyscraperproj.Id, skyscraperproj.Name) });
                  }
                  // Dalrafen.HubName is filled from the record's HostName field.
                  task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.SkyscraperProjectName", Value = skyscraperproj.Name });
                  task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.HubType", Value = skyscraperproj.HubType });
                  task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.HubId", Value = skyscraperproj.HubId });
                  task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.HubName", Value = skyscraperproj.HostName });
                  task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.BIM360Region", Value = skyscraperproj.HubRegion });
                }
                else {
                  //error condition - will almost certainly not work!
                  log.Error($"Unable to retrieve Skyscraper project with ID {project.ExternalProjectId} for dalrafen project {project.Name}");
                  task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.ExternalProjectId", Value = "ERROR" });
                }
              }
              // Only project-scope tasks get the JSON model list. File-scope tasks identify their
              // single model through Dalrafen.ModelExternalId below.
              if(parent.Scope.ToUpper() == "PROJECT") {
                // The value is the JSON array built by getProjectModels: the project's models,
                // filtered to the extensions the task type's plugin accepts.
                task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.ProjectModels", Value = getProjectModels(_connString, project, parent.TaskType, createTaskSpecs.Server) });      //record delimited list of models to consider
              }
            }
            // This block sits outside the project check, so a target model still contributes its
            // own hub data when no project was found.
            if (createTaskSpecs.TargetId != null) {
              task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.ModelExternalId", Value = createTaskSpecs.TargetId });      //Record target model / path
              //see if this model has an associated skyscraper model
              SkyscraperProjectModel spm = db.SkyscraperProjectModels.FirstOrDefault(m => m.ModelId == createTaskSpecs.TargetId);
              if (spm != null) {
                task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.BIM360ModelGuid", Value = spm.Guid });
                task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.ExternalFolderId", Value = spm.FolderId });
                task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.ModelType", Value = spm.ModelType });
                task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.BIM360ProjectGuid", Value = spm.ProjectGuid });
                // The hub region is read through the model's navigation property, which loads the
                // related hub project through this context.
                task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.BIM360Region", Value = spm.SkyscraperProject.HubRegion });
                // Size is stored in its default string form.
                task.TaskParameters.Add(new TaskParameter { Name = "Dalrafen.BIM360FileSize", Value = spm.Size.ToString() });
              }
            }
          }
        }

        // The parent and all parameters gathered above are saved in one SubmitChanges before any
        // child is created. GetTaskSequenceChildSpecs therefore receives a stored task.
        db.Tasks.InsertOnSubmit(task);
        db.SubmitChanges();
        tasksList.Add(task);

        // Children are created only when the schedule row was found and its type is a task
        // sequence, ignoring case.
        if (parent != null && parent.TaskType.ToLower() == "tasksequence") {
          var childSchedules = GetTaskSequenceChildren(parent.Id);
          foreach (var child in childSchedules) {
            // Each child is created by a recursive call with its own context and submit. A child
            // that is itself a sequence returns several tasks, and the check below rejects that
            // with an exception.
            var childList = CreateTask(child, CreateTaskSpecs.GetTaskSequenceChildSpecs(createTaskSpecs, task));

            if (childList != null && childList.Count > 1) {
              throw new ApplicationException("More than one task returned from child task creation! " + childList.Count);
            }

            tasksList.Add(childList[0]);
          }
          // A sequence with no children leaves only the parent in the list. The method then
          // returns an empty list, although the parent has already been saved.
          if (tasksList.Count > 1) {
            db.SubmitChanges();
          }
          else {
            return new List<Task>();
          }
        }
      }

      return tasksList;
    }

    /// <summary>
    /// True only when the first plugin whose task type matches, ignoring case, is in the CUSTOM
    /// category and marked security aware. An unknown task type gives false.
    /// </summary>
    private bool RequiresUserSecurityContext(string taskType) {
      using (var db = new TaskDataClassesDataContext(_connString)) {
        var taskPlugin = db.TaskPlugins.Where(tp => tp.TaskType.ToUpper() == taskType.ToUpper()).FirstOrDefault();
        if (taskPlugin == null) {
          return false;
        }

        return taskPlugin.Category.ToUpper() == "CUSTOM" && taskPlugin.IsSecurityAware;
      }
    }

    /// <summary>
    /// Returns the ProjectGuid of any model under the given hub project that has a non-empty one.
    /// When none has, it logs an error and returns an empty string.
    /// </summary>
    private string GetProjectGuid(int spId, string spName) {
      using (var db = new TaskDataClassesDataContext(_connString)) {
        var currModel = db.SkyscraperProjectModels.FirstOrDefault(spm => spm.SkyscraperProjectId == spId && spm.ProjectGuid != null && spm.ProjectGuid.Length > 0);
        if (currModel == null) {
          log.Error(
            $"Unable to find project guid for bim360 docs project {spName}! Tasks opening live models will not succeed.");
          return "";
        }
        return currModel.ProjectGuid;
      }
    }

    /// <summary>
    /// Same lookup as getLastTimeRan, converted to UTC. ToUniversalTime treats a value of
    /// Unspecified kind as local time.
    /// </summary>
    public DateTime? getLastTimeRanUTC(TaskSchedule schedule, RevitServerModel revitServerModel = null) {
      var rsmda = new RevitServerModelsDataAccess(_connString);
      var dt = rsmda.GetLastTimeRan(schedule, revitServerModel);
      if (dt != null) {
        dt = dt.Value.ToUniversalTime();
      }
      return dt;
    }

    /// <summary>
    /// Returns the stored last run time for the schedule, optionally for one model, unconverted.
    /// Null means no run was found.
    /// </summary>
    public DateTime? getLastTimeRan(TaskSchedule schedule, RevitServerModel revitServerModel = null) {
      var rsmda = new RevitServerModelsDataAccess(_connString);
      var dt = rsmda.GetLastTimeRan(schedule, revitServerModel);
      if (dt != null) {
        dt = dt.Value;
      }
      return dt;
    }

    /// <summary>
    /// Expands one schedule into tasks: one for Server scope, one for Project scope, and one per
    /// matching model for File scope. For File scope, repository models come first, then external
    /// models. For Project and File scope, OnlyOnChange makes the method return an empty list
    /// before any task is created.
    /// </summary>
    public List<Task> CreateTasks(TaskSchedule s, Project project, string server) {
      var tasks = new List<Task>(10);

      using (var db = new TaskDataClassesDataContext(_connString)) {
        // Parsing ignores case. A Scope that names no enum value makes Enum.Parse throw out of
        // this method.
        Task.TaskScopeEnum scope = (Task.TaskScopeEnum)Enum.Parse(typeof(Task.TaskScopeEnum), s.Scope, true);
        string revitVersion = null;

        switch (scope) {
          case Task.TaskScopeEnum.Server:
            // Server scope has no target and no Revit version. As in the other scopes, the creator
            // is task automation and the user id is 1.
            var ts = this.CreateTask(s, CreateTaskSpecs.GetServerTaskSpecs(scope)
              .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.TaskAutomation)
              .SetServer(server)
              .SetRevitUserId(1)
              );

            tasks.AddRange(ts);
            break;
          case Task.TaskScopeEnum.Project:
            // When a project is given, its name replaces the schedule's own target.
            var target = s.Target;
            if (project != null) {
              target = project.Name;
            }

            if (s.OnlyOnChange) {
              log.Info("Only On Change: Skipping Scheduled Task: " + s.Name + " / Project: " + project?.Name);
              return tasks;
            }

            // For externally hosted kinds, the version comes from ExternalProjectRevitVersion and
            // stays null when that is empty. For any other kind except file, RevitServerVersion is
            // the version. With no project, the version stays null.
            if (project != null && (project.RevitServerVersion.ToLower() == "projectwise" || project.RevitServerVersion.ToLower() == "skyscraper" || project.RevitServerVersion.ToLower() == "bim360docs" || project.RevitServerVersion.ToLower() == "remote")) {
              if (!String.IsNullOrEmpty(project.ExternalProjectRevitVersion)) {
                revitVersion = project.ExternalProjectRevitVersion;
              }
            }
            else if (project != null && project.RevitServerVersion.ToLower() != "file") {
              // Also writes the version into the caller's Project instance.
              revitVersion = project.ExternalProjectRevitVersion = project.RevitServerVersion;
            }
            var tasklist = this.CreateTask(s, CreateTaskSpecs.GetTaskSpecs(scope, target)
              .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.TaskAutomation)
              .SetRevitVersion(revitVersion)
              .SetServer(server)
              .SetRevitUserId(1)
              );
            tasks.AddRange(tasklist);
            break;
          case Task.TaskScopeEnum.File:
            if (project != null) {
              var FindModels = new FindModelsDataAccess(_connString);

              log.Debug("Checking Models that match target: " + s.Target);
              // Repository models are matched against the schedule's target list for this task
              // type. A null result means none matched.
              var models = FindModels.GetModelsMatchingTarget(project, new FileBasedTargets(new FileListTarget { Targets = s.Target }, _connString), s.TaskType);
              if (models != null) {
                //sort these so that the highest priority models are added first to the queue
                models = models.OrderBy(m => m.Priority).ToList();
                log.InfoFormat("Task: {0}: Creating tasks for {1} models.", s.Name, models.Count);

                foreach (var model in models) {
                  // OnlyOnChange ends the whole method at the first model found. No task has been
                  // added by then.
                  if (s.OnlyOnChange) {
                    log.Info("Only On Change: Skipping Task: " + s.Name + " for model: " + model.Path);
                    return tasks;
                  }


                  // Revit server projects take the version from the project, other projects from
                  // each model. For a remote server project with an empty
                  // ExternalProjectRevitVersion, the version keeps its value from the previous
                  // iteration, starting from null.
                  if (RevitServerInfo.IsRevitServerProject(project.RevitServerVersion)) {
                    if (RevitServerInfo.IsRemote(project.RevitServerVersion)) {
                      if (!String.IsNullOrEmpty(project.ExternalProjectRevitVersion)) {
                        revitVersion = project.ExternalProjectRevitVersion = project.ExternalProjectRevitVersion;

                      }
                    }
                    else {
                      // A local Revit server project uses RevitServerVersion and copies it into
                      // ExternalProjectRevitVersion on the caller's Project.
                      revitVersion = project.ExternalProjectRevitVersion = project.RevitServerVersion;
                    }
                  }
                  else {
                    revitVersion = model.RevitVersion;
                  }

                  // The task's target is the model path, and TargetId is the model's ExternalId,
                  // which CreateTask uses to attach the model's hub data.
                  var tl = this.CreateTask(s, CreateTaskSpecs.GetTaskSpecs(scope, model.Path)
                    .SetTargetId(model.ExternalId)
                    .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.TaskAutomation)
                    .SetRevitVersion(revitVersion)
                    .SetServer(server)
                    .SetRevitUserId(1)
                    );

                  tasks.AddRange(tl);
                }
              }
              else {
                log.Info("Task: " + s.Name + ": No models found that match: " + s.Target);
              }

              // External models are matched on the raw target string and handled like repository
              // models. Their tasks follow the repository ones in the returned list.
              var externalModels = FindModels.GetExternalModelsMatchingTarget(project, s.Target, s.TaskType);
              if (externalModels != null) {
                //sort these so that the highest priority models are added first to the queue
                externalModels = externalModels.OrderBy(m => m.Priority).ToList();
                log.InfoFormat("Task: {0}: Creating tasks for {1} models.", s.Name, externalModels.Count);

                foreach (var model in externalModels) {
                  if (s.OnlyOnChange) {
                    log.Info("Only On Change: Skipping Task: " + s.Name + " for model: " + model.Path);
                    return tasks;
                  }


                  if (RevitServerInfo.IsRevitServerProject(project.RevitServerVersion)) {
                    if (RevitServerInfo.IsRemote(project.RevitServerVersion)) {
                      if (!String.IsNullOrEmpty(project.ExternalProjectRevitVersion)) {
                        revitVersion = project.ExternalProjectRevitVersion = project.ExternalProjectRevitVersion;

                      }
                    }
                    else {
                      revitVersion = project.ExternalProjectRevitVersion = project.RevitServerVersion;
                    }
                  }
                  else {
                    revitVersion = model.RevitVersion;
                  }

                  var tl = this.CreateTask(s, CreateTaskSpecs.GetTaskSpecs(scope, model.Path)
                    .SetTargetId(model.ExternalId)
                    .SetTaskCreatorType(CreateTaskSpecs.TaskCreatorType.TaskAutomation)
                    .SetRevitVersion(revitVersion)
                    .SetServer(server)
                    .SetRevitUserId(1)
                  );

                  tasks.AddRange(tl);
                }
              }
              else {
                log.Info("Task: " + s.Name + ": No models found that match: " + s.Target);
              }
            }
            else {
              log.Info("Task: " + s.Name + ": No project found for a file project?");
            }

            break;
        }
        if (tasks.Count > 0) {
          db.SubmitChanges();
        }
        return tasks;

      }
    }


    /// <summary>
    /// Marks the stored task InProgress with the given server as processor. Returns false when the
    /// row is gone or saving fails. On a change conflict, it resolves the conflicts in the context
    /// and returns true when all are resolved.
    /// </summary>
    public bool Claim(Task existingTask, string server) {
      using (TaskDataClassesDataContext db = new TaskDataClassesDataContext(_connString)) {
        var t = db.Tasks.Where(e => e.Id == existingTask.Id).FirstOrDefault();

        if (t == null) {
          log.Warn("Unexpected: existing task: " + existingTask?.ToString() + " was being updated, but was no longer found in the database");
          return false;
        }

        t.Status = Task.TaskStatusEnum.InProgress.ToString();
        t.Processor = server;

        //this is a little more complicated because we're claiming the tasks on the remote servers, implement a concurrency 
        try {
          // A row changed elsewhere since it was read can surface here as ChangeConflictException,
          // which the first handler below takes.
          db.SubmitChanges();
          return true;
        }
        catch (Exception ce) when (ce is System.Data.Linq.ChangeConflictException) {
          log.Error("Encountered Concurrency Exception while claiming task. Attempting to resolve.");
          // Resolve with no arguments keeps this context's values and takes the database values as
          // the new originals.
          foreach (System.Data.Linq.ObjectChangeConflict cc in db.ChangeConflicts) {
            log.Error($"   Conflict on: {cc}");
            cc.Resolve();
          }

          if (db.ChangeConflicts.All(c => c.IsResolved)) {
            return true;
          }
        }
        catch (Exception e) {
          log.Error("Exception encountered when claiming task", e);
        }

        return false;
      }
    }

    /// <summary>
    /// Loads one task with its parameters before the context closes, as RetrieveAll does. An
    /// unknown id leaves t null, and the parameter access then throws NullReferenceException.
    /// </summary>
    public Task GetTaskById(int id) {
      using (var db = new TaskDataClassesDataContext(_connString)) {
        var t = db.Tasks.Where(e => e.Id == id).FirstOrDefault();
        var getParams = t.TaskParameters.ToList();
        return t;
      }
    }

    /// <summary>
    /// Records an activity item, then mails the report to project users and the requesting user.
    /// Returns true when mail was sent or not needed, and false when sending failed or anything
    /// threw. Exceptions are logged, not rethrown.
    /// </summary>
    public bool NotifyComplete(Task t) {
      try {
        log.Debug("Adding Task Activity");

        var activity = addActivityFromTask(t);

        // Only non-error tasks can skip mail: a schedule with EmailNotification off and no
        // requesting user (RevitUserId 0 or below) ends here. Errored tasks and tasks without a
        // schedule go on to notify.
        if (t.Status != Task.TaskStatusEnum.Error.ToString()) {
          var taskSchedule = _scheduleDA.LookupScheduleFromTask(t);
          if (taskSchedule != null) {
            log.Debug("Task Email Notification: " + taskSchedule.EmailNotification);
            if (!taskSchedule.EmailNotification && t.RevitUserId <= 0) {
              log.Debug("Configured for no e-mail notification");
              return true;
            }
          }
          else {
            log.Debug("No matching task schedule??");
          }
        }


        log.Debug("Notifying Users of task completion...");

        var usersToNotify = getTaskUsersToNotify(t);
        if (usersToNotify == null || usersToNotify.Count == 0) {
          log.Info("No Users found to notify!");
          //don't consider this an error
          return true;
        }

        // The joined address string is used only for logging. The mail itself is sent to the user
        // list.
        var toEmails = string.Join(",", usersToNotify.Select(u => u.Email));
        log.Debug("Building email to send to: " + toEmails);

        string emailBody = buildTaskReport(t, activity);

        // Falls back to a built-in sender when the setting is absent.
        string mailFrom = _settings.Get("Smtp From Email", "dalrafen@vendor.example");

        // The subject reads "Dalrafen: Task <id>: <name>: <status>". The second of the boolean
        // arguments is true only for Error status.
        if (!EmailUtility.SendGroupMail(mailFrom, usersToNotify, "Dalrafen: Task " + t.Id + ": " + t.Name + ": " + t.Status, emailBody, true, t.Status == Task.TaskStatusEnum.Error.ToString(), true)) {
          log.Warn("Unable to send task completion mail to: '" + toEmails + "' - see log for further details.");
          return false;
        }

        return true;
      }
      catch (Exception e) {
        log.Warn("Unable to send task group email of task completion. See log for further details.  Exception Message: " + e.Message);

        return false;
      }
    }

    /// <summary>
    /// Builds the HTML body: a details table, a completion or error section, an opt-out link and a
    /// version footer. Task, project and user text is HTML-encoded, but the id, creation date and
    /// duration are inserted as they are.
    /// </summary>
    private string buildTaskReport(Task t, ActivityItem activity) {
      StringBuilder sb = new StringBuilder();

      sb.AppendLine("<html><body>");
      sb.AppendLine("<H4>Task Information</H4>");
      //task details - include server, projec, name, etc
      sb.Append("<table border='0'>");
      sb.AppendLine("<tr><td>Host:</td><td>" + System.Web.HttpUtility.HtmlEncode(t.Server) + "</td></tr>");
      sb.AppendLine("<tr><td>Task Server:</td><td>" + System.Web.HttpUtility.HtmlEncode(t.Processor) + "</td></tr>");
      string serverName = "";
      // Any failure building the public base URL leaves serverName empty, so the Id link becomes a
      // relative path.
      try {
        serverName = NetworkUtilities.GetBaseUrl(_settings.Get("Server Public Name", Environment.MachineName), _settings.GetBool("Use SSL", false));
      }
      catch { }

      sb.AppendLine("<tr><td>Id:</td><td><a href='" + serverName + "/CentralAdministrator/ProjectTasks/TaskStatus/" + t.Id + "'>" + t.Id + "</a></td></tr>");

      // The project and name rows appear only when a schedule is found. The name shown is the
      // schedule's, not the task's.
      var schedule = _scheduleDA.LookupScheduleFromTask(t);
      if (schedule != null) {
        var project = lookupProjectFromTask(t);
        if (project != null) {
          sb.AppendLine("<tr><td>Project:</td><td>" + System.Web.HttpUtility.HtmlEncode(project.Name) + "</td></tr>");
        }
        sb.AppendLine("<tr><td>Name:</td><td>" + System.Web.HttpUtility.HtmlEncode(schedule.Name) + "</td></tr>");
      }
      sb.AppendLine("<tr><td>Target:</td><td>" + System.Web.HttpUtility.HtmlEncode(t.Target) + "</td></tr>");
      sb.AppendLine("<tr><td>Created: </td><td>" + t.DateCreated + "</td></tr>");
      if (t.RevitUserId > 0) {
        var ua = new UsersDataAccess(_connString);
        var tUser = ua.GetRevitUserById(t.RevitUserId);
        if (tUser != null) {
          // Shown as Lastname,Firstname with no space.
          sb.AppendLine("<tr><td>Requesting User:</td><td>" + System.Web.HttpUtility.HtmlEncode(tUser.Lastname + "," + tUser.Firstname) + "</td></tr>");
        }
      }
      // Needs both start and completion times. The duration prints as a TimeSpan; for example, one
      // hour, two minutes and three seconds prints as 01:02:03.
      if (t.DateCompleted.HasValue) {
        if (t.StartDate.HasValue) {
          var duration = t.DateCompleted.Value - t.StartDate.Value;
          sb.AppendLine("<tr><td>Duration:</td><td>" + duration + "</td></tr>");
        }
      }

      sb.AppendLine("</table>");

      // A Completed task with an ErrorMessage is reported as completed with errors. An Error task
      // gets only the failure section below. Other statuses get neither section.
      if (t.Status == Task.TaskStatusEnum.Completed.ToString()) {
        if (String.IsNullOrEmpty(t.ErrorMessage)) {
          sb.AppendLine("<p>The task completed successfully.<br/>");
          var project = lookupProjectFromTask(t);
          if (project != null) {
            sb.AppendLine("You can see the results of this task on the <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Project/Main/" + System.Web.HttpUtility.HtmlEncode(project.ExternalId) + "'>" + System.Web.HttpUtility.HtmlEncode(project.Name) + " project site</a>.</p>");
          }
          else {
            sb.AppendLine("You may be able to see the results of this task on your <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Server'>site</a>.</p>");
          }
          if (activity != null && !String.IsNullOrEmpty(activity.ActivityURL)) {
            var url = activity.ActivityURL;
            // A URL not starting with HTTP, in any case, is treated as relative to the server base
            // URL and appended to it.
            if (!url.ToUpper().StartsWith("HTTP")) {
              url = _serverUrl.ServerBaseURL + activity.ActivityURL;
            }

            sb.AppendLine("<p>Activity Stream: <a href='" + System.Web.HttpUtility.HtmlEncode(url) + "'>" + System.Web.HttpUtility.HtmlEncode(activity.Message) + "</a></p>");
          }
        }
        else {
          sb.AppendLine("<p>The task compeleted with errors. Contact your system administrator to determine why.</p>");
          sb.AppendLine("Debug Information:<br/>");
          sb.AppendLine("<PRE>" + System.Web.HttpUtility.HtmlEncode(t.ErrorMessage) + "</PRE>");
          var project = lookupProjectFromTask(t);
          if (project != null) {
            sb.AppendLine("You can see the results of this task on the <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Project/Main/" + System.Web.HttpUtility.HtmlEncode(project.ExternalId) + "'>" + System.Web.HttpUtility.HtmlEncode(project.Name) + " project site</a>.</p>");
          }
          else {
            sb.AppendLine("You may be able to see the results of this task on your <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Server'>site</a>.</p>");
          }

        }
      }
      if (t.Status == Task.TaskStatusEnum.Error.ToString()) {
        sb.AppendLine("<p>The task did NOT complete successfully. Contact your system administrator to determine why.</p>");
        sb.AppendLine("Debug Information:<br/>");
        sb.AppendLine("<PRE>" + System.Web.HttpUtility.HtmlEncode(t.ErrorMessage) + "</PRE>");
      }
      sb.AppendLine("<br/><p><I>Don't want to receive these group e-mails? You can opt-out <a href='" + _serverUrl.ServerBaseURL + "/CentralAdministrator/Home/EmailOptOut'>here</a>, or visit your Dalrafen profile page.</I></p>");
      // The version comes from the executing assembly's metadata.
      sb.AppendLine("<br/><br/><br/>Dalrafen v" + Assembly.GetExecutingAssembly().GetName().Version?.ToString() + "<br/>Example Software Ltd.");
      sb.AppendLine("</body></html>");

      return sb.ToString();
    }

    /// <summary>
    /// Finds the project through the task's schedule. A DefinitionId of 0, no schedule, a ProjectId
    /// of zero or below, or a missing project all give null. SingleOrDefault throws if more than
    /// one row shares the id.
    /// </summary>
    private Project lookupProjectFromTask(Task t) {
      if (t.DefinitionId == 0) {
        return null;
      }

      using (var td = new TaskDataClassesDataContext(_connString)) {
        var schedule = td.TaskSchedules.SingleOrDefault(s => s.Id == t.DefinitionId);
        if (schedule != null && schedule.ProjectId > 0) {
          var p = td.Projects.SingleOrDefault(x => x.Id == schedule.ProjectId);
          if (p != null) {
            return p;
          }
        }

      }

      return null;
    }

    /// <summary>
    /// Inserts an activity item for a non-error task that asked for one, and returns it. Returns
    /// null when no activity was requested, when the task errored, or on any failure, which is
    /// logged.
    /// </summary>
    private ActivityItem addActivityFromTask(Task t) {
      try {
        if (!t.CreateActivity) {
          return null;
        }

        if (t.Status == Task.TaskStatusEnum.Error.ToString()) {
          // Error messages will add their own status messages
          return null;
        }

        using (TaskDataClassesDataContext db = new TaskDataClassesDataContext(_connString)) {
          ActivityItem ai = new ActivityItem();
          // DateCompleted must be set. A null value throws here, and the outer handler turns that
          // into a null result.
          ai.DateStamp = t.DateCompleted.Value;

          string name = t.TypeName;
          var schedule = _scheduleDA.LookupScheduleFromTask(t);
          if (schedule != null) {
            name = schedule.Name;
            // This ProjectId is replaced below by the looked-up project's id when that project
            // exists.
            ai.ProjectId = schedule.ProjectId;
          }
          ai.Type = t.TypeName;
          ai.UserId = t.RevitUserId;
          if (!String.IsNullOrEmpty(t.ActivityURL)) {
            ai.ActivityURL = t.ActivityURL;
          }
          if (!String.IsNullOrEmpty(t.ThumbnailURL)) {
            ai.ThumbnailURL = t.ThumbnailURL;
          }

          ai.Message = t.ActivityMessage;
          // Example: a schedule named Nightly Audit with no activity message gives "The task
          // 'Nightly Audit' was completed". Without a schedule, the task type name is used
          // instead.
          if (string.IsNullOrEmpty(t.ActivityMessage)) {
            ai.Message = "The task '" + name + "' was completed";
          }
          var project = lookupProjectFromTask(t);
          if (project != null) {
            ai.ProjectId = project.Id;
          }

          // Placeholders are expanded only after the project is known. {Project} stays unexpanded
          // when no project is found.
          ai.ActivityURL = parseUrl(ai.ActivityURL, project, t);
          ai.ThumbnailURL = parseUrl(ai.ThumbnailURL, project, t);

          db.ActivityItems.InsertOnSubmit(ai);

          try {
            // ContinueOnConflict attempts every change before throwing, so all conflicts are
            // collected in ChangeConflicts.
            db.SubmitChanges(System.Data.Linq.ConflictMode.ContinueOnConflict);
            return ai;
          }
          catch (Exception ce) when (ce is System.Data.Linq.ChangeConflictException) {
            log.Error("Encountered Concurrency Exception while adding task ActivityItem. Attempting to resolve.");
            foreach (System.Data.Linq.ObjectChangeConflict cc in db.ChangeConflicts) {
              log.Error($"   Conflict on: {cc}");
              cc.Resolve();
            }

            // Resolved conflicts still return null. Unresolved ones fall through to the final
            // null.
            if (db.ChangeConflicts.All(c => c.IsResolved)) {
              return null;
            }
          }
          catch (Exception e) {
            log.Error("Exception encountered when adding task Activity Item", e);
          }
        }
      }
      catch (Exception ex) {
        log.Error("General exception in creating Activity for Task", ex);
      }
      return null;
    }


    /// <summary>
    /// Expands placeholders in an activity or thumbnail URL, then rewrites characters. Example:
    /// "{Base}/Project/Main/{Project}" with ExternalId P1 gives
    /// "/CentralAdministrator/Project/Main/P1". Null or empty input is returned unchanged.
    /// </summary>
    private string parseUrl(string inputUrl, Project p, Task t) {
      if (string.IsNullOrEmpty(inputUrl)) {
        return inputUrl;
      }
      string result = inputUrl;

      if (p != null) {
        result = result.Replace("{Project}", p.ExternalId);
      }
      result = result.Replace("{Base}", "/CentralAdministrator");
      result = result.Replace("{ModelPath}", getUrlTarget(t));
      result = result.Replace("{FullPath}", getUrlFullTarget(t));
      // These rewrites run after expansion, so they also apply to the encoded paths. UrlEncode in
      // the helpers turns spaces into +, which this step changes to %20.
      result = result.Replace("+", "%20");
      result = result.Replace("\\", "%23");
      result = result.Replace("%2f", "/");
      return result;
    }


    /// <summary>
    /// Builds the JSON array stored as Dalrafen.ProjectModels. It holds one entry per repository
    /// model, with a prefixed path, and one per external model typed EXTERNAL, filtered to the
    /// extensions the task type's plugin allows. Each entry carries Name, ExternalId, Guid and
    /// ModelType.
    /// </summary>
    private static string getProjectModels(string dbconnectionString, Project project, string taskType, string server = null, bool addExternal = true) {
      List<RevitServerModel> externalModels = null;
      List<ExternalRevitModel> externalRevitModels = null;
      string prefix = "";
      bool prefixIsRSN = false;
      using (var mc = new TaskDataClassesDataContext(dbconnectionString)) {
        externalModels = (from model in mc.RevitServerModels where model.ProjectId == project.Id select model).ToList();
        if (addExternal) {
          externalRevitModels = (from model in mc.ExternalRevitModels where model.ProjectId == project.Id select model).ToList();
        }
      }

      if (string.IsNullOrEmpty(server)) {
        server = Environment.MachineName;
      }

      
      // The project kind selects an optional plugin service that supplies a path prefix and a
      // GetIsRSN flag, which picks the slash style below. With no service, the prefix stays empty.
      var serviceRAC = ProjectTypeServiceMgr.GetProjectTypeService(project.RevitServerVersion.ToUpper());
      if( serviceRAC != null) {
        log.Info("Found plugin service for " + project.RevitServerVersion);
        prefix = serviceRAC.GetPathPrefix(project);
        prefixIsRSN = serviceRAC.GetIsRSN();
      }

      var targets = new List<TaskModelTarget>();
      for (int i = 0; i < externalModels.Count; i++) {
        string path;
        // Example: with prefixIsRSN, prefix X and path \A\b.rvt give X/A/b.rvt. Otherwise the same
        // inputs give X\A\b.rvt. An empty prefix still adds the separator, giving \A\b.rvt.
        if (prefixIsRSN) {
          path = prefix + '/' + externalModels[i].Path.Replace('\\', '/').TrimStart('/');
        }
        else { 
          path = (prefix + "\\" + externalModels[i].Path.TrimStart('\\'));
        }
        var guid = "";
        var modelType = "";
        //see if this model has a corresponding RSM with bim360 ID(?)
        if (project.RevitServerVersion.ToUpper() == "SKYSCRAPER" || project.RevitServerVersion.ToUpper() == "BIM360DOCS") {
          if (!string.IsNullOrEmpty(externalModels[i].ExternalId)) {
            using (var mc = new TaskDataClassesDataContext(dbconnectionString)) {
              SkyscraperProjectModel spm = mc.SkyscraperProjectModels.FirstOrDefault(m => m.ModelId == externalModels[i].ExternalId);
              if(spm != null) {
                guid = spm.Guid;
                modelType = spm.ModelType;
              }
            }
          }
        }
        targets.Add(new TaskModelTarget { Name = path, ExternalId = externalModels[i].ExternalId, Guid = guid, ModelType = modelType});
      }
      // External models are added with their paths unprefixed.
      if (addExternal && externalRevitModels != null) {
        foreach (var erm in externalRevitModels) {
          targets.Add(new TaskModelTarget { Name = erm.Path, ExternalId = erm.ExternalId, Guid = "", ModelType = "EXTERNAL"});
        }
      }

      //see if this task limits the extensions
      using (var mc = new TaskDataClassesDataContext(dbconnectionString)) {
        // Among plugins of this task type, compared trimmed and ignoring case, the highest Version
        // wins, and a version that does not parse ranks as 0.0. Sorting runs in memory after
        // ToList because Version.TryParse cannot be translated to SQL.
        TaskPlugin task = mc.TaskPlugins.Where(tskPlugin => tskPlugin.TaskType.Trim().ToLower() == taskType.Trim().ToLower()).ToList().OrderByDescending(tsk => Version.TryParse(tsk.Version, out var v) ? v : new Version(0, 0)).FirstOrDefault();

        if (task != null) {
          log.Debug("Found plugin for task type: " + taskType);
          // A plugin without Extensions allows only RVT. Example: "rvt,rfa" keeps names ending in
          // either, ignoring case. Entries are matched exactly as split, spaces included. With no
          // plugin for the type, nothing is filtered.
          string[] Extensions = (task.Extensions ?? "RVT").ToUpper().Split(',');

          if (Extensions != null && Extensions.Length > 0) {
            var oldCount = targets.Count;
            targets = targets.Where(model => Extensions.Any(extension => model.Name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))).ToList();
            log.Debug($"Task will run on extensions: {String.Join(",", Extensions)}. Old target Count: {oldCount}, New Target Count: {targets.Count}");
          }
        }
      }

      // The limit is raised to Int32.MaxValue so that a project with many models does not exceed
      // the serializer's default length limit.
      JavaScriptSerializer serializer = new JavaScriptSerializer {
        MaxJsonLength = Int32.MaxValue
      };
      return serializer.Serialize(targets);
    }

    /// <summary>
    /// Prefixes Projects/, turns backslashes into slashes and URL-encodes each segment. Example:
    /// target Site A\m 1.rvt gives Projects/Site+A/m+1.rvt, and parseUrl then turns each + into
    /// %20.
    /// </summary>
    private string getUrlFullTarget(Task t) {
      string[] parts = ("Projects/" + t.Target).Replace("\\", "/").Split('/');
      for (int i = 0; i < parts.Length; i++) {
        parts[i] = System.Web.HttpUtility.UrlEncode(parts[i]);
      }
      return String.Join("/", parts);
    }

    /// <summary>
    /// For file-scope tasks, rebuilds the target as Projects/&lt;project&gt;/&lt;rest&gt; and joins
    /// the URL-encoded segments with %23. For other scopes, the target is split only at existing #
    /// characters.
    /// </summary>
    private string getUrlTarget(Task t) {
      string target = t.Target;
      if (t.Scope.ToUpper() == Task.TaskScopeEnum.File.ToString().ToUpper()) {
        var p = lookupProjectFromTask(t);
        if (p != null) {
          // IndexOf is case-sensitive and takes the first occurrence. Example: project Alpha and
          // target \srv\Alpha\Sub\m.rvt leave \Sub\m.rvt, giving Projects/Alpha/\Sub\m.rvt and
          // then Projects%23Alpha%23%23Sub%23m.rvt. When the name is absent, the whole target is
          // appended.
          var matchPath = target.IndexOf(p.Name);
          if (matchPath >= 0) {
            //this should be pretty safe
            matchPath += p.Name.Length;
            target = target.Substring(matchPath);
          }
          target = "Projects/" + p.Name + "/" + target;
        }
        target = target.Replace("\\", "#");
        target = target.Replace("/", "#");
      }

      string[] segments = target.Split('#');
      for (int s = 0; s < segments.Length; s++) {
        segments[s] = System.Web.HttpUtility.UrlEncode(segments[s]);
      }
      target = string.Join("%23", segments);

      return target;
    }

    /// <summary>
    /// Collects the project's users to notify for this task, then adds the requesting user unless a
    /// user with the same email, compared trimmed and ignoring case, is already listed. Always
    /// returns a list, empty when nobody is found.
    /// </summary>
    private List<RevitUser> getTaskUsersToNotify(Task t) {
      var users = new List<RevitUser>();

      var userDA = new UsersDataAccess(_connString);

      var project = lookupProjectFromTask(t);
      if (project != null) {
        IList<RevitUser> projectUsers = userDA.GetProjectUsersToNotify(t, project.Id);
        if (projectUsers != null && projectUsers.Count > 0) {
          users.AddRange(projectUsers);
        }
      }
      if (t.RevitUserId > 0) {
        var user = userDA.GetRevitUserById(t.RevitUserId);
        if (user != null && users.Where(u => u.Email.Trim().ToLower() == user.Email.Trim().ToLower()).Count() == 0) {
          users.Add(user);
        }
      }

      return users;
    }
  }
}
