/*
 * Two small partial models share the same user, project, table and column keys; one carries a
 * data-type parameter string and the other a tooltip string. Neither has a constructor, so every
 * property starts null until set.
 */
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Properties;

namespace AdministratorConsole.Models.DataEditingController.Partials
{
    public class DataTypeParamsViewModel
    {
        public RevitUser CurrentUser { get; set; }
        public Project CurrentProject { get; set; }
        public string Table { get; set; }
        public string Column { get; set; }
        public string DataTypeParams { get; set; }
    }

    public class ToolTipViewModel
    {
        public RevitUser CurrentUser { get; set; }
        public Project CurrentProject { get; set; }
        public string Table { get; set; }
        public string Column { get; set; }
        public string ToolTip { get; set; }
    }
}
