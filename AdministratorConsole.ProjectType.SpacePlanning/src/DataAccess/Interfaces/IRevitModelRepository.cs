/*
 * Revit model rows, reachable only through the generic Id-keyed members of IRepository.
 */
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.Core.Models.DB.Reporting;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces
{
    public interface IRevitModelRepository : IRepository<RevitModel>
    {
    }
}
