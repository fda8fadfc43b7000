/*
 * View models that carry data to task-related views: the project and schedule for task detail
 * scripts, a schedule input parameter with its parameters and value, and the choices shown by the
 * filename and expression builders. Only CanBrowseFiles holds logic, querying a stored setting on
 * every read. The other members are plain properties, and constructors create the collections so
 * views never receive null lists.
 */
using System;
using System.Collections.Generic;
using System.Web;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.Shared.TaskController
{
    public class TaskDetailJavascriptViewModel
    {
        public Project CurrentProject { get; set; }
        public TaskSchedule TaskSchedule { get; set; }
        public bool IsTemplate { get; set; }
    }

    public class TaskScheduleInputParameterViewModel
    {
        public TaskScheduleInputParameterViewModel()
        {
            TaskScheduleParameters = new List<TaskScheduleParameter>();
        }

        public TaskScheduleInputParameter TaskScheduleInputParameter { get; set; }
        public List<TaskScheduleParameter> TaskScheduleParameters { get; set; }
        public string ParameterValue { get; set; }
        /// <summary>
        /// Returns true only when the AllowBrowsingInTasks setting exists and its value parses as
        /// boolean true, such as "True" or "true". A missing setting, an empty value or text
        /// bool.Parse rejects, such as "yes", all yield false. Every read builds a new service and
        /// queries the database again, so repeated use in a view repeats the lookup.
        /// </summary>
        public bool CanBrowseFiles
        {
            get
            {
                var date = "";

                // Despite its name, this variable holds the database connection string passed to
                // the service.
                var possibleBrowseableLocationTypes = AdministratorConsole.Core.Globals.DatabaseConnectionStrings.DatabaseConnectionString;
                var dataAccess = new AdministratorConsole.Core.Services.BrowseLocationsService(possibleBrowseableLocationTypes);
                var bls = dataAccess.GetBrowseLocationSetting("AllowBrowsingInTasks");

                if (bls != null)
                    date = bls.Value;
                else
                    return false;

                if (!string.IsNullOrEmpty(date))
                {
                    try { return bool.Parse(date); }
                    catch (Exception) { return false; }
                }
                
                return false;
            }
        }
    }

	public class FilenameBuilderViewModel
	{
		public FilenameBuilderViewModel()
		{
			FilenameSelections = new Dictionary<string, System.Collections.Generic.IList<Core.Models.DB.KeyValuePair>>();
		}

		public string ElementName
        {
            get;
            set;
        }

		public string CurrentFilename
        {
            get;
            set;
        }

		public System.Collections.Generic.IDictionary<
			string,
			System.Collections.Generic.IList<AdministratorConsole.Core.Models.DB.KeyValuePair>>
			FilenameSelections
        {
            get;
            set;
        }
	}
	public class ViewExpressionBuilderViewModel
	{
		public ViewExpressionBuilderViewModel()
		{
			Selections = new List<AdministratorConsole.Core.Models.DB.KeyValuePair>();
			Models = new List<KeyValuePair<int, string>>();
		}

		public string ElementName
		{
			get;
			set;
		}

		public string CurrentValue
		{
			get;
			set;
		}

		public IList<Core.Models.DB.KeyValuePair> Selections
		{
			get;
			set;
		}

		public IList<KeyValuePair<int, string>> Models
		{
			get;
			set;
		}

		public Models.TaskController.Partials.ViewSheetSelectionGridViewModel ViewSheets
		{
			get;
			set;
		}

		public string ProjectId
		{
			get;
			// Only code in this assembly can assign the project id; views can read it but not set
			// it.
			internal set;
		}
	}
}
