/*
 * Supplies the project list partial with projects grouped by office and with their schedule state.
 * GetProjectOffices gives the group headings in name order. The two GetProjects overloads fill
 * each office group and the group of projects without an office. HasProjectOffices and
 * HasNonOfficeProjects decide which sections to render. The schedule lookups match by ProjectId,
 * the same way ApplyToProjectsViewModel does.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskTemplateController.Partials
{
    public class ProjectTaskListViewModel(
        TaskSchedule taskSchedule, 
        IList<Project> projects,
        IList<TaskSchedule> taskSchedules) {
        public TaskSchedule TaskSchedule { get; set; } = taskSchedule;
        public IList<Project> Projects { get; set; } = projects;
        public IList<TaskSchedule> TaskSchedules { get; set; } = taskSchedules;

        public bool HasProjectOffices()
        {
            return Projects.Any(p => p.Office != null);
        }

        public bool HasNonOfficeProjects()
        {
            return Projects.Any(p => p.Office == null);
        }

        /// <summary>
        /// Skips projects without an office and orders the rest by lowercased name, so "b", "A" and
        /// "c" come out as A, b, c. Distinct compares Office objects, not names, so two unequal
        /// offices that share a name each give an entry.
        /// </summary>
        public IList<string> GetProjectOffices()
        {
            return Projects.Where(p => p.Office != null)
                .Select(p => p.Office)
                .Distinct()
                .OrderBy(o => o.Name.ToLower())
                .Select(o => o.Name)
                .ToList();
        }

        public IList<Project> GetProjects()
        {
            // Returns only the projects that have no office. These form the ungrouped section.
            return Projects.Where(p => p.Office == null).ToList();
        }

        public IList<Project> GetProjects(string office)
        {
            // Matches the office name ignoring case, so "london" also finds projects in "London".
            // Projects without an office are excluded.
            return Projects.Where(p => p.Office != null && p.Office.Name.Equals(office, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        public bool GetProjectTaskScheduleChecked(int projectId)
        {
            // True when any schedule belongs to the project. It drives the checkbox state.
            if (TaskSchedules.Any(ts => ts.ProjectId == projectId))
            {
                return true;
            }
            return false;
        }

        public TaskSchedule GetProjectTaskSchedule(int projectId)
        {
            // Returns the first matching schedule, or the default value when there is none.
            return TaskSchedules.FirstOrDefault(ts => ts.ProjectId == projectId);
        }
    }
}
