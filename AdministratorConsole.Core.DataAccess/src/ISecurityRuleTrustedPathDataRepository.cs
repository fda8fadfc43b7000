/*
 * Declares insert, update and integer-id delete for SecurityRuleTrustedPath records, which here
 * are read back only in bulk for a list of security rule ids, plus Dispose.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ISecurityRuleTrustedPathDataRepository
    {
        IList<SecurityRuleTrustedPath> GetAllBySecurityRuleId(IList<int> securityRuleIds);
        SecurityRuleTrustedPath Insert(SecurityRuleTrustedPath trustedPath);
        SecurityRuleTrustedPath Update(SecurityRuleTrustedPath trustedPath);
        bool Delete(int id);
        void Dispose();
    }
}
