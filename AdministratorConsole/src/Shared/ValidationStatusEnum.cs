
/*
 * Three validation outcomes. Valid is 0, the default value.
 */
namespace AdministratorConsole.Models.Shared
{
    public enum ValidationStatusEnum
    {
        Valid,
        Warning,
        Error
    }
}
