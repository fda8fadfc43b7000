namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// Plain data holder with no validation on its values.
    /// </summary>
    public class ScatterPlotPoint
    {
        public string ModelPath { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }
}
