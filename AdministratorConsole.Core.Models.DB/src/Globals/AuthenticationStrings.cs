namespace AdministratorConsole.Core.Globals
{
    /// <summary>
    /// Authentication text of the running application, set once at start-up from its settings.
    /// </summary>
    public static class AuthenticationStrings
    {
        public static string AuthenticationPasswordAppend { get; set; }
    }
}
