/*
 * Adds change requests and menu navigation to the shared datasheet base, and derives the smaller
 * active-requests model from them.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class AllChangeRequestsViewModel : DatasheetControllerViewModel
    {
        #region PROPERTIES
        public IList<ModelChangeRequest> ChangeRequests { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        #endregion

        #region METHODS
        public AllChangeRequestsViewModel()
        {
            ChangeRequests = new List<ModelChangeRequest>();
        }

        /// <summary>
        /// CurrentProject must be set first, because the base constructor leaves it null and this
        /// would throw; the returned model holds this same list instance, not a copy.
        /// </summary>
        public ActiveChangeRequestsViewModel GetActiveChangeRequestsViewModel()
        {
            return new ActiveChangeRequestsViewModel() { ProjectId = CurrentProject.ExternalId, ChangeRequests = ChangeRequests };
        }
        #endregion
    }
}
