using System;
using System.Collections.Generic;

namespace BrariVan.Core.BOM.Rules
{
    /// <summary>
    /// A policy of a context: the rules run when it is executed, and the criteria that select it.
    /// </summary>
    public class RulesPolicy
    {
        private int _id;
        private string _name;
        private string _context;
        private string _criteria;
        private int _matchingOrdinal;
        private bool _isActive = true;
        private DateTime _lastModifiedDate;
        private ICollection<Rule> _rules = new List<Rule>();

        /// <summary>
        /// The id given by the datastore.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// The name, unique in the context.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The context the policy belongs to.
        /// </summary>
        public string Context
        {
            get { return _context; }
            set { _context = value; }
        }

        /// <summary>
        /// The criteria a policy query selects the policy by.
        /// </summary>
        public string Criteria
        {
            get { return _criteria; }
            set { _criteria = value; }
        }

        /// <summary>
        /// The place of the policy among the matches of a query.
        /// </summary>
        public int MatchingOrdinal
        {
            get { return _matchingOrdinal; }
            set { _matchingOrdinal = value; }
        }

        /// <summary>
        /// False once the policy is deleted.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        /// <summary>
        /// When the policy was last stored, in local time.
        /// </summary>
        public DateTime LastModifiedDate
        {
            get { return _lastModifiedDate; }
            set { _lastModifiedDate = value; }
        }

        /// <summary>
        /// The rules of the policy, in the order they run.
        /// </summary>
        public ICollection<Rule> Rules
        {
            get { return _rules; }
            set { _rules = value; }
        }
    }
}
