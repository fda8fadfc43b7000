/*
 * Entity for one warning reported in a model, keyed by string UniqueId and optionally linked to a
 * RevitModel and a Level. It holds the warning guid, names, three severity columns, element count,
 * category and details as plain values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class RevitWarnings :  ODataModel
    {
        [Key]
        public string UniqueId {get; set;}

        [ForeignKey("RevitModel")]
        public int? ModelRefId {get; set;}

        public string WarningGuid {get; set;}

        public string WarningName {get; set;}

        public string Severity {get; set;}

        public int? NumElements {get; set;}

        public string WarningShortName {get; set;}

        /// <summary>
        /// RevitSeverity and DalrafenSeverity sit beside Severity as separate text columns.
        /// </summary>
        public string RevitSeverity {get; set;}

        public string CategoryId {get; set;}

        /// <summary>
        /// Pairs with the Level navigation below; a null LevelId leaves the warning without a
        /// level.
        /// </summary>
        [ForeignKey("Level")]
        public string LevelId {get; set;}

        public string DalrafenSeverity {get; set;}

        public string Details {get; set;}

        public RevitModel RevitModel { get; set; }
        public Level Level { get; set; }

        public RevitWarnings()
        { }
    }
}
