using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public class OfficeFallbackRepository : IOfficeFallbackRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        private string _databaseConnectionString;

        public OfficeFallbackRepository(string databaseConnectionString)
        {
            _dbContext = new RevitDataContext(databaseConnectionString);
            // Set only by this constructor; the context-based constructor leaves it null.
            _databaseConnectionString = databaseConnectionString;
        }

        public OfficeFallbackRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        
        public void Delete(int officeFallbackId)
        {
            try
            {
                var officefallback = Get(officeFallbackId);
                if (officefallback != null)
                {
                    _dbContext.OfficeFallbacks.DeleteOnSubmit(officefallback);
                    Save();
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(): Error deleting office fallback", ex);
            }
        }

        public void DeleteByOfficeId(int officeId)
        {
            try
            {
                // Removes every pairing where the office is either the main or the fallback side,
                // so no fallback row still points at it.
                var officeFallbacks = _dbContext.OfficeFallbacks.Where(of => of.MainOfficeId == officeId || of.FallbackOfficeId == officeId).ToList();
                // ToList never returns null, so Save runs even when the list is empty.
                if (officeFallbacks != null)
                {
                    // Deleting in reverse order keeps the indices valid.
                    for (int i = officeFallbacks.Count - 1; i >= 0; i--)
                    {
                        _dbContext.OfficeFallbacks.DeleteOnSubmit(officeFallbacks[i]);
                    }
                    Save();
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(): Error deleting office fallback", ex);
            }
        }

        public OfficeFallback Get(int officeFallbackId)
        {
            try
            {
                // SingleOrDefault throws if two rows share the Id; that is logged and treated as
                // not found.
                return _dbContext.OfficeFallbacks.SingleOrDefault(fallback => fallback.Id == officeFallbackId);
            }
            catch (Exception ex)
            {
                _Log.Error("Get(" + officeFallbackId + "): An exception occured retrieving an office fallbacks.", ex);
                return null;
            }
        }

        public IList<OfficeFallback> GetAll()
        {
            try
            {
                return _dbContext.OfficeFallbacks.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): An exception occured retrieving office fallbacks.", ex);
                return new List<OfficeFallback>();
            }
        }

        public OfficeFallback Insert(OfficeFallback officeFallback)
        {
            try
            {
                _dbContext.OfficeFallbacks.InsertOnSubmit(officeFallback);
                Save();
                return officeFallback;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): Error inserting office fallback", ex);
                return null;
            }
        }

        /// <summary>
        /// Gets a list of all fallback offices for the specified, main office
        /// </summary>
        /// <param name="mainOfficeId">Main office to retrieve fallback offices for</param>
        public IList<OfficeFallback> GetByMainOfficeId(int? mainOfficeId)
        {
            try
            {
                // A null mainOfficeId compares with null, so it returns fallbacks that have no
                // main office.
                return _dbContext.OfficeFallbacks.Where(of => of.MainOfficeId == mainOfficeId).ToList();
            }
            catch (Exception ex)
            {
                // -1 in the log stands for a null mainOfficeId.
                _Log.Error("GetByMainOfficeId( " + (mainOfficeId.HasValue ? mainOfficeId.Value.ToString() : "-1") + "): An exception occured retrieving office fallbacks.", ex);
                return new List<OfficeFallback>();
            }
        }

        /// <summary>
        /// Submit all changes in any child as a single transaction
        /// </summary>
        public void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" resets the stack trace to this method.
                throw ex;
            }

        }
    }
}
