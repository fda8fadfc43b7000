/*
 * Declares Initialize, a GetIsRSN flag query and a per-project path prefix lookup.
 */
namespace Telsavia.Tasks.ProjectServices
{
    internal interface IProjectTypeService
    {
        bool GetIsRSN();
        string GetPathPrefix(Project project);
        void Initialize();
    }
}
