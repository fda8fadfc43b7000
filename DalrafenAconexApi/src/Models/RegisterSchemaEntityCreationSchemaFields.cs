/*
 * Holds a register schema's entity-creation field list as one mixed array, keeping the XML order
 * of MultiValueSchemaField and SingleValueSchemaField elements.
 */
namespace DalrafenAconexApi.Models {

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterSchemaEntityCreationSchemaFields {
    
    private object[] itemsField;
    
    /// <summary>
    /// The element name picks the class for each item, so callers must type-test items. Serializing
    /// any other type throws.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("MultiValueSchemaField", typeof(RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaField))]
    [System.Xml.Serialization.XmlElementAttribute("SingleValueSchemaField", typeof(RegisterSchemaEntityCreationSchemaFieldsSingleValueSchemaField))]
    public object[] Items {
        get {
            return this.itemsField;
        }
        set {
            this.itemsField = value;
        }
    }
}

}
