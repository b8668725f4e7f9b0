/*
 * Routes each call of the rules component to the ContextAuthority that GetContextAuthority returns
 * for a context and the caller's credentials. The context comes either from a parameter or from
 * the policy's Context. The duplicate checks and HavePoliciesBeenCreated bypass the authority and
 * read the context's active policies straight through PolicyComponentDAO on the given session.
 * CreatePolicy combines both paths: it runs the two checks against the datastore and only then
 * hands the policy to the authority.
 */
using System;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.Rules
{
    /// <summary>
    /// The secure implementation of the <see cref="Rules"/> component: each call goes to the
    /// <see cref="ContextAuthority"/> of its context. It keeps no state of its own.
    /// </summary>
    public class RulesImpl : IRulesSecureDelegator
    {
        #region API implementation...

        /// <inheritdoc />
        public ExecutionResult ExecutePolicy(SecurityCredentials credentials, string context, int policyId, RuleArgs ruleArgs)
        {
            ContextAuthority authority = ContextAuthority.GetContextAuthority(context, credentials);
            RulesPolicy policy = authority.GetPolicy(policyId);
            if (policy == null)
            {
                // An unknown id yields a Policy result with an empty name and the requested id,
                // instead of an exception.
                return new ExecutionResult(String.Empty, policyId, ExecutionResultType.Policy, false, false);
            }
            return authority.ExecutePolicy(policy, ruleArgs);
        }

        /// <inheritdoc />
        public ExecutionResult ExecutePolicy(SecurityCredentials credentials, RulesPolicy policy, RuleArgs ruleArgs)
        {
            // The context is taken from the policy, so a null policy throws NullReferenceException
            // before any authority is reached.
            return ContextAuthority.GetContextAuthority(policy.Context, credentials).ExecutePolicy(policy, ruleArgs);
        }

        /// <inheritdoc />
        public ExecutionResult ExecutePolicy(SecurityCredentials credentials, string context, RuleArgs ruleArgs, PolicyQuery policyQuery)
        {
            ContextAuthority authority = ContextAuthority.GetContextAuthority(context, credentials);
            RulesPolicy policy;
            if (!authority.TryGetPolicy(policyQuery, out policy))
            {
                // When the authority finds no policy for the query there is no id to report, so 0
                // is used.
                return new ExecutionResult(String.Empty, 0, ExecutionResultType.Policy, false, false);
            }
            return authority.ExecutePolicy(policy, ruleArgs);
        }

        /// <inheritdoc />
        public RulesPolicyCollection FindPolicies(SecurityCredentials credentials, DBSession dbSession, string context, PolicyQuery policyQuery)
        {
            return ContextAuthority.GetContextAuthority(context, credentials).FindPolicies(policyQuery);
        }

        /// <inheritdoc />
        public bool TryGetPolicy(SecurityCredentials credentials, DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy)
        {
            return ContextAuthority.GetContextAuthority(context, credentials).TryGetPolicy(policyQuery, out resultPolicy);
        }

        /// <inheritdoc />
        public void PersistPolicy(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy)
        {
            ContextAuthority.GetContextAuthority(policy.Context, credentials).PersistPolicy(dbSession, policy);
        }

        /// <inheritdoc />
        public void DeletePolicy(SecurityCredentials credentials, DBSession dbSesion, RulesPolicy policy)
        {
            ContextAuthority.GetContextAuthority(policy.Context, credentials).DeletePolicy(dbSesion, policy);
        }

        /// <inheritdoc />
        public RulesPolicy CreatePolicy(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy)
        {
            RulesPolicy duplicatePolicy;
            // The name check runs first, and when it finds a duplicate, || skips the criteria
            // check; otherwise each check loads the active policies of the context. For example,
            // with Express stored under "priority=high", creating Standard with "priority=high"
            // passes the name check, fails the criteria check and throws DuplicatePolicy carrying
            // "Standard".
            if (IsDuplicatePolicyName(credentials, dbSession, policy) ||
                IsDuplicatePolicyCriteria(credentials, dbSession, policy, out duplicatePolicy))
            {
                throw new RulesException(ErrorCode.DuplicatePolicy, policy.Name);
            }
            return ContextAuthority.GetContextAuthority(policy.Context, credentials).CreatePolicy(dbSession, policy);
        }

        /// <inheritdoc />
        public bool IsDuplicatePolicyCriteria(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy)
        {
            // Only active policies are read, so the name and criteria of a deleted policy may be
            // reused.
            RulesPolicyCollection policies = PolicyComponentDAO.Instance().FindEnabledPoliciesByContext(dbSession, policy.Context);
            // Criteria are compared with string ==, so two null criteria also match. Find returns
            // the first other policy in id order, or null, since Select sorts by id and FindAll
            // keeps that order.
            duplicatePolicy = new PolicyQuery(policy.Criteria).FindPolicies(policies).Find(other => other.Id != policy.Id);
            return duplicatePolicy != null;
        }

        /// <inheritdoc />
        public bool IsDuplicatePolicyName(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy)
        {
            RulesPolicyCollection policies = PolicyComponentDAO.Instance().FindEnabledPoliciesByContext(dbSession, policy.Context);
            // Names are compared with ==, which is ordinal and case-sensitive, so "Express" and
            // "express" are not duplicates. Skipping the policy's own Id lets a stored policy be
            // checked against the others without matching itself.
            return policies.Exists(other => other.Id != policy.Id && other.Name == policy.Name);
        }

        /// <inheritdoc />
        public bool HavePoliciesBeenCreated(SecurityCredentials credentials, DBSession dbSession, string context)
        {
            // Deleted policies are not counted, since the DAO reads only active ones.
            return PolicyComponentDAO.Instance().FindEnabledPoliciesByContext(dbSession, context).Count > 0;
        }

        /// <inheritdoc />
        public void ForcePolicyCacheStaleCheck(SecurityCredentials credentials, string context)
        {
            ContextAuthority.GetContextAuthority(context, credentials).ForcePolicyCacheStaleCheck();
        }

        #endregion

        #region IComponent interface implementation ...

        /// <inheritdoc />
        public InstanceInformation GetInstanceInformation()
        {
            // Reports the component name "Rules" together with the name of the machine it runs on.
            return new InstanceInformation("Rules", Environment.MachineName);
        }

        /// <inheritdoc />
        public void OnInit(object initData)
        {
            // This implementation keeps no state, so the life cycle calls have nothing to do.
        }

        /// <inheritdoc />
        public void OnReinit(object initData)
        {
        }

        /// <inheritdoc />
        public void OnRegister()
        {
        }

        /// <inheritdoc />
        public void OnDispose()
        {
        }

        /// <inheritdoc />
        public void OnRelease()
        {
        }

        /// <inheritdoc />
        public void Dispose()
        {
        }

        #endregion
    }
}
