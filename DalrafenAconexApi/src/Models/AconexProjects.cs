/*
 * Maps two kinds of XML response onto objects through XmlSerializer: a project listing and a set
 * of project field definitions. A ProjectResults root holds a count attribute and a wrapped list
 * of Project elements. Each Project element is read into an AconexProject, whose values are child
 * elements apart from four attributes. An AconexProjectFieldResult root holds a project id and
 * wrapped ProjectField items, each with a specification giving a unit, options and optional length
 * limits. The classes hold no logic, so every parsing rule comes from the serializer and the
 * declared member types.
 */
using System;
using System.Xml.Serialization;

namespace DalrafenAconexApi.Models
{
    /// <summary>
    /// Root of a project listing. No ElementName is given, so the serializer expects the root
    /// element to be named ProjectResults, after the class.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class ProjectResults {
        /// <summary>
        /// Filled from the SearchResults wrapper element. A document without that element leaves
        /// this null, while an empty wrapper gives an empty array.
        /// </summary>
        private AconexProject[] searchResultsField;

        /// <summary>
        /// Held as a uint, as the register search's TotalResults is, so a count above 255 reads.
        /// </summary>
        private uint totalResultsField;

        /// <summary>
        /// Only children of the SearchResults wrapper that are named Project are read as projects;
        /// children with other names are skipped.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Project", IsNullable = false)]
        public AconexProject[] SearchResults {
            get {
                return this.searchResultsField;
            }
            set {
                this.searchResultsField = value;
            }
        }

        /// <summary>
        /// Read from an attribute on the ProjectResults root, not from a child element; a missing
        /// attribute leaves 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint TotalResults {
            get {
                return this.totalResultsField;
            }
            set {
                this.totalResultsField = value;
            }
        }
    }

    /// <summary>
    /// One project record. Inside ProjectResults its element is named Project by the array item
    /// mapping. When read on its own as a root, the root attribute makes the serializer expect an
    /// element named AconexProject instead. Each property without an attribute maps to a child
    /// element named exactly like the property.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class AconexProject {

        /// <summary>
        /// DateTime is a value type, so a missing CreationDate element leaves DateTime.MinValue
        /// here. An empty or malformed element makes deserialization throw rather than give a
        /// blank. StartDate and StopDate behave the same way.
        /// </summary>
        private System.DateTime creationDateField;

        private string deliveryAddressLineField;

        private string deliveryCityField;

        private string deliveryCountryField;

        private string deliveryPostcodeField;

        private string deliveryStateField;

        private string faxNumberField;

        /// <summary>
        /// Held as a ulong while ProjectId is a uint, so an owner id above 4294967295 still reads,
        /// but a project id that large fails to deserialize.
        /// </summary>
        private ulong projectOwnerOrganizationIdField;

        private string projectOwnerOrganizationNameField;

        private string phoneNumberField;

        private string postalAddressLineField;

        private string postalCityField;

        private string postalCountryField;

        private string postalPostcodeField;

        private string postalStateField;

        private string projectAddressLineField;

        private string projectCityField;

        private string projectCodeField;

        private string projectCountryField;

        private uint projectIdField;

        private string projectNameField;

        private string projectPostcodeField;

        private string projectShortNameField;

        private string projectStateField;

        private string projectTypeField;

        /// <summary>
        /// A decimal keeps a value such as 1234567.89 without binary rounding. A missing element
        /// leaves 0, which can't be told apart from a stated zero.
        /// </summary>
        private decimal projectValueField;

        /// <summary>
        /// Typed as object, so the serializer keeps this element's content as raw XML rather than
        /// as a typed value, and readers must inspect those nodes themselves.
        /// </summary>
        private object projectResponsibilitiesField;

        private System.DateTime startDateField;

        private System.DateTime stopDateField;

        /// <summary>
        /// Hidden and Active are read from attributes on the Project element, not from child
        /// elements. An absent attribute leaves false, so a missing attribute and an explicit false
        /// look the same.
        /// </summary>
        private bool hiddenField;

        private string disconnectionStatusField;

        private bool activeField;

        private string accessLevelField;

        public System.DateTime CreationDate {
            get {
                return this.creationDateField;
            }
            set {
                this.creationDateField = value;
            }
        }

        public string DeliveryAddressLine {
            get {
                return this.deliveryAddressLineField;
            }
            set {
                this.deliveryAddressLineField = value;
            }
        }

        public string DeliveryCity {
            get {
                return this.deliveryCityField;
            }
            set {
                this.deliveryCityField = value;
            }
        }

        public string DeliveryCountry {
            get {
                return this.deliveryCountryField;
            }
            set {
                this.deliveryCountryField = value;
            }
        }

        public string DeliveryPostcode {
            get {
                return this.deliveryPostcodeField;
            }
            set {
                this.deliveryPostcodeField = value;
            }
        }

        public string DeliveryState {
            get {
                return this.deliveryStateField;
            }
            set {
                this.deliveryStateField = value;
            }
        }

        public string FaxNumber {
            get {
                return this.faxNumberField;
            }
            set {
                this.faxNumberField = value;
            }
        }

        public ulong ProjectOwnerOrganizationId {
            get {
                return this.projectOwnerOrganizationIdField;
            }
            set {
                this.projectOwnerOrganizationIdField = value;
            }
        }

        public string ProjectOwnerOrganizationName {
            get {
                return this.projectOwnerOrganizationNameField;
            }
            set {
                this.projectOwnerOrganizationNameField = value;
            }
        }

        public string PhoneNumber {
            get {
                return this.phoneNumberField;
            }
            set {
                this.phoneNumberField = value;
            }
        }

        public string PostalAddressLine {
            get {
                return this.postalAddressLineField;
            }
            set {
                this.postalAddressLineField = value;
            }
        }

        public string PostalCity {
            get {
                return this.postalCityField;
            }
            set {
                this.postalCityField = value;
            }
        }

        public string PostalCountry {
            get {
                return this.postalCountryField;
            }
            set {
                this.postalCountryField = value;
            }
        }

        public string PostalPostcode {
            get {
                return this.postalPostcodeField;
            }
            set {
                this.postalPostcodeField = value;
            }
        }

        public string PostalState {
            get {
                return this.postalStateField;
            }
            set {
                this.postalStateField = value;
            }
        }

        public string ProjectAddressLine {
            get {
                return this.projectAddressLineField;
            }
            set {
                this.projectAddressLineField = value;
            }
        }

        public string ProjectCity {
            get {
                return this.projectCityField;
            }
            set {
                this.projectCityField = value;
            }
        }

        public string ProjectCode {
            get {
                return this.projectCodeField;
            }
            set {
                this.projectCodeField = value;
            }
        }

        public string ProjectCountry {
            get {
                return this.projectCountryField;
            }
            set {
                this.projectCountryField = value;
            }
        }

        public uint ProjectId {
            get {
                return this.projectIdField;
            }
            set {
                this.projectIdField = value;
            }
        }

        public string ProjectName {
            get {
                return this.projectNameField;
            }
            set {
                this.projectNameField = value;
            }
        }

        public string ProjectPostcode {
            get {
                return this.projectPostcodeField;
            }
            set {
                this.projectPostcodeField = value;
            }
        }

        public string ProjectShortName {
            get {
                return this.projectShortNameField;
            }
            set {
                this.projectShortNameField = value;
            }
        }

        public string ProjectState {
            get {
                return this.projectStateField;
            }
            set {
                this.projectStateField = value;
            }
        }

        public string ProjectType {
            get {
                return this.projectTypeField;
            }
            set {
                this.projectTypeField = value;
            }
        }

        public decimal ProjectValue {
            get {
                return this.projectValueField;
            }
            set {
                this.projectValueField = value;
            }
        }

        public object ProjectResponsibilities {
            get {
                return this.projectResponsibilitiesField;
            }
            set {
                this.projectResponsibilitiesField = value;
            }
        }

        public System.DateTime StartDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
            }
        }

        public System.DateTime StopDate {
            get {
                return this.stopDateField;
            }
            set {
                this.stopDateField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Hidden {
            get {
                return this.hiddenField;
            }
            set {
                this.hiddenField = value;
            }
        }

        /// <summary>
        /// Kept as a raw string with no restriction to a fixed set of values; an absent attribute
        /// leaves null, and AccessLevel follows the same rule.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DisconnectionStatus {
            get {
                return this.disconnectionStatusField;
            }
            set {
                this.disconnectionStatusField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Active {
            get {
                return this.activeField;
            }
            set {
                this.activeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string AccessLevel {
            get {
                return this.accessLevelField;
            }
            set {
                this.accessLevelField = value;
            }
        }
    }

    /// <summary>
    /// Root of a field-definition response, expected under an element named
    /// AconexProjectFieldResult. Its ProjectId is a plain child element, while the fields sit
    /// inside a ProjectFields wrapper.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class AconexProjectFieldResult {

        private AconexProjectField[] projectFieldsField;

        private uint projectIdField;

        /// <summary>
        /// Only ProjectField children of the ProjectFields wrapper become entries; a missing
        /// wrapper leaves the array null.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("ProjectField", IsNullable = false)]
        public AconexProjectField[] ProjectFields {
            get {
                return this.projectFieldsField;
            }
            set {
                this.projectFieldsField = value;
            }
        }

        public uint ProjectId {
            get {
                return this.projectIdField;
            }
            set {
                this.projectIdField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class AconexProjectField {

        private string fullyQualifiedNameField;

        private string hintTextField;

        /// <summary>
        /// A ulong, a wider range than the uint ProjectId of the result that holds this field.
        /// </summary>
        private ulong projectFieldIdField;

        private string labelField;

        /// <summary>
        /// Null when the ProjectField has no Specification element, so code that reads Options or
        /// the length limits needs to check it first.
        /// </summary>
        private AconexProjectFieldSpecification specificationField;

        private string statusField;

        /// <summary>
        /// Status and Type stay as raw strings, and their values are not checked here.
        /// </summary>
        private string typeField;

        public string FullyQualifiedName {
            get {
                return this.fullyQualifiedNameField;
            }
            set {
                this.fullyQualifiedNameField = value;
            }
        }

        public string HintText {
            get {
                return this.hintTextField;
            }
            set {
                this.hintTextField = value;
            }
        }

        public ulong ProjectFieldId {
            get {
                return this.projectFieldIdField;
            }
            set {
                this.projectFieldIdField = value;
            }
        }

        public string Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }

        public AconexProjectFieldSpecification Specification {
            get {
                return this.specificationField;
            }
            set {
                this.specificationField = value;
            }
        }

        public string Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }

    /// <summary>
    /// Describes the constraints of one field: a unit, a list of allowed options, and optional
    /// minimum and maximum lengths. Each of these is read whether or not the others are present.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class AconexProjectFieldSpecification {

        private string unitNameField;

        /// <summary>
        /// Held as text, so a non-numeric value still reads; any numeric use must parse it first.
        /// </summary>
        private string unitQuantityField;

        /// <summary>
        /// Filled from an Options wrapper whose children are named Option; null when the wrapper is
        /// absent.
        /// </summary>
        private AconexProjectFieldSpecificationOption[] optionsField;

        /// <summary>
        /// Uses the Specified pattern. The serializer sets MaxLengthSpecified when the element is
        /// read, and it writes MaxLength only when the flag is true. A uint holds lengths above
        /// 255.
        /// </summary>
        private uint maxLengthField;

        private bool maxLengthFieldSpecified;

        private uint minLengthField;

        private bool minLengthFieldSpecified;

        public string UnitName {
            get {
                return this.unitNameField;
            }
            set {
                this.unitNameField = value;
            }
        }

        public string UnitQuantity {
            get {
                return this.unitQuantityField;
            }
            set {
                this.unitQuantityField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Option", IsNullable = false)]
        public AconexProjectFieldSpecificationOption[] Options {
            get {
                return this.optionsField;
            }
            set {
                this.optionsField = value;
            }
        }

        public uint MaxLength {
            get {
                return this.maxLengthField;
            }
            set {
                this.maxLengthField = value;
            }
        }

        /// <summary>
        /// Marked XmlIgnore so it is not written as its own element, but the serializer still uses
        /// it through the Specified naming pattern. Setting MaxLength in code leaves this flag
        /// untouched, so setting MaxLength to 40 alone is not written out until this flag is also
        /// true. After reading a document without MaxLength, this is false and MaxLength is 0,
        /// which separates an absent limit from a limit of zero.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxLengthSpecified {
            get {
                return this.maxLengthFieldSpecified;
            }
            set {
                this.maxLengthFieldSpecified = value;
            }
        }

        /// <summary>
        /// Follows the same rules as MaxLength, including the uint range and the paired
        /// Specified flag.
        /// </summary>
        public uint MinLength {
            get {
                return this.minLengthField;
            }
            set {
                this.minLengthField = value;
            }
        }

        /// <summary>
        /// Paired with MinLength in the same way; a MinLength of 0 with this flag false means no
        /// minimum was given.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinLengthSpecified {
            get {
                return this.minLengthFieldSpecified;
            }
            set {
                this.minLengthFieldSpecified = value;
            }
        }
    }

    /// <summary>
    /// One allowed value of a field. Only the Value text is kept, so any other child elements of an
    /// Option are dropped when reading.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class AconexProjectFieldSpecificationOption {

        private string valueField;

        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
