/*
 * Reads, updates and prunes BIM360 project rows and their models and OAuth tokens through a LINQ
 * to SQL data context, and links them to the Projects rows whose ExternalProjectId points at them.
 * Each public method opens its own short-lived context from the stored connection string, so calls
 * share no tracked entities. The in-use set is defined by Projects with a non-null
 * ExternalProjectId and a RevitServerVersion of "skyscraper" or "bim360docs". Id lists larger than
 * 2000 go through the batching helpers getAllWithIds and getAllNotInIds. Every write goes through
 * save, which rethrows, so the caller's catch turns a failure into false or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dalrafen.Tasks.Helpers;
using log4net;

namespace Telsavia.Tasks.DataAccess
{
	/// <summary>
	/// Holds no state beyond the connection string, so one instance can serve any number of
	/// sequential calls.
	/// </summary>
	internal class BIM360ProjectDataAccess
	{
		static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Passed to every TaskDataClassesDataContext this class creates; nothing here checks
		/// whether it is empty.
		/// </summary>
		readonly string _connStr = string.Empty;

		internal BIM360ProjectDataAccess(string connStr)
		{
			_connStr = connStr;
		}

		/// <summary>
		/// Returns false when loading the SkyscraperProjects table throws. The load reads every
		/// row, so its cost grows with the table.
		/// </summary>
		public bool TestAccess()
		{
			using (var context = new TaskDataClassesDataContext(_connStr))
			{
				try
				{
					var projs = context.SkyscraperProjects.ToList();
				}
				catch (Exception e)
				{
					//crude check if table exists, but perhaps not for long
					_log.Error("Error accessing skyscraper projects database table", e);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// On any error it logs and returns an empty list, so callers cannot tell "no rows" apart
		/// from a failure.
		/// </summary>
		public IList<SkyscraperProject> GetAll()
		{
			try
			{
				using (var context = new TaskDataClassesDataContext(_connStr))
				{
					return context.SkyscraperProjects.ToList();
				}
			}
			catch (Exception e)
			{
				_log.Error("GetAll(): Unable to retrieve skyscraper projects", e);
				return new List<SkyscraperProject>();
			}
		}

		/// <summary>
		/// Looks up the SkyscraperProject rows named by in-use Projects; with testForDuplicates set
		/// it also logs which Projects share one BIM360 id.
		/// </summary>
		public IList<SkyscraperProject> GetAllUsed(bool testForDuplicates)
		{
			try
			{
				List<string> skyscraperProjectIds;
				using (var context = new TaskDataClassesDataContext(_connStr))
				{
					if (testForDuplicates == false)
					{
						skyscraperProjectIds = context.Projects
							.Where(p => p.ExternalProjectId != null && (p.RevitServerVersion.ToLower() == "skyscraper" || p.RevitServerVersion.ToLower() == "bim360docs"))
							.Select(p => p.ExternalProjectId)
							.ToList();

						var skyscraperProjects = getAllWithIds(skyscraperProjectIds);
						_log.Info(string.Format("Finding the in-use projects for {0} BIM360 ids.", skyscraperProjectIds.Count));
						return skyscraperProjects;
					}

					// The Project entities are kept here, not just their ids, so the duplicate
					// report below can print their names.
					var projects = context.Projects
							.Where(p => p.ExternalProjectId != null && (p.RevitServerVersion.ToLower() == "skyscraper" || p.RevitServerVersion.ToLower() == "bim360docs"))
							.ToList();

					skyscraperProjectIds = projects.Select(p => p.ExternalProjectId).ToList();

					_log.Info(string.Format("Finding the in-use projects for {0} BIM360 ids.", skyscraperProjectIds.Count));
					List<SkyscraperProject> skyscraperProjectsWithIds = getAllWithIds(skyscraperProjectIds);

					// A repeated id makes the counts differ: ids [A, A, B] match two rows if each
					// SkyscraperId has one row, so 3 != 2. A count gap can also come from an id
					// with no matching row.
					if (skyscraperProjectIds.Count != skyscraperProjectsWithIds.Count)
					{
						//check for duplicates
						var dups = new Dictionary<string, List<Project>>();

						// Groups the Projects by ExternalProjectId; only groups with more than one
						// entry are reported below.
						foreach (var proj in projects)
						{
							List<Project> dupList = null;
							if (dups.TryGetValue(proj.ExternalProjectId, out dupList) && dupList != null)
							{
								dupList.Add(proj);
								dups[proj.ExternalProjectId] = dupList;
							}
							else
							{
								dupList = new List<Project>() { proj };
								dups.Add(proj.ExternalProjectId, dupList);
							}
						}

						_log.Warn("Found more than one Dalrafen project using the same BIM360 project:");
						foreach (var kvp in dups)
						{
							if (kvp.Value.Count > 1)
							{
								// The group is named "UNKNOWN" when no SkyscraperProject row has
								// that id.
								var skyscraperProject = skyscraperProjectsWithIds.FirstOrDefault(x => x.SkyscraperId == kvp.Key);

								_log.Warn("  => These Dalrafen Projects (" + string.Join(",", kvp.Value.Select(x => x.Name)) + ") point to the same BIM360 Project: " + (skyscraperProject == null ? "UNKNOWN" : skyscraperProject.Name));
							}
						}
					}

					return skyscraperProjectsWithIds;
				}
			}
			catch (Exception e)
			{
				_log.Error("GetAllUsed(): Unable to retrieve skyscraper projects", e);
				return new List<SkyscraperProject>();
			}
		}
		
		/// <summary>
		/// Deletes BIM360 projects that no in-use Project references and whose LastQueried is older
		/// than numDays. Stale projects that are still referenced are only logged. Example: with
		/// numDays = 30, a row last queried 45 days ago falls before the cutoff UtcNow minus 30
		/// days.
		/// </summary>
		internal bool CleanupProjectsUnusedInDays(int numDays)
		{
			try
			{
				IList<SkyscraperProject> skyscraperProjectsNotIn2000 = null;
				IList<SkyscraperProject> skyscraperProjectsIn2000 = null;
				using (var context = new TaskDataClassesDataContext(_connStr))
				{
					List<string> skyscraperProjectIdIds = context.Projects.Where(p => p.ExternalProjectId != null && (p.RevitServerVersion.ToLower() == "skyscraper" || p.RevitServerVersion.ToLower() == "bim360docs")).Select(p => p.ExternalProjectId).ToList();

					_log.Info(string.Format("Finding the cleanup projects for {0} Projects in-use.", skyscraperProjectIdIds.Count));
					// Above 2000 ids both sets come from the batching helpers, which filter by
					// date in memory. At or below 2000 a single Contains query does the filtering
					// in SQL.
					if (skyscraperProjectIdIds.Count > 2000)
					{
						//there's an 'Contains' limit on the sql found in the guts of Linq where the number of parameters can't go over 2100
						//because we have to scan all projects in at the 2000 ID list, we have to do 2 queries
						skyscraperProjectsNotIn2000 = getAllNotInIds(skyscraperProjectIdIds).Where(sp => sp.LastQueried < System.DateTime.UtcNow - TimeSpan.FromDays(numDays)).ToList();
						skyscraperProjectsIn2000 = getAllWithIds(skyscraperProjectIdIds).Where(sp => sp.LastQueried < System.DateTime.UtcNow - TimeSpan.FromDays(numDays)).ToList();
					}
					else
					{
						skyscraperProjectsNotIn2000 = context.SkyscraperProjects.Where(sp => !skyscraperProjectIdIds.Contains(sp.SkyscraperId) && sp.LastQueried < System.DateTime.UtcNow - TimeSpan.FromDays(numDays)).ToList();
						skyscraperProjectsIn2000 = context.SkyscraperProjects.Where(sp => skyscraperProjectIdIds.Contains(sp.SkyscraperId) && sp.LastQueried < System.DateTime.UtcNow - TimeSpan.FromDays(numDays)).ToList();
					}

					if (skyscraperProjectsIn2000 != null && skyscraperProjectsIn2000.Count > 0)
						_log.Info(string.Format("{0} Dalrafen BIM360 projects were not scanned in {1} days: {2}.", skyscraperProjectsIn2000.Count, numDays, string.Join(", ", skyscraperProjectsIn2000.Select(x => x.Name))));
				}

				// Also returns true when nothing qualifies, so true means "no error", not
				// "something was deleted".
				if (skyscraperProjectsNotIn2000 == null || skyscraperProjectsNotIn2000.Count == 0)
				{
					return true;
				}

				_log.Info(string.Format("Cleaning up {0} BIM360 projects: {1}.", skyscraperProjectsNotIn2000.Count, string.Join(", ", skyscraperProjectsNotIn2000.Select(x => x.Name))));

				int cleanupCount = 0;
				//now we know what project should be deleted, but deleting projects is tricky because we have to delete all related tables too            
				foreach (var sp in skyscraperProjectsNotIn2000)
				{
					// Each Delete opens its own context and returns its own result, which is
					// ignored here, so one failed project does not stop the loop.
					Delete(sp.Id);
					_log.Info(string.Format("Cleaned up unused BIM360 project {0}/{1} - {2} (Last Queried: {3})",
					    cleanupCount++, skyscraperProjectsNotIn2000.Count, sp.Name, sp.LastQueried));
				}
				return true;
			}
			catch (Exception e)
			{
				_log.Error("CleanupProjectsUnusedInDays(): Unable to cleanup skyscraper projects", e);
				return false;
			}
			
		}
		
		/// <summary>
		/// Deletes every model whose project is not in the in-use list. If that list is empty,
		/// including after a lookup error, nothing is deleted.
		/// </summary>
		internal bool CleanupModelsUnused()
		{
			// Models are kept only when their SkyscraperProjectId is the Id of a project returned
			// by GetAllUsed(false).
			try
			{
				//I know there's some jinky logic around duplicates.
				// plus I assume you can't get to a model if a project isn't 'in use'
				var skyscraperProjectsInUse = GetAllUsed(false);
				var usedIds = new List<int>();
				if (skyscraperProjectsInUse != null && skyscraperProjectsInUse.Count > 0)
				{
					usedIds = skyscraperProjectsInUse.Select(p => p.Id).ToList();
				}
				else
				{
					_log.Warn("CleanupModelsUnused: No in-use BIM360 projects found, model cleanup skipped");
					return true;
				}

				using (var context = new TaskDataClassesDataContext(_connStr))
				{
					// The models are filtered in memory, so the 2100-parameter limit on
					// Contains does not apply to usedIds.
					IList<SkyscraperProjectModel> modelsToDelete = context.SkyscraperProjectModels.ToList().Where(sp => usedIds.Contains(sp.SkyscraperProjectId) == false).ToList();

					int cleanupCount = 0;
					//now we know what models should be deleted, but we don't have to delete all the related models because it doesn't point to anything except the project (which isn't getting deleted)
					foreach (var model in modelsToDelete)
					{
						_log.Info(string.Format("Cleaning up unused BIM360 model {0}/{1} - {2}",
						    cleanupCount++, modelsToDelete.Count, model.Name));
						// Deletions are only queued; the single save below commits them all
						// together, or throws into the catch and returns false.
						context.SkyscraperProjectModels.DeleteOnSubmit(model);
					}

					save(context);

					return true;
				}
			}
			catch (Exception e)
			{
				_log.Error("CleanupModelsUnused: Unable to retrieve skyscraper models", e);
				return false;
			}

		}

		/// <summary>
		/// Returns null both when no row has that SkyscraperId and when the query throws.
		/// </summary>
		public SkyscraperProject GetBySkyscraperId(string skyscraperId)
		{
			try
			{
				using (var context = new TaskDataClassesDataContext(_connStr))
				{
					return context.SkyscraperProjects.FirstOrDefault(sp => sp.SkyscraperId == skyscraperId);
				}
			}
			catch (Exception e)
			{
				_log.Error("GetBySkyscraperId(" + skyscraperId + "): Unable to retrieve skyscraper project", e);
				return null;
			}
		}

		/// <summary>
		/// Returns the same instance that was passed in. A failed save is rethrown by save and ends
		/// up here as null.
		/// </summary>
		public SkyscraperProject Insert(SkyscraperProject skyscraperProject)
		{
			try
			{
				using (var context = new TaskDataClassesDataContext(_connStr))
				{
					context.SkyscraperProjects.InsertOnSubmit(skyscraperProject);
					save(context);
					return skyscraperProject;
				}
			}
			catch (Exception e)
			{
				_log.Error("Insert(): Error inserting SkyscraperProject", e);
				return null;
			}
		}

		/// <summary>
		/// Overwrites the descriptive fields and InitialScanDate but leaves LastQueried and the
		/// Projects links unchanged, unlike Update.
		/// </summary>
		internal SkyscraperProject UpdateInitialDate(int id, string skyscraperId, string hostname, string name, string hubId, string hubType, string hubRegion, string projectType, DateTime initialDate)
		{
			SkyscraperProject skyscraperProject = null;
			using (var context = new TaskDataClassesDataContext(_connStr))
			{
				try
				{
					// SingleOrDefault throws if more than one row has this Id; that case is caught
					// and returns null like a failed lookup.
					skyscraperProject = context.SkyscraperProjects.SingleOrDefault(sp => sp.Id == id);
				}
				catch (Exception e)
				{
					_log.Error("Update(" + id + ", " + name + "): Unable to retrieve skyscraper project", e);
					return null;
				}

				if (skyscraperProject != null)
				{
					skyscraperProject.SkyscraperId = skyscraperId;
					skyscraperProject.HostName = hostname;                    
					skyscraperProject.Name = name;
					skyscraperProject.HubType = hubType;
					skyscraperProject.HubId = hubId;
					skyscraperProject.HubRegion = hubRegion;
					skyscraperProject.InitialScanDate = initialDate;
					skyscraperProject.ProjectType = projectType;

					try
					{
						save(context);
					}
					catch (Exception e)
					{
						_log.Error("Update(" + id + ", " + name + "): Unable to update BIM360 project with new Intial scan date.", e);
						return null;
					}

					return skyscraperProject;
				}

				return null;
			}
		}

		/// <summary>
		/// Overwrites the project's fields and stamps LastQueried with UtcNow, which keeps the
		/// project out of CleanupProjectsUnusedInDays for numDays. Returns null when the row is
		/// missing, the lookup fails, or the save fails.
		/// </summary>
		public SkyscraperProject Update(int id, string skyscraperId, string hostname, string name, string hubId, string hubType, string region, string projectType)
		{
			SkyscraperProject skyscraperProject = null;
			using (var context = new TaskDataClassesDataContext(_connStr))
			{
				try
				{
					skyscraperProject = context.SkyscraperProjects.SingleOrDefault(sp => sp.Id == id);
				}
				catch (Exception e)
				{
					_log.Error("Update(" + id + ", " + name + "): Unable to retrieve skyscraper project", e);
					return null;
				}

				if (skyscraperProject != null)
				{
					//update Skyscraper Id on client's project too
					if (skyscraperProject.SkyscraperId != skyscraperId)
					{
						// This must run before SkyscraperId is overwritten below, because it
						// matches Projects on the old id. The Projects are enumerated and changed
						// in the same context, so one save commits both the repointing and the
						// project update.
						var projects = context.Projects.Where(p => p.ExternalProjectId == skyscraperProject.SkyscraperId);
						foreach (Project proj in projects)
						{
							_log.Warn("Updating BIM360 Project Id for Project: " + skyscraperProject.Name + " from " + skyscraperProject.SkyscraperId + " to " + skyscraperId);
							proj.ExternalProjectId = skyscraperId;
						}
					}

					_log.Debug("Updating BIM360 Project: " + skyscraperProject.Name + " from " + skyscraperId + " old date " + skyscraperProject.LastQueried + " to new date " + System.DateTime.Now);
					skyscraperProject.SkyscraperId = skyscraperId;
					skyscraperProject.HostName = hostname;
					skyscraperProject.Name = name;
					// The date is stored in UTC to match the UtcNow-based cutoff used by
					// CleanupProjectsUnusedInDays.
					skyscraperProject.LastQueried = DateTime.UtcNow;
					skyscraperProject.HubType = hubType;
					skyscraperProject.HubId = hubId;
					skyscraperProject.HubRegion = region;
					skyscraperProject.ProjectType = projectType;

					try
					{
						save(context);
					}
					catch (Exception e)
					{
						_log.Error("Update(" + id + ", " + name + "): Unable to update BIM360 project with new Id.", e);
						return null;
					}

					return skyscraperProject;
				}

				return null;
			}
		}

		/// <summary>
		/// Removes a project's models first, then its OAuth tokens and the project row, using two
		/// saves. The models are committed by the first save, so if the second save throws they are
		/// already gone while the project and tokens remain.
		/// </summary>
		public bool Delete(int skyscraperProjectId)
		{
			try
			{
				SkyscraperProject skyscraperProject = null;
				using (var context = new TaskDataClassesDataContext(_connStr))
				{
					try
					{
						// A lookup failure returns false here, before anything is deleted.
						skyscraperProject = context.SkyscraperProjects.SingleOrDefault(sp => sp.Id == skyscraperProjectId);
					}
					catch (Exception e)
					{
						_log.Debug("Delete(" + skyscraperProjectId + "): Unable to retrieve skyscraper project", e);
						return false;
					}

					//delete project models
					_log.Debug("Delete(" + skyscraperProjectId + "): Delete " + skyscraperProject.SkyscraperProjectModels.Count + " project models");
					foreach (SkyscraperProjectModel skyscraperProjectModel in skyscraperProject.SkyscraperProjectModels)
					{
						context.SkyscraperProjectModels.DeleteOnSubmit(skyscraperProjectModel);
					}

					//we have to save context before deleting project because of relationships in linq
					save(context);
						
					//delete project tokens
					_log.Debug("Delete(" + skyscraperProjectId + "): Delete " + skyscraperProject.SkyscraperProjectOAuthTokens.Count + " project oauth token models");
					foreach (SkyscraperProjectOAuthToken skyscraperProjectOAuthToken in skyscraperProject.SkyscraperProjectOAuthTokens)
					{
						context.SkyscraperProjectOAuthTokens.DeleteOnSubmit(skyscraperProjectOAuthToken);
					}

					//finally delete skyscraper project
					context.SkyscraperProjects.DeleteOnSubmit(skyscraperProject);

					// Commits the token and project deletions; an exception from save reaches the
					// outer catch and returns false.
					save(context);
						
					return true;
				}
			}
			catch (Exception e)
			{
				_log.Error("Delete(): Error deleting SkyscraperProject", e);
				return false;
			}
		}
			
		/// <summary>
		/// Returns every SkyscraperProject whose SkyscraperId is in the list, querying at most 2000
		/// ids at a time. Example: 4500 ids run three queries of 2000, 2000 and 500. An empty list
		/// runs no query and returns an empty list.
		/// </summary>
		List<SkyscraperProject> getAllWithIds(List<string> skyscraperProjectIds)
		{
			var projects = new List<SkyscraperProject>();
			try
			{
				// Works on a copy, because RemoveRange below empties the list and callers reuse
				// theirs afterwards.
				skyscraperProjectIds = new List<string>(skyscraperProjectIds);
				using (var context = new TaskDataClassesDataContext(_connStr))
				{
					//there's an 'Contains' limit on the sql found in the guts of Linq where the number of parameters can't go over 2100
					//because we have to do a BIM360 API query for each skyscraper project in maximum 2000 project queries we have to do this in batches...
					
					List<string> tempSkyscraperIds = skyscraperProjectIds;
					while(skyscraperProjectIds.Count > 0)
					{
						int idsCount = 0;
						if (skyscraperProjectIds.Count < 2000)
							idsCount = skyscraperProjectIds.Count;
						else
							idsCount = 2000;
						
						tempSkyscraperIds = skyscraperProjectIds.GetRange(0, idsCount);
						// ToList runs the query at once, while tempSkyscraperIds still holds this
						// batch; deferring it would pick up a later batch.
						projects.AddRange(context.SkyscraperProjects.Where(sp => tempSkyscraperIds.Contains(sp.SkyscraperId)).ToList());
						skyscraperProjectIds.RemoveRange(0, idsCount);
					}
				}

				return projects;
			}
			catch (Exception e)
			{
				// A failure in any batch discards the earlier batches too and returns an empty
				// list.
				_log.Error("getAllWithIds(): Unable to retrieve skyscraper projects from a list of ids", e);
				return new List<SkyscraperProject>();
			}
		}
		
		/// <summary>
		/// Returns the rows whose SkyscraperId is in none of the given ids. Only the first batch
		/// hits the database; later batches shrink that in-memory result. Example with 4500 ids:
		/// load the rows not in ids 0–1999, then remove those in 2000–3999, then those in
		/// 4000–4499.
		/// </summary>
		List<SkyscraperProject> getAllNotInIds(List<string> skyscraperProjectIds)
		{
			var projects = new List<SkyscraperProject>();
			try
			{
				skyscraperProjectIds = new List<string>(skyscraperProjectIds);
				using (var context = new TaskDataClassesDataContext(_connStr))
				{
					//there's an 'Contains' limit on the sql found in the guts of Linq where the number of parameters can't go over 2100
					//because we have to do a BIM360 API query for each skyscraper project in maximum 2000 project queries we have to do this in batches...
					
					List<string> tempSkyscraperIds = skyscraperProjectIds;
					bool firstBatch = true;
					// With an empty id list this loop never runs, and the result is empty rather
					// than every row.
					while(skyscraperProjectIds.Count > 0)
					{
						int idsCount = 0;
						if (skyscraperProjectIds.Count < 2000)
							idsCount = skyscraperProjectIds.Count;
						else
							idsCount = 2000;
						
						tempSkyscraperIds = skyscraperProjectIds.GetRange(0, idsCount);
						if (firstBatch)
							projects.AddRange(context.SkyscraperProjects.Where(sp => !tempSkyscraperIds.Contains(sp.SkyscraperId)).ToList());
						else
							projects.RemoveAll(sp => tempSkyscraperIds.Contains(sp.SkyscraperId));
						firstBatch = false;
						skyscraperProjectIds.RemoveRange(0, idsCount);
					}
				}

				return projects;
			}
			catch (Exception e)
			{
				_log.Error("getAllWithIds(): Unable to retrieve skyscraper projects from a list of ids", e);
				return new List<SkyscraperProject>();
			}
		}
			
		/// <summary>
		/// Logs and rethrows, so the caller's own catch decides whether to return false or null.
		/// </summary>
		void save(TaskDataClassesDataContext context)
		{
			try
			{
				context.SubmitChanges();
			}
			catch (Exception e)
			{
				_log.Error("Error updating Skyscraper Projects", e);
				throw;
			}
		}
	}
}
