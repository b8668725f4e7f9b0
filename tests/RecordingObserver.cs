/*
 * Records each policy hook that the rules component calls on its observer, as one line of text, in
 * the order the calls arrive, so tests can check which hooks ran and with what arguments. Every
 * override passes its hook name and arguments to Record. Record turns each argument into short
 * text and appends the line to the list that Calls returns. The lookup and duplicate hooks with
 * out parameters always set them to null.
 */
using System.Collections.Generic;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.Rules.Tests
{
    /// <summary>
    /// The tests' observer: it records each call it hears, with its arguments.
    /// </summary>
    public class RecordingObserver : AbstractRulesObserver
    {
        /// <summary>
        /// Gets one entry per hook call and is never trimmed in this class. Calls returns this same
        /// list, so a test can read it or clear it between steps.
        /// </summary>
        private List<string> _calls = new List<string>();

        /// <summary>
        /// The calls heard, as "Name(argument, ...)"; a policy is named by its name, a query by its criteria.
        /// </summary>
        public List<string> Calls
        {
            get { return _calls; }
        }

        /// <inheritdoc />
        public override void PreExecutePolicy(string context, int policyId, RuleArgs ruleArgs)
        {
            // All three PreExecutePolicy overloads record the same name, so only their argument
            // texts tell them apart. For example, policy id 5 in context Orders gives
            // "PreExecutePolicy(Orders, 5, RuleArgs)", while the query overload puts the criteria
            // last.
            Record("PreExecutePolicy", context, policyId, ruleArgs);
        }

        /// <inheritdoc />
        public override void PostExecutePolicy(string context, int policyId, RuleArgs ruleArgs)
        {
            Record("PostExecutePolicy", context, policyId, ruleArgs);
        }

        /// <inheritdoc />
        public override void PreExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
            // A policy is recorded by its Name alone, so two policies with the same name give the
            // same line.
            Record("PreExecutePolicy", policy, ruleArgs);
        }

        /// <inheritdoc />
        public override void PostExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
            Record("PostExecutePolicy", policy, ruleArgs);
        }

        /// <inheritdoc />
        public override void PreExecutePolicy(string context, RuleArgs ruleArgs, PolicyQuery policyQuery)
        {
            Record("PreExecutePolicy", context, ruleArgs, policyQuery);
        }

        /// <inheritdoc />
        public override void PostExecutePolicy(string context, RuleArgs ruleArgs, PolicyQuery policyQuery)
        {
            Record("PostExecutePolicy", context, ruleArgs, policyQuery);
        }

        /// <inheritdoc />
        public override void PreFindPolicies(DBSession dbSession, string context, PolicyQuery policyQuery)
        {
            // The session is recorded only by its type name. Context Orders and criteria x give
            // "PreFindPolicies(DBSession, Orders, x)".
            Record("PreFindPolicies", dbSession, context, policyQuery);
        }

        /// <inheritdoc />
        public override void PostFindPolicies(DBSession dbSession, string context, PolicyQuery policyQuery)
        {
            Record("PostFindPolicies", dbSession, context, policyQuery);
        }

        /// <inheritdoc />
        public override void PreTryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy)
        {
            // C# requires an out parameter to be assigned before the method returns. This observer
            // always sets it to null, then records the call.
            resultPolicy = null;
            Record("PreTryGetPolicy", dbSession, context, policyQuery);
        }

        /// <inheritdoc />
        public override void PostTryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy)
        {
            resultPolicy = null;
            Record("PostTryGetPolicy", dbSession, context, policyQuery);
        }

        /// <inheritdoc />
        public override void PrePersistPolicy(DBSession dbSession, RulesPolicy policy)
        {
            Record("PrePersistPolicy", dbSession, policy);
        }

        /// <inheritdoc />
        public override void PostPersistPolicy(DBSession dbSession, RulesPolicy policy)
        {
            Record("PostPersistPolicy", dbSession, policy);
        }

        /// <inheritdoc />
        public override void PreDeletePolicy(DBSession dbSesion, RulesPolicy policy)
        {
            Record("PreDeletePolicy", dbSesion, policy);
        }

        /// <inheritdoc />
        public override void PostDeletePolicy(DBSession dbSesion, RulesPolicy policy)
        {
            Record("PostDeletePolicy", dbSesion, policy);
        }

        /// <inheritdoc />
        public override void PreCreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            Record("PreCreatePolicy", dbSession, policy);
        }

        /// <inheritdoc />
        public override void PostCreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            Record("PostCreatePolicy", dbSession, policy);
        }

        /// <inheritdoc />
        public override void PreIsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy)
        {
            // As in the lookup hooks, duplicatePolicy must be assigned, and this observer sets it
            // to null.
            duplicatePolicy = null;
            Record("PreIsDuplicatePolicyCriteria", dbSession, policy);
        }

        /// <inheritdoc />
        public override void PostIsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy)
        {
            duplicatePolicy = null;
            Record("PostIsDuplicatePolicyCriteria", dbSession, policy);
        }

        /// <inheritdoc />
        public override void PreIsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy)
        {
            Record("PreIsDuplicatePolicyName", dbSession, policy);
        }

        /// <inheritdoc />
        public override void PostIsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy)
        {
            Record("PostIsDuplicatePolicyName", dbSession, policy);
        }

        /// <inheritdoc />
        public override void PreHavePoliciesBeenCreated(DBSession dbSession, string context)
        {
            // Only the session and the context are recorded, e.g.
            // "PreHavePoliciesBeenCreated(DBSession, Orders)".
            Record("PreHavePoliciesBeenCreated", dbSession, context);
        }

        /// <inheritdoc />
        public override void PostHavePoliciesBeenCreated(DBSession dbSession, string context)
        {
            Record("PostHavePoliciesBeenCreated", dbSession, context);
        }

        /// <inheritdoc />
        public override void PreForcePolicyCacheStaleCheck(string context)
        {
            Record("PreForcePolicyCacheStaleCheck", context);
        }

        /// <inheritdoc />
        public override void PostForcePolicyCacheStaleCheck(string context)
        {
            Record("PostForcePolicyCacheStaleCheck", context);
        }

        /// <summary>
        /// The params array holds the arguments boxed, in the order the hook passed them. The line
        /// is the hook name followed by their texts, joined with ", " inside parentheses.
        /// </summary>
        private void Record(string name, params object[] arguments)
        {
            List<string> texts = new List<string>();
            foreach (object argument in arguments)
            {
                // The arms are tried from top to bottom. A policy gives its Name, a query its
                // Criteria, and a string or int its ToString text. Anything else, such as
                // DBSession or RuleArgs, gives its type name. A null argument matches no type
                // pattern and falls to the discard arm, where GetType throws
                // NullReferenceException, so every hook argument must be non-null.
                texts.Add(argument switch
                {
                    RulesPolicy policy => policy.Name,
                    PolicyQuery policyQuery => policyQuery.Criteria,
                    string or int => argument.ToString(),
                    _ => argument.GetType().Name
                });
            }
            // string.Join writes a null Name or Criteria as empty text, e.g.
            // "PrePersistPolicy(DBSession, )".
            _calls.Add(name + "(" + string.Join(", ", texts) + ")");
        }
    }
}
