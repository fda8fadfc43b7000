/*
 * Wraps a stored external access key and lazily resolves what its JSON query parameters name: a
 * single project, a list of projects, or a report string. The first property read parses
 * QueryParams into a JObject that the other properties then reuse. Each property caches its own
 * result in a field, so later reads skip the service call. A parse failure is logged and makes
 * that property return null, and because the parsed object stays unset, the next read attempts the
 * parse again.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;

namespace DalrafenReporting.Models
{
	public class ExternalKey
	{
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private ExternalAccessKey _externalAccessKey;
		private JObject _queryParams;
		private IList<Project> _projects;
		private Project _project;
		private string _report;

		public ExternalKey(ExternalAccessKey externalAccessKey)
		{
			_externalAccessKey = externalAccessKey;
		}

		/// <summary>
		/// Looks up the project whose external id is the string value of the Project query
		/// parameter. Returns null when parsing fails, when the key is absent or when its value is
		/// empty. If the service returns null, nothing is cached, so the lookup repeats on the next
		/// read.
		/// </summary>
		public Project Project
		{
			get
			{
				if(_project == null)
				{
					ProjectService projService = new ProjectService(AdministratorConsole.Core.Globals.DatabaseConnectionStrings.DatabaseConnectionString, AdministratorConsole.Core.Globals.DatabaseConnectionStrings.ProjectConnectionString);
					if (_queryParams == null)
					{
						try
						{
							_queryParams = JObject.Parse(_externalAccessKey.QueryParams);
						}
						catch(Exception ex)
						{
							_Log.Error("Query parameters for the access key could not be provided: " + _externalAccessKey.QueryParams, ex);
							return null;
						}
						
					}

					if(_queryParams != null)
					{
						_Log.Debug("Query params parsed: " + _externalAccessKey.QueryParams);
						if (_queryParams.ContainsKey("Project"))
						{
							string projectId = _queryParams["Project"].ToString();
							if (!string.IsNullOrEmpty(projectId) && !string.IsNullOrEmpty(projectId))
							{
								_Log.Debug("Query params contain: " + projectId);
								_project = projService.GetProjectByExternalId(projectId);
							}
							else
							{
								_Log.Debug("Query params do not contain Project: " + _externalAccessKey.QueryParams);
								return null;
							}
						}
						else
						{
							_Log.Debug("Unable to find Project in query parameters");
							return null;
						}
					}
					else
					{
						_Log.Debug("Query params could not be found");
						return null;
					}
				}

				return _project;
			}
		}

		/// <summary>
		/// Reads Projects as a comma-separated id list; for example "3, 7" is split, trimmed and
		/// parsed to [3, 7] before GetAllProjects is called. A non-numeric entry makes int.Parse
		/// throw a FormatException out of the getter.
		/// </summary>
		public IList<Project> Projects
		{
			get
			{
				if(_projects == null)
				{
					ProjectService projService = new ProjectService(AdministratorConsole.Core.Globals.DatabaseConnectionStrings.DatabaseConnectionString, AdministratorConsole.Core.Globals.DatabaseConnectionStrings.ProjectConnectionString);
					if (_queryParams == null)
					{
						try
						{
							_queryParams = JObject.Parse(_externalAccessKey.QueryParams);
						}
						catch (Exception ex)
						{
							_Log.Error("Query parameters for the access key could not be provided: " + _externalAccessKey.QueryParams, ex);
							return null;
						}
					}

					if (_queryParams != null)
					{
						_Log.Debug("Query params parsed: " + _externalAccessKey.QueryParams);
						if (_queryParams.ContainsKey("Projects"))
						{
							_Log.Debug("Found Projects in query parameters");
							var projects = _queryParams["Projects"].ToString();
							if (!string.IsNullOrEmpty(projects))
							{
								_Log.Debug("Query params contain: " + projects);
								_projects = projService.GetAllProjects(projects.Split(',').Select(p => int.Parse(p.Trim())).ToList());
							}
							else
							{
								_Log.Debug("Query params do not contain Project: " + _externalAccessKey.QueryParams);
								return null;
							}
						}
						else
						{
							_Log.Debug("Unable to find Projects in query parameters");
							return null;
						}
					}
					else
					{
						_Log.Debug("Query params could not be found");
						return null;
					}
				}

				return _projects;
			}
		}

		public string Report
		{
			get
			{
				if (_report == null)
				{
					if (_queryParams == null)
					{
						try
						{
							_queryParams = JObject.Parse(_externalAccessKey.QueryParams);
						}
						catch (Exception ex)
						{
							_Log.Error("Query parameters for the access key could not be provided: " + _externalAccessKey.QueryParams, ex);
							return null;
						}
					}

					if (_queryParams != null)
					{
						_Log.Debug("Query params parsed: " + _externalAccessKey.QueryParams);
						// A key with no Report entry yields null here, and since null also marks
						// the value as not yet loaded, the lookup repeats on each access.
						_report = _queryParams["Report"]?.ToString();
					}
					else
					{
						_Log.Debug("Query params could not be found");
						return null;
					}
				}
				return _report;
			}
		}
	}
}
