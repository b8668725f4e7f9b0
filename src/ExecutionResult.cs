/*
 * Records the outcome of running a policy, a rule or an action as a tree of results. Each node
 * names the component and its id, says whether it ran and succeeded, and flags failures anywhere
 * beneath it. AddChildResult links a child to its parent and raises the failure flag, which then
 * climbs toward the root.
 */
using System;
using System.Collections.Generic;

namespace BrariVan.Core.Rules
{
    [Serializable]
    public class ExecutionResult
    {
        private ExecutionResult _parent;

        public ExecutionResult Parent { get { return _parent; } }

        private string _policyComponentName = "";
        private int _policyComponentId;

        public string PolicyComponentName { get { return _policyComponentName; } }

        public int PolicyComponentId { get { return _policyComponentId; } }

        private ExecutionResultType _executionResultType;

        public ExecutionResultType ExecutionResultType { get { return _executionResultType; } }

        private string _executionSubject = "";

        public string ExecutionSubject { get { return _executionSubject; } set { _executionSubject = value; } }

        private bool _wasSuccess;
        private bool _wasExecuted;
        private bool _hasChildFailures;

        public bool WasSuccess { get { return _wasSuccess; } set { _wasSuccess = value; } }

        public bool WasExecuted { get { return _wasExecuted; } set { _wasExecuted = value; } }

        public bool HasChildFailures
        { 
            get 
            { 
                return _hasChildFailures; 
            } 
            set 
            { 
                // Any assignment also sets the parent's flag to true, and that assignment repeats
                // the step, so a flagged failure marks every ancestor.
                _hasChildFailures = value;
                if (this.Parent != null)
                {
                    this.Parent.HasChildFailures = true;
                }
            } 
        }

        private ICollection<ExecutionResult> _childResults = new List<ExecutionResult>();

        public ICollection<ExecutionResult> ChildResults { get { return _childResults; } }

        public ExecutionResult(string policyComponentName, int policyComponentId, ExecutionResultType executionResultType)
        {
            _policyComponentName = policyComponentName;
            _policyComponentId = policyComponentId;
            _executionResultType = executionResultType;
        }

        /// <summary>
        /// Used for skipped components; passing false for both flags gives a result that
        /// AddChildResult counts as a failure.
        /// </summary>
        public ExecutionResult(string policyComponentName, int policyComponentId, ExecutionResultType executionResultType, bool wasExecuted, bool wasSuccess)
            : this(policyComponentName, policyComponentId, executionResultType)
        {
            _wasExecuted = wasExecuted;
            _wasSuccess = wasSuccess;
        }

        public void AddChildResult(ExecutionResult childResult)
        {
            // The parent link is set first, so a failure flagged on this child later still reaches
            // this result and its ancestors.
            childResult._parent = this;
            // Any child without success, including a skipped one, counts as a failure, and so do
            // failures below a successful child.
            if (!childResult.WasSuccess || childResult.HasChildFailures)
            {
                this.HasChildFailures = true;
            }
            _childResults.Add(childResult);
        }
    }
}
