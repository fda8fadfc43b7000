/*
 * Two plain data holders for a table of models in one project: the project id, plus one row per
 * model with its server path, last activity, metric count and a Select flag.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace AdministratorConsole.Models.CurrentModelDiagnosticsController.Partials
{
    public class ManageModelsTableModel
    {
        public int ProjectId { get; set; }
        public List<ModelDetailsModel> Models { get; set; }
    }

    public class ModelDetailsModel
    {
        public bool Select { get; set; }
        public String ServerModelPath { get; set; }
        public DateTime? LastActivity { get; set; }
        public int ModelMetricCount { get; set; }
    }
}
