/*
 * Carries the authentication settings shown on a page: the user access type, LDAP server, domain
 * and auth type, SAML URL, app ID, certificate, the email attribute name and value, plus license
 * and menu data.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
namespace AdministratorConsole.Models.AuthenticationController
{
    public class UserAuthenticationViewModel
    {
        /// <summary>
        /// Computed on every read. It looks up the Use SSL and Server Public Name system settings
        /// through the database connection string and passes both to ServerHelper to build the URL.
        /// Because nothing is cached, each access queries the settings again.
        /// </summary>
        public string HostServerURL
        {
            get
            {
                var useSslSetting = SystemSettingsHelper.Get(DatabaseConnectionStrings.DatabaseConnectionString, "Use SSL", true);
                var serverPublicName = SystemSettingsHelper.Get(DatabaseConnectionStrings.DatabaseConnectionString, "Server Public Name", true);
                return ServerHelper.GetHostServerURL(useSslSetting, serverPublicName);
            }
        }
        public LicenseType LicenseType { get; set; }
        public string UserAccessType { get; set; }
        public string LDAPServer { get; set; }
        public string LDAPDomain { get; set; }
        public string LDAPAuthType { get; set; }
        public string SAMLURL { get; set; }
        public string ServerURL { get; set; }
        public string AppId { get; set; }
        public string SAMLCertificate { get; set; }
        public string EmailAttributeName { get; set; }
        public string EmailAttributeValue { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
