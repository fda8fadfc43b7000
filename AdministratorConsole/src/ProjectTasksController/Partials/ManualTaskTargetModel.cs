/*
 * Wraps a list of Revit server models used as manual task targets. The list starts empty.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectTasksController.Partials
{
	public class ManualTaskTargetModel
	{
		public List<RevitServerModel> Models { get; set; }

		public ManualTaskTargetModel()
		{
			this.Models = new List<RevitServerModel>();
		}
	}
}
