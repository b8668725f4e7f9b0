using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DAO.Rules
{
    /// <summary>
    /// Finds the policies of a context.
    /// </summary>
    public class PolicyComponentDAO
    {
        private static PolicyComponentDAO _instance = new PolicyComponentDAO();

        /// <summary>
        /// The shared instance.
        /// </summary>
        public static PolicyComponentDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// The active policies of the context, with their rules and actions.
        /// </summary>
        public RulesPolicyCollection FindEnabledPoliciesByContext(DBSession dbSession, string context)
        {
            return RulesPolicyDAO.Instance().Select(dbSession, "context = $value AND is_active = 1", context);
        }
    }
}
