/*
 * Holds one configured rule module: a name, an assembly name given to Assembly.Load, and a
 * namespace that a type's namespace must equal exactly for ContextAuthority to create it as the
 * context's authority.
 */
using System;

namespace BrariVan.Core.Rules
{
    public class RuleModule
    {
        public RuleModule(String name, String assembly, String namespaceName)
        {
            _name = name;
            _assembly = assembly;
            _namespace = namespaceName;
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _assembly;

        public string Assembly
        {
            get { return _assembly; }
            set { _assembly = value; }
        }

        private string _namespace;

        public string Namespace
        {
            get { return _namespace; }
            set { _namespace = value; }
        }

    }
}
