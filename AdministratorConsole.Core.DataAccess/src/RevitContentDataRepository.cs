using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// This is a read-only repository with no Dispose, so its context lives as long as the
    /// repository.
    /// </summary>
    public class RevitContentDataRepository : IRevitContentDataRepository, IDisposable
    {
        #region FIELDS
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
        
        #region CONSTRUCTOR
        /// <summary>
        /// The constructor for the revit content data repository. Creates a new DataBaseContext object using the supplied connection string.
        /// </summary>
        /// <param name="connectionString">The connection string for a Sql Server Database</param>
        public RevitContentDataRepository(String connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        /// <summary>
        /// Constructor used when injecting the data context from a different place.
        /// </summary>
        /// <param name="context">The DataBaseContext</param>
        public RevitContentDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Gets all revit contents
        /// </summary>
        public IList<RevitContent> GetAll()
        {
            try
            {
                // This loads the whole table into memory with no filter or paging.
                return _dbContext.RevitContents.ToList();
            }
            catch (Exception ex)
            {
                // A failed read returns an empty list, so callers cannot tell it apart from an
                // empty table.
                _Log.Error(@"GetAll(): An exception occured retrieving RevitContents", ex);
                return new List<RevitContent>();
            }
        }

        /// <summary>
        /// The corporate library: content that belongs to no project.
        /// </summary>
        public IList<RevitContent> GetAllCorporate()
        {
            return _dbContext.RevitContents.Where(c => c.ProjectId == null || c.ProjectId == "").ToList();
        }

        /// <summary>
        /// Recounts, from the usage rows, how many projects, models and instances use each piece of
        /// content.
        /// </summary>
        public bool ReIndex()
        {
            try
            {
                var usages = _dbContext.RevitContentUsages.ToList().ToLookup(u => u.ContentId);
                foreach (RevitContent content in _dbContext.RevitContents)
                {
                    var contentUsages = usages[content.Id].ToList();
                    content.ProjectsUsing = contentUsages.Select(u => u.ProjectId).Distinct().Count();
                    content.ModelsUsing = contentUsages.Select(u => u.ModelPath).Distinct().Count();
                    content.InstancesUsing = contentUsages.Sum(u => u.UsageCount);
                }
                _dbContext.SubmitChanges();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error(@"ReIndex(): An exception occured re-indexing RevitContents", ex);
                return false;
            }
        }

        public void Dispose()
        {
            _dbContext.Dispose();
        }
        #endregion
    }
}
