// Stand-in for the framework's configuration error codes.
namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// Error codes of configuration exceptions.
    /// </summary>
    public enum ConfigurationErrorCode
    {
        /// <summary>
        /// The configuration needed to start a component is missing or wrong.
        /// </summary>
        ConfigurationBoostrapError
    }
}
