/*
 * Three nested classes shape a live check result as a tree. One check model holds hubs, each hub
 * holds projects, and each hub and project has a name and a type. Both lists start empty.
 */
using System.Collections.Generic;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class BIM360LiveCheckModel
    {
        public BIM360LiveCheckModel()
        {
            Hubs = new List<BIM360LiveCheckHubModel>();
        }

        public List<BIM360LiveCheckHubModel> Hubs { get; set; }
        /// <summary>
        /// TokenName has an internal setter, so only code in the same assembly can assign it.
        /// </summary>
        public string TokenName { get; internal set; }
    }

    public class BIM360LiveCheckHubModel
    {
        public BIM360LiveCheckHubModel()
        {
            Projects = new List<BIM360LiveCheckProjectModel>();
        }

        public string Name { get; set; }
        public string Type { get; set; }
        public List<BIM360LiveCheckProjectModel> Projects { get; set; }
    }

    public class BIM360LiveCheckProjectModel
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
