using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.Rules
{
    /// <summary>
    /// Abstract observer class for the Rules component.
    /// </summary>
    /// <roseuid>61E097C70138</roseuid>
    public abstract class AbstractRulesObserver
    {
        #region Rules API Observers ...

        /// <summary>
        /// Invoked BEFORE the ExecutePolicy method is invoked on the secure implementation.
        /// </summary>
        /// <param name="context">Context for ExecutePolicy method.</param>
        /// <param name="policyId">PolicyId for ExecutePolicy method.</param>
        /// <param name="ruleArgs">RuleArgs for ExecutePolicy method.</param>
        /// <roseuid>61E09517024B</roseuid>
        public abstract void PreExecutePolicy(string context, int policyId, RuleArgs ruleArgs);

        /// <summary>
        /// Invoked AFTER the ExecutePolicy method is completed on the secure implementation.
        /// </summary>
        /// <param name="context">Context for ExecutePolicy method.</param>
        /// <param name="policyId">PolicyId for ExecutePolicy method.</param>
        /// <param name="ruleArgs">RuleArgs for ExecutePolicy method.</param>
        /// <roseuid>61E095220095</roseuid>
        public abstract void PostExecutePolicy(string context, int policyId, RuleArgs ruleArgs);

        /// <summary>
        /// Invoked BEFORE the ExecutePolicy method is invoked on the secure implementation.
        /// </summary>
        /// <param name="policy">Policy for ExecutePolicy method.</param>
        /// <param name="ruleArgs">RuleArgs for ExecutePolicy method.</param>
        /// <roseuid>61E0952F028F</roseuid>
        public abstract void PreExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs);

        /// <summary>
        /// Invoked AFTER the ExecutePolicy method is completed on the secure implementation.
        /// </summary>
        /// <param name="policy">Policy for ExecutePolicy method.</param>
        /// <param name="ruleArgs">RuleArgs for ExecutePolicy method.</param>
        /// <roseuid>61E095400128</roseuid>
        public abstract void PostExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs);

        /// <summary>
        /// Invoked BEFORE the ExecutePolicy method is invoked on the secure implementation.
        /// </summary>
        /// <param name="context">Context for ExecutePolicy method.</param>
        /// <param name="ruleArgs">RuleArgs for ExecutePolicy method.</param>
        /// <param name="policyQuery">PolicyQuery for ExecutePolicy method.</param>
        /// <roseuid>61E09549006B</roseuid>
        public abstract void PreExecutePolicy(string context, RuleArgs ruleArgs, PolicyQuery policyQuery);

        /// <summary>
        /// Invoked AFTER the ExecutePolicy method is completed on the secure implementation.
        /// </summary>
        /// <param name="context">Context for ExecutePolicy method.</param>
        /// <param name="ruleArgs">RuleArgs for ExecutePolicy method.</param>
        /// <param name="policyQuery">PolicyQuery for ExecutePolicy method.</param>
        /// <roseuid>61E0955D0031</roseuid>
        public abstract void PostExecutePolicy(string context, RuleArgs ruleArgs, PolicyQuery policyQuery);

        /// <summary>
        /// Invoked BEFORE the FindPolicies method is invoked on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for FindPolicies method.</param>
        /// <param name="context">Context for FindPolicies method.</param>
        /// <param name="policyQuery">PolicyQuery for FindPolicies method.</param>
        /// <roseuid>61E095620283</roseuid>
        public abstract void PreFindPolicies(DBSession dbSession, string context, PolicyQuery policyQuery);

        /// <summary>
        /// Invoked AFTER the FindPolicies method is completed on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for FindPolicies method.</param>
        /// <param name="context">Context for FindPolicies method.</param>
        /// <param name="policyQuery">PolicyQuery for FindPolicies method.</param>
        /// <roseuid>61E09569010B</roseuid>
        public abstract void PostFindPolicies(DBSession dbSession, string context, PolicyQuery policyQuery);

        /// <summary>
        /// Invoked BEFORE the TryGetPolicy method is invoked on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for TryGetPolicy method.</param>
        /// <param name="context">Context for TryGetPolicy method.</param>
        /// <param name="policyQuery">PolicyQuery for TryGetPolicy method.</param>
        /// <param name="resultPolicy">ResultPolicy for TryGetPolicy method.</param>
        /// <roseuid>61E09570033F</roseuid>
        public abstract void PreTryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy);

        /// <summary>
        /// Invoked AFTER the TryGetPolicy method is completed on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for TryGetPolicy method.</param>
        /// <param name="context">Context for TryGetPolicy method.</param>
        /// <param name="policyQuery">PolicyQuery for TryGetPolicy method.</param>
        /// <param name="resultPolicy">ResultPolicy for TryGetPolicy method.</param>
        /// <roseuid>61E09575036F</roseuid>
        public abstract void PostTryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy);

        /// <summary>
        /// Invoked BEFORE the PersistPolicy method is invoked on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for PersistPolicy method.</param>
        /// <param name="policy">Policy for PersistPolicy method.</param>
        /// <roseuid>61E095800119</roseuid>
        public abstract void PrePersistPolicy(DBSession dbSession, RulesPolicy policy);

        /// <summary>
        /// Invoked AFTER the PersistPolicy method is completed on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for PersistPolicy method.</param>
        /// <param name="policy">Policy for PersistPolicy method.</param>
        /// <roseuid>61E095860349</roseuid>
        public abstract void PostPersistPolicy(DBSession dbSession, RulesPolicy policy);

        /// <summary>
        /// Invoked BEFORE the DeletePolicy method is invoked on the secure implementation.
        /// </summary>
        /// <param name="dbSesion">DBSesion for DeletePolicy method.</param>
        /// <param name="policy">Policy for DeletePolicy method.</param>
        /// <roseuid>61E0958C02B8</roseuid>
        public abstract void PreDeletePolicy(DBSession dbSesion, RulesPolicy policy);

        /// <summary>
        /// Invoked AFTER the DeletePolicy method is completed on the secure implementation.
        /// </summary>
        /// <param name="dbSesion">DBSesion for DeletePolicy method.</param>
        /// <param name="policy">Policy for DeletePolicy method.</param>
        /// <roseuid>61E0959301F2</roseuid>
        public abstract void PostDeletePolicy(DBSession dbSesion, RulesPolicy policy);

        /// <summary>
        /// Invoked BEFORE the CreatePolicy method is invoked on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for CreatePolicy method.</param>
        /// <param name="policy">Policy for CreatePolicy method.</param>
        /// <roseuid>61E095970144</roseuid>
        public abstract void PreCreatePolicy(DBSession dbSession, RulesPolicy policy);

        /// <summary>
        /// Invoked AFTER the CreatePolicy method is completed on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for CreatePolicy method.</param>
        /// <param name="policy">Policy for CreatePolicy method.</param>
        /// <roseuid>61E0959E0145</roseuid>
        public abstract void PostCreatePolicy(DBSession dbSession, RulesPolicy policy);

        /// <summary>
        /// Invoked BEFORE the IsDuplicatePolicyCriteria method is invoked on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for IsDuplicatePolicyCriteria method.</param>
        /// <param name="policy">Policy for IsDuplicatePolicyCriteria method.</param>
        /// <param name="duplicatePolicy">DuplicatePolicy for IsDuplicatePolicyCriteria method.</param>
        /// <roseuid>61E095A1024F</roseuid>
        public abstract void PreIsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy);

        /// <summary>
        /// Invoked AFTER the IsDuplicatePolicyCriteria method is completed on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for IsDuplicatePolicyCriteria method.</param>
        /// <param name="policy">Policy for IsDuplicatePolicyCriteria method.</param>
        /// <param name="duplicatePolicy">DuplicatePolicy for IsDuplicatePolicyCriteria method.</param>
        /// <roseuid>61E095A7031A</roseuid>
        public abstract void PostIsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy);

        /// <summary>
        /// Invoked BEFORE the IsDuplicatePolicyName method is invoked on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for IsDuplicatePolicyName method.</param>
        /// <param name="policy">Policy for IsDuplicatePolicyName method.</param>
        /// <roseuid>61E095AB0175</roseuid>
        public abstract void PreIsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy);

        /// <summary>
        /// Invoked AFTER the IsDuplicatePolicyName method is completed on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for IsDuplicatePolicyName method.</param>
        /// <param name="policy">Policy for IsDuplicatePolicyName method.</param>
        /// <roseuid>61E095B1027E</roseuid>
        public abstract void PostIsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy);

        /// <summary>
        /// Invoked BEFORE the HavePoliciesBeenCreated method is invoked on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for HavePoliciesBeenCreated method.</param>
        /// <param name="context">Context for HavePoliciesBeenCreated method.</param>
        /// <roseuid>61E095B5034E</roseuid>
        public abstract void PreHavePoliciesBeenCreated(DBSession dbSession, string context);

        /// <summary>
        /// Invoked AFTER the HavePoliciesBeenCreated method is completed on the secure implementation.
        /// </summary>
        /// <param name="dbSession">DBSession for HavePoliciesBeenCreated method.</param>
        /// <param name="context">Context for HavePoliciesBeenCreated method.</param>
        /// <roseuid>61E095BD0202</roseuid>
        public abstract void PostHavePoliciesBeenCreated(DBSession dbSession, string context);

        /// <summary>
        /// Invoked BEFORE the ForcePolicyCacheStaleCheck method is invoked on the secure implementation.
        /// </summary>
        /// <param name="context">Context for ForcePolicyCacheStaleCheck method.</param>
        /// <roseuid>61E095C000F2</roseuid>
        public abstract void PreForcePolicyCacheStaleCheck(string context);

        /// <summary>
        /// Invoked AFTER the ForcePolicyCacheStaleCheck method is completed on the secure implementation.
        /// </summary>
        /// <param name="context">Context for ForcePolicyCacheStaleCheck method.</param>
        /// <roseuid>61E095C602FC</roseuid>
        public abstract void PostForcePolicyCacheStaleCheck(string context);

        #endregion
    }
}
