using Action = BrariVan.Core.BOM.Rules.Action;

namespace BrariVan.Core.Rules.Tests.Module
{
    /// <summary>
    /// Runs every action named "Notify"; its subject is the reason of the execution.
    /// </summary>
    public class NotifyActionExecutor : ActionExecutor
    {
        /// <inheritdoc />
        public override ExecutionResult Execute(Action action, RuleArgs ruleArgs)
        {
            ExecutionResult result = new ExecutionResult(action.Name, action.Id, ExecutionResultType.Action, true, true);
            result.ExecutionSubject = "notified for " + ruleArgs.ExecutionReason;
            return result;
        }
    }
}
