/*
 * Five filter match modes, numbered 0 (Equals) through 4 (Regex).
 */
namespace AdministratorConsole.Core.Models.DB
{
    public enum FilterSelectionType
    {
        Equals,
        StartsWith,
        EndsWith,
        Contains,
        Regex
    }
}
