using BrariVan.Core.BOM.Rules;

namespace BrariVan.Core.Rules.Tests.Module
{
    /// <summary>
    /// Skips every rule named "Skip".
    /// </summary>
    public class SkipRuleExecutor : RuleExecutor
    {
        /// <inheritdoc />
        public override bool ShouldExecute(Rule rule, RuleArgs ruleArgs)
        {
            return false;
        }
    }
}
