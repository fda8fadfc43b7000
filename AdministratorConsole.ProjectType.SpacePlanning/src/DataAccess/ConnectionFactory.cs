/*
 * Declares an empty public class that has no members or behavior.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess
{
    public class ConnectionFactory
    {
    }
}
