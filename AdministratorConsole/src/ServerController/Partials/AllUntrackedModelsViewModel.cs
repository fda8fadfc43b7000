/*
 * Holds the untracked server models for a partial view. The list starts empty so the view can
 * enumerate it without a null check.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class AllUntrackedModelsViewModel
    {
        #region Public Constructors

        public AllUntrackedModelsViewModel()
        {
            UntrackedServerModels = new List<UntrackedServerModel>();
        }

        #endregion Public Constructors

        #region Public Properties

        public IList<UntrackedServerModel> UntrackedServerModels { get; set; }
        #endregion Public Properties
    }
}
