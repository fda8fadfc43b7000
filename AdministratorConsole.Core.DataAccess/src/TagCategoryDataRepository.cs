/*
 * Reads tag categories, inserts new ones and changes a category's colour through one data context.
 * Reads log errors and return null or an empty list. Insert and the colour update report failure
 * through null or false. Only Save throws. The single constructor always builds its own context
 * from a connection string.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public class TagCategoryDataRepository : ITagCategoryDataRepository
    {
        private IRevitDataContext _dbContext;

        /// <summary>
        /// Kept alongside the context. It is always the same string the context was built from.
        /// </summary>
        private string _databaseConnectionString;

        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public TagCategoryDataRepository(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            this._dbContext = new RevitDataContext(_databaseConnectionString);
        }

        public IList<TagCategory> GetAll()
        {
            try
            {
                return _dbContext.TagCategories.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("Unable to retrieve tag categories", ex);
                return new List<TagCategory>();
            }
        }

        public TagCategory Get(int id)
        {
            try
            {
                return _dbContext.TagCategories.FirstOrDefault(tc => tc.Id == id);
            }
            catch (Exception ex)
            {
                _Log.Error($"Unable to retrieve tag category: {id}",ex);
                return null;
            }
        }

        /// <summary>
        /// Matches names ignoring case and surrounding spaces, so " Phase " finds a row named
        /// "phase". When several rows match, the first one returned wins.
        /// </summary>
        public TagCategory Get(string name)
        {
            try
            {
                return _dbContext.TagCategories.FirstOrDefault(tc => tc.Name.Trim().ToLower() == name.Trim().ToLower());
            }
            catch (Exception ex)
            {
                _Log.Error($"Unable to retrieve tag category: {name}", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the same instance on success, and null once the failure is logged and the
        /// pending insert is withdrawn.
        /// </summary>
        public TagCategory Insert(TagCategory tagCategory)
        {
            try
            {
                this._dbContext.TagCategories.InsertOnSubmit(tagCategory);
                Save();
                return tagCategory;
            }
            catch (Exception ex)
            {
                _Log.Error($"Insert(): An exception occured saving TagCategory", ex);
                try
                {
                    // Drop the pending insert so later submits on this context are not blocked by it.
                    this._dbContext.TagCategories.DeleteOnSubmit(tagCategory);
                }
                catch (Exception removeEx)
                {
                    _Log.Error($"Insert(): Unable to discard pending TagCategory insert", removeEx);
                }
                return null;
            }
        }

        /// <summary>
        /// Sets Color on the entity the context loaded and tracks, which is why Save writes the
        /// change without any explicit update call. Returns false when the id is not found, when
        /// the lookup throws, or when the submit fails. The colour string is stored as given.
        /// </summary>
        public bool UpdateTagCategoryColor(int tagCategoryId, string color)
        {
            TagCategory tagCategory = null;
            try
            {
                tagCategory = _dbContext.TagCategories.Where(tc => tc.Id == tagCategoryId).FirstOrDefault();
            }
            catch (Exception ex)
            {
                _Log.Error($"Unable to retrieve tag category: {tagCategoryId}", ex);
                return false;
            }

            if (tagCategory != null)
            {
                try
                {
                    tagCategory.Color = color;
                    Save();
                    return true;
                }
                catch(Exception ex)
                {
                    _Log.Error($"Unable to update tag category color: {tagCategoryId}, {color}",ex);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Submits every pending change on the shared context and lets exceptions propagate.
        /// </summary>
        public void Save()
        {
            _dbContext.SubmitChanges();
        }
    }
}
