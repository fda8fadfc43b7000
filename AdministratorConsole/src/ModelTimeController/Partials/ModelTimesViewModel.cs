/*
 * Pairs a project id with its model-time summaries for a partial view. The constructor stores the
 * given list reference itself, so null is kept and later changes the caller makes to that list
 * show through.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ModelTimeController.Partials
{
    public class ModelTimesViewModel
    {
        #region CONTRUCTORS

        public ModelTimesViewModel ( string projectId, IList<ModelTimeSummary> modelTimes )
        {
            ProjectId = projectId;
            ModelTimes = modelTimes;
        }

        #endregion
        #region PROPERTIES

        public string ProjectId
        {
            get;
            set;
        }

        public IList<ModelTimeSummary> ModelTimes
        {
            get;
            set;
        }

        #endregion
    }
}
