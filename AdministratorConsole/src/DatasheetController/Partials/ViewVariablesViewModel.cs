/*
 * View models for viewing a category's variables. Each row of category data is a string-to-string
 * dictionary, and the list partial gets a trimmed copy of the outer model.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController.Partials
{
    public class ViewVariableListViewModel
    {
        public string Category { get; set; }
        public string Type { get; set; }
        public IList<IDictionary<string, string>> CategoryData { get; set; }
    }
    public class ViewVariablesViewModel
    {
        public ViewVariablesViewModel()
        {
            AvailableSelections = new List<DatasheetSelection>();
            CategoryData = new List<IDictionary<string, string>>();
        }
        public string ProjectId { get; set; }
        public string Category { get; set; }
        public string Type { get; set; }
        public IList<DatasheetSelection> AvailableSelections { get; set; }
        public IList<IDictionary<string, string>> CategoryData { get; set; }

        /// <summary>
        /// Only Category, Type and the same CategoryData list instance are passed on. ProjectId and
        /// AvailableSelections stay behind.
        /// </summary>
        public ViewVariableListViewModel GetViewVariableListViewModel()
        {
            return new ViewVariableListViewModel()
            {
                Category = Category,
                CategoryData = CategoryData,
                Type = Type
            };
        }
    }
}
