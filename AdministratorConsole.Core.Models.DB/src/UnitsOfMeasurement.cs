/*
 * Measurement systems: Imperial is 0 and so the default, Metric is 1.
 */
namespace AdministratorConsole.Core.Models.DB
{
    public enum UnitsOfMeasurement
    {
        Imperial,
        Metric
    }
}
