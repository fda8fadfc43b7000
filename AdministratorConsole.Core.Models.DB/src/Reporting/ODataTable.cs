using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row of any project database table; every column but UniqueId goes to
    /// DynamicProperties.
    /// </summary>
    public class ODataTable : ODataModel
    {
        [Key]
        public string UniqueId { get; set; }
    }
}
