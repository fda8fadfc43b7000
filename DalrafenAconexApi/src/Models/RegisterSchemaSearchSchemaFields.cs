/*
 * Holds a register schema's search field list as one mixed array, keeping the XML order of
 * MultiValueSchemaField and SingleValueSchemaField elements.
 */
namespace DalrafenAconexApi.Models {

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterSchemaSearchSchemaFields {
    
    private object[] itemsField;
    
    /// <summary>
    /// Each element name maps to a search-specific class, so items must be type-tested. Storing any
    /// other type makes serialization throw.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("MultiValueSchemaField", typeof(RegisterSchemaSearchSchemaFieldsMultiValueSchemaField))]
    [System.Xml.Serialization.XmlElementAttribute("SingleValueSchemaField", typeof(RegisterSchemaSearchSchemaFieldsSingleValueSchemaField))]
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
