/*
 * One selectable value of a multi-value search field: its text, its id and whether it belongs to
 * an auto-number scheme.
 */
namespace DalrafenAconexApi.Models {

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterSchemaSearchSchemaFieldsMultiValueSchemaFieldSchemaValue {
    
    private long idField;
    
    /// <summary>
    /// XmlSerializer's Specified pattern applies. Id is emitted only when IdSpecified is true, and
    /// deserialization sets the flag only if an Id element appeared, so a zero Id with the flag
    /// false means the id was absent.
    /// </summary>
    private bool idFieldSpecified;
    
    private string valueField;
    
    private bool autoNumberSchemeField;
    
    /// <summary>
    /// Works the same way for AutoNumberScheme. Assigning AutoNumberScheme does not set this flag,
    /// so the value is omitted from the output until AutoNumberSchemeSpecified is set to true.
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
