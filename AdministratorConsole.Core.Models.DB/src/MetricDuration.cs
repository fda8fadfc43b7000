/*
 * Metric time windows; None has value 3, between the day-count and calendar choices.
 */
namespace AdministratorConsole.Core.Models.DB
{
    public enum MetricDuration
    {
        Previous,
        SevenDays,
        ThirtyDays,
        None,
        TheLastWeek,
        TheLastMonth
    }
}
