/*
 * Defines the data for manual-task views. It covers a project's target grid with Revit and AutoCAD
 * model name lists, each target's name and values, and a parameters model that pairs a project, a
 * task schedule, a user and a model count with a map from names to values.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
 
namespace AdministratorConsole.Models.ProjectTasksController.Partials
{
	public class CommonTaskTargetGridModel
	{
		public int ProjectId { get; set; }
		public string Type { get; set; }
		public List<CommonTaskTargetItemModel> Targets { get; set; } = new List<CommonTaskTargetItemModel>();
		public List<string> RevitModels { get; set; } = new List<string>();
		public List<string> AutoCADModels { get; set; } = new List<string>();
	}

	public class CommonTaskTargetItemModel
	{
		public int Id { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// Strips leading and trailing square brackets: "[Level 1]" becomes "Level 1]" and then
		/// "Level 1". A null Name yields null.
		/// </summary>
		public string CleanName { get { return Name?.Trim('[')?.Trim(']');} }
		public List<string> Value { get; set; }
		/// <summary>
		/// Joins the values with a pipe, so ["A","B"] shows as "A|B". Value has no default, and
		/// string.Join throws if it is null.
		/// </summary>
		public string DisplayValue { get { return string.Join("|", Value); } }
		/// <summary>
		/// Targets count as Revit unless a caller sets another type.
		/// </summary>
		public string TargetType { get; set; } = "Revit";
	}

	public class ManualTaskParametersModel
	{
		public Project Project { get; set; }
		public TaskSchedule TaskSchedule { get; set; }
		public Dictionary<string, string> ParameterValues { get; set; }
		public int RevitModelsCount { get; set; }
		public RevitUser User { get; set; }

		public ManualTaskParametersModel(Project project, TaskSchedule taskSchedule, Dictionary<string, string> parameterValues, int revitModelsCount, RevitUser user)
		{
			Project = project;
			TaskSchedule = taskSchedule;
			ParameterValues = parameterValues;
			RevitModelsCount = revitModelsCount;
			User = user;
		}

		public string GetChildParameterValue(string parameterName)
		{
			// A missing name returns an empty string instead of the exception the dictionary
			// indexer would throw.
			if (ParameterValues.ContainsKey(parameterName))
			{
				return ParameterValues[parameterName];
			}
			else
			{
				return "";
			}
		}
	}
}
