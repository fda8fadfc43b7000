/*
 * Entity for one view, keyed by string UniqueId and optionally linked to a RevitModel and a Level.
 * It holds the view's type, phase, scale, discipline, template and sheet placement values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class Views :  ODataModel
    {
        [Key]
        public string UniqueId {get; set;}

        [ForeignKey("RevitModel")]
        public int? ModelRefId { get; set; }

        /// <summary>
        /// Named ElementId here rather than Id; it is a nullable long and not the key.
        /// </summary>
        public long? ElementId {get; set;}

        public string ElementName {get; set;}

        public string ViewType {get; set;}

        [ForeignKey("Level")]
        public string LevelId {get; set;}

        public string ViewPhase {get; set;}

        public string ReferencingSheetNumber {get; set;}

        public string ReferencingDetailNumber {get; set;}

        public string TitleOnSheet {get; set;}

        public int? ViewScale {get; set;}

        public string Discipline {get; set;}

        public string PhaseFilter {get; set;}

        /// <summary>
        /// IsTemplate is an int? rather than a bool, so any integer is accepted.
        /// </summary>
        public int? IsTemplate {get; set;}

        public string ViewTemplate {get; set;}

        public string ViewFamilyTemplate {get; set;}

        /// <summary>
        /// SheetNumber and SheetName are stored as text with no foreign key to Sheet.
        /// </summary>
        public string SheetNumber {get; set;}

        public string SheetName {get; set;}

        public string AssociatedAsmId {get; set;}

        public RevitModel RevitModel { get; set; }
        public Level Level { get; set; }

        public Views()
        { }
    }
}
