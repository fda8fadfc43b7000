/*
 * Input for a stacking control: assigned and unassigned stacking entries, a decimal MaxArea, and
 * text naming the stacking category and type.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Models;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram
{
    public class StackingControlModel
    {
        public IEnumerable<StackingModel> Stacking { get; set; }
        public IEnumerable<StackingModel> StackingUnassigned { get; set; }
        public decimal MaxArea { get; set; }

        public string StackingCategory { get;set; }
        public string StackingType { get; set; }

    }
}
