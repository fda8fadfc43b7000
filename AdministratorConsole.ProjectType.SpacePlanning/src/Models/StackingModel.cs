/*
 * Stacking for one level. RawStack holds unparsed text beside the typed Stack list, along with the
 * requirement and level totals and a percent.
 */
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class StackingModel
    {
        public string Level { get; set; }
        public string RawStack { get; set; }
        public List<StackingItem> Stack { get; set; }
        public decimal RequirementTotalArea { get; set; }
        public decimal Percent { get; set; }
        public decimal LevelTotalArea { get; set; }
    }
}
