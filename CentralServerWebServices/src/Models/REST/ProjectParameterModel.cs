
namespace CentralServerWebServices.Models.REST
{
    /// <summary>
    /// A project parameter set on a new project.
    /// </summary>
    public class ProjectParameterModel
    {
        public string ParameterName { get; set; }
        public string ParameterValue { get; set; }
    }
}
