/*
 * Declares a user's favourite projects: a list per user id, an insert and a delete, with each
 * write and Save returning bool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IFavoriteProjectDataRepository
    {
        IList<FavoriteProject> GetProjects(int revitUserId);
        bool Insert(FavoriteProject favoriteProject);
        /// <summary>
        /// A favourite is identified by the pair of user id and project id.
        /// </summary>
        bool Delete(int revitUserId, int projectId);
        bool Save();
    }
}
