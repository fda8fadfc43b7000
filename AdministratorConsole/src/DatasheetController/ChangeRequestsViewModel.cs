/*
 * Holds the change requests for a datasheet and builds the view model for the active-requests
 * partial.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class ChangeRequestsViewModel : DatasheetControllerViewModel
    {
        public ChangeRequestsViewModel()
        {
            ChangeRequests = new List<ModelChangeRequest>();
        }
        public IList<ModelChangeRequest> ChangeRequests { get; set; }

        public Shared.MenuNavigation.MenuNavigationModel MenuNavigationModel { get; set; }

        /// <summary>
        /// This needs CurrentProject from the base class to be set, since its ExternalId is read.
        /// The same ChangeRequests list instance is handed over, not a copy.
        /// </summary>
        public ActiveChangeRequestsViewModel GetActiveChangeRequestsViewModel()
        {
            return new ActiveChangeRequestsViewModel()
            {
                ProjectId = CurrentProject.ExternalId,
                ChangeRequests = ChangeRequests
            };
        }
    }
}
