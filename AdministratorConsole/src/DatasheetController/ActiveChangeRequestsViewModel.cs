/*
 * Carries a project id and its change requests to a view, and the constructor starts the list
 * empty so a view can loop over it when nothing is assigned.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
	public class ActiveChangeRequestsViewModel
	{
        #region PROPERTIES
        public string ProjectId { get; set; }
        public IList<ModelChangeRequest> ChangeRequests { get; set; }
        #endregion

        #region METHODS
        public ActiveChangeRequestsViewModel()
		{
			ChangeRequests = new List<ModelChangeRequest>();
		}
        #endregion
    }
}
