// Stand-in for the framework's deployment settings of a component.
namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// The implementation and observer classes named in a component's configuration.
    /// </summary>
    public class ComponentDeploymentSpec
    {
        private string _implementationClass;
        private string _observerClass;

        /// <summary>
        /// Reads the deployment settings of a component.
        /// </summary>
        public ComponentDeploymentSpec(string componentName)
        {
            ConfigurationSection configuration = RampComponentConfiguration.GetComponentConfiguration(componentName);
            _implementationClass = configuration.GetStringParameterValue("implementationClass");
            _observerClass = configuration.GetStringParameterValue("observerClass");
        }

        /// <summary>
        /// The assembly-qualified name of the implementation class.
        /// </summary>
        public string ImplementationClass
        {
            get { return _implementationClass; }
            set { _implementationClass = value; }
        }

        /// <summary>
        /// The assembly-qualified name of the observer class, or empty when there is none.
        /// </summary>
        public string ObserverClass
        {
            get { return _observerClass; }
            set { _observerClass = value; }
        }
    }
}
