using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess {
	/// <summary>
	/// Data access for the models of each skyscraper project. Read failures are logged and turned
	/// into empty results, while write failures from Save are rethrown after logging.
	/// </summary>
	public class SkyscraperProjectModelDataAccess : ISkyscraperProjectModelDataAccess, IDisposable {
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


		private readonly IRevitDataContext _context;

		/// <summary>
		/// Creates and owns its own context, which Dispose releases.
		/// </summary>
		public SkyscraperProjectModelDataAccess(string connectionString) {
			_context = new RevitDataContext(connectionString);
		}

		/// <summary>
		/// The supplied context is also disposed by Dispose, so the caller hands over ownership.
		/// </summary>
		public SkyscraperProjectModelDataAccess(IRevitDataContext context) {
			_context = context;
		}

		public IList<SkyscraperProjectModel> Get(int projectId) {
			try {
				// Returns an empty list both when the project has no models and when the query
				// fails, so callers cannot tell the two apart.
				return _context.SkyscraperProjectModels.Where(spm => spm.SkyscraperProjectId == projectId).ToList();
			} catch (Exception e) {
				_Log.Error(" Get(" + projectId.ToString() + "): Unable to retrieve skyscraper projects", e);

				return new List<SkyscraperProjectModel>();
			}
		}

		/// <summary>
		/// Gets the specified SkyscraperProjectModel by project and model ids.
		/// </summary>
		/// <param name="projectId"></param>
		/// <param name="modelId"></param>
		/// <returns></returns>
		public SkyscraperProjectModel Get(int projectId, string modelId) {
			try {
				// With several rows for the same project and model id, the first one the database
				// returns is taken.
				return _context.SkyscraperProjectModels.FirstOrDefault(spm => spm.SkyscraperProjectId == projectId && spm.ModelId == modelId);
			} catch (Exception e) {
				_Log.Error("GetAll(): Unable to retrieve skyscraper projects", e);
				return null;
			}
		}

		/// <summary>
		/// Gets the first skyscraper project model with the model id if available
		/// </summary>
		/// <param name="modelId"></param>
		/// <returns></returns>
		public SkyscraperProjectModel Get(string modelId) {
			try {
				// A model id can appear under more than one project, so the match picked here is
				// whichever row comes first.
				return _context.SkyscraperProjectModels.FirstOrDefault(spm => spm.ModelId == modelId);
			} catch (Exception e) {
				_Log.Error("Get(): Unable to retrieve skyscraper model by id", e);
				return null;
			}
		}

		public IList<SkyscraperProjectModel> GetAllById(string modelId) {
			try {
				return _context.SkyscraperProjectModels.Where(spm => spm.ModelId == modelId).ToList();
			} catch ( Exception e ) {
				_Log.Error("GetAllById(" + modelId + "): Unable to retrieve skyscraper model by id", e);
				// Unlike Get(int), a failure here yields null rather than an empty list.
				return null;
			}
		}

		public SkyscraperProjectModel GetByGuid(string modelGuid) {
			try {
				return _context.SkyscraperProjectModels.FirstOrDefault(spm => spm.Guid == modelGuid);
			} catch ( Exception e ) {
				_Log.Error("GetByGuid(): Unable to retrieve skyscraper model by guid: " + modelGuid, e);
				return null;
			}
		}


		/// <summary>
		/// Inserts a new SkyscraperProjectModel
		/// </summary>
		/// <param name="skyscraperProjectModel"></param>
		/// <returns></returns>
		public SkyscraperProjectModel Insert(SkyscraperProjectModel skyscraperProjectModel) {
			try {
				// The insert is only queued until Save submits it; if submission fails, null is
				// returned.
				_context.SkyscraperProjectModels.InsertOnSubmit(skyscraperProjectModel);
				Save();

				return skyscraperProjectModel;

			} catch (Exception e) {
				_Log.Error("Insert(): Error inserting SkyscraperProjectModel", e);
				return null;
			}
		}


		/// <summary>
		/// Updates a model when pushed.
		/// </summary>
		/// <param name="projectId"></param>
		/// <param name="modelId"></param>
		/// <param name="modelName">Name of the model.</param>
		/// <param name="modelSize">Size of the model on disk in bytes.</param>
		/// <param name="modelVersion">Version of the model.</param>
		/// <param name="modelCreated">When the model was pushed.</param>
		/// <param name="modelLastUpdated">File last write time. May not match with changes in content.</param>
		public SkyscraperProjectModel Update(int projectId, string modelId, string modelName, long modelSize, int modelVersion, DateTime modelCreated, DateTime modelLastUpdated) {
			SkyscraperProjectModel skyscraperProjectModel = null;

			try {
				// SingleOrDefault throws when more than one row matches, and that case also lands
				// in the catch and returns null.
				skyscraperProjectModel = _context.SkyscraperProjectModels.SingleOrDefault(spm => spm.SkyscraperProjectId == projectId && spm.ModelId == modelId);
			} catch (Exception e) {
				_Log.Error("Update(): Unable to retrieve skyscraper project models", e);
				return null;
			}

			// A missing model is not created here; null is returned and nothing is written.
			if (skyscraperProjectModel != null) {
				skyscraperProjectModel.Name = modelName;
				skyscraperProjectModel.Size = modelSize;
				skyscraperProjectModel.Version = modelVersion;
				skyscraperProjectModel.Created = modelCreated;
				skyscraperProjectModel.LastUpdated = modelLastUpdated;

				try {
					Save();

					return skyscraperProjectModel;

				} catch (Exception e) {
					_Log.Error("Update(" + projectId.ToString() + ", " + modelId + ", " + modelName + ", " + modelSize.ToString() + ", " + modelVersion.ToString() + "): Unable to updating skyscraper project model", e);
					return null;
				}
			} else
				return null;
		}

		public bool ReplaceModel(string existing, string newModelId, string newGuid) {
			var registrationId = "ReplaceModel(" + existing + ", " + newModelId + ", " + newGuid + ")";
			try {
				// Matches across all projects, so every project that shares the old model id is
				// repointed in one submit.
				var models = _context.SkyscraperProjectModels.Where(spm => spm.ModelId == existing).ToList();

				if (models.Count == 0) {
					_Log.Warn(registrationId + " - No SkyscraperProjectModels found with ModelId: " + existing);
					return false;
				}

				_Log.Info(string.Format("{0} - Replacing {1} SkyscraperProjectModels with ModelId: {2} with new ModelId: {3}", registrationId, models.Count, existing, newModelId));

				// Every matching row gets the same new guid.
				foreach (var model in models) {
					model.ModelId = newModelId;
					model.Guid = newGuid;
				}

				Save();
				return true;
			} catch (Exception e) {
				_Log.Error(registrationId + " - Error replacing SkyscraperProjectModel with ModelId: " + existing, e);
				return false;
			}
		}

		/// <summary>
		/// Removes SkyscraperProjectModels that no longer exist
		/// </summary>
		/// <param name="projectId">The skyscraper project id</param>
		/// <param name="modelIds">The model ids that should be retained</param>
		/// <returns>The number of removed models</returns>
		public int RemoveDeleted(int projectId, IList<string> modelIds) {
			var dirty = false;
			// Unlike the other readers, this query has no catch, so database errors reach the
			// caller.
			var retainedSpModels = _context.SkyscraperProjectModels.Where(spm => spm.SkyscraperProjectId == projectId).ToList();
			var removedCount = 0;

			if ( retainedSpModels.Count > 0 ) {
				// Lazy-loads the parent project only to name it in the log; it assumes every row
				// has a project.
				_Log.Debug("Checking the existence of " + retainedSpModels.Count + " models in " + retainedSpModels.First().SkyscraperProject.Name);
			}

			// delete skyscraper models that have been removed
			foreach (SkyscraperProjectModel spModel in retainedSpModels) {
				bool deleted = true;
				foreach (string modelId in modelIds) {
					if ( spModel.ModelId == modelId ) {
						deleted = false;
						break;
					}
				}

				// Deletions are only queued and go out together in the single Save below.
				if ( deleted ) {
					removedCount++;

					_Log.Info("Removing Skyscraper Model no longer present: " + spModel.Name + " Id: " + spModel.ModelId + " Last Updated: " + spModel.LastUpdated);

					dirty = true;
					_context.SkyscraperProjectModels.DeleteOnSubmit(spModel);
				}
			}

			// Skips the database round trip when nothing was removed.
			if (dirty)
				Save();

			return removedCount;
		}


		/// <summary>
		/// Removes the specified skyscraper project model
		/// </summary>
		/// <param name="skyscraperProjectModel"></param>
		public void RemoveDeleted(SkyscraperProjectModel skyscraperProjectModel) {
			// Throws whatever Save rethrows, so callers must handle submission errors.
			_context.SkyscraperProjectModels.DeleteOnSubmit(skyscraperProjectModel);
			Save();
		}


		/// <summary>
		/// Saves skyscraper project models to the database.
		/// </summary>
		public void Save() {
			try {
				_context.SubmitChanges();
			} catch (Exception e) {
				_Log.Error("Error updating Skyscraper Project Models", e);
				// Rethrowing with "throw e" resets the stack trace to this method.
				throw e;
			}
		}


		public void Dispose() {
			_context.Dispose();
		}
	}
}
