
namespace CentralServerWebServices.Models.REST
{
    /// <summary>
    /// A project plug-in setting to assign to a new project: its id and setting type.
    /// </summary>
    public class ProjectPluginSettingModel
    {
        public int Id { get; set; }
        public string plugInSettingType { get; set; }
    }
}
