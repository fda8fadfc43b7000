/*
 * Plain holder for a project type's value, display name and two flags, all set by the constructor
 * and still writable afterwards.
 */
namespace AdministratorConsole.Core.Models.DB
{
	public class ProjectType
	{
		public ProjectType(string value,string name,bool isProjectType,bool canAddProjects)
		{
			this.Value = value;
			this.Name = name;
			this.IsProjectType = isProjectType;
			this.CanAddProjects = canAddProjects;
		}

		public string Value { get; set; }
		public string Name { get; set; }
		public bool IsProjectType { get; set; }
		public bool CanAddProjects { get; set; }
	}
}
