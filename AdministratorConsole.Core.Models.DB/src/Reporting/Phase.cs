using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per phase exported from a model; SequenceNumber orders the phases.
    /// </summary>
    public class Phase : ODataModel
    {
        [Key]
        public string UniqueId { get; set; }

        [ForeignKey("RevitModel")]
        public int? ModelRefId { get; set; }

        public long? Id { get; set; }

        public string Name { get; set; }

        public int? SequenceNumber { get; set; }

        public RevitModel RevitModel { get; set; }

        public Phase()
        { }
    }
}
