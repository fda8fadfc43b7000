namespace AdministratorConsole.ProjectType.RevitServer.DataAccess
{
    /// <summary>
    /// Paths of the Revit Server admin service on a server; the repository puts
    /// "http(s)://{server}" in front.
    /// </summary>
    public static class RevitServerSettings
    {
        public const string RevitWebserviceUrl2026 = "/RevitServerAdminService2026/AdminService.svc";
    }
}
