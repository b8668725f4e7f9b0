/*
 * Finds and creates the context authority for a configured context, keeping one instance per
 * context name for the whole process. To do this it loads each module assembly listed for the
 * context and creates the first concrete subclass in that module's namespace. Each instance loads
 * a cache of the context's enabled policies and builds two tables of rule and action executors
 * keyed by class name. Running a policy runs its rules in order, each through the executor named
 * after the rule. Policy writes go through the data access layer and then invalidate the cache, so
 * the next lookup reloads it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Utility.Common.Logging;


namespace BrariVan.Core.Rules
{
    public abstract class ContextAuthority
    {
        #region Constructor

        ///<summary>
        /// 
        /// The parameter for sending the context is required.
        /// 
        ///</summary>
        protected ContextAuthority(String context, SecurityCredentials credentials)
        {
            // _context must be set before FillDictionary, which reads it to find the modules; the
            // policy cache constructor loads all enabled policies at once, so building an
            // authority queries the database.
            _context = context;
            _credentials = credentials;
            _policyCache = new PolicyCache(_credentials, _context);

            FillDictionary(_ruleExecutors, typeof(RuleExecutor));
            FillDictionary(_actionExecutors, typeof(ActionExecutor));
        }

        #endregion

        #region Execution and result methods

        /// <summary>
        /// Credentials are used only when the context's authority is first created; later calls for
        /// the same name get the cached instance, which keeps the credentials it was built with.
        /// </summary>
        public static ContextAuthority GetContextAuthority(String context, SecurityCredentials credentials)
        {
            ContextAuthority result;
            try
            {
                // The first check runs without the lock, which the concurrent dictionary allows, and
                // the lock with a second check keeps two threads from creating and adding the same
                // context.
                if (ContextAuthoritiesByContext.ContainsKey(context))
                {
                    result = ContextAuthoritiesByContext[context];
                }
                else
                {
                    lock (ContextAuthoritiesByContext)
                    {
                        if (ContextAuthoritiesByContext.ContainsKey(context))
                        {
                            result = ContextAuthoritiesByContext[context];
                        }
                        else
                        {
                            result = CreateContextAuthority(context, credentials);
                            ContextAuthoritiesByContext.Add(context, result);
                        }
                    }
                }
                return result;
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Could not create the context authority for context {0}.", context);
                // The failure is logged with the context name and rethrown unchanged, so callers
                // still see the original exception.
                throw;
            }
        }

        ///<summary>
        /// Finds the policies matching the query.
        ///</summary>
        public RulesPolicyCollection FindPolicies(PolicyQuery policyQuery)
        {
            return _policyCache.FindPolicies(policyQuery);
        }

        ///<summary>
        /// Tries to find a single policy matching the query.
        ///</summary>
        public bool TryGetPolicy(PolicyQuery policyQuery, out RulesPolicy resultPolicy)
        {
            return _policyCache.TryGetPolicy(policyQuery, out resultPolicy);
        }

        ///<summary>
        /// Retrieves a policy by it's ID from the internally cached policies.
        ///</summary>
        public RulesPolicy GetPolicy(int policyId)
        {
            return _policyCache.GetPolicy(policyId);
        }

        public virtual RulesPolicy CreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            // The last-modified date is set before saving so that the stale check of any policy
            // cache for this context sees the change; invalidating afterwards makes this instance
            // reload on its next lookup.
            policy.LastModifiedDate = DateTime.Now;
            RulesPolicy resultPolicy = RulesPolicyDAO.Instance().CreateAndLoad(dbSession, policy);
            _policyCache.Invalidate();
            return resultPolicy;
        }

        public virtual void PersistPolicy(DBSession dbSession, RulesPolicy policy)
        {
            policy.LastModifiedDate = DateTime.Now;
            RulesPolicyDAO.Instance().Persist(dbSession, policy);
            _policyCache.Invalidate();
        }

        public virtual void DeletePolicy(DBSession dbSession, RulesPolicy policy)
        {
            // Deleting is a soft delete: the policy is marked inactive and saved rather than
            // removed.
            policy.IsActive = false;
            policy.LastModifiedDate = DateTime.Now;
            RulesPolicyDAO.Instance().Persist(dbSession, policy);
            _policyCache.Invalidate();
        }

        ///<summary>
        /// ExecutePolicy method.
        ///</summary>
        public virtual ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
            Log.Debug("Begin policy execution. Policy ID={0}", policy.Id);

            ICollection<Rule> rules = policy.Rules;

            // The policy result is marked executed here and successful after the loop, whatever
            // its rules return; failures of rules or their actions show only through
            // HasChildFailures.
            ExecutionResult policyResult = new ExecutionResult(policy.Name, policy.Id, ExecutionResultType.Policy);
            policyResult.WasExecuted = true;
            foreach (Rule rule in rules)
            {
                ExecutionResult ruleResult = this.ExecuteRule(rule, ruleArgs);
                policyResult.AddChildResult(ruleResult);
            }
            policyResult.WasSuccess = true;
            Log.Debug("End policy execution. Policy ID={0}", policy.Id);

            return policyResult;
        }

        /// <summary>
        /// Moves the cache's next check to now, so the next lookup asks the database for the
        /// context's last-modified date instead of waiting out the interval.
        /// </summary>
        public void ForcePolicyCacheStaleCheck()
        {
            _policyCache.ForceStaleCheck();
        }

        ///<summary>
        /// Executes a single rule with its matching rule executor.
        ///</summary>
        protected ExecutionResult ExecuteRule(Rule rule, RuleArgs ruleArgs)
        {
            Log.Debug("Begin executing rule name={0}", rule.Name);

            // The key is the rule name plus the base class name: a rule named Discount looks up
            // DiscountRuleExecutor, which must match a loaded class name exactly, and an unknown
            // name makes the indexer throw KeyNotFoundException.
            String ruleExecutorName = rule.Name + typeof(RuleExecutor).Name;
            RuleExecutor ruleExecutor = _ruleExecutors[ruleExecutorName];
            bool shouldExecute = ruleExecutor.ShouldExecute(rule, ruleArgs);
            ExecutionResult ruleResult = null;
            if (shouldExecute)
            {
                ruleResult = ruleExecutor.Execute(rule, ruleArgs, _actionExecutors);
            }
            else
            {
                // A rule its executor declines gets a result that is neither executed nor
                // successful, which the policy result then counts as a child failure.
                ruleResult = new ExecutionResult(rule.Name, rule.Id, ExecutionResultType.Rule, false, false);
            }

            Log.Debug("End executing rule name={0}, ruleResult.WasExecuted={1}, ruleResult.WasSuccess={2}",
                      rule.Name, ruleResult.WasExecuted, ruleResult.WasSuccess);
            return ruleResult;
        }

        #endregion

        #region Private methods

        private static ContextAuthority CreateContextAuthority(String context, SecurityCredentials credentials)
        {
            // Modules are tried in enumeration order and the first assembly holding a matching
            // type wins; the remaining modules are not searched.
            Context contextInfo = Rules.ConfigurationManager.ContextsConfiguration.GetContext(context);
            ContextAuthority contextAuthority = null;
            foreach (RuleModule ruleModule in contextInfo.RuleModules.Values)
            {
                Assembly loadedAssembly = Assembly.Load(ruleModule.Assembly);
                Type[] types = loadedAssembly.GetTypes();
                contextAuthority = TryCreateContextAuthority(credentials, types, ruleModule.Namespace);
                if (contextAuthority != null)
                {
                    break;
                }
            }
            return contextAuthority;
        }

        private static ContextAuthority TryCreateContextAuthority(SecurityCredentials credentials, Type[] types,
                                                                  string namespaceName)
        {
            ContextAuthority result = null;
            foreach (Type type in types)
            {
                // The namespace must equal the module's configured one exactly, so types in nested
                // namespaces don't match; IsSubclassOf also accepts indirect subclasses.
                bool criteriaSatisfied = type.Namespace == namespaceName && 
                                         type.IsSubclassOf(typeof(ContextAuthority)) && 
                                         !type.IsAbstract;
                if (criteriaSatisfied)
                {
                    // Context authorities are built with the credentials, so each such subclass
                    // needs a public constructor that accepts them.
                    result = (ContextAuthority)CreateObject(type, credentials);
                    break;
                }
            }
            return result;
        }

        private void FillDictionary(IDictionary dictionary, Type baseType)
        {
            Context contextInfo = Rules.ConfigurationManager.ContextsConfiguration.GetContext(_context);
            ICollection<RuleModule> ruleModules = contextInfo.RuleModules.Values;
            foreach (RuleModule ruleModule in ruleModules)
            {
                FillDictionary(dictionary, baseType, ruleModule);
            }
        }

        private void FillDictionary(IDictionary dictionary, Type baseType, RuleModule ruleModule)
        {
            Assembly assembly = Assembly.Load(ruleModule.Assembly);
            Type[] types = assembly.GetTypes();
            foreach (Type type in types)
            {
                // Concrete types deriving directly or indirectly from the base type are taken and
                // created with no arguments, so each needs a public parameterless constructor.
                if (type.IsSubclassOf(baseType) && !type.IsAbstract)
                {
                    object obj = CreateObject(type, null);
                    // The key is the bare class name, which ExecuteRule and RuleExecutor.Execute
                    // rebuild from rule and action names; two modules with classes of the same
                    // name make Add throw ArgumentException.
                    dictionary.Add(type.Name, obj);
                }
            }
        }

        private static object CreateObject(Type type, SecurityCredentials credentials)
        {
            object[] args = null;
            // A null argument array makes Activator use the parameterless constructor; otherwise
            // it looks for one taking the credentials.
            if (credentials!= null)
            {
                args = new object[] {credentials};
            }
            object obj = Activator.CreateInstance(type, args);
            return obj;
        }

        #endregion

        #region Private member variables

        protected SecurityCredentials _credentials;

        private PolicyCache _policyCache;

        private Dictionary<String, ActionExecutor> _actionExecutors = new Dictionary<String, ActionExecutor>();

        private Dictionary<String, RuleExecutor> _ruleExecutors = new Dictionary<String, RuleExecutor>();

        /// <summary>
        /// Shared by all context authorities in the process; the lock in GetContextAuthority guards
        /// creation, while reads go straight to the dictionary.
        /// </summary>
        private static IDictionary<String, ContextAuthority> ContextAuthoritiesByContext = new ConcurrentDictionary<String, ContextAuthority>();

        private String _context;

        /// <summary>
        /// Setting this changes only the stored name; the policy cache and executor tables built
        /// for the original context stay as they are.
        /// </summary>
        public String Context
        {
            get { return _context; }
            set { _context = value; }
        }

        public Dictionary<String, ActionExecutor> ActionExecutors
        {
            get { return _actionExecutors; }
        }

        public Dictionary<String, RuleExecutor> RuleExecutors
        {
            get { return _ruleExecutors; }
        }

        #endregion
    }
}
