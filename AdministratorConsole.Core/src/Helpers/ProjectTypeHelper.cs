using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// The project types that plug-ins add, listed in ProjectTypes.xml:
    /// &lt;ProjectTypes&gt;&lt;ProjectType Name="Space Planning" Value="SpacePlanning" /&gt;&lt;/ProjectTypes&gt;.
    /// </summary>
    public static class ProjectTypeHelper
    {
        public static string ProjectAdditionalTypesPath { get; set; }

        /// <summary>Display name to type name of each additional project type; none when there is no list.</summary>
        public static IDictionary<string, string> GetAdditionalProjectTypes()
        {
            var types = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(ProjectAdditionalTypesPath) || !File.Exists(ProjectAdditionalTypesPath))
            {
                return types;
            }
            foreach (var element in XDocument.Load(ProjectAdditionalTypesPath).Descendants("ProjectType"))
            {
                var value = (string)element.Attribute("Value") ?? element.Value;
                types[(string)element.Attribute("Name") ?? value] = value;
            }
            return types;
        }

        /// <summary>Whether a project of that type is served by the core (any type no plug-in adds).</summary>
        public static bool GetIsRevitServerProject(string projectType)
        {
            return !GetAdditionalProjectTypes().Values.Any(v => string.Equals(v, projectType, StringComparison.OrdinalIgnoreCase));
        }
    }
}
