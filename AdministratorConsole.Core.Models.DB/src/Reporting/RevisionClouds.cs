/*
 * Entity for one revision cloud, keyed by string UniqueId and optionally tied to a RevitModel and
 * to a Revisions row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class RevisionClouds :  ODataModel
    {
        [Key]
        public string UniqueId {get; set;}

        [ForeignKey("RevitModel")]
        public int? ModelRefId {get; set;}

        public long? Id {get; set;}

        /// <summary>
        /// Holds the UniqueId of the referenced Revisions row, since that string is the Revisions
        /// key; null leaves the cloud without a revision.
        /// </summary>
        [ForeignKey("Revisions")]
        public string Revision {get; set;}

        public string View {get; set;}

        public string Mark {get; set;}

        public string Comments {get; set;}

        public RevitModel RevitModel { get; set; }
        public Revisions Revisions { get; set; }

        public RevisionClouds()
        { }
    }
}
