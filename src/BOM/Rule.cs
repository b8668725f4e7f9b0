using System.Collections.Generic;

namespace BrariVan.Core.BOM.Rules
{
    /// <summary>
    /// A rule of a policy; its name selects the rule executor, and it holds the actions run when it executes.
    /// </summary>
    public class Rule
    {
        private int _id;
        private string _name;
        private bool _isEnabled = true;
        private ICollection<Action> _actions = new List<Action>();

        /// <summary>
        /// The id given by the datastore.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// The name; the rule executor is the one named after it.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// False when the rule is not to run.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        /// <summary>
        /// The actions of the rule, in the order they run.
        /// </summary>
        public ICollection<Action> Actions
        {
            get { return _actions; }
            set { _actions = value; }
        }
    }
}
