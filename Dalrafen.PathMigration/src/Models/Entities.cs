/*
 * Plain data classes with public get/set properties and no behaviour of their own, one per kind of
 * row. Each has an integer Id. Rows that belong to a project refer to it by the integer ProjectId
 * rather than by holding a Project object.
 */
using System;

namespace Dalrafen.PathMigration.Models
{
	// The SelvaTia rows the migration reads and writes, with the columns it uses.
	public class CollatedProject
	{
		public int Id { get; set; }
	}

	public class TaskSchedule
	{
		public int Id { get; set; }
		public string Target { get; set; }
		public int ProjectId { get; set; }
	}

	public class FileFilter
	{
		public int Id { get; set; }
		public string Text { get; set; }
		public int ProjectId { get; set; }
	}

	/// <summary>
	/// No ProjectId column is mapped here, so these rows can't be narrowed to one project through
	/// this class.
	/// </summary>
	public class TaskActionParameter
	{
		public int Id { get; set; }
		public string ActionType { get; set; }
		public string ParameterName { get; set; }
		public string ParameterValue { get; set; }
	}

	public class Project
	{
		public int Id { get; set; }
		public string WorkingFolder { get; set; }
	}

	/// <summary>
	/// Created, CreatedBy, Status and Log are columns of a process row that can be written;
	/// ActionType is plain text, as it is on TaskActionParameter.
	/// </summary>
	public class ServerProcess
	{
		public int Id { get; set; }
		public int ProjectId { get; set; }
		public DateTime Created { get; set; }
		public string ActionType { get; set; }
		public string CreatedBy { get; set; }
		public string Status { get; set; }
		public string Log { get; set; }
	}

	public class SystemSetting
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Value { get; set; }
	}
}
