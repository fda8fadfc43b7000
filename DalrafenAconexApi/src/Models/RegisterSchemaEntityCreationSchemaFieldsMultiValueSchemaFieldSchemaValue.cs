/*
 * One allowed value of a multi-value creation field: its text, its id and whether it belongs to an
 * auto-number scheme.
 */
namespace DalrafenAconexApi.Models {

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaFieldSchemaValue {
    
    private long idField;
    
    /// <summary>
    /// Follows XmlSerializer's Specified pattern. Id is written only while IdSpecified is true, and
    /// reading sets the flag only when an Id element was present, so Id 0 with the flag false means
    /// "no id".
    /// </summary>
    private bool idFieldSpecified;
    
    private string valueField;
    
    private bool autoNumberSchemeField;
    
    /// <summary>
    /// Same pattern for AutoNumberScheme. Setting AutoNumberScheme alone doesn't set this flag, so
    /// the value is not written until AutoNumberSchemeSpecified is also set to true.
    /// </summary>
    private bool autoNumberSchemeFieldSpecified;
    
    public long Id {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool IdSpecified {
        get {
            return this.idFieldSpecified;
        }
        set {
            this.idFieldSpecified = value;
        }
    }
    
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
    
    public bool AutoNumberScheme {
        get {
            return this.autoNumberSchemeField;
        }
        set {
            this.autoNumberSchemeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool AutoNumberSchemeSpecified {
        get {
            return this.autoNumberSchemeFieldSpecified;
        }
        set {
            this.autoNumberSchemeFieldSpecified = value;
        }
    }
}

}
