using System;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// Wraps either a real Task or an EstimatedTask, and exactly one of them is set by the
    /// constructor. Timeout values are in minutes.
    /// </summary>
    public class TimelineTask
    {
        private Task _task;
        private EstimatedTask _estimatedTask;

        private DateTime? _dateCompleted;
        private DateTime _selectedDate;

        private Boolean _isOnlyOnChange;
        private Int32 _notStartedTaskTimeout;
        private Int32 _inProgressTaskTimeout;

        public TimelineTask(DateTime selectedDate, Task task, Boolean isOnlyOnChange, Int32 notStartedTaskTimeout, Int32 inProgressTaskTimeout)
        {
            _selectedDate = selectedDate;
            _task = task;
            _isOnlyOnChange = isOnlyOnChange;
            _notStartedTaskTimeout = notStartedTaskTimeout;
            _inProgressTaskTimeout = inProgressTaskTimeout;
        }

        public TimelineTask(DateTime selectedDate, EstimatedTask estimatedTask, Boolean isOnlyOnChange, Int32 notStartedTaskTimeout, Int32 inProgressTaskTimeout)
        {
            _selectedDate = selectedDate;
            _estimatedTask = estimatedTask;
            _isOnlyOnChange = isOnlyOnChange;
            _notStartedTaskTimeout = notStartedTaskTimeout;
            _inProgressTaskTimeout = inProgressTaskTimeout;
        }

        public Int32? Id
        {
            get
            {
                if (_task != null)
                {
                    return _task.Id;
                }
                else if (_estimatedTask != null)
                {
                    return _estimatedTask.Id;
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
                if (_task != null)
                {
                    return _task.Name;
                }
                else if (_estimatedTask != null)
                {
                    return _estimatedTask.Name;
                }
                else
                {
                    return null;
                }
            }
        }

        public String Target
        {
            get
            {
                if (_task != null)
                {
                    return _task.Target;
                }
                else if (_estimatedTask != null)
                {
                    return _estimatedTask.Target;
                }
                else
                {
                    return null;
                }
            }
        }

        public String Status
        {
            get
            {
                if (_task != null)
                {
                    return _task.Status;
                }
                else if (_estimatedTask != null)
                {
                    // Estimated tasks always report "Estimated", which makes the owning schedule's
                    // Status return "Estimated".
                    return "Estimated";
                }
                else
                {
                    return null;
                }
            }
        }

        public DateTime? DateCreated
        {
            get
            {
                if (_task != null)
                {
                    return _task.DateCreated;
                }
                else if (_estimatedTask != null)
                {
                    // Estimated times are stored as minutes from the selected day's midnight. A
                    // value of 90 gives 01:30. Only the hours and minutes parts are used, so 1500
                    // (25h) wraps to 01:00 on the same day.
                    if (_estimatedTask.CreateDate >= 0)
                    {
                        TimeSpan elapsedTime = TimeSpan.FromMinutes(_estimatedTask.CreateDate);
                        return new DateTime(_selectedDate.Year, _selectedDate.Month, _selectedDate.Day, elapsedTime.Hours, elapsedTime.Minutes, 0);
                    }
                    else
                    {
                        // A negative value reaches back before midnight. For example, -30 gives
                        // 23:30 on the previous day.
                        DateTime timelineStart = new DateTime(_selectedDate.Year, _selectedDate.Month, _selectedDate.Day, 0, 0, 0);
                        return timelineStart.AddMinutes(_estimatedTask.CreateDate);
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public DateTime? StartDate
        {
            get
            {
                if (_task != null)
                {
                    return _task.StartDate;
                }
                else if (_estimatedTask != null)
                {
                    // A StartDate of -1 marks an estimate that has not started; its start falls
                    // back to the creation time.
                    if (_estimatedTask.StartDate != -1)
                    {
                        if (_estimatedTask.StartDate >= 0)
                        {
                            TimeSpan elapsedTime = TimeSpan.FromMinutes(_estimatedTask.StartDate);
                            return new DateTime(_selectedDate.Year, _selectedDate.Month, _selectedDate.Day, elapsedTime.Hours, elapsedTime.Minutes, 0);
                        }
                        else
                        {
                            DateTime timelineStart = new DateTime(_selectedDate.Year, _selectedDate.Month, _selectedDate.Day, 0, 0, 0);
                            return timelineStart.AddMinutes(_estimatedTask.StartDate);
                        }
                    }
                    else
                    {
                        return DateCreated;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public DateTime? DateCompleted
        {
            get
            {
                if (!_dateCompleted.HasValue)
                {
                    if (_task != null)
                    {
                        return _task.DateCompleted;
                    }
                    else if (_estimatedTask != null)
                    {
                        // An estimate that has started ends at EndDate. If EndDate is 0 or less,
                        // the end is the start plus the in-progress timeout, for example a 10:00
                        // start with a 60-minute timeout gives 11:00.
                        if (_estimatedTask.StartDate != -1)
                        {
                            if (_estimatedTask.EndDate > 0)
                            {
                                DateTime timelineStart = new DateTime(_selectedDate.Year, _selectedDate.Month, _selectedDate.Day, 0, 0, 0);
                                return timelineStart.AddMinutes(_estimatedTask.EndDate);
                            }
                            else if (StartDate.HasValue)
                            {
                                return StartDate.Value.AddMinutes(_inProgressTaskTimeout);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        else
                        {
                            // An estimate that has not started ends at its start (its creation
                            // time) plus the not-started timeout.
                            return (DateTime?)StartDate.Value.AddMinutes(_notStartedTaskTimeout);
                        }
                    }
                    else
                    {
                        return null;
                    }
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
                if (_task != null)
                {
                    return _task.ProjectId;
                }
                else if (_estimatedTask != null)
                {
                    return _estimatedTask.ProjectId;
                }
                else
                {
                    return null;
                }
            }
        }

        public String ProjectName
        {
            get
            {
                if (_task != null)
                {
                    return _task.ProjectName;
                }
                else if (_estimatedTask != null)
                {
                    return _estimatedTask.Project;
                }
                else
                {
                    return null;
                }
            }
        }

        public Int32? TaskScheduleId
        {
            get
            {
                if (_task != null)
                {
                    return _task.DefinitionId;
                }
                else if (_estimatedTask != null)
                {
                    return _estimatedTask.DefinitionId;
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
                if (_task != null)
                {
                    return _task.TaskTypeName;
                }
                else if (_estimatedTask != null)
                {
                    return _estimatedTask.TaskTypeName;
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
                if (_task != null)
                {
                    return _task.ProcessingServer;
                }
                else if (_estimatedTask != null)
                {
                    return _estimatedTask.TaskProcessor;
                }
                else
                {
                    return null;
                }
            }
        }

        public Boolean IsEstimatedTask
        {
            get
            {
                return (_estimatedTask != null);
            }
        }

        public Boolean IsCurrent
        {
            get
            {
                if (_task != null)
                {
                    return !_task.DateCompleted.HasValue;
                }
                else if (_estimatedTask != null)
                {
                    return _estimatedTask.IsCurrentlyRunning;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Treated as timed out when no processor is recorded.
        /// </summary>
        public Boolean IsTimedOut
        {
            get
            {
                if (_task != null)
                {
                    return String.IsNullOrEmpty(_task.Processor);
                }
                else if (_estimatedTask != null)
                {
                    return String.IsNullOrEmpty(_estimatedTask.TaskProcessor);
                }
                else
                {
                    return false;
                }
            }
        }

        public Boolean IsErrored
        {
            get
            {
                if (_task != null)
                {
                    return _task.Status.Trim().ToLower() == "error";
                }
                else if (_estimatedTask != null)
                {
                    return _estimatedTask.IsError;
                }
                else
                {
                    return false;
                }
            }
        }
        
        public Boolean IsOnlyOnChange
        {
            get
            {
                return _isOnlyOnChange;
            }
        }
    }
}
