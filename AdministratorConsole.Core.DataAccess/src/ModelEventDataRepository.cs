using log4net;
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Reads, inserts and deletes ModelEvent rows through the shared data context.
    /// </summary>
    public class ModelEventDataRepository : IModelEventDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        public ModelEventDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public ModelEventDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public IList<ModelEvent> GetByModelId(int modelId)
        {
            // Unlike the other methods, this query is not wrapped in a try block, so database
            // errors reach the caller.
            return _dbContext.ModelEvents.Where(m => m.ModelId == modelId).ToList();
        }

        // Use this for retrieving data
        public IList<ModelEvent> GetModelEvents(int projectId, string modelPath)
        {
            //Order events so they are in chronological order so client side events for the same object are in order (i.e. Saved -> Synchronized)
            return _dbContext.ModelEvents.Where(m => m.ModelPath == modelPath && m.ProjectId == projectId).OrderBy(m=> m.Created).ToList();
        }

        // Use this for inserting data
        public ModelEvent Insert(ModelEvent modelEvent)
        {
            try
            {
                _dbContext.ModelEvents.InsertOnSubmit(modelEvent);
                Save();
                return modelEvent;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(): An exception occured inserting ModelEvent", ex);
                return null;
            }
        }

        public void DeleteByProject(int projectId)
        {
            try
            {
                // Every matching event is loaded and deleted one by one, then submitted in a
                // single call; on failure nothing is deleted and the error is only logged.
                foreach (var modelEvent in _dbContext.ModelEvents.Where(me => me.ProjectId == projectId))
                {
                    _dbContext.ModelEvents.DeleteOnSubmit(modelEvent);
                }
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("DeleteByProject(" + projectId.ToString() + "): Error deleting ModelEvents", ex);
            }
        }

        /// <summary>
        /// Submit all changes in any child as a single transaction
        /// </summary>
        public void Save()
        {
            _dbContext.SubmitChanges();
        }
    }
}
