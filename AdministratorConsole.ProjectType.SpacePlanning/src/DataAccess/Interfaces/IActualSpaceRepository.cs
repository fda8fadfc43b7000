/*
 * Besides IRepository's integer-keyed members, returns actual spaces as a list or a single
 * ActualSpaceModel, and fetches or deletes one space by its string id.
 */
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces
{
    public interface IActualSpaceRepository : IRepository<ActualSpace>
    {
        IEnumerable<ActualSpaceModel> GetActualSpaces();
        ActualSpaceModel GetActualSpace(string actualSpaceId);
        ActualSpace GetById(string actualSpaceId);
        void Delete(string actualSpaceId);
    }
}
