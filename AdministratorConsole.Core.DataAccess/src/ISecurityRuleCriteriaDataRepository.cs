/*
 * Declares full listing, insert, update and delete by integer id for SecurityRuleCriteria, with
 * insert and update each returning a SecurityRuleCriteria and Dispose declared explicitly.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ISecurityRuleCriteriaDataRepository
    {
        IList<SecurityRuleCriteria> GetAll();
        SecurityRuleCriteria Insert(SecurityRuleCriteria securityRule);
        SecurityRuleCriteria Update(SecurityRuleCriteria securityRule);
        bool Delete(int id);
        void Dispose();
    }
}
