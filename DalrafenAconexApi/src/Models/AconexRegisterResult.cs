/*
 * Maps a register search response onto objects through XmlSerializer. AconexRegisterSearch reads
 * the RegisterSearch root, taking its paging counts from attributes and its documents from
 * Document elements inside a SearchResults wrapper. Each RegisterSearchSearchResultsDocument keeps
 * most dates and several numbers as raw element text, and typed properties parse that text on
 * every read. A date becomes null and a number becomes 0 when the text is missing or does not
 * parse. The typed numeric setters write back into the same text, and the four attribute classes
 * share one shape: a type plus a list of names.
 */
using System;

namespace DalrafenAconexApi.Models
{
    /// <summary>
    /// The ElementName makes the serializer expect a root element named RegisterSearch rather than
    /// the class name.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "RegisterSearch", Namespace = "", IsNullable = false)]
    public class AconexRegisterSearch {
        
        /// <summary>
        /// Holds the documents directly, filled from Document children of the SearchResults
        /// wrapper; null when the wrapper is missing.
        /// </summary>
        private RegisterSearchSearchResultsDocument[] searchResultsField;
        
        private uint totalResultsField;
        
        /// <summary>
        /// The paging values are copied from attributes as written. Nothing here checks them
        /// against one another or against the length of SearchResults.
        /// </summary>
        private uint totalResultsOnPageField;
        
        private uint totalPagesField;
        
        /// <summary>
        /// A missing PageSize attribute leaves 0, so any division by this value needs a guard.
        /// </summary>
        private uint pageSizeField;
        
        /// <summary>
        /// Taken as written from the attribute; nothing here says whether the first page is
        /// numbered 0 or 1.
        /// </summary>
        private uint currentPageField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Document", IsNullable=false)]
        public RegisterSearchSearchResultsDocument[] SearchResults {
            get {
                return this.searchResultsField;
            }
            set {
                this.searchResultsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint TotalResults {
            get {
                return this.totalResultsField;
            }
            set {
                this.totalResultsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint TotalResultsOnPage {
            get {
                return this.totalResultsOnPageField;
            }
            set {
                this.totalResultsOnPageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint TotalPages {
            get {
                return this.totalPagesField;
            }
            set {
                this.totalPagesField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint PageSize {
            get {
                return this.pageSizeField;
            }
            set {
                this.pageSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint CurrentPage {
            get {
                return this.currentPageField;
            }
            set {
                this.currentPageField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class RegisterSearchSearchResults {
        
        /// <summary>
        /// Has no array attributes, so the serializer maps this array to a wrapper element named
        /// Document. AconexRegisterSearch.SearchResults instead takes Document elements as its
        /// items.
        /// </summary>
        private RegisterSearchSearchResultsDocument[] documentField;
        
        public RegisterSearchSearchResultsDocument[] Document {
            get {
                return this.documentField;
            }
            set {
                this.documentField = value;
            }
        }
    }
    
    /// <summary>
    /// One document in the results. Dates, file size, markup count, percent and tracking id are
    /// held as strings, each with a typed XmlIgnore property beside it, so empty or odd text in
    /// them never stops the whole response from reading. The other values are parsed by the
    /// serializer at read time.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class RegisterSearchSearchResultsDocument {
        
        /// <summary>
        /// Each date field holds the element text exactly as received, or null when the element is
        /// absent.
        /// </summary>
        private string dateApprovedField;
        
        /// <summary>
        /// Bool elements such as AsBuiltRequired, Check1 and Confidential are parsed by the
        /// serializer itself, so they must hold true, false, 1 or 0. Unlike the string-backed
        /// members, empty text in them fails the whole deserialization.
        /// </summary>
        private bool asBuiltRequiredField;
        
        /// <summary>
        /// Attribute1 to Attribute4 stay null when their elements are absent, so check them before
        /// reading AttributeTypeNames.
        /// </summary>
        private RegisterSearchSearchResultsDocumentAttribute1 attribute1Field;
        
        private RegisterSearchSearchResultsDocumentAttribute2 attribute2Field;
        
        private RegisterSearchSearchResultsDocumentAttribute3 attribute3Field;
        
        private RegisterSearchSearchResultsDocumentAttribute4 attribute4Field;
        
        private string authorField;
        
        private string authorisedByField;
        
        private bool check1Field;
        
        private bool check2Field;
        
        private string commentsField;
        
        private bool confidentialField;
        
        private bool contractDeliverableField;
        
        private bool currentField;
        
        private string date1Field;
        
        private string date2Field;
        
        private string dateCreatedField;
        
        private string dateForReviewField;
        
        private string dateModifiedField;
        
        private string dateReviewedField;
        
        private string disciplineField;
        
        private string documentNumberField;
        
        private string documentStatusField;
        
        private string documentTypeField;
        
        private string fileSizeField;
        
        private string fileTypeField;
        
        private string filenameField;
        
        private string markupLastModifiedDateField;
        
        private string milestoneDateField;
        
        /// <summary>
        /// ModifiedBy and VersionNumber are uints parsed directly, so a negative or non-numeric
        /// value fails the read, unlike TrackingId or NumberOfMarkups.
        /// </summary>
        private uint modifiedByField;
        
        private string numberOfMarkupsField;
        
        private string percentCompleteField;
        
        private string plannedSubmissionDateField;
        
        private string printSizeField;
        
        private string referenceField;
        
        private string reviewSourceField;
        
        private string reviewStatusField;
        
        private string revisionField;
        
        private string revisionDateField;
        
        private string scaleField;
        
        private string titleField;
        
        private string toClientDateField;
        
        private string trackingIdField;
        
        private uint versionNumberField;
        
        private long documentIdField;
        
        /// <summary>
        /// Mapped to the DateApproved element as raw text. The serializer reads and writes only
        /// this property, and the typed DateApproved is derived from it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("DateApproved")]
        public string DateApprovedString {
            get {
                return this.dateApprovedField;
            }
            set {
                this.dateApprovedField = value;
            }
        }

        /// <summary>
        /// Parses the stored text on every read, so the result follows any later change to
        /// DateApprovedString. TryParse returns false for null, empty or unparseable text, and each
        /// of those gives null. Parsing uses the current culture, so a string whose day and month
        /// are ambiguous can give different days on machines with different settings. There is no
        /// setter, so change the date through the string property.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? DateApproved
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParse(dateApprovedField, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }

            }
        }

        public bool AsBuiltRequired {
            get {
                return this.asBuiltRequiredField;
            }
            set {
                this.asBuiltRequiredField = value;
            }
        }
        
        public RegisterSearchSearchResultsDocumentAttribute1 Attribute1 {
            get {
                return this.attribute1Field;
            }
            set {
                this.attribute1Field = value;
            }
        }
        
        public RegisterSearchSearchResultsDocumentAttribute2 Attribute2 {
            get {
                return this.attribute2Field;
            }
            set {
                this.attribute2Field = value;
            }
        }
        
        public RegisterSearchSearchResultsDocumentAttribute3 Attribute3 {
            get {
                return this.attribute3Field;
            }
            set {
                this.attribute3Field = value;
            }
        }
        
        public RegisterSearchSearchResultsDocumentAttribute4 Attribute4 {
            get {
                return this.attribute4Field;
            }
            set {
                this.attribute4Field = value;
            }
        }
        
        public string Author {
            get {
                return this.authorField;
            }
            set {
                this.authorField = value;
            }
        }
        
        public string AuthorisedBy {
            get {
                return this.authorisedByField;
            }
            set {
                this.authorisedByField = value;
            }
        }
        
        public bool Check1 {
            get {
                return this.check1Field;
            }
            set {
                this.check1Field = value;
            }
        }
        
        public bool Check2 {
            get {
                return this.check2Field;
            }
            set {
                this.check2Field = value;
            }
        }
        
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        public bool Confidential {
            get {
                return this.confidentialField;
            }
            set {
                this.confidentialField = value;
            }
        }
        
        public bool ContractDeliverable {
            get {
                return this.contractDeliverableField;
            }
            set {
                this.contractDeliverableField = value;
            }
        }
        
        public bool Current {
            get {
                return this.currentField;
            }
            set {
                this.currentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Date1")]
        public string Date1String {
            get {
                return this.date1Field;
            }
            set {
                this.date1Field = value;
            }
        }

        /// <summary>
        /// Date1 and Date2 parse the same way as DateApproved and give null whenever their text
        /// does not parse.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? Date1
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParse(date1Field, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }

            }
        }

        /// <summary>
        /// Assigning this string changes what Date2 returns on its next read.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Date2")]
        public string Date2String {
            get {
                return this.date2Field;
            }
            set {
                this.date2Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? Date2
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParse(date2Field, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }

            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DateCreated")]
        public string DateCreatedString {
            get {
                return this.dateCreatedField;
            }
            set {
                this.dateCreatedField = value;
            }
        }

        /// <summary>
        /// A missing DateCreated element and text that fails to parse both give null, so null
        /// doesn't tell them apart; read DateCreatedString to see which case it is.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? DateCreated
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParse(dateCreatedField, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }

            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DateForReview")]
        public string DateForReviewString {
            get {
                return this.dateForReviewField;
            }
            set {
                this.dateForReviewField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? DateForReview
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParse(dateForReviewField, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }

            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DateModified")]
        public string DateModifiedString {
            get {
                return this.dateModifiedField;
            }
            set {
                this.dateModifiedField = value;
            }
        }

        /// <summary>
        /// Each read parses DateModifiedString again, so nothing is cached, and a string set
        /// between two reads gives two different results.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? DateModified
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParse(dateModifiedField, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }

            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DateReviewed")]
        public string DateReviewedString {
            get {
                return this.dateReviewedField;
            }
            set {
                this.dateReviewedField = value;
            }
        }

        /// <summary>
        /// Text with a zone designator such as a trailing Z is converted to local time, so two
        /// machines in different time zones give different values for the same document.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? DateReviewed
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParse(dateReviewedField, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }

            }
        }

        /// <summary>
        /// Discipline, DocumentStatus and DocumentType are plain strings taken straight from their
        /// elements, with no checks on the values.
        /// </summary>
        public string Discipline {
            get {
                return this.disciplineField;
            }
            set {
                this.disciplineField = value;
            }
        }
        
        public string DocumentNumber {
            get {
                return this.documentNumberField;
            }
            set {
                this.documentNumberField = value;
            }
        }
        
        public string DocumentStatus {
            get {
                return this.documentStatusField;
            }
            set {
                this.documentStatusField = value;
            }
        }
        
        public string DocumentType {
            get {
                return this.documentTypeField;
            }
            set {
                this.documentTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("FileSize")]
        public string FileSizeString {
            get {
                return this.fileSizeField;
            }
            set {
                this.fileSizeField = value;
            }
        }

        /// <summary>
        /// Parses FileSizeString with ulong.TryParse in integer style. Text like 2048 gives 2048,
        /// while 2,048, 2.0 or an empty string fail and give 0, so 0 can mean either no size or
        /// unreadable text. The setter stores value.ToString(), so setting 2048 makes
        /// FileSizeString hold 2048, and that text is written back to the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ulong FileSize
        {
            get
            {
                ulong returnVal = 0;
                ulong.TryParse(fileSizeField, out returnVal);
                return returnVal;
            }
            set
            {
                fileSizeField = value.ToString();
            }
        }
        
        public string FileType {
            get {
                return this.fileTypeField;
            }
            set {
                this.fileTypeField = value;
            }
        }
        
        public string Filename {
            get {
                return this.filenameField;
            }
            set {
                this.filenameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MarkupLastModifiedDate")]
        public string MarkupLastModifiedDateString {
            get {
                return this.markupLastModifiedDateField;
            }
            set {
                this.markupLastModifiedDateField = value;
            }
        }

        /// <summary>
        /// Independent of NumberOfMarkups: each is parsed from its own text, so the date may parse
        /// while the count is 0, or the reverse.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? MarkupLastModifiedDate
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParse(markupLastModifiedDateField, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }

            }
        }

        [System.Xml.Serialization.XmlElementAttribute("MilestoneDate")]
        public string MilestoneDateString {
            get {
                return this.milestoneDateField;
            }
            set {
                this.milestoneDateField = value;
            }
        }

        /// <summary>
        /// Null for empty text, so an element written as an empty tag reads as no milestone instead
        /// of failing the whole response.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? MilestoneDate
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParse(milestoneDateField, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }

            }
        }

        public uint ModifiedBy {
            get {
                return this.modifiedByField;
            }
            set {
                this.modifiedByField = value;
            }
        }
        
        /// <summary>
        /// Only this string form is written back to XML; setting NumberOfMarkups updates it through
        /// value.ToString().
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("NumberOfMarkups")]
        public string NumberOfMarkupsString {
            get {
                return this.numberOfMarkupsField;
            }
            set {
                this.numberOfMarkupsField = value;
            }
        }

        /// <summary>
        /// Follows the same rule as FileSize but in uint range. Text such as -1 or 5000000000 fails
        /// and gives 0, since uint stops at 4294967295.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public uint NumberOfMarkups
        {
            get
            {
                uint returnVal = 0;
                uint.TryParse(numberOfMarkupsField, out returnVal);
                return returnVal;
            }
            set
            {
                numberOfMarkupsField = value.ToString();
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("PercentComplete")]
        public string PercentCompleteString {
            get {
                return this.percentCompleteField;
            }
            set {
                this.percentCompleteField = value;
            }
        }

        /// <summary>
        /// Only whole numbers parse: 75 gives 75, but 75.5 or 75% give 0. Nothing caps the value at
        /// 100, so 150 reads as 150.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public uint PercentComplete
        {
            get
            {
                uint returnVal = 0;
                uint.TryParse(percentCompleteField, out returnVal);
                return returnVal;
            }
            set
            {
                percentCompleteField = value.ToString();
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("PlannedSubmissionDate")]
        public string PlannedSubmissionDateString {
            get {
                return this.plannedSubmissionDateField;
            }
            set {
                this.plannedSubmissionDateField = value;
            }
        }

        /// <summary>
        /// Like the other date wrappers it has no setter. To clear the date, set
        /// PlannedSubmissionDateString to null; this property then returns null, and the element is
        /// left out when writing.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? PlannedSubmissionDate
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParse(plannedSubmissionDateField, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }

            }
        }

        /// <summary>
        /// PrintSize and Scale stay as free text, and nothing here parses them into numbers.
        /// </summary>
        public string PrintSize {
            get {
                return this.printSizeField;
            }
            set {
                this.printSizeField = value;
            }
        }
        
        public string Reference {
            get {
                return this.referenceField;
            }
            set {
                this.referenceField = value;
            }
        }
        
        public string ReviewSource {
            get {
                return this.reviewSourceField;
            }
            set {
                this.reviewSourceField = value;
            }
        }
        
        public string ReviewStatus {
            get {
                return this.reviewStatusField;
            }
            set {
                this.reviewStatusField = value;
            }
        }
        
        public string Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("RevisionDate")]
        public string RevisionDateString {
            get {
                return this.revisionDateField;
            }
            set {
                this.revisionDateField = value;
            }
        }

        /// <summary>
        /// Parsed separately from Revision, so a revision whose date text is unreadable still keeps
        /// its Revision string.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? RevisionDate
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParse(revisionDateField, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }

            }
        }

        public string Scale {
            get {
                return this.scaleField;
            }
            set {
                this.scaleField = value;
            }
        }
        
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ToClientDate")]
        public string ToClientDateString {
            get {
                return this.toClientDateField;
            }
            set {
                this.toClientDateField = value;
            }
        }


        /// <summary>
        /// Null when ToClientDateString is empty, missing or not a date. For text holding only a
        /// time, TryParse fills in the current date.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DateTime? ToClientDate
        {
            get
            {
                DateTime dt;
                if (DateTime.TryParse(toClientDateField, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }

            }
        }

        [System.Xml.Serialization.XmlElementAttribute("TrackingId")]
        public string TrackingIdString {
            get {
                return this.trackingIdField;
            }
            set {
                this.trackingIdField = value;
            }
        }

        /// <summary>
        /// Held as a ulong parsed from text: 123456 gives 123456, while a value with letters or a
        /// leading minus gives 0. The setter writes value.ToString() back into TrackingIdString.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ulong TrackingId
        {
            get
            {
                ulong returnVal = 0;
                ulong.TryParse(trackingIdField, out returnVal);
                return returnVal;
            }
            set
            {
                trackingIdField = value.ToString();
            }
        }
        
        public uint VersionNumber {
            get {
                return this.versionNumberField;
            }
            set {
                this.versionNumberField = value;
            }
        }
        
        /// <summary>
        /// Read from an attribute on the Document element, not from a child element. As a signed
        /// long it accepts a negative value, and a missing attribute leaves 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long DocumentId {
            get {
                return this.documentIdField;
            }
            set {
                this.documentIdField = value;
            }
        }
    }
    
    /// <summary>
    /// Attribute1 to Attribute4 share this shape: an AttributeType string and the AttributeTypeName
    /// entries inside an AttributeTypeNames wrapper. They are separate classes, so a change to one
    /// leaves the other three as they were.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class RegisterSearchSearchResultsDocumentAttribute1 {
        
        private string[] attributeTypeNamesField;
        
        private string attributeTypeField;
        
        /// <summary>
        /// Only AttributeTypeName children are read. A missing wrapper leaves the array null, and
        /// an empty wrapper gives an empty array.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("AttributeTypeName", IsNullable=false)]
        public string[] AttributeTypeNames {
            get {
                return this.attributeTypeNamesField;
            }
            set {
                this.attributeTypeNamesField = value;
            }
        }
        
        public string AttributeType {
            get {
                return this.attributeTypeField;
            }
            set {
                this.attributeTypeField = value;
            }
        }
    }
    
    /// <summary>
    /// Same layout as RegisterSearchSearchResultsDocumentAttribute1, read from the Attribute2
    /// element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class RegisterSearchSearchResultsDocumentAttribute2 {
        
        private string[] attributeTypeNamesField;
        
        private string attributeTypeField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("AttributeTypeName", IsNullable=false)]
        public string[] AttributeTypeNames {
            get {
                return this.attributeTypeNamesField;
            }
            set {
                this.attributeTypeNamesField = value;
            }
        }
        
        public string AttributeType {
            get {
                return this.attributeTypeField;
            }
            set {
                this.attributeTypeField = value;
            }
        }
    }
    
    /// <summary>
    /// Same layout as RegisterSearchSearchResultsDocumentAttribute1, read from the Attribute3
    /// element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class RegisterSearchSearchResultsDocumentAttribute3 {
        
        private string[] attributeTypeNamesField;
        
        private string attributeTypeField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("AttributeTypeName", IsNullable=false)]
        public string[] AttributeTypeNames {
            get {
                return this.attributeTypeNamesField;
            }
            set {
                this.attributeTypeNamesField = value;
            }
        }
        
        public string AttributeType {
            get {
                return this.attributeTypeField;
            }
            set {
                this.attributeTypeField = value;
            }
        }
    }
    
    /// <summary>
    /// Same layout as RegisterSearchSearchResultsDocumentAttribute1, read from the Attribute4
    /// element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class RegisterSearchSearchResultsDocumentAttribute4 {
        
        private string[] attributeTypeNamesField;
        
        private string attributeTypeField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("AttributeTypeName", IsNullable=false)]
        public string[] AttributeTypeNames {
            get {
                return this.attributeTypeNamesField;
            }
            set {
                this.attributeTypeNamesField = value;
            }
        }
        
        /// <summary>
        /// Read as raw text, and it is not checked against the names in AttributeTypeNames.
        /// </summary>
        public string AttributeType {
            get {
                return this.attributeTypeField;
            }
            set {
                this.attributeTypeField = value;
            }
        }
    }
}
