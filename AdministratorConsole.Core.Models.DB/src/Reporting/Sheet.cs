/*
 * Entity for one sheet, keyed by string UniqueId and required to reference a RevitModel through
 * the non-nullable ModelRefId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class Sheet : ODataModel
    {
        [Key]
        public string UniqueId { get; set; }

        [ForeignKey("RevitModel")]
        public int ModelRefId { get; set; }

        public RevitModel RevitModel { get; set; }

        public long? Id { get; set; }
        public string SheetName { get; set; }
        public string SheetNumber { get; set; }
        /// <summary>
        /// AppearsInSheetList is an int? while IsPlaceholder is a bool?. CurrentRevision is text
        /// with no link to Revisions.
        /// </summary>
        public int? AppearsInSheetList { get; set; }
        public bool? IsPlaceholder { get; set; }
        public string CurrentRevision { get; set; }

        public Sheet()
        { }
    }
}
