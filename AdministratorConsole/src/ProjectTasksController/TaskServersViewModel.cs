/*
 * Holds a project's task processors and offices, the preferred processors, the preferred office
 * names and an office fallback flag. The two helpers let a view mark each processor or office as
 * preferred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
 
namespace AdministratorConsole.Models.ProjectTasksController
{
	public class TaskServersViewModel : ProjectControllerViewModel
	{
        public IList<TaskProcessor> TaskProcessors { get; set; }
        public IList<TaskProcessor> PreferredTaskProcessors { get; set; }
        public IList<string> PreferredTaskProcessorOffices { get; set; }
        public IList<Office> Offices { get; set; }
        public bool UseOfficeFallbacks { get; set; }

        public bool IsPreferredTaskServer(TaskProcessor taskProcessor)
        {
            // Matches by Id rather than by reference, so a separately loaded copy of a preferred
            // processor still counts.
            return PreferredTaskProcessors.Where(pts => pts.Id == taskProcessor.Id).Count() > 0;
        }

        public bool IsPreferredTaskProcessorOffice(string office)
        {
            // Contains uses default string equality, so the match is exact and case-sensitive.
            return PreferredTaskProcessorOffices.Contains(office);
        }
	}
}
