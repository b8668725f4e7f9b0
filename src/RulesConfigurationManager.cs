/*
 * Gives access to the rules component's configuration objects, creating each on first access and
 * returning the same instance afterwards. ContextsConfiguration reads every context from
 * configuration when it is built, so later configuration changes don't reach it through this
 * manager. The interval in OtherConfiguration, by contrast, is parsed again on each read.
 */
using System.Diagnostics;
using BrariVan.Core.Configuration;

namespace BrariVan.Core.Rules
{
    [DebuggerNonUserCode]
    public class RulesConfigurationManager
    {
        private ContextsConfiguration _contextsConfiguration;

        private ComponentDeploymentSpec _componentDeploymentSpec;

        private OtherRulesConfiguration _otherRulesConfiguration;

        public ContextsConfiguration ContextsConfiguration
        {
            get 
            {
                if (_contextsConfiguration == null)
                {
                    _contextsConfiguration = new ContextsConfiguration();
                }
                return _contextsConfiguration;
            }
        }

        ///<summary>
        /// Internal constructor
        ///</summary>
        internal RulesConfigurationManager()
        {
        }

        ///<summary>
        /// Component deployment specifications (name, assembly, factory)
        ///</summary>
        public virtual ComponentDeploymentSpec DeploymentSpec
        {
            get
            {
                if (_componentDeploymentSpec == null)
                {
                    _componentDeploymentSpec = new ComponentDeploymentSpec("BrariVan.Core.Rules");
                }
                return _componentDeploymentSpec;
            }
        }

        ///<summary>
        /// Other configuration
        ///</summary>
        public virtual OtherRulesConfiguration OtherConfiguration
        {
            get
            {
                if (_otherRulesConfiguration == null)
                {
                    _otherRulesConfiguration = new OtherRulesConfiguration();
                }
                return _otherRulesConfiguration;
            }
        }

        ///<summary>
        /// Saves the component configuration
        ///</summary>
        public void SaveConfiguration(ConfigurationSection componentRootSection)
        {
            // Saves under the same component name that DeploymentSpec and OtherRulesConfiguration
            // use.
            RampComponentConfiguration.SaveComponentConfiguration("BrariVan.Core.Rules", componentRootSection);
        }
    }
}
