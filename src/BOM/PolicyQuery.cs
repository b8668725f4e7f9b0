namespace BrariVan.Core.BOM.Rules
{
    /// <summary>
    /// Selects the policies whose criteria equal the query's.
    /// </summary>
    public class PolicyQuery
    {
        private string _criteria;

        /// <summary>
        /// Creates a query for the given criteria.
        /// </summary>
        public PolicyQuery(string criteria)
        {
            _criteria = criteria;
        }

        /// <summary>
        /// The criteria the policies must have.
        /// </summary>
        public string Criteria
        {
            get { return _criteria; }
            set { _criteria = value; }
        }

        /// <summary>
        /// A new collection of the matching policies, in the order of the given collection.
        /// </summary>
        public RulesPolicyCollection FindPolicies(RulesPolicyCollection policies)
        {
            RulesPolicyCollection result = new RulesPolicyCollection();
            result.AddRange(policies.FindAll(policy => policy.Criteria == _criteria));
            return result;
        }

        /// <summary>
        /// True and the policy when exactly one policy matches; otherwise false and null.
        /// </summary>
        public bool TryGetPolicy(RulesPolicyCollection policies, out RulesPolicy resultPolicy)
        {
            RulesPolicyCollection matches = FindPolicies(policies);
            resultPolicy = matches.Count == 1 ? matches[0] : null;
            return resultPolicy != null;
        }
    }
}
