/*
 * Defines totals of task time, overall or for one project.
 */
namespace AdministratorConsole.Core.DataAccess
{
    public interface ITaskTimeSummaryDataRepository
    {
        long GetTaskTimeSummary();
        long GetTaskTimeSummary(int projectId);
    }
}
