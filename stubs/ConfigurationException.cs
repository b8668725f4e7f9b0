// Stand-in for the framework's configuration exception.
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// Thrown when the configuration does not allow a component to start.
    /// </summary>
    public class ConfigurationException : BaseException
    {
        private ConfigurationErrorCode _configurationErrorCode;

        /// <summary>
        /// Creates the exception for a configuration error code and a message.
        /// </summary>
        public ConfigurationException(ConfigurationErrorCode code, string message) :
            base(code + ": " + message)
        {
            _configurationErrorCode = code;
        }

        /// <summary>
        /// The configuration error code.
        /// </summary>
        public ConfigurationErrorCode ConfigurationErrorCode
        {
            get { return _configurationErrorCode; }
            set { _configurationErrorCode = value; }
        }
    }
}
