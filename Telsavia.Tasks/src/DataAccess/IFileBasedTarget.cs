/*
 * Declares matching a RevitServerModel, converting from a connection string, and returning a
 * definition string.
 */
namespace Telsavia.Tasks.DataAccess
{
    internal interface IFileBasedTarget
    {
        bool Matches(RevitServerModel model);
        bool ConvertCommonTargets(string connString);
        string Definition();
    }

}
