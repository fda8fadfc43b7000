/*
 * Plain data holders: a summary of a task definition's recent failures, listing the names of
 * failed targets, and a sync payload of changed project ids with their last-update values kept as
 * strings.
 */
using System.Collections.Generic;

namespace Telsavia.Tasks.Models
{
    public class RecentlyErroringTask
    {
        public int ProjectId { get; set; }
        public int DefinitionId { get; set; }
        public string DefinitionName { get; set; }
        public int TargetCount { get; set; }
        public int FailedTargetCount { get; set; }
        public List<string> FailedTargets { get; set; }
        public RecentlyErroringTask()
        {
            // Starts empty, so callers can add failed targets without a null check.
            FailedTargets = new List<string>();
        }
    }

    public class SyncData
    {
        public ChangedProjects[] Project { get; set; }
    }

    public class ChangedProjects
    {
        public string ProjectId { get; set; }
        public string LastUpdated { get; set; }
    }
}
