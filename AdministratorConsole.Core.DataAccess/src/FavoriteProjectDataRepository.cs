using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Stores projects a user has marked as favourite; Save reports failure as false rather than
    /// throwing.
    /// </summary>
    public class FavoriteProjectDataRepository : IFavoriteProjectDataRepository
    {
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public FavoriteProjectDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public FavoriteProjectDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public IList<FavoriteProject> GetProjects(int revitUserId)
        {
            try
            {
                return _dbContext.FavoriteProjects.Where(fp => fp.RevitUserId == revitUserId).ToList();
            }
            catch (System.Exception e)
            {
                _Log.Error($"GetProjects({revitUserId}): Error retrieving favorite projects", e);
                return new List<FavoriteProject>();
            }
        }

        /// <summary>
        /// Insert does not check for an existing favourite, so duplicates are possible.
        /// </summary>
        public bool Insert(FavoriteProject favoriteProject)
        {
            try
            {
                _dbContext.FavoriteProjects.InsertOnSubmit(favoriteProject);
                return Save();
            }
            catch (System.Exception e)
            {
                _Log.Error("Insert(): Error retrieving favorite projects", e);
                return false;
            }
        }

        /// <summary>
        /// Removes every matching row, so duplicate favourites are cleared together; no match still
        /// returns true.
        /// </summary>
        public bool Delete(int revitUserId, int projectId)
        {
            try
            {
                var favorites = _dbContext.FavoriteProjects.Where(fp => fp.RevitUserId == revitUserId && fp.ProjectId == projectId);
                foreach (FavoriteProject fav in favorites)
                {
                    _dbContext.FavoriteProjects.DeleteOnSubmit(fav);
                }

                return Save();
            }
            catch (System.Exception e)
            {
                _Log.Error($"Delete({revitUserId}, {projectId}): Error retrieving favorite projects", e);
                return false;
            }
        }

        /// <summary>
        /// Catches and logs the error here, so the callers' own catch blocks only see failures from
        /// queuing.
        /// </summary>
        public bool Save()
        {
            try
            {
                _dbContext.SubmitChanges();
                return true;
            }
            catch (System.Exception e)
            {
                _Log.Error("Save(): An exception occured updating the database", e);
                return false;
            }
        }
    }
}
