/*
 * Gives RoomTypeCode data access whose connection string the caller picks; every operation is
 * inherited from BaseRepository.
 */
using System.ComponentModel.Composition;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    public class RoomTypeCodeRepository : BaseRepository<RoomTypeCode>, IRoomTypeCodeRepository
    {
        public RoomTypeCodeRepository(string connectionString) : base(connectionString) { }
    }
}
