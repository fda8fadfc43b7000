namespace AdministratorConsole.Core.DataAccess
{
    using AdministratorConsole.Core.Models.DB;

    public interface IProjectAdministratorGroupDataRepository
    {
        ProjectAdministratorGroup Get(int projectId, int groupId);
        /// <summary>
        /// Same lookup with both ids as text; Delete returns bool, unlike Insert.
        /// </summary>
        ProjectAdministratorGroup Get(string projectId, string groupId);
        ProjectAdministratorGroup Insert(ProjectAdministratorGroup projectAdministratorGroup);
        bool Delete(ProjectAdministratorGroup projectAdministratorGroup);
        void Save();
    }
}
