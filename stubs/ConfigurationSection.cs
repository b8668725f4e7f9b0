// Stand-in for the framework's configuration section: one XML element
// <section name="..."> with <parameter name="..." value="..."/> children and nested sections.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// A named section of a component's configuration.
    /// </summary>
    public class ConfigurationSection
    {
        private XElement _element;

        /// <summary>
        /// Creates the section that an XML section element holds.
        /// </summary>
        public ConfigurationSection(XElement element)
        {
            _element = element;
        }

        /// <summary>
        /// The XML element of the section.
        /// </summary>
        public XElement Element
        {
            get { return _element; }
            set { _element = value; }
        }

        /// <summary>
        /// The section's name.
        /// </summary>
        public string Name
        {
            get { return (string)_element.Attribute("name"); }
        }

        /// <summary>
        /// The value of the named parameter, or null when the section has none.
        /// </summary>
        public string GetStringParameterValue(string name)
        {
            XElement parameter = FindChild("parameter", name);
            return parameter == null ? null : (string)parameter.Attribute("value");
        }

        /// <summary>
        /// The named subsection, or null when the section has none.
        /// </summary>
        public ConfigurationSection GetSubsection(string name)
        {
            XElement section = FindChild("section", name);
            return section == null ? null : new ConfigurationSection(section);
        }

        /// <summary>
        /// The subsections by name, in the order of the file.
        /// </summary>
        public IDictionary<string, ConfigurationSection> GetSubsections()
        {
            IDictionary<string, ConfigurationSection> result = new Dictionary<string, ConfigurationSection>();
            foreach (XElement section in _element.Elements("section"))
            {
                result.Add((string)section.Attribute("name"), new ConfigurationSection(section));
            }
            return result;
        }

        private XElement FindChild(string elementName, string name)
        {
            return _element.Elements(elementName).FirstOrDefault(child => (string)child.Attribute("name") == name);
        }
    }
}
