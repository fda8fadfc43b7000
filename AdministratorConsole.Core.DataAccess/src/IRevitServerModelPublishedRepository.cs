/*
 * Declares storage of RevitServerModelPublished records by integer id and by project, with single
 * and batch variants of insert and delete and a separate Save call.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IRevitServerModelPublishedRepository
    {
        RevitServerModelPublished GetById(int id);

        List<RevitServerModelPublished> GetByProjectId(int projectId);

        RevitServerModelPublished Insert(RevitServerModelPublished model);

        List<RevitServerModelPublished> BatchInsert(List<RevitServerModelPublished> models);

        bool Delete(int id);

        bool BatchDelete(List<int> ids);

        void Save();
    }
}
