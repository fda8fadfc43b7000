/*
 * Models a tree of office nodes for the fallbacks page. Each OfficeNode carries a minutes value
 * and its own child nodes.
 */
using System.Collections.Generic;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.TaskController
{
    public class FallbacksModel
    {
        public FallbacksModel()
        {
            Nodes = new List<OfficeNode>();
        }

        public List<OfficeNode> Nodes { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }

    public class OfficeNode
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Minutes { get; set; }
        public List<OfficeNode> SubNodes { get; set; }

        /// <summary>
        /// SubNodes starts empty, so a leaf node has an empty list rather than null and recursive
        /// walks stop there.
        /// </summary>
        public OfficeNode()
        {
            SubNodes = new List<OfficeNode>();
        }
    }
}
