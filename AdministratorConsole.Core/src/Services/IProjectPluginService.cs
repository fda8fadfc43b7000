namespace AdministratorConsole.Core.Services
{
    /// <summary>The service a project-type plug-in exports as "{type}ProjectService".</summary>
    public interface IProjectPluginService
    {
        bool LicenseAvailable();
    }
}
