using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.RevitFileController
{
    /// <summary>
    /// The performance records of one file of a project, for the chosen dates.
    /// </summary>
    public class ModelMetricsGridViewModel
    {
        public Project SelectedProject { get; set; }
        public string FilePath { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public IList<RevitPerformance> RevitModelMetrics { get; set; }
    }
}
