using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telsavia.Tasks.DataAccess;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Tells why a task server may not have finished an expired task: paused, not checked in since
    /// the task was created, all its process slots busy, or the task's child tasks still open.
    /// </summary>
    internal static class TaskServerExcuseController
    {
        internal static string GetExcuseForServer(Task expired, TaskProcessor server, Project project, Settings settings,
            IList<Task> claimed, IList<Task> children)
        {
            var excuse = new StringBuilder();
            excuse.Append("  " + server.Server + (String.IsNullOrEmpty(server.Name) ? "" : " (" + server.Name + ")") + ": ");
            var reasons = new List<string>();
            if (server.IsPaused)
                reasons.Add("is paused");
            if (server.DateLastCheckedIn == null || server.DateLastCheckedIn < expired.DateCreated)
                reasons.Add("has not checked in since the task was created (last check-in: " + (server.DateLastCheckedIn?.ToString() ?? "never") + ")");
            if (claimed != null && server.MaxNumberOfProcesses > 0 && claimed.Count >= server.MaxNumberOfProcesses)
                reasons.Add("is running " + claimed.Count + " of its " + server.MaxNumberOfProcesses + " tasks");
            int openChildren = children == null ? 0 : children.Count(c => c.Status != Task.TaskStatusEnum.Completed.ToString() && c.Status != Task.TaskStatusEnum.Error.ToString());
            if (openChildren > 0)
                reasons.Add("waits on " + openChildren + " unfinished child task(s)");
            excuse.Append(reasons.Count == 0 ? "no reason found (running " + (claimed?.Count ?? 0) + " task(s))" : String.Join("; ", reasons));
            return excuse.ToString();
        }
    }
}
