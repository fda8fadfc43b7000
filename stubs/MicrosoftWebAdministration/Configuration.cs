// Stands in for Microsoft.Web.Administration: WebConfigurationManager.GetSection reads a section of IIS's
// applicationHost.config, and ConfigurationElement exposes its attributes and child collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ConfigurationElement
    {
        internal ConfigurationElement(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; }

        /// <summary>The attribute's text, or null when the element does not carry it.</summary>
        public object this[string attributeName]
        {
            get { return Element.Attribute(attributeName)?.Value; }
        }

        /// <summary>The element's own collection: its child elements.</summary>
        public ConfigurationElementCollection GetCollection()
        {
            return new ConfigurationElementCollection(Element);
        }

        /// <summary>The collection held by the child element of that name (empty when there is none).</summary>
        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            return new ConfigurationElementCollection(Element.Element(collectionName) ?? new XElement(collectionName));
        }
    }

    public class ConfigurationElementCollection : ConfigurationElement, IEnumerable<ConfigurationElement>
    {
        internal ConfigurationElementCollection(XElement element) : base(element)
        {
        }

        public int Count
        {
            get { return Element.Elements().Count(); }
        }

        public IEnumerator<ConfigurationElement> GetEnumerator()
        {
            return Element.Elements().Select(e => new ConfigurationElement(e)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XElement element) : base(element)
        {
        }
    }

    public static class WebConfigurationManager
    {
        /// <summary>
        /// Reads sectionPath (for example "system.applicationHost/sites") from applicationHost.config in
        /// IIS's configuration folder. The site and path arguments only narrow location-specific settings,
        /// which this reader does not keep apart.
        /// </summary>
        public static ConfigurationSection GetSection(string siteName, string virtualPath, string sectionPath)
        {
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "inetsrv", "config", "applicationHost.config");
            var element = XDocument.Load(file).Root;
            foreach (var name in sectionPath.Split('/'))
            {
                element = element?.Element(name);
            }
            if (element == null)
            {
                throw new InvalidOperationException("The configuration section '" + sectionPath + "' cannot be read.");
            }
            return new ConfigurationSection(element);
        }
    }
}
