/*
 * Holds one register document as an XML-serializable object: XmlSerializer reads and writes each
 * public property as a child element of a RegisterDocument root with no namespace, except
 * DocumentId, which becomes an attribute on that root. Plain values sit in private backing fields
 * behind pass-through properties that do no checks. Each date is carried twice. A public string
 * property is what the serializer actually reads and writes. An XmlIgnore DateTime property parses
 * that string on every get and rewrites it on every set, so the string is the only stored state
 * and the two views never disagree.
 */
using System;

namespace DalrafenAconexApi.Models {

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class RegisterDocument {

    /// <summary>
    /// A new instance keeps the CLR defaults: false bools, zero numbers and null strings and
    /// objects. XmlSerializer leaves null strings and objects out of the XML, but always writes
    /// bools and numbers, so an untouched flag still goes out as false.
    /// </summary>
    private bool asBuiltRequiredField;

    private RegisterDocumentAttribute1 attribute1Field;

    private RegisterDocumentAttribute2 attribute2Field;

    private RegisterDocumentAttribute3 attribute3Field;

    private RegisterDocumentAttribute4 attribute4Field;

    private string authorField;

    private string authorisedByField;

    private string categoryField;

    private bool check1Field;

    private bool check2Field;

    private string commentsField;

    private string comments2Field;

    private bool confidentialField;

    /// <summary>
    /// Typed as object, so no schema is mapped to it. On reading, the element's content is kept as
    /// raw XML nodes rather than as a model type. On writing, only a type the serializer already
    /// knows can be stored here without the serialization throwing.
    /// </summary>
    private object confidentialUserAccessListField;

    private bool contractDeliverableField;

    private string contractNumberField;

    private string contractorDocumentNumberField;

    private string contractorRevisionField;

    private string disciplineField;

    private string documentNumberField;

    private string documentStatusField;

    private string documentTypeField;

    private long fileSizeField;

    private string filenameField;

    private string packageNumberField;

    private byte percentCompleteField;

    private string printSizeField;

    private string projectField1Field;

    private string projectField2Field;

    private string projectField3Field;

    private string referenceField;

    private string reviewSourceField;

    private string reviewStatusField;

    private string revisionField;

    private string scaleField;

    private string selectList1Field;

    private string selectList2Field;

    private string tagNumberField;

    private string titleField;

    private string vdrcodeField;

    private string vendorDocumentNumberField;

    private string vendorRevisionField;

    private long documentIdField;


    /// <summary>
    /// This string, not the DateTime, is what travels in the XML. When it is null the DateApproved
    /// element is omitted. Text received from the server is kept verbatim until a getter parses it.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(ElementName = "DateApproved")]
    public string DateApprovedString { get; set; }

    /// <summary>
    /// XmlSerializer skips this view, so it adds no element of its own and only reflects
    /// DateApprovedString.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public System.DateTime DateApproved { get {
        var dateApprovedDateTime = DateTime.MinValue;
        // Reading never throws. TryParse uses the current culture and, for null, empty or
        // unreadable text, sets the result to DateTime.MinValue, so MinValue means both "absent"
        // and "bad". With its default styles, TryParse converts a string ending in Z to local
        // time, so a value written by the setter reads back as local wall-clock time; for example,
        // 07:30:00.000Z reads as 09:30 on a UTC+2 machine.
        DateTime.TryParse(DateApprovedString, out dateApprovedDateTime);
        return dateApprovedDateTime;
    } set {
        // The date and time are written in UTC in the format Aconex takes (yyyy-MM-ddTHH:mm:ss.fffZ),
        // whatever the machine's culture.
        DateApprovedString = value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
    }}

    public bool AsBuiltRequired {
        get {
            return this.asBuiltRequiredField;
        }
        set {
            this.asBuiltRequiredField = value;
        }
    }

    public RegisterDocumentAttribute1 Attribute1 {
        get {
            return this.attribute1Field;
        }
        set {
            this.attribute1Field = value;
        }
    }

    public RegisterDocumentAttribute2 Attribute2 {
        get {
            return this.attribute2Field;
        }
        set {
            this.attribute2Field = value;
        }
    }

    public RegisterDocumentAttribute3 Attribute3 {
        get {
            return this.attribute3Field;
        }
        set {
            this.attribute3Field = value;
        }
    }

    public RegisterDocumentAttribute4 Attribute4 {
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

    public string Category {
        get {
            return this.categoryField;
        }
        set {
            this.categoryField = value;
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

    public string Comments2 {
        get {
            return this.comments2Field;
        }
        set {
            this.comments2Field = value;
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

    public object ConfidentialUserAccessList {
        get {
            return this.confidentialUserAccessListField;
        }
        set {
            this.confidentialUserAccessListField = value;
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

    public string ContractNumber {
        get {
            return this.contractNumberField;
        }
        set {
            this.contractNumberField = value;
        }
    }

    public string ContractorDocumentNumber {
        get {
            return this.contractorDocumentNumberField;
        }
        set {
            this.contractorDocumentNumberField = value;
        }
    }

    public string ContractorRevision {
        get {
            return this.contractorRevisionField;
        }
        set {
            this.contractorRevisionField = value;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute(ElementName = "Date1")]
    public string Date1String { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    public System.DateTime Date1 { get {
        // Same parse rule as DateApproved: missing or unreadable text gives MinValue.
        var date1DateTime = DateTime.MinValue;
        DateTime.TryParse(Date1String, out date1DateTime);
        return date1DateTime;
    } set {
        // Date1, Date2 and PlannedSubmissionDate differ from the other dates. Their setter keeps
        // only yyyy-MM-dd with no UTC conversion, so the time of day is dropped and the local
        // calendar day is kept; reading back yields midnight with an unspecified kind. For
        // example, 23:30 local at UTC-5 is stored as that same day, whereas the UTC setters would
        // roll it to 04:30 on the next day.
        Date1String = value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
    }}

    [System.Xml.Serialization.XmlElementAttribute(ElementName = "Date2")]
    public string Date2String { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    public System.DateTime Date2 { get {
        var date2DateTime = DateTime.MinValue;
        DateTime.TryParse(Date2String, out date2DateTime);
        return date2DateTime;
    } set {
        // Same date-only rule as Date1.
        Date2String = value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
    }}

    [System.Xml.Serialization.XmlElementAttribute(ElementName = "DateCreated")]
    public string DateCreatedString { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    public System.DateTime DateCreated { get {
        // Parsed the same way as DateApproved, so a Z-suffixed value comes back converted to local
        // time.
        var dateCreatedDateTime = DateTime.MinValue;
        DateTime.TryParse(DateCreatedString, out dateCreatedDateTime);
        return dateCreatedDateTime;
    } set {
        // ToUniversalTime treats a DateTime of unspecified kind as local and leaves a UTC-kind
        // value unchanged. Pass a UTC-kind value here to avoid a shift by the machine's offset.
        DateCreatedString = value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
    }}

    [System.Xml.Serialization.XmlElementAttribute(ElementName = "DateForReview")]
    public string DateForReviewString { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    public System.DateTime DateForReview { get {
        // Read and write follow the same UTC rule as DateCreated.
        var dateForReviewDateTime = DateTime.MinValue;
        DateTime.TryParse(DateForReviewString, out dateForReviewDateTime);
        return dateForReviewDateTime;
    } set {
        DateForReviewString = value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
    }}

    [System.Xml.Serialization.XmlElementAttribute(ElementName = "DateModified")]
    public string DateModifiedString { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    public System.DateTime DateModified { get {
        var dateModifiedDateTime = DateTime.MinValue;
        DateTime.TryParse(DateModifiedString, out dateModifiedDateTime);
        return dateModifiedDateTime;
    } set {
        // Overwrites the whole stored string, so any server text that was kept there, including
        // its original precision and offset, is lost once this setter runs.
        DateModifiedString = value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
    }}

    [System.Xml.Serialization.XmlElementAttribute(ElementName = "DateReviewed")]
    public string DateReviewedString { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    public System.DateTime DateReviewed { get {
        // Same MinValue-on-failure parse as the other dates; check for MinValue before treating
        // the result as a real review date.
        var dateReviewedDateTime = DateTime.MinValue;
        DateTime.TryParse(DateReviewedString, out dateReviewedDateTime);
        return dateReviewedDateTime;
    } set {
        DateReviewedString = value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
    }}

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

    /// <summary>
    /// A long holds sizes past int's limit of 2,147,483,647 bytes, which is about 2 GiB.
    /// </summary>
    public long FileSize {
        get {
            return this.fileSizeField;
        }
        set {
            this.fileSizeField = value;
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

    /// <summary>
    /// Like the other dates here, MilestoneDate is read as culture-dependent text and written in the
    /// invariant form.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(ElementName = "MilestoneDate")]
    public string MilestoneDateString { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    public System.DateTime MilestoneDate { get {
        // The write format keeps only three fraction digits, so ticks below one millisecond are
        // dropped. A value read back after a set can therefore differ from the one given by less
        // than 1 ms; compare at millisecond precision.
        var milestoneDateDateTime = DateTime.MinValue;
        DateTime.TryParse(MilestoneDateString, out milestoneDateDateTime);
        return milestoneDateDateTime;
    } set {
        MilestoneDateString = value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
    }}

    public string PackageNumber {
        get {
            return this.packageNumberField;
        }
        set {
            this.packageNumberField = value;
        }
    }

    /// <summary>
    /// A byte bounds the value to 0–255, not 0–100. XML text outside 0–255, or negative, makes
    /// deserialization fail, and nothing here rejects values from 101 to 255.
    /// </summary>
    public byte PercentComplete {
        get {
            return this.percentCompleteField;
        }
        set {
            this.percentCompleteField = value;
        }
    }

    [System.Xml.Serialization.XmlElementAttribute(ElementName = "RevisionDate")]
    public string RevisionDateString { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    public System.DateTime RevisionDate { get {
        var revisionDateDateTime = DateTime.MinValue;
        // Same parse rule as the other dates; an absent RevisionDate element reads as MinValue.
        DateTime.TryParse(RevisionDateString, out revisionDateDateTime);
        return revisionDateDateTime;
    } set {
        // Written in the UTC millisecond form, unlike the date-only PlannedSubmissionDate below.
        RevisionDateString = value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
    }}

    public string PrintSize {
        get {
            return this.printSizeField;
        }
        set {
            this.printSizeField = value;
        }
    }

    public string ProjectField1 {
        get {
            return this.projectField1Field;
        }
        set {
            this.projectField1Field = value;
        }
    }

    public string ProjectField2 {
        get {
            return this.projectField2Field;
        }
        set {
            this.projectField2Field = value;
        }
    }

    public string ProjectField3 {
        get {
            return this.projectField3Field;
        }
        set {
            this.projectField3Field = value;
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

    [System.Xml.Serialization.XmlElementAttribute(ElementName = "PlannedSubmissionDate")]
    public string PlannedSubmissionDateString { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    public System.DateTime PlannedSubmissionDate { get {
        var plannedSubmissionDateDateTime = DateTime.MinValue;
        DateTime.TryParse(PlannedSubmissionDateString, out plannedSubmissionDateDateTime);
        return plannedSubmissionDateDateTime;
    } set {
        // Date-only form like Date1: the time of day is discarded and no UTC conversion is made.
        PlannedSubmissionDateString = value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
    }}

    public string Scale {
        get {
            return this.scaleField;
        }
        set {
            this.scaleField = value;
        }
    }

    public string SelectList1 {
        get {
            return this.selectList1Field;
        }
        set {
            this.selectList1Field = value;
        }
    }

    public string SelectList2 {
        get {
            return this.selectList2Field;
        }
        set {
            this.selectList2Field = value;
        }
    }

    public string TagNumber {
        get {
            return this.tagNumberField;
        }
        set {
            this.tagNumberField = value;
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

    [System.Xml.Serialization.XmlElementAttribute(ElementName = "ToClientDate")]
    public string ToClientDateString { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    public System.DateTime ToClientDate { get {
        var toClientDateDateTime = DateTime.MinValue;
        // Unreadable or missing text reads as MinValue, as for every date here.
        DateTime.TryParse(ToClientDateString, out toClientDateDateTime);
        return toClientDateDateTime;
    } set {
        // UTC millisecond form; for example, 12:00 local at UTC+1 is stored as 11:00:00.000Z.
        ToClientDateString = value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
    }}

    public string Vdrcode {
        get {
            return this.vdrcodeField;
        }
        set {
            this.vdrcodeField = value;
        }
    }

    public string VendorDocumentNumber {
        get {
            return this.vendorDocumentNumberField;
        }
        set {
            this.vendorDocumentNumberField = value;
        }
    }

    public string VendorRevision {
        get {
            return this.vendorRevisionField;
        }
        set {
            this.vendorRevisionField = value;
        }
    }

    /// <summary>
    /// Written as an attribute on the RegisterDocument root, not as a child element. A missing
    /// attribute deserializes to 0, which is also the default of a new instance, so 0 cannot be
    /// told apart from an unset id here.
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

}
