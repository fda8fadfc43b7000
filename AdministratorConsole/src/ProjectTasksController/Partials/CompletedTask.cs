/*
 * Wraps one task and its optional error record as a row of the completed-tasks grid. The grid's
 * columns read the task through flat pass-through properties.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectTasksController.Partials
{
    /// <summary>
    /// One row of the completed-tasks grid: a task with its error record (null when it has none).
    /// </summary>
    public class CompletedTask
    {
        public CompletedTask(Task task, TaskError error)
        {
            Task = task;
            Error = error;
        }

        public Task Task { get; }
        public TaskError Error { get; }

        /// <summary>
        /// Every pass-through reads Task, so a null task makes these getters throw
        /// NullReferenceException. Error may be null, because none of them touch it.
        /// </summary>
        public int Id => Task.Id;
        public string Name => Task.Name;
        public string TaskTypeName => Task.TypeName;
        public string Target => Task.Target;
        /// <summary>
        /// A null server becomes an empty string, so the column shows a blank and never null.
        /// </summary>
        public string ProcessingServerEmpty => Task.Server ?? string.Empty;
        public string Status => Task.Status;
        public string ErrorMessage => Task.ErrorMessage;
        public int? TaskProcessId => Task.TaskProcessId;
        public int? OutputFileCount => Task.OutputFileCount;
        public string LogFile => Task.LogFile;
        public System.DateTime DateCreated => Task.DateCreated;
        public System.DateTime? StartDate => Task.StartDate;
        public System.DateTime? DateCompleted => Task.DateCompleted;
    }
}
