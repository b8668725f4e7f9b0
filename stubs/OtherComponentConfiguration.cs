// Stand-in for the framework's base of a component's other settings.
namespace BrariVan.Utility.Common.Configuration.ConfigSections
{
    /// <summary>
    /// Base of the classes that read a component's own settings.
    /// </summary>
    public class OtherComponentConfiguration
    {
        /// <summary>
        /// Creates the settings reader of a component.
        /// </summary>
        public OtherComponentConfiguration(string componentName)
        {
        }
    }
}
