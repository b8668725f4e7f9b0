using BrariVan.Core.BOM.Rules;

namespace BrariVan.Core.Rules.Example.Module
{
    /// <summary>
    /// Runs the rules named "Dispatch", except when a policy is only being monitored.
    /// </summary>
    public class DispatchRuleExecutor : RuleExecutor
    {
        /// <inheritdoc />
        public override bool ShouldExecute(Rule rule, RuleArgs ruleArgs)
        {
            return ruleArgs.ExecutionReason != ExecutionReason.Monitoring;
        }
    }
}
