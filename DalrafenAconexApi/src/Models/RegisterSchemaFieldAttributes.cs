/*
 * Declares the XML shape of a schema field's Attributes element. A base class holds the attribute
 * names, and four empty subclasses inherit it unchanged: single- and multi-value fields, under
 * both search and entity-creation schemas.
 */
namespace DalrafenAconexApi.Models {

/// <summary>
/// The Attributes element of a schema field: the names of the attributes set on it.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterSchemaFieldAttributes {
    
    private string[] attributeField;
    
    /// <summary>
    /// XmlElement on an array flattens it, so each name is written as a sibling Attribute element
    /// directly inside the holder, with no wrapper element around them as AttributeTypeNames has.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("Attribute")]
    public string[] Attribute {
        get {
            return this.attributeField;
        }
        set {
            this.attributeField = value;
        }
    }
}

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterSchemaSearchSchemaFieldsSingleValueSchemaFieldAttributes : RegisterSchemaFieldAttributes {
}

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterSchemaSearchSchemaFieldsMultiValueSchemaFieldAttributes : RegisterSchemaFieldAttributes {
}

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterSchemaEntityCreationSchemaFieldsSingleValueSchemaFieldAttributes : RegisterSchemaFieldAttributes {
}

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaFieldAttributes : RegisterSchemaFieldAttributes {
}

}
