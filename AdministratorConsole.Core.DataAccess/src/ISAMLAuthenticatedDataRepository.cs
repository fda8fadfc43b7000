/*
 * Declares storing, fetching and deleting SAMLAuthenticated records keyed by a request id string,
 * with separate Clean and Save calls.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ISAMLAuthenticatedDataRepository
    {
        SAMLAuthenticated Get(string requestId);

        SAMLAuthenticated Insert(SAMLAuthenticated samlAuthenticated);

        void Delete(string requestId);

        void Clean();

        void Save();
    }
}
