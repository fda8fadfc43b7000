using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>Post-task actions switched off for secure projects, non-secure projects, or both.</summary>
    public class DisabledPostTaskActionService
    {
        private readonly string _databaseConnectionString;

        public DisabledPostTaskActionService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        public IList<DisabledPostTaskAction> GetAllDisabledPostTaskActions()
        {
            using (var context = new RevitDataContext(_databaseConnectionString))
            {
                return context.DisabledPostTaskActions.ToList();
            }
        }

        /// <summary>The actions disabled for that project: those for secure projects when it is secure, else those for the others.</summary>
        public IEnumerable<DisabledPostTaskAction> GetDisablePostTaskActionsByProjectId(int projectId)
        {
            using (var context = new RevitDataContext(_databaseConnectionString))
            {
                var project = context.Projects.FirstOrDefault(p => p.Id == projectId);
                if (project == null)
                {
                    return new List<DisabledPostTaskAction>();
                }
                return project.IsSecure
                    ? context.DisabledPostTaskActions.Where(a => a.IsSecureProject).ToList()
                    : context.DisabledPostTaskActions.Where(a => a.IsNonSecureProject).ToList();
            }
        }
    }
}
