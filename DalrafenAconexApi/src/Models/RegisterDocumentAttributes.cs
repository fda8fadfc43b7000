/*
 * Declares the XML shape of a register document's attribute fields. A base class carries the list
 * of chosen names, and four empty subclasses, one per attribute element, inherit it unchanged.
 */
namespace DalrafenAconexApi.Models {

/// <summary>
/// One of a document's attribute fields (Attribute1..4): the names chosen for it.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterDocumentAttribute {
    
    private string[] attributeTypeNamesField;
    
    /// <summary>
    /// Written as a wrapper element named after the property, with one AttributeTypeName child per
    /// entry. IsNullable=false leaves null entries out instead of writing them as nil elements. If
    /// the wrapper is absent on read, the array stays null.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItemAttribute("AttributeTypeName", IsNullable=false)]
    public string[] AttributeTypeNames {
        get {
            return this.attributeTypeNamesField;
        }
        set {
            this.attributeTypeNamesField = value;
        }
    }
}

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterDocumentAttribute1 : RegisterDocumentAttribute {
}

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterDocumentAttribute2 : RegisterDocumentAttribute {
}

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterDocumentAttribute3 : RegisterDocumentAttribute {
}

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class RegisterDocumentAttribute4 : RegisterDocumentAttribute {
}

}
