/*
 * Describes one search-schema field that offers a list of values. Its name, identifier and data
 * type are child elements, along with an attributes object. The permitted values are wrapped in a
 * SchemaValues element with one SchemaValue child each.
 */
namespace DalrafenAconexApi.Models {

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterSchemaSearchSchemaFieldsMultiValueSchemaField {
    
    private RegisterSchemaSearchSchemaFieldsMultiValueSchemaFieldAttributes attributesField;
    
    private string dataTypeField;
    
    private string fieldNameField;
    
    private string identifierField;
    
    private RegisterSchemaSearchSchemaFieldsMultiValueSchemaFieldSchemaValue[] schemaValuesField;
    
    public RegisterSchemaSearchSchemaFieldsMultiValueSchemaFieldAttributes Attributes {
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
    /// IsNullable=false makes the serializer skip null entries rather than write nil elements.
    /// Without a SchemaValues element the array stays null, and an empty wrapper yields an empty
    /// array, so guard against null before looping.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItemAttribute("SchemaValue", IsNullable=false)]
    public RegisterSchemaSearchSchemaFieldsMultiValueSchemaFieldSchemaValue[] SchemaValues {
        get {
            return this.schemaValuesField;
        }
        set {
            this.schemaValuesField = value;
        }
    }
}

}
