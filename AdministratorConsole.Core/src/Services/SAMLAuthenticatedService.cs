/*
 * Reads and removes completed SAML sign-ins by request id, through a
 * SAMLAuthenticatedDataRepository made on each call. Delete calls Save on the same repository
 * instance it deleted through.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>The SAML sign-ins that completed, kept by request id until their client collects them.</summary>
    public class SAMLAuthenticatedService
    {
        private readonly string _databaseConnectionString;

        public SAMLAuthenticatedService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        public SAMLAuthenticated Get(string requestId)
        {
            // The request id goes to the repository unchanged, and whatever the repository returns
            // for it is returned as is.
            return new SAMLAuthenticatedDataRepository(_databaseConnectionString).Get(requestId);
        }

        public void Delete(string requestId)
        {
            var repository = new SAMLAuthenticatedDataRepository(_databaseConnectionString);
            repository.Delete(requestId);
            repository.Save();
        }
    }
}
