/*
 * Model for the data-editing index partial, naming a user, project, table and column together with
 * a DataEditRules list. The constructor starts that list empty so a view can enumerate it without
 * null checks.
 */
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Properties;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DataEditingController.Partials
{
    public class IndexViewModel
    {
        public IndexViewModel()
        {
            DataEditRules = new List<DataEditRule>();
        }

        public RevitUser CurrentUser { get; set; }
        public Project CurrentProject { get; set; }
        public string Table { get; set; }
        public string Column { get; set; }
        public IList<DataEditRule> DataEditRules { get; set; }
    }
}
