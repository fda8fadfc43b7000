/*
 * Where a log search looks: a Directory (0) or the Registry (1).
 */
namespace AdministratorConsole.Core.Models.DB
{
    public enum LogSearchLocationType
    {
        Directory,
        Registry
    }
}
