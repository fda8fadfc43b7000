/*
 * Entity for one measured space against the space program, keyed by ExternalId, holding the actual
 * area, requirement id, audit fields and source model.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class SpaceProgActual : ODataModel
    {
        [Key]
        public string ExternalId { get; set; }
        public string CADIdentifier { get; set; }
        public string CADType { get; set; }
        public decimal ActualArea { get; set; }
        public string RequirementId { get; set; }
        public string UniqueId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        /// <summary>
        /// A non-nullable int with no foreign key, so it is 0 when unset and is not linked to
        /// RevitModel here.
        /// </summary>
        public int ModelRefId { get; set; }
        public string ModelName { get; set; }

        public SpaceProgActual()
        { }
    }
}
