using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// This class has no Dispose, so the context it creates lives as long as the repository.
    /// </summary>
    public class PaperSizeDataRepository : IPaperSizeDataRepository
    {
        #region FIELDS
        private IRevitDataContext _dbContext;
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
        
        #region CONSTRUCTOR
        /// <summary>
        /// The constructor for the paper size data repository. Creates a new DataBaseContext object using the supplied connection string.
        /// </summary>
        /// <param name="connectionString">The connection string for a Sql Server Database</param>
        public PaperSizeDataRepository(String connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        /// <summary>
        /// Constructor used when injecting the data context from a different place.
        /// </summary>
        /// <param name="context">The DataBaseContext</param>
        public PaperSizeDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Gets the paper size from the database
        /// </summary>
        public IList<PaperSize> GetAll()
        {
            try
            {
                return _dbContext.PaperSizes.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error(@"GetAll(): An exception occured retrieving PaperSizes.", ex);
                return new List<PaperSize>();
            }
        }

        /// <summary>
        /// Gets a paper size
        /// </summary>
        /// <param name="paperSizeId">The paper size id</param>
        /// <returns>A paper size</returns>
        public PaperSize Get(int paperSizeId)
        {
            try
            {
                // SingleOrDefault throws when two rows share this id, and the catch below turns
                // that into null, the same as not found.
                return _dbContext.PaperSizes.SingleOrDefault(ps => ps.Id == paperSizeId);
            }
            catch (Exception ex)
            {
                _Log.Error(@"Get(" + paperSizeId.ToString() + @"): An exception occured retrieving PaperSizes.", ex);
                return null;
            }
        }

        /// <summary>
        /// Inserts a new paper size
        /// </summary>
        /// <param name="paperSize">The paper size to insert</param>
        /// <returns>Returns the paper size inserted</returns>
        public PaperSize Insert(PaperSize paperSize)
        {
            try
            {
                _dbContext.PaperSizes.InsertOnSubmit(paperSize);
                // This Save does not catch, so a failed write returns null instead of the paper
                // size.
                Save();
                return paperSize;
            }
            catch(Exception ex)
            {
                _Log.Error(@"Error inserting PaperSize", ex);
                return null;
            }
        }
        
        /// <summary>
        /// Delete a paper size
        /// </summary>
        /// <param name="paperSizeId">The paper size to delete</param>
        /// <returns>Returns true if the paper size was deleted, false otherwise</returns>
        public Boolean Delete(int paperSizeId)
        {
            // Starting at null means a failed lookup ends in the not-found branch and returns
            // false.
            PaperSize paperSize = null;

            try
            {
                paperSize = _dbContext.PaperSizes.SingleOrDefault(ps => ps.Id == paperSizeId);
            }
            catch(Exception ex)
            {
                // The error is logged and the method goes on, so a lookup failure and a missing id
                // both return false.
                _Log.Error(@"Delete(" + paperSizeId.ToString() + @"): An exception occured retrieving PaperSize.", ex);
            }

            if (paperSize != null)
            {
                try
                {
                    _dbContext.PaperSizes.DeleteOnSubmit(paperSize);
                    // A failed submit leaves the delete queued on the context, so the next Save
                    // tries it again.
                    Save();
                    return true;
                }
                catch (Exception ex)
                {
                    _Log.Error(@"Delete(" + paperSizeId.ToString() + @"): Error deleting PaperSize", ex);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Saves changes to the paper size data source
        /// </summary>
        public void Save()
        {
            // Exceptions are not caught here, so each caller's own try block decides what a
            // failure returns.
            _dbContext.SubmitChanges();
        }
        #endregion
    }
}
