/*
 * Adds two things to the integer-keyed row access for actual space FFE items: a lookup by string
 * id, and a list in request-model form.
 */
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models.FFEActuals;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces
{
    public interface IActualSpaceFFEItemRepository : IRepository<ActualSpaceFFEItem>
    {
        ActualSpaceFFEItem GetById(string id);
        IEnumerable<ActualSpaceFFEItemRequestModel> GetFFEItems();
    }
}
