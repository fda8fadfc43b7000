/*
 * Department code rows, with only the generic reads and writes IRepository declares.
 */
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces
{
    public interface IDepartmentCodeRepository : IRepository<DepartmentCode>
    {
    }
}
