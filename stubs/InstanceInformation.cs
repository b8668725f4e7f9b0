// Stand-in for the framework's description of a running component instance.
namespace BrariVan.Framework.Component
{
    /// <summary>
    /// The name of a component and the host it runs on.
    /// </summary>
    public class InstanceInformation
    {
        private string _componentName;
        private string _host;

        /// <summary>
        /// Creates the information of a component running on a host.
        /// </summary>
        public InstanceInformation(string componentName, string host)
        {
            _componentName = componentName;
            _host = host;
        }

        /// <summary>
        /// The component's name.
        /// </summary>
        public string ComponentName
        {
            get { return _componentName; }
            set { _componentName = value; }
        }

        /// <summary>
        /// The host the component runs on.
        /// </summary>
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }
    }
}
