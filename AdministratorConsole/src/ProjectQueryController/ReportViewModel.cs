/*
 * Holds what a project query report needs: the chosen projects, named input values, the query, its
 * details and the menu state. Derived members flatten these for links and child views. ProjectIds
 * and GetSelectedProjectIdList reduce projects to their ids, and QueryStringInputs packs the
 * inputs as name|value pairs. GetProjectQueryDataGridViewModel hands the same project list, input
 * dictionary and details to the data grid.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.ProjectQueryController.Partials;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.ProjectQueryController
{
    public class ReportViewModel
    {
        #region CONTRUCTORS

        public ReportViewModel()
        {
            SelectedProjects = new List<Project> ( );
            // Inputs are keyed by input name, so each name holds one value.
            SelectedInputs = new Dictionary<string, string> ( );

            ProjectQuery = null;
            ProjectQueryDetails = null;
        }

        #endregion

        #region PROPERTIES

        public string ProjectQueryReport
        {
            get;
            set;
        }

        public IList<Project> SelectedProjects
        {
            get;
            set;
        }

        public Dictionary<string, string> SelectedInputs
        {
            get;
            set;
        }

        public ProjectQuery ProjectQuery
        {
            get;
            set;
        }

        public ProjectQueryDetails ProjectQueryDetails
        {
            get;
            set;
        }

        public MenuNavigationModel MenuNavigationModel
        {
            get;
            set;
        }
        #endregion
        #region STATIC_SHORTCUTS
        public static string GetSelectedProjectIdList(IList<Project> selectedProjects)
        {
            // Joins ids with commas: projects with ids 3 and 7 give "3,7", and an empty list gives
            // an empty string.
            return string.Join ( ",", selectedProjects.Select ( p => p.Id ) );
        }

        #endregion

        #region DATA_RETRIVAL

        public List<int> ProjectIds
        {
            get
            {
                return SelectedProjects.Select ( p => p.Id ).ToList ( );
            }
        }

        public string QueryStringInputs
        {
            get
            {
                List<string> inputStrings = new List<string> ( );

                foreach ( string inputName in SelectedInputs.Keys )
                {
                    // Each entry becomes "name|value", so {Level: "2", Phase: "A"} gives
                    // "Level|2,Phase|A", in the dictionary's enumeration order.
                    inputStrings.Add ( inputName + "|" + SelectedInputs[ inputName ] );
                }

                return string.Join ( ",", inputStrings );
            }
        }

        public ProjectQueryDataGridViewModel GetProjectQueryDataGridViewModel ( )
        {
            // The object initializer assigns references, so the grid model shares this model's
            // project list and input dictionary rather than copies.
            return new ProjectQueryDataGridViewModel
            {
                SelectedProjects = SelectedProjects,
                SelectedInputs = SelectedInputs,
                ProjectQueryDetails = ProjectQueryDetails,
            };
        }

        #endregion
    }
}
