/*
 * Wraps one LINQ to SQL data context over the task database and runs the reads and bulk edits the
 * utility's forms perform on tasks, task schedules and projects. The constructor puts the server
 * name into the configured connection string and opens the context. Every later method shares that
 * one context, so entities returned by the Get methods stay tracked, and the edit methods only
 * change their properties and call SubmitChanges. Progress text goes back through the IFeedback
 * view, and audit rows go to the Log table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrafen.TaskUtility.Data;
using System.Data.Linq;

namespace Dalrafen.TaskUtility
{
    public class Controller
    {
        /// <summary>
        /// Receives the status and log messages this class produces.
        /// </summary>
        private IFeedback _view;
        private string _dbServer;
        private string _connStr = "";
        /// <summary>
        /// Connection string template from application settings; its [DBSERVER] marker is replaced
        /// by the chosen server name.
        /// </summary>
        private string _template = Dalrafen.TaskUtility.Properties.Settings.Default.SelvaTiaConnectionString;
        /// <summary>
        /// Single context shared by all methods; the lists passed to the edit methods must hold
        /// entities it loaded, since its SubmitChanges writes only tracked entities.
        /// </summary>
        private SelvaTiaDataContext _context;
        
        public Controller(string dbServer, IFeedback view)
        {
            _view = view;
            _dbServer = dbServer;
            // getConnStr sets _connStr as a side effect, which the next line reads; the return
            // value is not used.
            getConnStr(dbServer);
            _context = new SelvaTiaDataContext(_connStr);
            // Load options are set before any query runs, because LINQ to SQL rejects LoadOptions
            // changes once the context has queried; with them each Project comes with its Office.
            DataLoadOptions options = new DataLoadOptions();
            options.LoadWith<Project>(p => p.Office);
            _context.LoadOptions = options;
        }

        public IList<Task> GetCurrentTasks()
        {
            return _context.Tasks.Where(t => t.Status == "New" || t.Status == "Claimed").ToList();
        }

        public IList<Task> GetErrorTasks(bool includeCompletedWithError)
        {
            // With the flag set, the result also includes Completed tasks whose ErrorMessage is
            // neither null nor empty, and tasks marked CompletedWithErrors; a Completed task with
            // an error message is returned only when the flag is true.
            if (includeCompletedWithError)
            {
                return _context.Tasks.Where(t => t.Status == "Error" ||
                    (t.Status == "Completed" && (t.ErrorMessage != null && t.ErrorMessage != "")) ||
                    t.Status == "CompletedWithErrors").ToList();
            }
            else
            {
                return _context.Tasks.Where(t => t.Status == "Error").ToList();
            }
        }

        public IList<TaskSchedule> GetAllTaskSchedules()
        {
            return _context.TaskSchedules.ToList();
        }

        public IList<Project> GetAllProjects()
        {
            return _context.Projects.ToList();
        }

        /// <summary>
        /// All changes are queued and written by one SubmitChanges. Setting 3 tasks to Killed
        /// queues 3 TaskLog rows plus a single Log row for the batch; any other status queues only
        /// the Log row.
        /// </summary>
        public void SetTaskStatus(IList<Task> tasks, string newStatus)
        {
            _view.UpdateStatus("Setting " + tasks.Count.ToString() + " tasks status to " + newStatus);

            foreach (Task task in tasks)
            {
                task.Status = newStatus;
                if (newStatus == "Killed")
                {
                    _context.TaskLogs.InsertOnSubmit(new TaskLog()
                    {
                        TaskId = task.Id,
                        Created = DateTime.Now,
                        LogEntry = "Task Killed from DalrafenTaskUtility by " + Environment.UserName
                    });
                }
            }
            //Log to the logs
            _context.Logs.InsertOnSubmit(new Log()
            {
                DateLogged = DateTime.Now,
                Username = Environment.UserName,
                Action = "Forced Change of Status to: " + newStatus,
                Additional = "via the Dalrafen.TaskUtility",
                Target = "Task Queue"
            });

            _context.SubmitChanges();
            _view.UpdateStatus(tasks.Count.ToString() + " task(s) set to " + newStatus);
        }

        public void DeleteTasks(IList<Task> tasks)
        {
            _view.UpdateStatus("Deleting " + tasks.Count.ToString() + " tasks.");

            // Each task's TaskLogs and TaskParameters are queued for deletion with the task, so
            // child rows go out in the same SubmitChanges.
            foreach (Task task in tasks)
            {
                if (task.TaskLogs.Count > 0) _context.TaskLogs.DeleteAllOnSubmit(task.TaskLogs);
                if (task.TaskParameters.Count > 0) _context.TaskParameters.DeleteAllOnSubmit(task.TaskParameters);
            }
            _context.Tasks.DeleteAllOnSubmit(tasks);
            //Log to the logs
            _context.Logs.InsertOnSubmit(new Log()
            {
                DateLogged = DateTime.Now,
                Username = Environment.UserName,
                Action = "Force Deletion of " + tasks.Count.ToString() + " task(s)",
                Additional = "via the Dalrafen.TaskUtility",
                Target = "Task Queue"
            });
            _context.SubmitChanges();
            _view.UpdateStatus("Delete completed.");
        }

        /// <summary>
        /// Unlike the other edit methods, this writes nothing to the view or the Log table.
        /// </summary>
        public void RePrioritize(IList<Task> tasks, int priority)
        {
            foreach (Task task in tasks)
            {
                task.Priority = priority;
            }
            _context.SubmitChanges();
        }

        /// <summary>
        /// The strings are parsed after the first log line, so non-numeric input logs the attempt
        /// and then throws FormatException with nothing changed. Hour "7" and minute "30" give
        /// every schedule a ScheduleTime of 07:30:00.
        /// </summary>
        public void SetTime(IList<TaskSchedule> tasks, string hour, string min)
        {
            Log("Setting time to " + hour + ":" + min + " for " + tasks.Count.ToString() + " task(s).");

            int iHour = int.Parse(hour);
            int iMin = int.Parse(min);

            TimeSpan time = new TimeSpan(iHour, iMin, 0);
            for (int i = 0; i < tasks.Count; i++)
            {
                TaskSchedule task = tasks[i];
                task.ScheduleTime = time;
            }
            _context.SubmitChanges();
            Log("Successfully updated task times.");
        }

        public void SetOnlyOnChange(IList<TaskSchedule> tasks)
        {
            Log("Setting only-on-change for " + tasks.Count.ToString() + " task(s).");
            for (int i = 0; i < tasks.Count; i++)
            {
                TaskSchedule task = tasks[i];
                task.OnlyOnChange = true;
            }
            _context.SubmitChanges();
            Log("Successfully updated task only-on-change.");
        }

        public void ToggleEnable(IList<TaskSchedule> tasks)
        {
            Log("Toggling Enable/Disable for " + tasks.Count.ToString() + " task(s).");
            for (int i = 0; i < tasks.Count; i++)
            {
                TaskSchedule task = tasks[i];
                // Each schedule flips on its own, so two enabled and one disabled become two
                // disabled and one enabled.
                task.Enabled = !task.Enabled;
            }
            _context.SubmitChanges();
            Log("Successfully updated task enabled/disabled.");
        }

        /// <summary>
        /// For each target project, the originals are cloned and inserted, keyed by original Id in
        /// taskColl. The first SubmitChanges stores the copies so they carry their new Ids, and
        /// only then does the second pass rebuild TaskSequence rows that map each original parent
        /// and child to its copy. Sequence children that are not selected are appended to tasks,
        /// which is the caller's list and must allow Add.
        /// </summary>
        public void CopyTaskSchedules(IList<TaskSchedule> tasks, IList<Project> targets)
        {
            Log("Copying " + tasks.Count.ToString() + " task(s) to " + targets.Count.ToString() + " project(s)");
            foreach (Project target in targets)
            {
                Log("    => Project: " + target.Name);
                // New map for each project; indexer assignment means a repeated original Id keeps
                // the later copy.
                Dictionary<int, TaskSchedule> taskColl = new Dictionary<int, TaskSchedule>();
                // tasks.Count is read on every pass, so appended children are copied later in this
                // loop, and a child that is itself a sequence pulls in its own children.
                for (int i = 0; i < tasks.Count; i++)
                {
                    TaskSchedule task = tasks[i];
                    Log("  Copying task: " + task.Name);
                    TaskSchedule newTask = copy(task);
                    // With Id 0 and the target's ProjectId, the copy is inserted as a new row in
                    // that project.
                    newTask.Id = 0;
                    newTask.ProjectId = target.Id;

                    taskColl[task.Id] = newTask;

                    //hook up child objects
                    if (newTask.TaskScheduleParameters.Count > 0) _context.TaskScheduleParameters.InsertAllOnSubmit(newTask.TaskScheduleParameters);
                    if (newTask.TaskActionParameters.Count > 0) _context.TaskActionParameters.InsertAllOnSubmit(newTask.TaskActionParameters);

                    _context.TaskSchedules.InsertOnSubmit(newTask);

                    //attempt to figure out if the task is a TaskSequence, and we need to copy sequences
                    if (task.TaskType.ToUpper() == "TASKSEQUENCE")
                    {
                        // ToUpper makes the type check case-insensitive, so both TaskSequence and
                        // taskSequence match.
                        foreach (var seq in _context.TaskSequences.Where(s => s.ParentId == task.Id))
                        {
                            //check to see if the child task is in the original list of tasks we are copying
                            if (!tasks.Any(s => s.Id == seq.ChildId))
                            {
                                //add the required child task to the list
                                var childTask = _context.TaskSchedules.Single(s => s.Id == seq.ChildId);
                                Log(" Need to add child task " + childTask.Name + " to the list to copy, because it is part of a sequence");
                                // This changes the caller's list, so later target projects start
                                // with these children already included.
                                tasks.Add(childTask);
                            } //else we have already added this child task into the copy list, so we are fine
                        }
                    }
                }
                // The sequence pass below reads the Ids the copies receive in this submit.
                _context.SubmitChanges();

                if (tasks.Any(t => t.TaskType.ToUpper() == "TASKSEQUENCE"))
                {
                    foreach (TaskSchedule super in tasks.Where(t => t.TaskType.ToUpper() == "TASKSEQUENCE"))
                    {
                        // Each sequence parent is in taskColl because the first loop copied every
                        // entry of tasks.
                        TaskSchedule newSuper = taskColl[super.Id];
                        var sequences = _context.TaskSequences.Where(s => s.ParentId == super.Id);
                        //repair actual sequences
                        foreach (var seq in sequences)
                        {
                            TaskSequence newSeq = new TaskSequence();
                            newSeq.ParentId = newSuper.Id;
                            // The child is found in taskColl because missing children were
                            // appended and copied before this pass.
                            newSeq.ChildId = taskColl[seq.ChildId].Id;
                            newSeq.SequenceNo = seq.SequenceNo;
                            _context.TaskSequences.InsertOnSubmit(newSeq);
                        }
                    }
                    Log("  Submitting Updated Task Sequence Info...");
                    _context.SubmitChanges();
                }

                Log("Done with Project: " + target.Name);
            }
        }

        /// <summary>
        /// Goes only to the view's log; nothing is written to the Log table.
        /// </summary>
        public void Log(string msg)
        {
            _view.AddToLog(msg);
        }

        /// <summary>
        /// A database error is written to the log and passed on to the caller.
        /// FirstOrDefault forces a real query, not just an existence check.
        /// </summary>
        public void TestConnect()
        {
            _view.UpdateStatus("Connecting to " + _dbServer);
            try
            {
                // The bool result is ignored; only an exception counts as a failure.
                _context.DatabaseExists();
                _context.Projects.FirstOrDefault();
            } 
            catch (Exception ex)
            {
                _view.AddToLog("Database Error: " + ex.GetType().Name + ": " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Clones a schedule's settings and builds new parameter objects whose TaskSchedule points
        /// to the clone, not to the original; Id and ProjectId are left for the caller.
        /// </summary>
        private TaskSchedule copy(TaskSchedule ts)
        {
            TaskSchedule newSchedule = new TaskSchedule();
            newSchedule.AdministratorRequired = ts.AdministratorRequired;
            newSchedule.DaysOfMonth = ts.DaysOfMonth;
            newSchedule.DaysOfWeek = ts.DaysOfWeek;
            newSchedule.EmailNotification = ts.EmailNotification;
            newSchedule.Enabled = ts.Enabled;
            newSchedule.LastModified = ts.LastModified;
            newSchedule.ManualLaunchable = ts.ManualLaunchable;
            newSchedule.Name = ts.Name;
            newSchedule.Notes = ts.Notes;
            newSchedule.OnlyOnChange = ts.OnlyOnChange;
            newSchedule.PostTaskActionType = ts.PostTaskActionType;
            newSchedule.Priority = ts.Priority;
            newSchedule.ScheduleOption = ts.ScheduleOption;
            newSchedule.ScheduleTime = ts.ScheduleTime;
            newSchedule.Scope = ts.Scope;
            newSchedule.Target = ts.Target;
            newSchedule.TaskType = ts.TaskType;
            newSchedule.TimedScheduleType = ts.TimedScheduleType;

            foreach (TaskScheduleParameter p in ts.TaskScheduleParameters)
            {
                TaskScheduleParameter newP = new TaskScheduleParameter();
                newP.Name = p.Name;
                newP.Value = p.Value;
                newP.TaskSchedule = newSchedule;
                newSchedule.TaskScheduleParameters.Add(newP);
            }
            foreach (TaskActionParameter p in ts.TaskActionParameters)
            {
                TaskActionParameter newAp = new TaskActionParameter();
                newAp.ActionType = p.ActionType;
                newAp.ParameterName = p.ParameterName;
                newAp.ParameterValue = p.ParameterValue;
                newAp.TaskSchedule = newSchedule;
                newSchedule.TaskActionParameters.Add(newAp);
            }

            return newSchedule;
        }

        /// <summary>
        /// If the template has no [DBSERVER] marker, it is returned unchanged and the server choice
        /// has no effect.
        /// </summary>
        private string getConnStr(string dbServer)
        {
            _connStr = _template.Replace("[DBSERVER]", dbServer);
            return _connStr;
        }
    }
}
