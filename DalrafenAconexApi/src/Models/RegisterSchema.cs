/*
 * Root of an XML register schema for one project. It holds two field lists as child elements, one
 * for creating entities and one for searching, and carries the project's name and id as attributes
 * on the root, all in no namespace.
 */
namespace DalrafenAconexApi.Models {

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class RegisterSchema {
    
    private RegisterSchemaEntityCreationSchemaFields entityCreationSchemaFieldsField;
    
    private RegisterSchemaSearchSchemaFields searchSchemaFieldsField;
    
    private string projectNameField;
    
    private long projectIdField;
    
    public RegisterSchemaEntityCreationSchemaFields EntityCreationSchemaFields {
        get {
            return this.entityCreationSchemaFieldsField;
        }
        set {
            this.entityCreationSchemaFieldsField = value;
        }
    }
    
    public RegisterSchemaSearchSchemaFields SearchSchemaFields {
        get {
            return this.searchSchemaFieldsField;
        }
        set {
            this.searchSchemaFieldsField = value;
        }
    }
    
    /// <summary>
    /// The lowercase name is kept because XmlSerializer uses the property name as the attribute
    /// name. Renaming it changes which attribute is read and written.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string projectName {
        get {
            return this.projectNameField;
        }
        set {
            this.projectNameField = value;
        }
    }
    
    /// <summary>
    /// A missing projectId attribute deserializes to 0.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public long projectId {
        get {
            return this.projectIdField;
        }
        set {
            this.projectIdField = value;
        }
    }
}

}
