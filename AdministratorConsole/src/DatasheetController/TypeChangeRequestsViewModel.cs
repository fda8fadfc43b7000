/*
 * Extends the datasheet base with one element's unique id, type, name, change requests and menu,
 * and derives the active type change request model from them.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class TypeChangeRequestsViewModel : DatasheetControllerViewModel
    {
        #region PROPERTIES
        public string UniqueId { get; set; }
        public string Type { get; set; }
        public string ElementName { get; set; }
        public IList<ModelChangeRequest> ChangeRequests { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        #endregion

        #region METHODS
        public TypeChangeRequestsViewModel()
        {
            ChangeRequests = new List<ModelChangeRequest>();
        }

        /// <summary>
        /// CurrentProject must be set or this throws; the returned model gets this same list and
        /// UniqueId, and it computes its colon-to-'#' form from that id.
        /// </summary>
        public ActiveTypeChangeRequestsViewModel GetActiveTypeChangeRequestsViewModel()
        {
            return new ActiveTypeChangeRequestsViewModel() { ProjectId = CurrentProject.ExternalId, Type = Type, UniqueId = UniqueId, ChangeRequests = ChangeRequests };
        }
        #endregion
    }
}
