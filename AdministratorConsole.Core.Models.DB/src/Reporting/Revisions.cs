/*
 * Entity for one revision in a model, keyed by string UniqueId and referenced by revision clouds
 * and sheet revisions through their Revision columns.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class Revisions :  ODataModel
    {
        [Key]
        public string UniqueId {get; set;}

        [ForeignKey("RevitModel")]
        public int? ModelRefId { get; set; }

        public long? Id {get; set;}

        public string Description {get; set;}

        public string Number {get; set;}

        public int? Sequence {get; set;}

        /// <summary>
        /// Date is free text, while Sequence, Issued and Numbering are nullable integers; nothing
        /// here checks any of them.
        /// </summary>
        public string Date {get; set;}

        public int? Issued {get; set;}

        public string IssuedBy {get; set;}

        public string IssuedTo {get; set;}

        public int? Numbering {get; set;}

        public RevitModel RevitModel { get; set; }

        public Revisions()
        { }
    }
}
