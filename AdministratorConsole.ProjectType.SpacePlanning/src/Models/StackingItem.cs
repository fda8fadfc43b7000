/*
 * One labeled segment of a stack: area, percent and color string.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class StackingItem
    { 
        public string Label { get; set; }
        public decimal Area { get; set; }
        public decimal Percent { get; set; } 
        public string Color { get; set; }

    }
}
