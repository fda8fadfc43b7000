/*
 * Declares read-only lookup of ProjectPlugin records, either one by name or all of them.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IProjectPluginDataRepository
    {
        ProjectPlugin GetByName(string name);
        IList<ProjectPlugin> GetAll();
    }
}
