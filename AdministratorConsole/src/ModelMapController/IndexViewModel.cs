/*
 * Carries the model map page's state: switches for which kinds of nodes are shown, the chosen
 * Revit model and the list to pick it from, and graph data held as strings, on top of what
 * ProjectControllerViewModel carries.
 */
using System.Collections.Generic;

namespace AdministratorConsole.Models.ModelMapController
{
    public class IndexViewModel : ProjectControllerViewModel
    {
        public IndexViewModel()
        {
            // Starts as an empty list rather than null, so the list of models can be read before
            // any are added.
            AllRevitModels = new List<string>();
        }
        public bool CADNodeVisible { get; set; }
        public bool KeynoteNodeVisible { get; set; }
        public bool RevitNodeVisible { get; set; }
        public bool DwfNodeVisible { get; set; }
        public bool DecalNodeVisible { get; set; }
        public bool AssemblyCodeTableNodeVisible { get; set; }
        public bool ImageTypeNodeVisible { get; set; }
        public string SelectedRevitModel { get; set; }
        public IList<string> AllRevitModels { get; set; }
        public string Nodes { get; set; }
        public string Links { get; set; }
        public string DisplayGraph { get; set; }
    }
}
