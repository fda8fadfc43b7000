/*
 * Declares access to CommonTaskTargets rows, by int id or by project id. It offers get, insert,
 * update, delete and a separate Save.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ICommonTaskTargetsRepository
    {
        CommonTaskTargets Get(int id);
        CommonTaskTargets[] GetByProjectId(int projectId);
        CommonTaskTargets Insert(CommonTaskTargets taskTargets);
        /// <summary>
        /// Update passes name, type and value as strings for the row with this id and returns
        /// nothing.
        /// </summary>
        void Update(int id, string name, string type, string value);
        /// <summary>
        /// Delete takes the entity itself. DeleteByProjectId takes only the project id.
        /// </summary>
        void Delete(CommonTaskTargets taskTargets);
        void DeleteByProjectId(int projectId);
        void Save();
    }
}
