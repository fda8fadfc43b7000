namespace AdministratorConsole.Core.Services
{
    /// <summary>An account of the directory (Active Directory / LDAP) a service caller signed in with.</summary>
    public class ActiveDirectoryUser
    {
        public string UserName { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
