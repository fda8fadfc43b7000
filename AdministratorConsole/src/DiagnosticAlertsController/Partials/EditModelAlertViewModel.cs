/*
 * Form model for editing a model alert: the alert under edit plus the project, operation and
 * guidance lists a form can offer as choices.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DiagnosticAlertsController.Partials
{
    public class EditModelAlertViewModel
    {
        /// <summary>
        /// Lists start empty, not null, so a view can loop over them before they are filled;
        /// ModelMetricAlert stays null until assigned.
        /// </summary>
        public EditModelAlertViewModel()
        {
            AllProjects = new List<Project>();
            AllOperations = new List<string>();
            FirmMetricGuidances = new List<FirmMetricGuidance>();
        }

        public IList<Project> AllProjects { get; set; }
        public IList<string> AllOperations { get; set; }
        public ModelMetricAlert ModelMetricAlert { get; set; }
        public IList<FirmMetricGuidance> FirmMetricGuidances { get; set; }
    }
}
