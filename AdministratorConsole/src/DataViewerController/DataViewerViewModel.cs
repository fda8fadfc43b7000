/*
 * Carries the data viewer page's input: the menu navigation, a list of viewer models, a user id,
 * and lists of projects, tags, offices and project types.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DataViewerController
{
    public class DataViewerViewModel
    {
        #region PROPERTIES
        public MenuNavigationModel MenuNavigationModel { get; set; }
        /// <summary>
        /// Unlike the lists below, this has no initializer, so it stays null until a caller assigns
        /// it.
        /// </summary>
        public List<DataViewerModel> Models { get; set; }
        public int UserId { get; set; }
        public List<Project> Projects { get; set; } = new List<Project>();
        public List<Tag> Tags { get; set; } = new List<Tag>();
        public List<Office> Offices { get; set; } = new List<Office>(); 
        public List<Bim360ProjectType> Bim360ProjectTypes { get; set; } = new List<Bim360ProjectType>();
        #endregion
    }
}
