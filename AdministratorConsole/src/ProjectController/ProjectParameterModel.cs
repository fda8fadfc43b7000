/*
 * One project parameter: its name, value and whether it is required.
 */
namespace AdministratorConsole.Models.ProjectController
{
    public class ProjectParameterModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsRequired { get; set; }
    }
}
