using System;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// One schedule's row on a day's timeline, with its aggregate status and times taken from the
    /// actual and estimated tasks passed in.
    /// </summary>
    public class TimelineTaskSchedule
    {
        private DateTime _selectedDate;
        private TaskSchedule _taskSchedule;
        private Project _project;
        private IList<TimelineTask> _tasks;

        private DateTime? _dateCompleted;

        /// <summary>
        /// With this constructor HasProject is false, and ProjectName and ProjectExternalId return
        /// an empty string.
        /// </summary>
        public TimelineTaskSchedule(DateTime selectedDate, TaskSchedule taskSchedule, IList<TimelineTask> tasks)
        {
            _selectedDate = selectedDate;
            _taskSchedule = taskSchedule;
            _project = null;
            _tasks = tasks;
        }

        public TimelineTaskSchedule(DateTime selectedDate, TaskSchedule taskSchedule, Project project, IList<TimelineTask> tasks)
        {
            _selectedDate = selectedDate;
            _taskSchedule = taskSchedule;
            _project = project;
            _tasks = tasks;
        }

        public Int32? Id
        {
            get
            {
                if (_taskSchedule != null)
                {
                    return _taskSchedule.Id;
                }
                else
                {
                    return null;
                }
            }
        }

        public String Name
        {
            get
            {
                if (_taskSchedule != null)
                {
                    return _taskSchedule.Name;
                }
                else
                {
                    return null;
                }
            }
        }

        public Boolean HasProject
        {
            get
            {
                return (_project != null);
            }
        }

        public String ProjectName
        {
            get
            {
                if (HasProject)
                    return _project.Name;

                return String.Empty;
            }
        }

        public String ProjectExternalId
        {
            get
            {
                if (HasProject)
                    return _project.ExternalId;

                return String.Empty;
            }
        }

        public String Frequency
        {
            get
            {
                if (_taskSchedule != null)
                {
                    // ScheduleOption is trimmed and lowercased before comparing, so case and
                    // padding do not matter; a null ScheduleOption throws here.
                    if (_taskSchedule.ScheduleOption.Trim().ToLower() == "none")
                    {
                        return "On Demand";
                    }
                    else if (_taskSchedule.ScheduleOption.Trim().ToLower() == "timed")
                    {
                        return "Scheduled";
                    }
                    else if (_taskSchedule.ScheduleOption.Trim().ToLower() == "immediate")
                    {
                        return "Immediate on Sync to Central";
                    }
                }

                return "Unknown";
            }
        }

        /// <summary>
        /// All returns true for an empty task list, so a schedule with no tasks counts as timed
        /// out.
        /// </summary>
        public Boolean IsTimedOut
        {
            get
            {
                return _tasks.All(t => t.IsTimedOut);
            }
        }

        public Int32 TaskCount
        {
            get
            {
                return _tasks.Count;
            }
        }

        public DateTime? Scheduled
        {
            get
            {
                // Only "timed" schedules get a time. For example, a ScheduleTime of 02:30 on a
                // selected date of the 5th gives 02:30 on the 5th.
                if (_taskSchedule != null && _taskSchedule.ScheduleOption.Trim().ToLower() == "timed")
                {
                    if (_taskSchedule.ScheduleTime.HasValue)
                    {
                        return _selectedDate.Date.Add(_taskSchedule.ScheduleTime.Value);
                    }
                    else
                    {
                        return null;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Unlike the other members, this reads _taskSchedule without a null check and throws when
        /// the schedule is null.
        /// </summary>
        public Boolean IsOnlyOnChange
        {
            get
            {
                return _taskSchedule.OnlyOnChange;
            }
        }

        /// <summary>
        /// Returns the earliest creation time across the tasks, or null for an empty list.
        /// </summary>
        public DateTime? DateCreated
        {
            get
            {
                DateTime? earliestDate = null;
                foreach (TimelineTask task in _tasks)
                {
                    // The first task seeds the result even when its date is null. A null seed lets
                    // the next task replace it, so a leading null does not stick.
                    if (earliestDate.HasValue)
                    {
                        if (task.DateCreated.HasValue && (task.DateCreated.Value < earliestDate.Value))
                        {
                            earliestDate = task.DateCreated;
                        }
                    }
                    else
                    {
                        earliestDate = task.DateCreated;
                    }
                }
                return earliestDate;
            }
        }

        /// <summary>
        /// Earliest start across the tasks, with the same seeding as DateCreated.
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                DateTime? earliestDate = null;
                foreach (TimelineTask task in _tasks)
                {
                    if (earliestDate.HasValue)
                    {
                        if (task.StartDate.HasValue && (task.StartDate.Value < earliestDate.Value))
                        {
                            earliestDate = task.StartDate;
                        }
                    }
                    else
                    {
                        earliestDate = task.StartDate;
                    }
                }
                return earliestDate;
            }
        }

        /// <summary>
        /// A value set here overrides the computed latest completion. Setting it back to null
        /// restores the computed value.
        /// </summary>
        public DateTime? DateCompleted
        {
            get
            {
                if (!_dateCompleted.HasValue)
                {
                    DateTime? latestDate = null;
                    foreach (TimelineTask task in _tasks)
                    {
                        // Latest completion time. A task still running (null) is skipped once a
                        // date is known, so unfinished tasks do not hold this back.
                        if (latestDate.HasValue)
                        {
                            if (task.DateCompleted.HasValue && (task.DateCompleted.Value > latestDate.Value))
                            {
                                latestDate = task.DateCompleted;
                            }
                        }
                        else
                        {
                            latestDate = task.DateCompleted;
                        }
                    }
                    return latestDate;
                }
                else
                {
                    return _dateCompleted;
                }
            }
            set
            {
                _dateCompleted = value;
            }
        }

        public Int32? ProjectId
        {
            get
            {
                if (_taskSchedule != null)
                {
                    return _taskSchedule.ProjectId;
                }
                else
                {
                    return null;
                }
            }
        }

        public String TypeName
        {
            get
            {
                if (_taskSchedule != null)
                {
                    return _taskSchedule.TaskTypeName;
                }
                else
                {
                    return null;
                }
            }
        }

        public String ProcessingServer
        {
            get
            {
                return null;
            }
        }

        public Boolean IsCurrent
        {
            get
            {
                if (this.Status.ToLower() == "inprogress")
                {
                    return true;
                }
                return false;
            }
        }

        public Boolean IsErrored
        {
            get
            {
                if (this.Status.ToLower() == "error")
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Folds the task statuses into one value. Any "killed" task wins at once. Otherwise
        /// "Estimated" outranks every other status, and a mix of new and finished tasks reads as
        /// "InProgress".
        /// </summary>
        public String Status
        {
            get
            {
                Int32 estimated = 0;
                Int32 added = 0;
                Int32 inProgress = 0;
                Int32 errored = 0;
                Int32 completed = 0;

                foreach (TimelineTask rootTask in _tasks)
                {
                    if (rootTask.Status.ToLower() == "estimated")
                    {
                        estimated++;
                        continue;
                    }
                    else if (rootTask.Status.ToLower() == "new")
                    {
                        added++;
                        continue;
                    }
                    else if (rootTask.Status.ToLower() == "inprogress")
                    {
                        inProgress++;
                        continue;
                    }
                    else if (rootTask.Status.ToLower() == "error")
                    {
                        errored++;
                        continue;
                    }
                    else if (rootTask.Status.ToLower() == "completed")
                    {
                        completed++;
                        continue;
                    }
                    else if (rootTask.Status.ToLower() == "completedwitherrors")
                    {
                        // A task that completed with errors counts as both errored and completed,
                        // so on its own it yields "CompletedWithErrors".
                        errored++;
                        completed++;
                        continue;
                    }
                    else if (rootTask.Status.ToLower() == "killed")
                    {
                        // Returned in lowercase, unlike the other results; IsCurrent and IsErrored
                        // compare case-insensitively.
                        return "killed";
                    }
                }

                if (estimated > 0)
                {
                    return "Estimated";
                }
                else if ((inProgress > 0) || ((added > 0) && ((errored > 0) || (completed > 0))))
                {
                    return "InProgress";
                }
                else if (((added <= 0) && (errored > 0)) && (completed > 0))
                {
                    return "CompletedWithErrors";
                }
                else if ((added <= 0) && (errored > 0))
                {
                    return "Error";
                }
                else if ((added <= 0) && (completed > 0))
                {
                    return "Completed";
                }
                else
                {
                    return "New";
                }
            }
        }
    }
}
