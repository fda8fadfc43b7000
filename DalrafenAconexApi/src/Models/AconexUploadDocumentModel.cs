/*
 * Holds a document's metadata as an XML object whose root element is named Document, for use with
 * XmlSerializer. Properties become child elements in declaration order. Strings and arrays left
 * null are omitted, but bool and DateTime values are always written, even when never set.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace DalrafenAconexApi.Models
{
    [Serializable]
    [DesignerCategory("code")]
    [XmlRoot("Document")]
    public class AconexUploadDocumentModel
    {
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Written as a DocumentTypeId element. Because the type is object, either a numeric id or
        /// a name fits, and XmlSerializer adds an xsi:type attribute naming the runtime type, for
        /// example xsd:long or xsd:string.
        /// </summary>
        [XmlElement("DocumentTypeId")]
        public object DocumentTypeIdOrName { get; set; }
        public string Revision { get; set; }
        public bool AsBuiltRequired { get; set; }
        /// <summary>
        /// With no wrapper element, each array item becomes its own Attribute1 element. So
        /// {"A","B"} yields two sibling Attribute1 elements.
        /// </summary>
        [XmlElement("Attribute1")]
        public string[] Attribute1 { get; set; }
        [XmlElement("Attribute2")]
        public string[] Attribute2 { get; set; }
        [XmlElement("Attribute3")]
        public string[] Attribute3 { get; set; }
        [XmlElement("Attribute4")]
        public string[] Attribute4 { get; set; }
        public string Author { get; set; }
        public string AuthorisedBy { get; set; }
        public string Category { get; set; }
        public bool Check1 { get; set; }
        public bool Check2 { get; set; }
        public string Comments { get; set; }
        public string Comments2 { get; set; }
        [XmlElement("ContractNumber")]
        public string[] ContractNumber { get; set; }
        public bool ContractDeliverable { get; set; }
        public string ContractorDocumentNumber { get; set; }
        public string ContractorRev { get; set; }
        /// <summary>
        /// DataType date writes only the yyyy-MM-dd part, dropping any time of day.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime Date1 { get; set; }
        [XmlElement(DataType = "date")]
        public DateTime Date2 { get; set; }
        /// <summary>
        /// Without DataType this is written as a full xsd:dateTime. An unset value still appears as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DateApproved { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateForReview { get; set; }
        public DateTime DateReviewed { get; set; }
        public string Discipline { get; set; }
        /// <summary>
        /// Written as DocumentStatusId, with the same object-typed xsi:type behaviour as
        /// DocumentTypeIdOrName.
        /// </summary>
        [XmlElement("DocumentStatusId")]
        public object DocumentStatusIdOrName { get; set; }
        public bool HasFile { get; set; }
        public DateTime MilestoneDate { get; set; }
        [XmlElement("PackageNumber")]
        public string[] PackageNumber { get; set; }
        /// <summary>
        /// Typed as byte, so only 0 to 255 can be held.
        /// </summary>
        public byte PercentComplete { get; set; }
        [XmlElement(DataType = "date")]
        public DateTime PlannedSubmissionDate { get; set; }
        public string PrintSize { get; set; }
        public string ProjectField1 { get; set; }
        public string ProjectField2 { get; set; }
        public string ProjectField3 { get; set; }
        public string Reference { get; set; }
        public DateTime RevisionDate { get; set; }
        public string Scale { get; set; }
        public string SelectList1 { get; set; }
        public string SelectList2 { get; set; }
        public string TagNumber { get; set; }
        public string Title { get; set; }
        public DateTime ToClientDate { get; set; }
        public DateTime UploadDate { get; set; }
        public string UploadedBy { get; set; }
        public string Vdrcode { get; set; }
        public string VendorDocumentNumber { get; set; }
        public string VendorRev { get; set; }
        public bool AutoNumber { get; set; }
    }
}
