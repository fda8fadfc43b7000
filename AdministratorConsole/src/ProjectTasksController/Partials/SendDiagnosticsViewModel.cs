/*
 * Carries the current user and one task for a diagnostics view.
 */
using AdministratorConsole.Core.Models.DB;
 
namespace AdministratorConsole.Models.ProjectTasksController.Partials
{
	public class SendDiagnosticsViewModel
	{
		public RevitUser CurrentUser { get; set; }
		public Task Task { get; set; }
	}
}
