using Action = BrariVan.Core.BOM.Rules.Action;

namespace BrariVan.Core.Rules.Example.Module
{
    /// <summary>
    /// Runs the actions named "Label": it prints a shipping label.
    /// </summary>
    public class LabelActionExecutor : ActionExecutor
    {
        /// <inheritdoc />
        public override ExecutionResult Execute(Action action, RuleArgs ruleArgs)
        {
            ExecutionResult result = new ExecutionResult(action.Name, action.Id, ExecutionResultType.Action, true, true);
            result.ExecutionSubject = "label " + action.Id + " printed (" + ruleArgs.ExecutionReason + ")";
            return result;
        }
    }
}
