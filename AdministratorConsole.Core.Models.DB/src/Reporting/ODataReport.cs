using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row of a report or project query: the report's name and the project's external id,
    /// its columns in DynamicProperties.
    /// </summary>
    public class ODataReport : ODataModel
    {
        [Key]
        public string Report { get; set; }

        public string ProjectId { get; set; }
    }
}
