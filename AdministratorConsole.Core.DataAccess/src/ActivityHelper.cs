/*
 * Turns a completed task into an activity item and stores it through a repository built from the
 * given connection string. Tasks that should not produce an activity stop early. The activity's
 * URL and thumbnail templates then pass through ParseUrl, which fills placeholders with the
 * project's external id, a fixed base path and the two path forms built by GetUrlTarget and
 * GetUrlFullTarget. Those helpers turn path separators into '#' or its percent form "%23" and
 * URL-encode each segment. Save failures are only logged by the repository, so the activity is
 * returned even when it was not stored.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Helpers;
using System;
using System.Linq;
using log4net;
using System.Reflection;
using System.Web;

namespace AdministratorConsole.Core.DataAccess
{
	public class ActivityHelper
	{
		private const string PROJECTPREFIX = "Projects";
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


		/// <summary>
		/// Returns null without saving when CreateActivity is false or when the status text is
		/// "error" in any letter case. DateCompleted must have a value, because .Value is read
		/// directly. With a null project, ProjectId is left unset and the "{Project}" placeholder
		/// is not replaced.
		/// </summary>
		public static ActivityItem addActivityFromTask(string databaseConnectionString, Project project, Task task)
		{
			var activityItemDataRepository = new ActivityDataRepository(databaseConnectionString);

			if (task.CreateActivity == false) { return null; }
			if (task.Status.ToString().ToLower() == "error") { return null; }

			ActivityItem activity = new ActivityItem()
			{  
				DateStamp = task.DateCompleted.Value
			};

			string title = task.TypeName;
			title = task.Name;

			if (project != null)
			{
				activity.ProjectId = project.Id;
			}

			activity.Type = task.TypeName;
			activity.UserId = task.RevitUserId;

			if (!string.IsNullOrEmpty(task.ActivityURL))
			{
				activity.ActivityURL = task.ActivityURL;
			}
			if (!string.IsNullOrEmpty(task.ThumbnailURL))
			{
				activity.ThumbnailURL = task.ThumbnailURL;
			}
			activity.Message = task.ActivityMessage;
			// An empty or null ActivityMessage falls back to a text that uses the task's Name.
			if (string.IsNullOrEmpty(task.ActivityMessage))
			{
				activity.Message = "The task '" + title + "' was completed";
			}
			if (project != null)
			{
				activity.ProjectId = project.Id;
			}

			// An empty template is returned unchanged by ParseUrl, so activities without URLs keep
			// empty values.
			activity.ActivityURL = ParseUrl(activity.ActivityURL, project, task);
			activity.ThumbnailURL = ParseUrl(activity.ThumbnailURL, project, task);

			activityItemDataRepository.Insert(activity);

			return activity;
		}

		/// <summary>
		/// Replaces "{Project}", "{Base}", "{ModelPath}" and "{FullPath}" in that order. If the
		/// result holds a '#' or a space, each '/'-separated segment is URL-encoded on its own so
		/// the slashes stay; HttpUtility.UrlEncode turns spaces into '+' and '#' into "%23". After
		/// that, any backslash becomes "%23" and lowercase "%2f" goes back to '/'.
		/// </summary>
		private static string ParseUrl(string inputUrl, Project project, Task task)
		{
			if (string.IsNullOrEmpty(inputUrl))
			{
				return inputUrl;
			}
			_Log.Debug("Input URL: " + inputUrl);
			string outputURL = inputUrl;
			if (project != null)
			{
				outputURL = outputURL.Replace("{Project}", project.ExternalId);
			}
			outputURL = outputURL.Replace("{Base}", "/CentralAdministrator");
			outputURL = outputURL.Replace("{ModelPath}", GetUrlTarget(project, task));
			outputURL = outputURL.Replace("{FullPath}", GetUrlFullTarget(project, task));

			if (outputURL.Contains('#') || outputURL.Contains(" "))
			{
				var splitString = outputURL.Split('/');

				for (var i = 0; i < splitString.Length; i++)
				{
					splitString[i] = HttpUtility.UrlEncode(splitString[i]);
				}
				outputURL = string.Join("/", splitString);
			}

			outputURL = outputURL.Replace("\\", "%23");
			outputURL = outputURL.Replace("%2f", "/");

			_Log.Debug("Output URL: " + outputURL);

			return outputURL;
		}

		/// <summary>
		/// The project name is included only when the project's RevitServerVersion is "file",
		/// ignoring case and whitespace. Every separator then ends up as '#'. For example, a target
		/// "A\B.rvt" on a non-file project gives "Projects/A\B.rvt", then "Projects/A/B.rvt", then
		/// "Projects#A#B.rvt".
		/// </summary>
		private static string GetUrlFullTarget(Project project, Task task)
		{
			string url = "";

			if (project != null && project.RevitServerVersion.Trim().ToLower() == "file")
			{
				url = PROJECTPREFIX + "/" + project.Name + "/" + task.Target;
			}
			else
			{
				url = PROJECTPREFIX + "/" + task.Target;
			}

			url = url.Replace("\\", "/");
			url = url.Replace("/", "#");

			return url;
		}

		private static string GetUrlTarget(Project project, Task task)
		{
			string target = task.Target;
			string[] splitString;
			// Scope must not be null, since Trim is called on it. Only the "file" scope rewrites
			// the target; other scopes go straight to encoding.
			var scope = task.Scope.Trim().ToLower();
			if (scope == "file")
			{
				if (project != null && project.RevitServerVersion.Trim().ToLower() != "file")
				{
					// Drops everything up to and including the first occurrence of the project
					// name, then adds a "Projects/<name>/" prefix. For example, with name "Tower",
					// target "\srv\Tower\M\A.rvt" becomes "\M\A.rvt", then
					// "Projects/Tower/\M\A.rvt", and after the separator replacements
					// "Projects#Tower##M#A.rvt". If the name is not found, the whole target is
					// kept and still gets the prefix.
					int ix = target.IndexOf(project.Name);
					if (ix >= 0)
					{
						ix = ix + project.Name.Length;
						target = target.Substring(ix);
					}

					target = "Projects/" + project.Name + "/" + target;

				}
				target = target.Replace("\\", "#");
				target = target.Replace("/", "#");
			}

			// Each '#'-separated segment is encoded and the segments are joined with "%23". The
			// example above becomes "Projects%23Tower%23%23M%23A.rvt", and the empty segment keeps
			// the doubled separator.
			splitString = target.Split('#');
			for (int i = 0; i < splitString.Length; i++)
			{
				splitString[i] = HttpUtility.UrlEncode(splitString[i]);
			}

			target = string.Join("%23", splitString);
			return target;
		}
	}
}
