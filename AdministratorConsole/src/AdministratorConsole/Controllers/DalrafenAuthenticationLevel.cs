namespace AdministratorConsole.Controllers
{
    /// <summary>
    /// The access an action asks for (RequiresAuthentication's AuthenticationLevel names one).
    /// </summary>
    public enum DalrafenAuthenticationLevel
    {
        Standard,
        WebEditor,
        Coordinator,
        Administrator
    }
}
