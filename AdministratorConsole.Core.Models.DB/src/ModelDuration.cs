/*
 * Calendar periods for models, this week, month or year, valued 0 to 2.
 */
namespace AdministratorConsole.Core.Models.DB
{
    public enum ModelDuration
    {
        ThisWeek,
        ThisMonth,
        ThisYear
    }
}
