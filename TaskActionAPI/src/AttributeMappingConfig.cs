using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TaskActionAPI
{
    /// <summary>
    /// One project's attribute mapping from a mapping file as the console writes it:
    /// MappingSetup/ProjectMappings/ProjectMapping[@Name]/Attribute[@Source, @From, @To,
    /// @Condition, @StaticValue].
    /// </summary>
    public class AttributeMappingConfig
    {
        public class Attribute
        {
            public string Source { get; set; }
            /// <summary>The name of the value in the metadata XML.</summary>
            public string From { get; set; }
            /// <summary>The attribute it is written to at the destination.</summary>
            public string To { get; set; }
            public string Condition { get; set; }
            /// <summary>When set, written as is instead of a metadata value.</summary>
            public string StaticValue { get; set; }
        }

        public IList<Attribute> AttributeMap { get; set; } = new List<Attribute>();

        /// <summary>The mapping of the named project from the mapping XML text; empty when the project has none.</summary>
        public static AttributeMappingConfig Parse(string mappingXml, string projectName)
        {
            var config = new AttributeMappingConfig();
            var project = XDocument.Parse(mappingXml).Root.Elements("ProjectMappings").Elements("ProjectMapping")
                .FirstOrDefault(p => string.Equals((string)p.Attribute("Name"), projectName ?? string.Empty, StringComparison.Ordinal));
            if (project == null)
                return config;

            foreach (var attribute in project.Elements("Attribute"))
            {
                config.AttributeMap.Add(new Attribute
                {
                    Source = (string)attribute.Attribute("Source"),
                    From = (string)attribute.Attribute("From"),
                    To = (string)attribute.Attribute("To"),
                    Condition = (string)attribute.Attribute("Condition"),
                    StaticValue = (string)attribute.Attribute("StaticValue")
                });
            }
            return config;
        }

        /// <summary>As Parse, from a mapping file.</summary>
        public static AttributeMappingConfig Read(string mappingFile, string projectName)
        {
            return Parse(File.ReadAllText(mappingFile), projectName);
        }
    }

    /// <summary>An output file and the metadata XML that travels with it.</summary>
    public class AttributeMappingDetail
    {
        public string Actualfile { get; set; }
        public string AttributeXMLFile { get; set; }

        /// <summary>
        /// True when the XML is the file's side file: "plan.pdf" pairs with "plan.pdf.xml". Only
        /// the file names are compared, so relative and absolute paths pair too.
        /// </summary>
        public static bool Matches(string actualFile, string xmlFile)
        {
            return string.Equals(Path.GetFileName(actualFile) + ".xml", Path.GetFileName(xmlFile), StringComparison.OrdinalIgnoreCase);
        }
    }
}
