using System;
using System.Collections.Generic;
using BrariVan.Core.Configuration;


namespace BrariVan.Core.Rules
{
    /// <summary>
    /// Maps each configured context name to its rule modules; it is filled once, when the instance
    /// is built, from the Contexts configuration section.
    /// </summary>
    public class ContextsConfiguration
    {
        private IDictionary<String, Context> _contexts = new Dictionary<String, Context>();

        private const String ContextsSectionName = "Contexts";
        private const String AssemblyParameterName = "Assembly";
        private const String NamespaceParameterName = "Namespace";

        ///<summary>
        /// The constructor
        ///</summary>
        internal ContextsConfiguration()
        {
            // Contexts are read eagerly, so a malformed section fails here rather than on first
            // lookup.
            Initialize();
        }

        ///<summary>
        /// A method to get back a context from the underlying list
        /// It takes a parameter for a context name and returns a Context for that name
        ///</summary>
        public Context GetContext(String context)
        {
            // Throws KeyNotFoundException for a context name absent from configuration; there is
            // no fallback context.
            return _contexts[context];
        }

        ///<summary>
        /// The method that initializes a list of contexts 
        ///</summary>
        public void Initialize()
        {
            ConfigurationSection contextsSection = Rules.Configuration.GetSubsection(ContextsSectionName);
            // Each subsection of Contexts is one context, and each of its subsections is one rule
            // module, keyed by the subsection name.
            foreach (ConfigurationSection contextSection in contextsSection.GetSubsections().Values)
            {
                IDictionary<string, RuleModule> ruleModules = new Dictionary<String, RuleModule>();
                foreach (ConfigurationSection ruleModuleSection in contextSection.GetSubsections().Values)
                {
                    String ruleModuleName = ruleModuleSection.Name;
                    String assemblyName = ruleModuleSection.GetStringParameterValue(AssemblyParameterName);
                    String namespaceName = ruleModuleSection.GetStringParameterValue(NamespaceParameterName);
                    RuleModule ruleModule = new RuleModule(ruleModuleName, assemblyName, namespaceName);
                    // Two modules with the same name in one context make Add throw, which aborts
                    // the whole initialization.
                    ruleModules.Add(ruleModuleName, ruleModule);
                }
                String contextName = contextSection.Name;
                Context context = new Context(contextName, ruleModules);
                // Calling Initialize a second time adds the same context names again and throws,
                // since _contexts is never cleared.
                _contexts.Add(contextName, context);
            }
        }
    }
}
