/*
 * Declares the same listing, insert, update, integer-id delete and Dispose contract for
 * SecurityRule records, with insert and update returning a SecurityRule.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ISecurityRuleDataRepository
    {
        IList<SecurityRule> GetAll();
        SecurityRule Insert(SecurityRule securityRule);
        SecurityRule Update(SecurityRule securityRule);
        bool Delete(int id);
        void Dispose();
    }
}
