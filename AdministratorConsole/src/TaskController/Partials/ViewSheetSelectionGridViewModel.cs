/*
 * Carries a project id, a model id and grid rows for sheet selection, where each row pairs a
 * view-sheet name with a count.
 */
using System.Collections.Generic;

namespace AdministratorConsole.Models.TaskController.Partials
{
    public class ViewSheetSelectionGridViewModel
    {
        public string projectId { get; set; }
        public int modelId { get; set; }

        public List<ViewSheetSelectionGridModel> Sheets { get; set; }
    }

    public class ViewSheetSelectionGridModel
    {
        public string ViewSheetName { get; set; }
        public int NumberOfViewSheets { get; set; }

    }
}
