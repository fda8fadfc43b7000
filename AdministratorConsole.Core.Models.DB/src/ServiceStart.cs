/*
 * Service start modes from Boot (0) through Disabled (4).
 */
namespace AdministratorConsole.Core.Models.DB
{
    public enum ServiceStart
    {
        Boot,
        System,
        Automatic,
        Manual,
        Disabled
    }
}
