using System.Collections.Generic;

namespace DalrafenADSynch {
    /// <summary>
    /// A directory the users are read from (LDAPProvider for LDAP/Active Directory).
    /// </summary>
    public interface IDirectoryProvider {
        void TestConnection();
        IList<DirectoryUser> GetUsers(string query);
    }
}
