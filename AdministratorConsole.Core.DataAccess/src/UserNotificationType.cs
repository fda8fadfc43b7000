/*
 * Lists four notification categories with fixed integer values from zero to three.
 */
namespace AdministratorConsole.Core.DataAccess
{
    public enum UserNotificationType
    {
        All = 0,
        IT = 1,
        CAD = 2,
        Warning_Note = 3
    }
}
