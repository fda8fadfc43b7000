/*
 * One point in the usage comparison scatter plot: a command placed at X, Y.
 */
namespace AdministratorConsole.Models.CADManagementController.Partials
{
    public class CommandScatterPlotPoint
    {
        public string Command { get; set; }
        
        public double X { get; set; }

        public double Y { get; set; }
    }
}
