using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.Component;
using System;

namespace BrariVan.Core.Rules
{
    /// <summary>
    /// An interface to define the contract between the <see cref="Rules"/> component and
    /// delegated implementations.
    /// </summary>
    /// <roseuid>61E096510199</roseuid>
    public interface IRulesSecureDelegator : IDisposable
    {
        /// <inheritdoc />
        InstanceInformation GetInstanceInformation();

        /// <inheritdoc />
        ExecutionResult ExecutePolicy(SecurityCredentials credentials, string context, int policyId, RuleArgs ruleArgs);

        /// <inheritdoc />
        ExecutionResult ExecutePolicy(SecurityCredentials credentials, RulesPolicy policy, RuleArgs ruleArgs);

        /// <inheritdoc />
        ExecutionResult ExecutePolicy(SecurityCredentials credentials, string context, RuleArgs ruleArgs, PolicyQuery policyQuery);

        /// <inheritdoc />
        RulesPolicyCollection FindPolicies(SecurityCredentials credentials, DBSession dbSession, string context, PolicyQuery policyQuery);

        /// <inheritdoc />
        bool TryGetPolicy(SecurityCredentials credentials, DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy);

        /// <inheritdoc />
        void PersistPolicy(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy);

        /// <inheritdoc />
        void DeletePolicy(SecurityCredentials credentials, DBSession dbSesion, RulesPolicy policy);

        /// <inheritdoc />
        RulesPolicy CreatePolicy(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy);

        /// <inheritdoc />
        bool IsDuplicatePolicyCriteria(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy);

        /// <inheritdoc />
        bool IsDuplicatePolicyName(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy);

        /// <inheritdoc />
        bool HavePoliciesBeenCreated(SecurityCredentials credentials, DBSession dbSession, string context);

        /// <inheritdoc />
        void ForcePolicyCacheStaleCheck(SecurityCredentials credentials, string context);

        /// <inheritdoc />
        void OnInit(object initData);

        /// <inheritdoc />
        void OnReinit(object initData);

        /// <inheritdoc />
        void OnRegister();

        /// <inheritdoc />
        void OnDispose();

        /// <inheritdoc />
        void OnRelease();
    }
}
