/*
 * Holds an included file count and a run-new-schedule flag for a confirmation dialog.
 */
namespace AdministratorConsole.Models.TaskController.Partials
{
    public class ConfirmSubmitTaskDialogViewModel
    {
        public int IncludedFileCount { get; set; }

        public bool RunNewSchedule { get; set; }
    }
}
