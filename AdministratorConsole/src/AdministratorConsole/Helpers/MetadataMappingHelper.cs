using System;
using System.Collections.Generic;
using System.Xml;
using AdministratorConsole.Models.ProjectController.Partials;

namespace AdministratorConsole.Helpers
{
    /// <summary>
    /// Helper class to map metadata to and from the Project Parameter Mapping XML file.
    /// </summary>
    public class MetadataMappingHelper
    {
        /// <summary>
        /// Gets a list of attribute mappings from the mapping file for a given project.
        /// </summary>
        /// <param name="projectName">Name of the project from which to find mappings.</param>
        /// <param name="xmlFile">Path to the mapping file.</param>
        /// <returns>List of attribute mappings.</returns>
        public static List<ProjectMetadataMappingItemModel> GetProjectMapping(String projectName, String xmlFile)
        {
            // The file is read fresh on every call, and an unknown project returns an empty list
            // rather than null.
            var doc = new XmlDocument();
            doc.Load(xmlFile);

            var node = FindProjectMappingNode(doc, projectName);
            if (node == null)
            {
                return new List<ProjectMetadataMappingItemModel>();
            }

            return ParseProjectMappingNode(node);
        }

        /// <summary>
        /// Adds a new attribute mapping to the project mapping in the mapping file, creating the project if it does not already exist.
        /// </summary>
        /// <param name="projectName">Name of the project to add the new mapping.</param>
        /// <param name="xmlFile">Path to the mapping file.</param>
        /// <param name="mapping">New mapping to add.</param>
        public static void AddProjectMapping(String projectName, String xmlFile, ProjectMetadataMappingItemModel mapping)
        {
            var doc = new XmlDocument();
            doc.Load(xmlFile);

            var projectMappingNode = FindProjectMappingNode(doc, projectName);
            if (projectMappingNode == null)
            {
                // Project mapping not found, need to create it.
                projectMappingNode = doc.CreateElement("ProjectMapping");

                var nameAttribute = doc.CreateAttribute("Name");
                nameAttribute.Value = projectName;
                projectMappingNode.Attributes.SetNamedItem(nameAttribute);

                // The file must already contain /MappingSetup/ProjectMappings, or this call
                // throws.
                doc.SelectSingleNode("/MappingSetup/ProjectMappings").AppendChild(projectMappingNode);
            }

            var attributeNode = doc.CreateElement("Attribute");
            attributeNode.SetAttribute("Source", mapping.Source);
            attributeNode.SetAttribute("From", mapping.From);
            attributeNode.SetAttribute("To", mapping.To);

            // Empty optional values are left out, so on read they come back as null, the same as
            // absent ones.
            if (!String.IsNullOrEmpty(mapping.Condition))
            {
                attributeNode.SetAttribute("Condition", mapping.Condition);
            }

            if (!String.IsNullOrEmpty(mapping.StaticValue))
            {
                attributeNode.SetAttribute("StaticValue", mapping.StaticValue);
            }

            projectMappingNode.AppendChild(attributeNode);

            doc.Save(xmlFile);
        }

        /// <summary>
        /// Updates an attribute mapping withing the project mapping in the mapping file.
        /// </summary>
        /// <param name="projectName">Name of the project with the mapping to update.</param>
        /// <param name="xmlFile">Path to the mapping file.</param>
        /// <param name="id">Id of the attribute mapping to update.</param>
        /// <param name="mapping">Mapping with updated values.</param>
        public static void UpdateProjectMapping(String projectName, String xmlFile, String id, ProjectMetadataMappingItemModel mapping)
        {
            var doc = new XmlDocument();
            doc.Load(xmlFile);

            var projectMappingNode = FindProjectMappingNode(doc, projectName);
            if (projectMappingNode != null)
            {
                var attributeMappingNodes = projectMappingNode.SelectNodes("Attribute");
                for (var i = 0; i < attributeMappingNodes.Count; i++)
                {
                    var attributeMappingNode = attributeMappingNodes[i];
                    // Only the first node in document order with a matching id is updated. If
                    // nothing matches, the file is not saved.
                    if (GenerateNodeId(attributeMappingNode) == id)
                    {
                        if (attributeMappingNode.Attributes["Source"] == null)
                        {
                            attributeMappingNode.Attributes.SetNamedItem(doc.CreateAttribute("Source"));
                        }
                        attributeMappingNode.Attributes["Source"].Value = mapping.Source;

                        // An empty From removes the attribute rather than storing an empty value,
                        // so reads return null for it.
                        if (String.IsNullOrEmpty(mapping.From) && attributeMappingNode.Attributes["From"] != null)
                        {
                            attributeMappingNode.Attributes.Remove(attributeMappingNode.Attributes["From"]);
                        }
                        if (!String.IsNullOrEmpty(mapping.From))
                        {
                            if (attributeMappingNode.Attributes["From"] == null)
                            {
                                attributeMappingNode.Attributes.SetNamedItem(doc.CreateAttribute("From"));
                            }
                            attributeMappingNode.Attributes["From"].Value = mapping.From;
                        }

                        if (attributeMappingNode.Attributes["To"] == null)
                        {
                            attributeMappingNode.Attributes.SetNamedItem(doc.CreateAttribute("To"));
                        }
                        attributeMappingNode.Attributes["To"].Value = mapping.To;

                        // Condition and StaticValue follow the same rule as From: an empty value
                        // removes the attribute, and a non-empty value creates or overwrites it.
                        if (String.IsNullOrEmpty(mapping.Condition) && attributeMappingNode.Attributes["Condition"] != null)
                        {
                            attributeMappingNode.Attributes.Remove(attributeMappingNode.Attributes["Condition"]);
                        }
                        else if (!String.IsNullOrEmpty(mapping.Condition))
                        {
                            if (attributeMappingNode.Attributes["Condition"] == null)
                            {
                                attributeMappingNode.Attributes.SetNamedItem(doc.CreateAttribute("Condition"));
                            }
                            attributeMappingNode.Attributes["Condition"].Value = mapping.Condition;
                        }

                        if (String.IsNullOrEmpty(mapping.StaticValue) && attributeMappingNode.Attributes["StaticValue"] != null)
                        {
                            attributeMappingNode.Attributes.Remove(attributeMappingNode.Attributes["StaticValue"]);
                        }
                        else if (!String.IsNullOrEmpty(mapping.StaticValue))
                        {
                            if (attributeMappingNode.Attributes["StaticValue"] == null)
                            {
                                attributeMappingNode.Attributes.SetNamedItem(doc.CreateAttribute("StaticValue"));
                            }
                            attributeMappingNode.Attributes["StaticValue"].Value = mapping.StaticValue;
                        }

                        // The id of this node now reflects the new values, so the id the caller
                        // passed no longer finds it.
                        doc.Save(xmlFile);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes an attribute mapping from the project mapping in the mapping file.
        /// </summary>
        /// <param name="projectName">Name of the project with the mapping to delete.</param>
        /// <param name="xmlFile">Path to the mapping file.</param>
        /// <param name="id">Id of the attribute mapping to delete.</param>
        public static void DeleteProjectMapping(String projectName, String xmlFile, String id)
        {
            var doc = new XmlDocument();
            doc.Load(xmlFile);

            var projectMappingNode = FindProjectMappingNode(doc, projectName);
            if (projectMappingNode != null)
            {
                var attributeMappingNodes = projectMappingNode.SelectNodes("Attribute");
                for (var i = 0; i < attributeMappingNodes.Count; i++)
                {
                    var attributeMappingNode = attributeMappingNodes[i];
                    // Only the first match is removed. Returning right away stops the loop from
                    // continuing after the document has changed.
                    if (GenerateNodeId(attributeMappingNode) == id)
                    {
                        projectMappingNode.RemoveChild(attributeMappingNode);
                        doc.Save(xmlFile);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the project mapping node with the given project name.
        /// </summary>
        /// <param name="doc">Loaded mapping document.</param>
        /// <param name="projectName">Name of the project to find.</param>
        /// <returns>The project mapping node, or null if not found.</returns>
        private static XmlNode FindProjectMappingNode(XmlDocument doc, String projectName)
        {
            var nodes = doc.SelectNodes("/MappingSetup/ProjectMappings/ProjectMapping");
            if (nodes == null)
            {
                return null;
            }

            foreach (XmlNode node in nodes)
            {
                // Names match by exact, case-sensitive comparison. A null name is compared as an
                // empty string, and a node without a Name attribute never matches. When names
                // repeat, the first node wins.
                if (String.Equals(node.Attributes?["Name"]?.Value, projectName ?? String.Empty, StringComparison.Ordinal))
                {
                    return node;
                }
            }

            return null;
        }

        private static List<ProjectMetadataMappingItemModel> ParseProjectMappingNode(XmlNode projectMappingNode)
        {
            var mappings = new List<ProjectMetadataMappingItemModel>();

            var attributes = projectMappingNode.SelectNodes("Attribute");
            foreach (XmlNode attribute in attributes)
            {
                // Source and To are required on every Attribute element. Without them, reading the
                // value throws. The other three come back as null when absent.
                var mapping = new ProjectMetadataMappingItemModel()
                {
                    Id = GenerateNodeId(attribute),
                    Source = attribute.Attributes["Source"].Value,
                    From = attribute.Attributes["From"] != null ? attribute.Attributes["From"].Value : null,
                    To = attribute.Attributes["To"].Value,
                    Condition = attribute.Attributes["Condition"] != null ? attribute.Attributes["Condition"].Value : null,
                    StaticValue = attribute.Attributes["StaticValue"] != null ? attribute.Attributes["StaticValue"].Value : null,
                };

                mappings.Add(mapping);
            }

            return mappings;
        }

        /// <summary>
        /// Generates an id for an XML attribute node based on its name and values.
        /// </summary>
        /// <param name="attributeNode">Node for which to generate an id.</param>
        /// <returns>Generated Id.</returns>
        private static String GenerateNodeId(XmlNode attributeNode)
        {
            // The id is the plain concatenation of Source, From, To, Condition and StaticValue
            // with no separator, and absent attributes add nothing. For example, Source "A", To
            // "B" and no other attributes give "AB". Different nodes can therefore share an id,
            // and any change to a value changes the id.
            return
                attributeNode.Attributes["Source"]?.Value +
                attributeNode.Attributes["From"]?.Value +
                attributeNode.Attributes["To"]?.Value +
                attributeNode.Attributes["Condition"]?.Value +
                attributeNode.Attributes["StaticValue"]?.Value;
        }
    }
}
