using System;
using BrariVan.Core.BOM.Rules;
namespace BrariVan.Core.Rules
{
    ///<summary>
    /// Base class for action executors.
    ///</summary>
    public abstract class ActionExecutor
    {
        ///<summary>
        /// Execute method.
        ///</summary>
        public abstract ExecutionResult Execute(BrariVan.Core.BOM.Rules.Action action, RuleArgs ruleArgs);

        ///<summary>
        /// The name of the executor.
        ///</summary>
        public virtual string Name { get { return this.GetType().Name; } }

        ///<summary>
        /// Creates an ActionExecutor instance.
        ///</summary>
        public ActionExecutor()
        {
        }
    }
}
