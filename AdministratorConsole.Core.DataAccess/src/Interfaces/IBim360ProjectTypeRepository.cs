/*
 * Defines data access for BIM 360 project types.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess.Interfaces
{
    using System;
    using System.Collections.Generic;

    public interface IBim360ProjectTypeRepository
    {
        bool Delete(int id);
        List<Bim360ProjectType> GetAll();

        /// <summary>
        /// A separate read from GetAll, for active types only.
        /// </summary>
        List<Bim360ProjectType> GetActives();

        /// <summary>
        /// Looks up by a Guid external id; GetById uses the int key.
        /// </summary>
        Bim360ProjectType GetByExternalId(Guid externalId);

        Bim360ProjectType GetById(int id);

        Bim360ProjectType Insert(Bim360ProjectType bim360ProjectType);

        void Save();

        /// <summary>
        /// Update returns the entity, like Insert.
        /// </summary>
        Bim360ProjectType Update(Bim360ProjectType bim360ProjectType);
    }
}
