using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repositiory for accessing ExternalRevitModel info
    /// </summary>
    public class ExternalRevitModelDataRepository : IExternalRevitModelDataRepository
    {
        /// <summary>
        /// Used by every method here. Changes stay pending on this context until Save submits them.
        /// </summary>
        private IRevitDataContext _dbContext;

        /// <summary>
        /// Overloaded ctor
        /// </summary>
        public ExternalRevitModelDataRepository(string connectionString)
		{
            // The repository creates and owns this context for its whole lifetime.
            _dbContext = new RevitDataContext(connectionString);
		}

        /// <summary>
        /// Overloaded ctor
        /// </summary>
        public ExternalRevitModelDataRepository(IRevitDataContext context)
        {
            // The caller supplies the context, so tests or callers can share one unit of work
            // across repositories.
            this._dbContext = context;
        }

        /// <summary>
        /// Get all the external models for the given project.
        /// 
        /// The return value will never be null.
        /// If anything goes wrong an empty collection will be returned.
        /// </summary>
        /// <param name="projectId">the Primary Key(ID not ExternalId) of the Project for which all models will be retrieved.</param>
        /// <returns></returns>
        public IList<ExternalRevitModel> GetAllExternalRevitModels(int projectId)
        {
            try
            {
                // The filter runs in the database, and ToList runs the query right away so any
                // failure is caught here and not later during enumeration.
                return this._dbContext.ExternalRevitModels.Where( erm => erm.ProjectId == projectId ).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error( "GetAllExternalRevitModels(): An exception occured retrieving external models.", ex );
                return new List<ExternalRevitModel>();
            }
        }

        /// <summary>
        /// Get all external models from all projects.
        /// 
        /// The result is unlikely to be null, but might be empty.
        /// </summary>
        /// <returns></returns>
        public IList<ExternalRevitModel> GetAllExternalRevitModels()
        {
            try
            {
                // Loads every row in the table, with no filter or paging.
                return this._dbContext.ExternalRevitModels.ToList();
            }
            catch ( Exception ex )
            {
                _Log.Error( "GetAllExternalRevitModels(): An exception occured retrieving external models.", ex );
                return new List<ExternalRevitModel>();
            }
        }

        /// <summary>
        /// Get all ExternalRevitModels that use the given path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public IList<ExternalRevitModel> GetAllExternalRevitModelsByPath(string path)
        {
            // A null path returns an empty list, the same result as a failed query, so callers
            // cannot tell the two apart.
            if (path == null)
            {
                _Log.Error("GetAllExternalModelsByPath: Invalid input: null");
                return new List<ExternalRevitModel>();
            }
            try
            {
                // The match ignores case because both sides are upper-cased. Rows with a null Path
                // are excluded before the comparison.
                return this._dbContext.ExternalRevitModels
                    .Where(erm => (erm.Path != null) && (erm.Path.ToUpper() == path.ToUpper()) )
                    .ToList()
                    ;
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllExternalRevitModels(): An exception occured retrieving external models.", ex);
                return new List<ExternalRevitModel>();
            }
        }

        /// <summary>
        /// Get all external revit files for the given project.
        /// 
        /// Might be empty but won't be null.
        /// </summary>
        /// <param name="projectId">the Primary Key(ID not ExternalId) of the Project for which all models will be retrieved.</param>
        /// <returns></returns>
        public IList<RevitFile> GetAllExternalRevitFiles( int projectId )
        {
            try
            {
                List<RevitFile> externalRevitFiles = new List<RevitFile>();
                // This query runs lazily. It executes in the foreach below, inside the try, so a
                // failure there also gives an empty list.
                var externalRevitModels = this._dbContext.ExternalRevitModels.Where( erm => erm.ProjectId == projectId );
                foreach (var externalRevitModel in externalRevitModels)
                {
                    //We are setting centralFilePath and workingFilePath to the same value, which is necessary for the following condition
                    //is true, so that it doesn't attempt to generate another path:
                    //  ((centralFilePath != null) && (workingFilePath != centralFilePath))
                    var revitFile = new RevitFile(externalRevitModel.Name, externalRevitModel.Path, externalRevitModel.Path, null);
                    externalRevitFiles.Add(revitFile);
                }
                return externalRevitFiles;
            }
            catch ( Exception ex )
            {
                _Log.Error( "GetAllExternalRevitFiles(): An exception occured retrieving external models.", ex );
                return new List<RevitFile>();
            }
        }

        /// <summary>
        /// Get the external Revit model with the given external ID.
        /// </summary>
        /// <param name="modelId">The external ID for the target Revit models</param>
        /// <returns></returns>
        public ExternalRevitModel GetExternalRevitModel(string modelId)
        {
            try
            {
                // SingleOrDefault throws when more than one row shares the ExternalId. That
                // exception is caught below, so duplicates give null, the same as no match.
                return this._dbContext.ExternalRevitModels.SingleOrDefault(erm => erm.ExternalId == modelId);
            }
            catch ( Exception ex )
            {
                _Log.Error( "GetAllExternalRevitModels(" + modelId + "): An exception occured retrieving external model.", ex );
                return null;
            }
        }

        /// <summary>
        /// Look in the target project for the model with the given relative path.
        /// </summary>
        /// <param name="projectId">the ExternalId of the Project in which the model will be looked for.</param>
        /// <param name="path">The path relative to the project folder for a model.</param>
        /// <returns></returns>
        public ExternalRevitModel GetExternalRevitModelByPath(string projectId, string path)
        {
            try
            {
                // get the project
                var target = this._dbContext.Projects.SingleOrDefault(p => p.ExternalId == projectId);
                if (target == null)
                {
                    throw new ArgumentException("No project matched the given id: " + projectId);
                }

                // Normalises the path so it matches the stored form. For example, " /Docs\A.rvt "
                // becomes "docs\a.rvt". Only the parameter has its leading slashes stripped, not
                // the stored Path values.
                path = path.Trim().ToLower().TrimStart('/', '\\');

                // get the revit models
                foreach (var erm in this._dbContext.ExternalRevitModels
                    .Where(erm => erm.ProjectId == target.Id && erm.Path.Trim().ToLower() == path.Trim().ToLower())
                )
                {
                    // we're only looking for one, so return the first one we encounter
                    return erm;
                }

                // Reaching this line means the project exists but none of its models has the path.
                _Log.Info("Could not find the requested model: " + path + " within project: " + target.Name);
                return null;
            }
            catch (Exception ex)
            {
                // This also reports the ArgumentException thrown above for an unknown project, and
                // that case also returns null.
                _Log.Error("GetExternalRevitModelByRelativePath(): An exception occurred looking for model " + path + " within project " + projectId, ex);
                return null;
            }
        }

        /// <summary>
        /// Insert the given model within the database.
        /// </summary>
        /// <param name="externalRevitModel"></param>
        /// <returns></returns>
        public bool Insert(ExternalRevitModel externalRevitModel)
        {
            // Any failure is reported only through Save's return value. The insert stays queued on
            // the context if the submit fails.
            this._dbContext.ExternalRevitModels.InsertOnSubmit(externalRevitModel);
            return this.Save();
        }

        /// <summary>
        /// Update only the path within the target ExternalRevitModel identified by the given externalId.
        /// 
        /// Should update the target.  If an exception occurs or the target isn't found, returns false.
        /// </summary>
        /// <param name="externalId">the external ID of the ExtneralRevitModel we want to update.</param>
        /// <param name="path">The new path value</param>
        /// <returns></returns>
        public bool Update(string externalId, string path)
        {
            // fetch the target
            ExternalRevitModel target = new ExternalRevitModel();
            try
            {
                // As in GetExternalRevitModel, a duplicate ExternalId throws and ends in a false
                // return.
                target = this._dbContext.ExternalRevitModels.SingleOrDefault(erm => erm.ExternalId == externalId);
            }
            catch (Exception ex)
            {
                _Log.Error("Update(): An exception occured retrieving external model.", ex);
                return false;
            }

            if (target == null)
            {
                return false;
            }
            
            // update the values
            target.Path = path;
            
            // Only Path is changed. The other columns keep the values already loaded.
            return this.Save();
        }

        /// <summary>
        /// Update the URN for the target models path, within the given project.
        /// 
        /// Should update the URN for all external models with the path, including not just externals but also the original file.
        /// </summary>
        /// <param name="projectId">the project within which we are looking for the target model path.</param>
        /// <param name="path">the model path that we want to update the URN for</param>
        /// <param name="URN">the new value for the models URN</param>
        /// <returns></returns>
        public bool UpdateURN(string projectId, string path, string URN)
        {
            _Log.Debug("Searching for external models with projectId " + projectId + " and path " + path + " to update the URN");
            // The path is compared exactly as given against the trimmed, lower-cased stored value.
            // The caller must therefore pass it already trimmed and lower-case. This query is not
            // inside a try, so database errors propagate to the caller.
            var targetModels = this._dbContext.ExternalRevitModels.Where(
                m => (m.Project != null) && (m.Project.ExternalId == projectId) && (m.Path.Trim().ToLower() == path)
            ).ToList();

            if ((targetModels != null) && (targetModels.Count > 0))
            {
                _Log.Debug("External model found so updating URN");

                // Duplicates are logged but all of them still get the new URN.
                if (targetModels.Count > 1)
                {
                    _Log.Error("Setting URN for external model " + path + " in project " + projectId + " - should be only one, but " + targetModels.Count.ToString() + " were found!");
                }

                foreach (var model in targetModels)
                {
                    model.URN = URN;
                }

                // The return value is true only if the submit succeeded. No match gives false, the
                // same as a failed save.
                return Save();
            }
            else
            {
                _Log.Info("Attempted to set URN for model " + path + " in project " + projectId + " but one was not found?");
            }

            return false;
        }

        /// <summary>
        /// Removes the single model with this ExternalId. Lookup failures, including duplicate ids,
        /// return false before any delete is queued.
        /// </summary>
        public bool Delete(string externalId)
        {
            // fetch the target
            ExternalRevitModel target = new ExternalRevitModel();
            try
            {
                target = this._dbContext.ExternalRevitModels.SingleOrDefault(erm => erm.ExternalId == externalId);
            }
            catch (Exception ex)
            {
                _Log.Error("Delete(): An exception occured retrieving external model.", ex);
                return false;
            }

            if (target == null)
            {
                return false;
            }
           
            // delete it
            this._dbContext.ExternalRevitModels.DeleteOnSubmit(target);
            return this.Save();
        }
        
        /// <summary>
        /// Delete external models associated with a project
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public bool DeleteByProject(int projectId)
        {
            // Enumerating this query happens outside any try, so a failure while loading rows
            // propagates. Only the submit failure is turned into false.
            var models = this._dbContext.ExternalRevitModels.Where(erm => erm.ProjectId == projectId);

            foreach (ExternalRevitModel erm in models)
            {
                this._dbContext.ExternalRevitModels.DeleteOnSubmit(erm);
            }
            
            // When the project has no models, nothing is queued and the submit still returns true.
            return this.Save();
        }

        /// <summary>
        /// Submits all pending changes on the shared context, not only those made by the calling
        /// method. Returns false rather than throwing.
        /// </summary>
        public bool Save()
        {
            try
            {
                this._dbContext.SubmitChanges();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("Save(): An exception occured updating ExternalRevitModels", ex);
                return false;
            }
        }

        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
