/*
 * Pairs a context name with its rule modules keyed by module name; the constructor keeps the
 * dictionary it is given rather than copying it, replacing the empty one the field starts with.
 */
using System;
using System.Collections.Generic;
namespace BrariVan.Core.Rules
{
    public class Context
    {
        private String _name;

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
        private IDictionary<String, RuleModule> _ruleModules = new Dictionary<String, RuleModule>();

        public IDictionary<String, RuleModule> RuleModules
        {
            get { return _ruleModules; }
            set { _ruleModules = value; }
        }

        public Context(String name, IDictionary<String, RuleModule> ruleModules)
        {
            _name = name;
            _ruleModules = ruleModules;
        }

    }
}
