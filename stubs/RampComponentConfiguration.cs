// Stand-in for the framework's configuration store: one XML file a section, beside the program.
using System;
using System.IO;
using System.Xml.Linq;

namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// Reads and writes the files &lt;componentName&gt;.config, &lt;componentName&gt;.remote.config and
    /// &lt;componentName&gt;.default.config in the program's base directory.
    /// </summary>
    public static class RampComponentConfiguration
    {
        /// <summary>
        /// The component's configuration.
        /// </summary>
        public static ConfigurationSection GetComponentConfiguration(string componentName)
        {
            return Load(componentName + ".config");
        }

        /// <summary>
        /// The component's remote configuration.
        /// </summary>
        public static ConfigurationSection GetComponentRemoteConfiguration(string componentName)
        {
            return Load(componentName + ".remote.config");
        }

        /// <summary>
        /// The component's default configuration.
        /// </summary>
        public static ConfigurationSection GetComponentConfigurationDefault(string componentName)
        {
            return Load(componentName + ".default.config");
        }

        /// <summary>
        /// Saves the component's configuration.
        /// </summary>
        public static void SaveComponentConfiguration(string componentName, ConfigurationSection section)
        {
            section.Element.Save(PathOf(componentName + ".config"));
        }

        /// <summary>
        /// Saves the component's remote configuration.
        /// </summary>
        public static void SaveComponentRemoteConfiguration(string componentName, ConfigurationSection section)
        {
            section.Element.Save(PathOf(componentName + ".remote.config"));
        }

        private static ConfigurationSection Load(string fileName)
        {
            return new ConfigurationSection(XElement.Load(PathOf(fileName)));
        }

        private static string PathOf(string fileName)
        {
            return Path.Combine(AppContext.BaseDirectory, fileName);
        }
    }
}
