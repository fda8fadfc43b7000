/*
 * Describes one creation-schema field that takes values from a list. Its name, identifier and data
 * type are child elements, alongside an attributes object. The allowed values sit inside a
 * SchemaValues wrapper with one SchemaValue child per value.
 */
namespace DalrafenAconexApi.Models {

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaField {
    
    private RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaFieldAttributes attributesField;
    
    private string dataTypeField;
    
    private string fieldNameField;
    
    private string identifierField;
    
    private RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaFieldSchemaValue[] schemaValuesField;
    
    public RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaFieldAttributes Attributes {
        get {
            return this.attributesField;
        }
        set {
            this.attributesField = value;
        }
    }
    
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
    
    public string Identifier {
        get {
            return this.identifierField;
        }
        set {
            this.identifierField = value;
        }
    }
    
    /// <summary>
    /// With IsNullable=false, null entries in the array are skipped on writing instead of being
    /// emitted as nil elements. A missing SchemaValues element leaves the array null, while an
    /// empty wrapper gives an empty array, so check for null before iterating.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItemAttribute("SchemaValue", IsNullable=false)]
    public RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaFieldSchemaValue[] SchemaValues {
        get {
            return this.schemaValuesField;
        }
        set {
            this.schemaValuesField = value;
        }
    }
}

}
