// Stands in for System.Web.UI.DataVisualization.Charting.Chart (not in Mono): the chart type that
// method signatures name (020's ServerDrive.BuildDrivePieChart returns one).
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Web.UI.DataVisualization.Charting
{
    public class Chart
    {
    }
}
