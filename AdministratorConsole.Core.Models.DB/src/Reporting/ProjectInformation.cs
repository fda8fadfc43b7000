/*
 * Entity for a model's project information record, keyed by string UniqueId and linked to
 * RevitModel through the optional ModelRefId. It keeps project name, number, status, client,
 * address and issue date as text, plus a block of Extensions_ and REX_ columns passed through as
 * strings. The class has no behaviour; each property maps to one column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    public class ProjectInformation :  ODataModel
    {
        [Key]
        public string UniqueId {get; set;}

        [ForeignKey("RevitModel")]
        public int? ModelRefId { get; set; }
       
        public long? Id {get; set;}

        /// <summary>
        /// Stored as text rather than DateTime, so no parsing or validation of the date happens
        /// here.
        /// </summary>
        public string ProjectIssueDate {get; set;}

        public string ProjectStatus {get; set;}

        public string ClientName {get; set;}

        public string ProjectAddress {get; set;}

        public string ProjectName {get; set;}

        public string ProjectNumber {get; set;}

        /// <summary>
        /// Kept as a string rather than a Guid, so any text is accepted.
        /// </summary>
        public string DocumentGuid {get; set;}

        public string Extensions_Buffer4 {get; set;}

        public string Extensions_Buffer8 {get; set;}

        public string Extensions_Buffer9 {get; set;}

        public string Extensions_Buffer6 {get; set;}

        public string Extensions_Buffer {get; set;}

        public string Extensions_Buffer2 {get; set;}

        public string Extensions_Buffer7 {get; set;}

        public string Extensions_Parameters {get; set;}

        public string Extensions_Extensions {get; set;}

        public string Extensions_Buffer3 {get; set;}

        public string Extensions_Tag {get; set;}

        public string Extensions_Group {get; set;}

        public string Extensions_ID {get; set;}

        public string Extensions_Position {get; set;}

        public string Extensions_ViewId {get; set;}

        public string Extensions_Buffer1 {get; set;}

        public string Extensions_Buffer5 {get; set;}

        public string REX_Content_Identity_RebarShapes {get; set;}

        public string REX_Content_Identity_RebarTypes {get; set;}

        public string REX_Content_Identity_RebarHooks {get; set;}

        public RevitModel RevitModel { get; set; }

        public ProjectInformation()
        { }
    }
}
