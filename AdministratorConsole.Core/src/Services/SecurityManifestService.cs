using System;
using System.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>
    /// Chooses the security rule (credentials, trusted paths) that applies to a task or post-task
    /// action: the first rule by priority whose criteria match the source, machine and project.
    /// </summary>
    public class SecurityManifestService : IDisposable
    {
        private readonly RevitDataContext _context;

        public SecurityManifestService(string databaseConnectionString)
        {
            _context = new RevitDataContext(databaseConnectionString);
        }

        /// <summary>The manifest of the first matching rule, or null when none matches.</summary>
        public SecurityManifest GetSecurityManifest(string source, string machineName, Project project = null)
        {
            foreach (var rule in _context.SecurityRules.OrderBy(r => r.Priority).ToList())
            {
                var manifest = new SecurityManifest
                {
                    Id = rule.Id,
                    Name = rule.Name,
                    Priority = rule.Priority,
                    RequiresTrustedPaths = rule.RequiresTrustedPaths,
                    RequiresSecurityContext = rule.RequiresSecurityContext,
                    Username = rule.Username,
                    Password = rule.Password,
                    Criteria = _context.SecurityRuleCriterias.Where(c => c.SecurityRuleId == rule.Id).ToList(),
                    TrustedPaths = _context.SecurityRuleTrustedPaths.Where(p => p.SecurityRuleId == rule.Id).Select(p => p.Path).ToList()
                };
                if (manifest.Matches(source, machineName, project))
                {
                    return manifest;
                }
            }
            return null;
        }

        public void Dispose()
        {
            _context.Dispose();
        }
    }
}
