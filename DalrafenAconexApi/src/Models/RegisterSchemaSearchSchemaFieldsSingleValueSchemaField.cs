/*
 * Describes one search-schema field that takes a single value: its name, identifier and data type
 * as strings, plus an attributes object. Unlike the multi-value search field, it has no list of
 * allowed values.
 */
namespace DalrafenAconexApi.Models {

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterSchemaSearchSchemaFieldsSingleValueSchemaField {
    
    private RegisterSchemaSearchSchemaFieldsSingleValueSchemaFieldAttributes attributesField;
    
    private string dataTypeField;
    
    private string fieldNameField;
    
    private string identifierField;
    
    public RegisterSchemaSearchSchemaFieldsSingleValueSchemaFieldAttributes Attributes {
        get {
            return this.attributesField;
        }
        set {
            this.attributesField = value;
        }
    }
    
    /// <summary>
    /// Stored as raw text with no conversion to a .NET type, so interpreting search values is left
    /// to callers.
    /// </summary>
    public string DataType {
        get {
            return this.dataTypeField;
        }
        set {
            this.dataTypeField = value;
        }
    }
    
    public string FieldName {
        get {
            return this.fieldNameField;
        }
        set {
            this.fieldNameField = value;
        }
    }
    
    /// <summary>
    /// Null strings produce no element when written, and missing elements leave these properties
    /// null.
    /// </summary>
    public string Identifier {
        get {
            return this.identifierField;
        }
        set {
            this.identifierField = value;
        }
    }
}

}
