/*
 * Reads text alternates for one language and variant from a Revit data context that is either
 * built from a connection string or supplied by the caller, logging failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using System.Transactions;
using AdministratorConsole.Core.Models;

namespace AdministratorConsole.Core.DataAccess
{
    public class TextAlternateDataAccess : ITextAlternateDataAccess
    {
        private IRevitDataContext _dbContext;
        
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public TextAlternateDataAccess(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public TextAlternateDataAccess(IRevitDataContext context)
        {
            _dbContext = context;
        }



        /// <summary>
        /// Both sides are trimmed and lowercased before comparing, so language "EN " and textSet
        /// "Default" match a row with Language "en" and Variant "default"; textSet is compared
        /// against the Variant column.
        /// </summary>
        public IList<TextAlternate> GetAll(string language, string textSet)
        {
            try
            {
                return _dbContext.TextAlternates.Where(ta => 
                    ta.Language.Trim().ToLower() == language.Trim().ToLower() && 
                    ta.Variant.Trim().ToLower() == textSet.Trim().ToLower()).ToList();
            }
            catch (Exception ex)
            {
                // A failed query is logged and turned into an empty list, so callers cannot tell
                // an error from no matches.
                _Log.Error("GetAll(" + language + ", " + textSet + "): Error retrieving TextAlternates", ex);
                return new List<TextAlternate>();
            }
        }



    }
}
