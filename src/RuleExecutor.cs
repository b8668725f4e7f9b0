/*
 * Base for rule executors: subclasses decide through ShouldExecute whether a rule runs. The
 * default Execute runs each enabled action of an enabled rule through the action executor named
 * after it, adding one child result per action.
 */
using System;
using System.Collections.Generic;
using BrariVan.Core.BOM.Rules;

namespace BrariVan.Core.Rules
{
    ///<summary>
    /// RuleExecutor Object
    ///</summary>
	public abstract class RuleExecutor
	{
        /// <summary>RuleExecutor protected constructor
        /// </summary>
        protected RuleExecutor()
        {
        }

        public abstract bool ShouldExecute(BrariVan.Core.BOM.Rules.Rule rule, RuleArgs ruleArgs);

        public virtual string Name { get { return this.GetType().Name; } }

		///<summary>
		/// Public Execute method
		///</summary>
		public virtual ExecutionResult Execute(BrariVan.Core.BOM.Rules.Rule rule, RuleArgs ruleArgs, IDictionary<String, ActionExecutor> actionExecutors)
		{
            ExecutionResult result = new ExecutionResult(rule.Name, rule.Id, ExecutionResultType.Rule);

            // A disabled rule returns a result that is neither executed nor successful and has no
            // children.
            if (rule.IsEnabled)
            {
                ICollection<BrariVan.Core.BOM.Rules.Action> actions = rule.Actions;

                result.WasExecuted = true;
                foreach (BrariVan.Core.BOM.Rules.Action action in actions)
                {
                    if (action.IsEnabled)
                    {
                        // An action named Notify looks up NotifyActionExecutor; an unknown name
                        // makes the indexer throw KeyNotFoundException.
                        String actionExecutorName = action.Name + typeof(ActionExecutor).Name;
                        ActionExecutor actionExecutor = actionExecutors[actionExecutorName];
                        ExecutionResult actionResult = actionExecutor.Execute(action, ruleArgs);
                        result.AddChildResult(actionResult);
                    }
                    else
                    {
                        ExecutionResult actionResult = new ExecutionResult(action.Name, action.Id, ExecutionResultType.Action, false, false);
                        result.AddChildResult(actionResult);
                    }
                }
                // Success is set once every action has been handled, whatever the actions
                // returned; their failures show only in HasChildFailures.
                result.WasSuccess = true;
            }

			return result;
		}
	}
}
