/*
 * Form model for adding a model alert: the alert being edited plus the project, operation and
 * guidance lists a form can offer as choices.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DiagnosticAlertsController.Partials
{
    public class AddModelAlertViewModel
    {
        /// <summary>
        /// The three lists start empty rather than null, so a view can loop over them before they
        /// are filled; ModelMetricAlert stays null until assigned.
        /// </summary>
        public AddModelAlertViewModel()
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
