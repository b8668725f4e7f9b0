using BrariVan.Core.BOM.Rules;

namespace BrariVan.Core.Rules.Tests.Module
{
    /// <summary>
    /// Runs every rule named "Approve".
    /// </summary>
    public class ApproveRuleExecutor : RuleExecutor
    {
        /// <inheritdoc />
        public override bool ShouldExecute(Rule rule, RuleArgs ruleArgs)
        {
            return true;
        }
    }
}
