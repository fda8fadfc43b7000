using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace TaskActionAPI
{
    /// <summary>
    /// Reads values out of a metadata XML file: a value is an element of that name, or an element
    /// whose Name attribute holds it (its Value attribute or its text), or an attribute of that name.
    /// </summary>
    public class AttributeXMLMapper
    {
        /// <summary>The destination attributes (To) with their values for one metadata file.</summary>
        public static Dictionary<string, string> GetEnvironmentDataFromXMLFile(string xmlFile, AttributeMappingConfig config)
        {
            var data = new Dictionary<string, string>();
            var document = XDocument.Load(xmlFile);

            foreach (var attribute in config.AttributeMap)
            {
                string value = !string.IsNullOrEmpty(attribute.StaticValue) ? attribute.StaticValue : LookupValue(document, attribute.From);
                if (value != null && !string.IsNullOrEmpty(attribute.To))
                    data[attribute.To] = value;
            }
            return data;
        }

        /// <summary>
        /// Fills the [Metadata:Name] placeholders of a folder template from the metadata file;
        /// names the file lacks stay as they are.
        /// </summary>
        public string ParseFromMetadata(string template, string xmlFile)
        {
            var document = XDocument.Load(xmlFile);
            return Regex.Replace(template, @"\[METADATA:([^\]]+)\]", m => LookupValue(document, m.Groups[1].Value) ?? m.Value, RegexOptions.IgnoreCase);
        }

        private static string LookupValue(XDocument document, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            foreach (var element in document.Descendants())
            {
                if (string.Equals(element.Name.LocalName, name, StringComparison.OrdinalIgnoreCase))
                    return element.Value.Trim();

                var nameAttribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals("Name", StringComparison.OrdinalIgnoreCase));
                if (nameAttribute != null && string.Equals(nameAttribute.Value, name, StringComparison.OrdinalIgnoreCase))
                {
                    var valueAttribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals("Value", StringComparison.OrdinalIgnoreCase));
                    return valueAttribute != null ? valueAttribute.Value : element.Value.Trim();
                }

                var attribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (attribute != null)
                    return attribute.Value;
            }
            return null;
        }
    }
}
