/*
 * Carries a project's model-time summaries, and the list starts empty so a view can enumerate it
 * before any summaries are loaded.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Web;

namespace AdministratorConsole.Models.ModelTimeController
{
    public class IndexViewModel : ProjectControllerViewModel
    {
        #region CONTRUCTORS

        public IndexViewModel()
        {
            ModelTimes = new List<ModelTimeSummary> ( );
        }

        #endregion

        #region PROPERTIES

        public IList<ModelTimeSummary> ModelTimes
        {
            get;
            set;
        }
        #endregion
    }
}
