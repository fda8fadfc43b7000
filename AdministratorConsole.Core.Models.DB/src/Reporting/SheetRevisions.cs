/*
 * Entity linking a sheet to a revision, keyed by string UniqueId and optionally tied to a
 * RevitModel.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class SheetRevisions :  ODataModel
    {
        [Key]
        public string UniqueId {get; set;}

        [ForeignKey("RevitModel")]
        public int? ModelRefId { get; set; }

        public long? Id {get; set;}

        /// <summary>
        /// Sheet is plain text with no foreign key, while Revision holds a Revisions UniqueId
        /// through the navigation below.
        /// </summary>
        public string Sheet {get; set;}

        [ForeignKey("Revisions")]
        public string Revision {get; set;}

        public bool? RevisionRefType {get; set;}

        public RevitModel RevitModel { get; set; }
        public Revisions Revisions { get; set; }

        public SheetRevisions()
        { }
    }
}
