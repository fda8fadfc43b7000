using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting.Admin;
using System.Data;
using AdministratorConsole.Core.Globals;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Contract for task schedules, task templates and their parameters. Many lookups come as
    /// overloads that take either one id or a list of ids, and callers pick by argument type.
    /// </summary>
    public interface ITaskScheduleDataRepository
    {
        List<TaskSchedule> GetAllTaskSchedules();
        List<TaskSchedule> GetAllTaskTemplates();
        List<TaskSchedule> GetAllTemplatedTaskSchedules();
        List<TaskSchedule> GetAllTemplatedTaskSchedules(int taskTemplateId);
        /// <summary>
        /// This overload takes a single schedule id but still returns a list, unlike
        /// GetTaskSchedule, which returns one schedule.
        /// </summary>
        List<TaskSchedule> GetAllTaskSchedules(int taskScheduleId);
        List<TaskSchedule> GetAllTaskSchedules(IList<int> taskScheduleIds);
        List<TaskSchedule> GetAllProjectTaskSchedules(IList<int> projectIds);
        List<TaskSchedule> GetAllProjectTaskSchedules(int projectId);
        TaskSchedule GetTaskSchedule( int taskScheduleId );
        IList<TaskSchedule> GetMatchingTaskSchedules(IList<int> scheduleIds);
        TaskSchedule Insert(TaskSchedule taskSchedule);
        void Insert(TaskScheduleParameter scheduleParameter);
        void DeleteTaskSchedule(int taskScheduleId);
        void DeleteTaskScheduleParameters(int taskScheduleId);
        void DeleteProjectTaskSchedules(int projectId);
        bool WillTaskExecuteOnDay(TaskSchedule sched, DateTime date);
        /// <summary>
        /// These reporting reads return IQueryable rather than lists, so callers can add filters
        /// and paging before any rows are read.
        /// </summary>
        IQueryable<TaskScheduleOdata> GetAllTaskSchedulesForReporting(int userId);
        IQueryable<TaskOdata> GetAllTasksForReporting(int userId);
        void Save();
        void Dispose();
        int CountTaskScheduleReferences(IEnumerable<int> taskSchedules);
        void DeleteTaskSchedules(IEnumerable<int> taskSchedules);
        void SearchAndReplaceParameterValue(IEnumerable<int> taskScheduleParameterIds, string searchFor, string replaceWith);
        void ReplaceParameterValue(IEnumerable<int> taskScheduleParameterIds, string replaceWith);
        void ClearPostTaskActions(int taskScheduleId);
        void UpdatePostTaskActions(int taskScheduleId, string postTaskAction, IDictionary<string, string> paramVals);
        int BulkUpdateOnlyOnChange(bool onlyOnChange);
    }
}
