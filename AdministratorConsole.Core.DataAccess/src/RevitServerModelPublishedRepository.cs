/*
 * Reads, adds and removes RevitServerModelPublished rows through one data context per instance,
 * which Dispose releases. Each write queues changes on the context and commits them with a single
 * Save. On failure the insert methods take their queued entities back off the context, so a later
 * Save does not retry them. Errors are logged rather than thrown: reads return null or an empty
 * list, inserts return null and deletes return false.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
	public class RevitServerModelPublishedRepository : IRevitServerModelPublishedRepository, IDisposable
	{
		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private IRevitDataContext _dbContext;
		private string _databaseConnectionString;

		public RevitServerModelPublishedRepository(string databaseConnectionString)
		{
			_databaseConnectionString = databaseConnectionString;
			_dbContext = new RevitDataContext(_databaseConnectionString);
		}

		public RevitServerModelPublishedRepository(IRevitDataContext context)
		{
			this._dbContext = context;
		}
		public RevitServerModelPublished GetById(int id)
		{
			string methodName = $"GetById(id) - Id: {id} ";
			_log.Info($"{methodName} - Getting RevitServerModelPublic");
			try
			{
				return this._dbContext.RevitServerModelPublisheds.FirstOrDefault(x => x.Id == id);
			}
			catch (Exception ex)
			{
				_log.Error($"{methodName} - Error retrieving RevitServerModelPublic.", ex);
			}
			return null;
		}

		public List<RevitServerModelPublished> GetByProjectId(int projectId)
		{
			// Starting with an empty list means a failed query returns the same result as a
			// project with no rows.
			var results = new List<RevitServerModelPublished>();
			try
			{
				results = this._dbContext.RevitServerModelPublisheds.Where(x => x.ProjectId == projectId).ToList();
			}
			catch (Exception ex)
			{
				_log.Error($"Error getting RevitServerModelsPublisheds for project Id: {projectId}", ex);
			}

			return results;
		}

		public RevitServerModelPublished Insert(RevitServerModelPublished model)
		{
			string methodName = $"Insert(model) - RevitServerModelExternalId: {model.RevitServerModelExternalId} ";
			// Set only after InsertOnSubmit returns, so the catch withdraws the model only when it
			// was actually queued.
			bool queued = false;
			try
			{
				_log.Info($"{methodName} - Inserting RevitServerModelPublic");
				this._dbContext.RevitServerModelPublisheds.InsertOnSubmit(model);
				queued = true;
				this.Save();
			}
			catch (Exception ex)
			{
				_log.Error($"{methodName} - Error inserting RevitServerModelPublic.", ex);
				if (queued)
				{
					this._dbContext.RevitServerModelPublisheds.DeleteOnSubmit(model);
				}
				return null;
			}
			// The model is returned only when the insert succeeded; null means it was not stored.
			return model;
		}

		public List<RevitServerModelPublished> BatchInsert(List<RevitServerModelPublished> models)
		{
			string methodName = $"BatchInsert(models)";
			// Counts the models queued before any failure, in list order, so the catch withdraws
			// exactly models[0] through models[queued-1]. For example, if the third InsertOnSubmit
			// throws, queued is 2 and only the first two are withdrawn. A null list throws in the
			// foreach and also yields null.
			int queued = 0;
			try
			{
				foreach (RevitServerModelPublished model in models)
				{
					_log.Info($"{methodName} - Inserting RevitServerModelPublic with RevitServerModelExternalId: {model.RevitServerModelExternalId}");
					this._dbContext.RevitServerModelPublisheds.InsertOnSubmit(model);
					queued++;
				}
				// One SubmitChanges for all models: either all are written or none, and on failure
				// the queued entities are withdrawn from the context.
				this.Save();
			}
			catch (Exception ex)
			{
				_log.Error($"{methodName} - Error inserting RevitServerModelPublic.", ex);
				for (int i = 0; i < queued; i++)
				{
					this._dbContext.RevitServerModelPublisheds.DeleteOnSubmit(models[i]);
				}
				return null;
			}
			// Like Insert, returns the input list only when saving succeeded; null means nothing was stored.
			return models;
		}

		public bool Delete(int id)
		{
			bool result = false;
			try
			{
				// GetById logs its own errors and returns null, so a failed lookup and a missing
				// id both return false without calling Save.
				var model = this.GetById(id);
				if (model == null)
				{
					_log.Warn($"Delete(id) - The RevitServerModelPublic with id {id} was not found.");
					return result;
				}

				this._dbContext.RevitServerModelPublisheds.DeleteOnSubmit(model);
				this.Save();
				result = true;
			}
			catch (Exception ex)
			{
				_log.Error($"Delete(id) - There was an error deleting the RevitServerModelPublic with id: {id}. Error: {ex.Message}", ex);
			}
			return result;
		}

		public bool BatchDelete(List<int> ids)
		{
			bool result = false;
			try
			{
				// Missing ids are skipped with a warning, so result is true even when some or all
				// ids had no row. Only an exception from the loop or from Save gives false. All
				// deletes are submitted in the one Save.
				foreach (int id in ids)
				{
					var model = this.GetById(id);
					if (model == null)
					{
						_log.Warn($"BatchDelete(ids) - The RevitServerModelPublic with id {id} was not found.");
						continue;
					}

					this._dbContext.RevitServerModelPublisheds.DeleteOnSubmit(model);
				}
				this.Save();
				result = true;
			}
			catch (Exception ex)
			{
				_log.Error($"BatchDelete(ids) - There was an error deleting RevitServerModelsPublisheds with ids: {string.Join(", ", ids)}. Error: {ex.Message}", ex);
			}
			return result;
		}

		public void Save()
		{
			// Exceptions from SubmitChanges propagate; every caller in this class catches them.
			this._dbContext.SubmitChanges();
		}

		public void Dispose()
		{
			this._dbContext.Dispose();
		}
	}
}
