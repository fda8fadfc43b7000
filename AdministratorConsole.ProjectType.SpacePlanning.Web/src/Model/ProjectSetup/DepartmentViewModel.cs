/*
 * Pairs a project's department entities with the department codes available to them, for
 * department setup.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup
{
    public class DepartmentViewModel
    {
        public IEnumerable<Department> Departments { get;set;}
        public IEnumerable<DepartmentCode> DepartmentCodes { get; set; }
    }
}
