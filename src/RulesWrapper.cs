/*
 * Forwards every Rules call to a secure delegator created from the configured implementation
 * class, passing along the credentials captured at initialization. Each API method calls the
 * observer's Pre hook, then the delegator, then the Post hook, and returns the delegator's result;
 * OnInit must run first because it creates the delegator and stores the credentials. Lifecycle
 * calls are passed to the delegator, and Dispose clears the delegator, credentials and observer
 * reference so the instance stops forwarding. Release and dispose failures are swallowed and
 * logged once per run of failures across all instances.
 */
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.Component;
using BrariVan.Utility.Common.Logging;
using System;

namespace BrariVan.Core.Rules
{
    /// <summary>
    ///	A Remote Gateway of the <see cref="Rules"/> component.
    /// </summary>
    /// <roseuid>51B05C5100BC</roseuid>
    public class RulesWrapper : Rules
    {
        #region API wrapper...

        /// <inheritdoc />
        public override ExecutionResult ExecutePolicy(string context, int policyId, RuleArgs ruleArgs)
        {
            if (Observer != null)
            {
                Observer.PreExecutePolicy(context, policyId, ruleArgs);
            }
            // If the delegator throws, the exception propagates and the Post hook is not called,
            // so observers see a Pre without a matching Post; the other API methods behave the
            // same way.
            ExecutionResult result = SecureDelegator.ExecutePolicy(_credentials, context, policyId, ruleArgs);
            if (Observer != null)
            {
                Observer.PostExecutePolicy(context, policyId, ruleArgs);
            }
            return result;
        }

        /// <inheritdoc />
        public override ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
            if (Observer != null)
            {
                Observer.PreExecutePolicy(policy, ruleArgs);
            }
            ExecutionResult result = SecureDelegator.ExecutePolicy(_credentials, policy, ruleArgs);
            if (Observer != null)
            {
                Observer.PostExecutePolicy(policy, ruleArgs);
            }
            return result;
        }

        /// <inheritdoc />
        public override ExecutionResult ExecutePolicy(string context, RuleArgs ruleArgs, PolicyQuery policyQuery)
        {
            if (Observer != null)
            {
                Observer.PreExecutePolicy(context, ruleArgs, policyQuery);
            }
            ExecutionResult result = SecureDelegator.ExecutePolicy(_credentials, context, ruleArgs, policyQuery);
            if (Observer != null)
            {
                Observer.PostExecutePolicy(context, ruleArgs, policyQuery);
            }
            return result;
        }

        /// <inheritdoc />
        public override RulesPolicyCollection FindPolicies(DBSession dbSession, string context, PolicyQuery policyQuery)
        {
            if (Observer != null)
            {
                Observer.PreFindPolicies(dbSession, context, policyQuery);
            }
            RulesPolicyCollection result = SecureDelegator.FindPolicies(_credentials, dbSession, context, policyQuery);
            if (Observer != null)
            {
                Observer.PostFindPolicies(dbSession, context, policyQuery);
            }
            return result;
        }

        /// <inheritdoc />
        public override bool TryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy)
        {
            if (Observer != null)
            {
                // The observer's out value lands in resultPolicy, but the delegator call below
                // always overwrites it, so an observer cannot change what the caller receives.
                Observer.PreTryGetPolicy(dbSession, context, policyQuery, out resultPolicy);
            }
            bool result = SecureDelegator.TryGetPolicy(_credentials, dbSession, context, policyQuery, out resultPolicy);
            if (Observer != null)
            {
                RulesPolicy observedPolicy;
                // The Post hook writes into a local that is then dropped, keeping the delegator's
                // result intact.
                Observer.PostTryGetPolicy(dbSession, context, policyQuery, out observedPolicy);
            }
            return result;
        }

        /// <inheritdoc />
        public override void PersistPolicy(DBSession dbSession, RulesPolicy policy)
        {
            if (Observer != null)
            {
                Observer.PrePersistPolicy(dbSession, policy);
            }
            SecureDelegator.PersistPolicy(_credentials, dbSession, policy);
            if (Observer != null)
            {
                Observer.PostPersistPolicy(dbSession, policy);
            }
        }

        /// <inheritdoc />
        public override void DeletePolicy(DBSession dbSesion, RulesPolicy policy)
        {
            if (Observer != null)
            {
                Observer.PreDeletePolicy(dbSesion, policy);
            }
            SecureDelegator.DeletePolicy(_credentials, dbSesion, policy);
            if (Observer != null)
            {
                Observer.PostDeletePolicy(dbSesion, policy);
            }
        }

        /// <inheritdoc />
        public override RulesPolicy CreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            if (Observer != null)
            {
                Observer.PreCreatePolicy(dbSession, policy);
            }
            RulesPolicy result = SecureDelegator.CreatePolicy(_credentials, dbSession, policy);
            if (Observer != null)
            {
                // The Post hook receives the policy passed in, not the created policy returned by
                // the delegator.
                Observer.PostCreatePolicy(dbSession, policy);
            }
            return result;
        }

        /// <inheritdoc />
        public override bool IsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy)
        {
            if (Observer != null)
            {
                // Same pattern as TryGetPolicy: the delegator overwrites the value the Pre hook
                // assigned.
                Observer.PreIsDuplicatePolicyCriteria(dbSession, policy, out duplicatePolicy);
            }
            bool result = SecureDelegator.IsDuplicatePolicyCriteria(_credentials, dbSession, policy, out duplicatePolicy);
            if (Observer != null)
            {
                RulesPolicy observedPolicy;
                // The observer's value is discarded so duplicatePolicy stays as the delegator set
                // it.
                Observer.PostIsDuplicatePolicyCriteria(dbSession, policy, out observedPolicy);
            }
            return result;
        }

        /// <inheritdoc />
        public override bool IsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy)
        {
            if (Observer != null)
            {
                Observer.PreIsDuplicatePolicyName(dbSession, policy);
            }
            bool result = SecureDelegator.IsDuplicatePolicyName(_credentials, dbSession, policy);
            if (Observer != null)
            {
                Observer.PostIsDuplicatePolicyName(dbSession, policy);
            }
            return result;
        }

        /// <inheritdoc />
        public override bool HavePoliciesBeenCreated(DBSession dbSession, string context)
        {
            if (Observer != null)
            {
                Observer.PreHavePoliciesBeenCreated(dbSession, context);
            }
            bool result = SecureDelegator.HavePoliciesBeenCreated(_credentials, dbSession, context);
            if (Observer != null)
            {
                Observer.PostHavePoliciesBeenCreated(dbSession, context);
            }
            return result;
        }

        /// <inheritdoc />
        public override void ForcePolicyCacheStaleCheck(string context)
        {
            if (Observer != null)
            {
                Observer.PreForcePolicyCacheStaleCheck(context);
            }
            SecureDelegator.ForcePolicyCacheStaleCheck(_credentials, context);
            if (Observer != null)
            {
                Observer.PostForcePolicyCacheStaleCheck(context);
            }
        }

        #endregion

        #region IComponent interface implementation ...

        /// <inheritdoc />
        public override void OnInit(object initData)
        {
            // The init data must be SecurityCredentials or null; any other object throws
            // InvalidCastException here.
            _credentials = (SecurityCredentials)initData;
            // Loads the implementation class exactly as configured, the same name the factory
            // rewrote to find this wrapper's type; if the type cannot be resolved, Type.GetType
            // returns null and Activator.CreateInstance then throws ArgumentNullException.
            Type implementationClassType = Type.GetType(Rules.ConfigurationManager.DeploymentSpec.ImplementationClass);
            // The created type must implement IRulesSecureDelegator or the cast throws.
            SecureDelegator = (IRulesSecureDelegator)Activator.CreateInstance(implementationClassType);
        }

        /// <inheritdoc />
        public override void OnReinit(object initData)
        {
            // Reinit and register are skipped before OnInit has set the delegator or after Dispose
            // has cleared it.
            if (SecureDelegator != null)
            {
                SecureDelegator.OnReinit(initData);
            }
        }

        /// <inheritdoc />
        public override void OnDispose()
        {
            // Dispose does the delegator cleanup, so both entry points behave the same.
            this.Dispose();
        }

        /// <inheritdoc />
        public override void OnRegister()
        {
            if (SecureDelegator != null)
            {
                SecureDelegator.OnRegister();
            }
        }

        /// <inheritdoc />
        public override void OnRelease()
        {
            try
            {
                // Without a delegator, for example after Dispose, this call throws and is handled
                // by the catch below.
                SecureDelegator.OnRelease();
                // A success re-arms the shared flag; the first failure after a success logs a
                // warning and disarms it, so three failed releases in a row across any wrappers
                // produce one warning, and a failure after a later success logs again.
                _logOnReleaseError = true;
            }
            catch (Exception ex)
            {
                if (_logOnReleaseError)
                {
                    Log.Warn(Rules.ServiceLoggingCategory, "Problems releasing Secure Delegator. Details: " + ex.Message);
                    _logOnReleaseError = false;
                }
            }
        }

        /// <summary>
        /// This is static, so the log-once state is shared by all wrapper instances.
        /// </summary>
        private static bool _logOnReleaseError = true;

        /// <inheritdoc/>
        public override void Dispose()
        {
            // Since we're in a dispose scenario lets suppress any possible errors...

            try
            {
                // A missing delegator is not an error here, so Dispose can be called more than
                // once.
                if (SecureDelegator != null)
                {
                    SecureDelegator.OnDispose();
                    _logOnDisposeError = true;
                }
            }
            catch (Exception ex)
            {
                // Same log-once rule as OnRelease, with its own flag, so release and dispose
                // failures are tracked separately.
                if (_logOnDisposeError)
                {
                    Log.Warn(Rules.ServiceLoggingCategory, "Problems disposing Secure Delegator. Details: " + ex.Message);
                    _logOnDisposeError = false;
                }
            }
            finally
            {
                // Runs even when OnDispose throws, so the instance keeps no reference to a
                // delegator that failed to dispose; only this instance's observer reference is
                // cleared, not the one the factory shares.
                SecureDelegator = null;
                _credentials = null;
                _observer = null;
            }
        }

        private static bool _logOnDisposeError = true;

        /// <inheritdoc />
        public override InstanceInformation GetInstanceInformation()
        {
            // This needs OnInit to have run and Dispose not yet to have cleared the delegator.
            return SecureDelegator.GetInstanceInformation();
        }

        #endregion

        #region Properties...

        /// <summary>
        /// Gets or sets the secure delegator the calls are forwarded to.
        /// </summary>
        /// <value>
        /// Secure delegator of this gateway.
        /// </value>
        /// <roseuid>51AA7057024C</roseuid>
        public IRulesSecureDelegator SecureDelegator
        {
            get
            {
                return _secureDelegator;
            }
            set
            {
                _secureDelegator = value;
            }
        }

        /// <inheritdoc />
        public override string Host
        {
            get
            {
                // A fixed value is returned and the setter ignores input, so a host or port given
                // to the factory has no effect on this wrapper.
                return "N/A";
            }
            set
            {
                // For the wrapper we simply do nothing because this should only be a local host wrapper instance.
            }
        }

        /// <inheritdoc />
        public override int Port
        {
            get
            {
                // Fixed value, whatever port the factory tried to set.
                return -1;
            }
            set
            {
                // For the wrapper we simply do nothing because this should only be a local host wrapper instance.
            }
        }

        /// <inheritdoc />
        public override AbstractRulesObserver Observer
        {
            get
            {
                return _observer;
            }
            set
            {
                _observer = value;
            }
        }

        #endregion

        /// <summary>
        /// Captured in OnInit and passed as the first argument of every delegator call; cleared by
        /// Dispose.
        /// </summary>
        private SecurityCredentials _credentials;
        private IRulesSecureDelegator _secureDelegator;
        /// <summary>
        /// Usually the observer the factory shares among all its instances; null means no hooks are
        /// called.
        /// </summary>
        private AbstractRulesObserver _observer;
    }
}
