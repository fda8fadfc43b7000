/*
 * Holds the completed tasks of a project for a date range, together with the known task errors.
 * CompleteTasks pairs each task with its error on every read, and GetExportGridViewSettings
 * describes the export grid: field-to-caption columns in a fixed order, with the three date
 * columns formatted through DateTimeHelper.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.TaskController;
using DevExpress.Web.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace AdministratorConsole.Models.ProjectTasksController.Partials
{
    public class CompletedTasksGridViewModel
    {
        public CompletedTasksGridViewModel()
        {
            Tasks = new List<Core.Models.DB.Task>();
        }
        public Core.Models.DB.Project SelectedProject { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<Core.Models.DB.Task> Tasks { get;  set; }
        public IList<Core.Models.DB.TaskError> TaskErrors {get; set;}

        /// <summary>
        /// A new list is built on each read. Each task is matched to the TaskError whose Id equals
        /// its ErrorNumber, and gets null when ErrorNumber is empty or nothing matches. TaskErrors
        /// is not set by the constructor, so it must be assigned before any task with an
        /// ErrorNumber is read.
        /// </summary>
        public IList<CompletedTask> CompleteTasks
        {
            get
            {
                List<CompletedTask> tasks = new List<CompletedTask>();
                foreach (Core.Models.DB.Task t in this.Tasks)
                {
                    Core.Models.DB.TaskError error = null;

                    if (t.ErrorNumber.HasValue)
                    {
                        error = this.TaskErrors.FirstOrDefault(te => te.Id == t.ErrorNumber.Value);
                    }

                    tasks.Add(new CompletedTask(t, error));
                }

                return tasks;

            }
        }

        /// <summary>
        /// Columns appear in the order they are added; the first argument is the field name and the
        /// second the header caption.
        /// </summary>
        public GridViewSettings GetExportGridViewSettings(string navigateUrlFormatString = null)
        {
            GridViewSettings settings = new GridViewSettings();

            settings.Name = "gvDataBinding";

            settings.Columns.Add("Id", "Id");
            settings.Columns.Add("Name", "Name");
            settings.Columns.Add("TaskTypeName", "Type");
            settings.Columns.Add("Target", "Target");
            settings.Columns.Add("ProcessingServerEmpty", "Task Server");
            settings.Columns.Add("Status", "Status");
            settings.Columns.Add("Launched", "Launched");
            settings.Columns.Add("ErrorMessage", "Error Message");
            settings.Columns.Add("TaskProcessId", "Process ID");

            settings.Columns.Add("OutputFileCount", "Number of Files");

            settings.Columns.Add("LogFile", "Journal File");
            settings.Columns.Add("DateCreated", "Created");
            settings.Columns.Add("StartDate", "Started");
            settings.Columns.Add("DateCompleted", "Completed");

            // Only DateCompleted, StartDate and DateCreated get custom text; each reads its row
            // value as a nullable DateTime.
            settings.CustomColumnDisplayText = (s, e) =>
            {
                DateTime? dtValue = null;

                if (e.Column.FieldName == "DateCompleted")
                    dtValue = e.Column.Grid.GetRowValues(e.VisibleIndex, "DateCompleted") as DateTime?;
                else if (e.Column.FieldName == "StartDate")
                    dtValue = e.Column.Grid.GetRowValues(e.VisibleIndex, "StartDate") as DateTime?;
                else if (e.Column.FieldName == "DateCreated")
                    dtValue = e.Column.Grid.GetRowValues(e.VisibleIndex, "DateCreated") as DateTime?;


                // Other columns, and date cells that are null or not DateTime values, keep the
                // grid's default text.
                if (!dtValue.HasValue) return;

                e.DisplayText = Core.Helpers.DateTimeHelper.ToString(dtValue.Value);
            };

          
            return settings;
        }
    }
}
