using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.DAO;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.Rules
{
    /// <summary>
    /// The extensible Rules component.  This component is intended to be extensible by subclassing but you can also use
    ///	concrete instance by just doing a straight RulesFactory.GetInstance() call.
    /// </summary>
    /// <roseuid>51B05C50017D</roseuid>
    [ComponentTypeAttribute("Component")]
    [ComponentNameAttribute("Rules")]
    public abstract class Rules : IComponent
    {
        #region Configuration ...

        /// <summary>
        /// Gets the <see cref="BrariVan.Core.Rules.Rules"/> service logging category.  Used for internal logging only.
        /// </summary>
        /// <value>
        /// Logging category used for Rules Service.  Used for internal logging only.
        /// </value>
        /// <roseuid>51A7F43F0086</roseuid>
        public static LoggingCategory ServiceLoggingCategory 
        { 
            // The category is created on the first read and the same instance is returned after
            // that.
            get 
            { 
                if (_serviceLoggingCategory == null)
                {
                    _serviceLoggingCategory = new LoggingCategory("Rules");
                }
                return _serviceLoggingCategory;
            }
        }

        private static LoggingCategory _serviceLoggingCategory;

        /// <summary>
        /// Gets the configuration manager for accessing configuration information.
        /// </summary>
        /// <value>
        /// Configuration manager for this service.
        /// </value>
        /// <roseuid>51A7F43F00FE</roseuid>
        public static RulesConfigurationManager ConfigurationManager
        {
            // The manager is created on the first read and reused afterwards, so every caller sees
            // one shared instance and its deployment settings.
            get
            {
                if (_configurationManager == null)
                {
                    _configurationManager = new RulesConfigurationManager();
                }
                return _configurationManager;
            }
        }

        private static RulesConfigurationManager _configurationManager;

        /// <summary>
        /// Shortcut to accessing the standard component configuration.
        /// </summary>
        /// <value>
        /// Standard configuration section.
        /// </value>
        /// <roseuid>51A7F43F0188</roseuid>
        public static ConfigurationSection Configuration
        {
            // This is read anew on every access and never cached, so changes saved through
            // SaveConfiguration show up on the next read.
            get
            {
                return RampComponentConfiguration.GetComponentConfiguration("BrariVan.Core.Rules");
            }
        }

        /// <summary>
        /// Shortcut to accessing the remote configuration available in the application configuration file.
        /// </summary>
        /// <value>
        /// Remote configuration section.
        /// </value>
        /// <roseuid>51A7F43F0210</roseuid>
        public static ConfigurationSection RemoteConfiguration
        {
            // This is not cached either, so each read returns the remote section as it currently
            // stands.
            get
            {
                return RampComponentConfiguration.GetComponentRemoteConfiguration("BrariVan.Core.Rules");
            }
        }

        /// <summary>
        /// Gets the default configuration.
        /// </summary>
        /// <value>
        /// Default configuration.
        /// </value>
        /// <roseuid>51A7F43F0304</roseuid>
        public static ConfigurationSection ConfigurationDefault
        {
            get
            {
                // The default section is fetched once and then kept for the life of the process,
                // so later changes to the defaults are not seen.
                if (_componentConfigurationDefault == null)
                {
                    _componentConfigurationDefault = RampComponentConfiguration.GetComponentConfigurationDefault("BrariVan.Core.Rules");
                }
                return _componentConfigurationDefault;
            }
        }

        private static ConfigurationSection _componentConfigurationDefault;

        /// <summary>
        /// Saves the configuration.
        /// </summary>
        /// <param name="componentConfiguration">The component configuration.</param>
        /// <roseuid>51A7F43F042E</roseuid>
        public static void SaveConfiguration(ConfigurationSection componentConfiguration)
        {
            // The component key must match the one used by the getters above, or saved settings
            // would never be read back.
            RampComponentConfiguration.SaveComponentConfiguration("BrariVan.Core.Rules", componentConfiguration);
        }

        /// <summary>
        /// Saves the remote configuration.
        /// </summary>
        /// <param name="componentConfiguration">The component configuration.</param>
        /// <roseuid>51A7F43F0474</roseuid>
        public static void SaveRemoteConfiguration(ConfigurationSection componentConfiguration)
        {
            // This writes to the remote section only; the standard section is left as it is.
            RampComponentConfiguration.SaveComponentRemoteConfiguration("BrariVan.Core.Rules", componentConfiguration);
        }

        #endregion

        #region API

        /// <summary>
        /// Spawns an execution thread to execute a fully specified policy.
        /// </summary>
        /// <param name="context">Context within which the policy will be executed.  (Maximum 50 characters.)</param>
        /// <param name="policyId">ID of the policy to be executed.</param>
        /// <param name="ruleArgs">Dynamic arguments used in the fully specified policy.  Can be null if none defined.</param>
        /// <returns>
        /// Returns immediately with an ExecutionResult that will contain the contextId of the execution thread.
        /// Clients can poll the rules service by using the context id to ascertain the execution outcome.
        /// </returns>
        /// <roseuid>51A7F40E0291</roseuid>
        [ComponentMethodTypeAttribute("visible")]
        public abstract ExecutionResult ExecutePolicy(string context, int policyId, RuleArgs ruleArgs);

        /// <summary>
        /// Spawns an execution thread to execute a fully specified policy.
        /// </summary>
        /// <param name="policy">Fully specified policy.</param>
        /// <param name="ruleArgs">Dynamic arguments used in the fully specified policy.  Can be null if none defined.</param>
        /// <returns>
        /// Returns immediately with an ExecutionResult that will contain the contextId of the execution thread.
        /// Clients can poll the rules service by using the context id to ascertain the execution outcome.
        /// </returns>
        /// <roseuid>51A7F4150385</roseuid>
        [ComponentMethodTypeAttribute("visible")]
        public abstract ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs);

        /// <summary>
        /// Executes an active policy within the specified context and filtering criteria.
        /// <para>
        /// If exactly one policy matches the context and filtering criteria then the method returns
        /// immediately with the contextId of the execution thread.
        /// </para>
        /// <para>
        /// If the context and filtering criteria do not uniquely identify a policy then the method returns
        /// immediately without spawning an execution thread and with an ExecutionResult.State set to 
        /// "AmbiguousPolicy" if multiple active policies are found otherwise set to "NoPolicy".
        /// In this case the ExecutionResult will also
        /// contain an AmbiguousPolicy structure that contains the set of policies that match the filtering
        /// criteria allowing the caller to refine their selection query to uniquely identify a policy.
        /// </para>
        /// </summary>
        /// <param name="context">The execution context that will limit the coarse-grained policy selection.</param>
        /// <param name="ruleArgs">Dynamic input arguments.</param>
        /// <param name="policyQuery">A filter with which to narrow policy selection.</param>
        /// <returns>
        /// Returns immediately with a value indicating the status of the execution ie. started (StateOfExecution.Pending), unable to execute because of an ambiguous policy (StateOfExecution.AmbiguousPolicy), or no policy was found (StateOfExecution.NoPolicy).  If execution was started the contextId of the thread is returned for polling the execution results.
        /// </returns>
        /// <roseuid>51A7F4200270</roseuid>
        [ComponentMethodTypeAttribute("visible")]
        public abstract ExecutionResult ExecutePolicy(string context, RuleArgs ruleArgs, PolicyQuery policyQuery);

        /// <summary>
        /// Finds policies that are fully specified by the policyQuery and are appropriate for an execution path
        /// in the given context.
        /// </summary>
        /// <param name="dbSession">DBSession to access the datastore with.</param>
        /// <param name="context">The execution context that will limit the coarse-grained policy selection.</param>
        /// <param name="policyQuery">Used to fully select subject policies.</param>
        /// <returns>
        /// Returns a collection with matching polices.  An empty collection means that no matching policies
        /// were found.
        /// </returns>
        /// <roseuid>51A7F42B0130</roseuid>
        [ComponentMethodTypeAttribute("visible")]
        public abstract RulesPolicyCollection FindPolicies(DBSession dbSession, string context, PolicyQuery policyQuery);

        /// <summary>
        /// Attempts to get a uniquely identified policy by the combination of the specified context and policy query arguments.
        /// </summary>
        /// <param name="dbSession">Specifies whether to utilize an existing database session or to spawn a new one internally.  Never persists the session.</param>
        /// <param name="context">Limits the coarse-grained selection of policies.</param>
        /// <param name="policyQuery">Used to build a predicate to select the policy.</param>
        /// <param name="resultPolicy">Not null if a matching policy is found, otherwise null.</param>
        /// <returns>
        /// True if a unique policy is found.  False indicates either no policy matched the context and policy query or the
        /// context and policy query did not uniquely identify a policy.  In this case resultPolicy is set to null.
        /// </returns>
        /// <roseuid>51A7F4260110</roseuid>
        [ComponentMethodTypeAttribute("visible")]
        public abstract bool TryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy);

        /// <summary>
        /// Persists an existing policy.
        /// </summary>
        /// <param name="dbSession">DBSession to access the datastore with.</param>
        /// <param name="policy">Policy to be persisted.</param>
        /// <roseuid>51A7F42C0278</roseuid>
        [ComponentMethodTypeAttribute("visible")]
        public abstract void PersistPolicy(DBSession dbSession, RulesPolicy policy);

        /// <summary>
        /// Deletes an existing policy.
        /// </summary>
        /// <param name="dbSesion">DBSession to access the datastore with.</param>
        /// <param name="policy">Policy to be deleted.</param>
        /// <roseuid>51A7F43000BC</roseuid>
        [ComponentMethodTypeAttribute("visible")]
        public abstract void DeletePolicy(DBSession dbSesion, RulesPolicy policy);

        /// <summary>
        /// Creates a new policy by first checking for conflicts and then inserting it into the datastore.
        /// </summary>
        /// <param name="dbSession">DBSession to access the datastore with.</param>
        /// <param name="policy">Policy to be persisted.</param>
        /// <returns>
        /// A newly created policy filled in with pertinent data generated by the rules engine
        /// ie. policyId generated by the datastore.
        /// </returns>
        /// <roseuid>51A7F4310167</roseuid>
        [ComponentMethodTypeAttribute("visible")]
        public abstract RulesPolicy CreatePolicy(DBSession dbSession, RulesPolicy policy);

        /// <summary>
        /// Checks to see if new policy's criteria conflicts with an existing policy.
        /// </summary>
        /// <param name="dbSession">DBSession to access the datastore with.</param>
        /// <param name="policy">The new policy with which to check for duplicates.</param>
        /// <param name="duplicatePolicy">Duplicate policy if found.</param>
        /// <returns>True if its a duplicate otherwise returns false.</returns>
        /// <roseuid>51A7F4350129</roseuid>
        [ComponentMethodTypeAttribute("visible")]
        public abstract bool IsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy);

        /// <summary>
        /// Checks to see if the policy has a duplicate name.
        /// </summary>
        /// <param name="dbSession">DBSession to access the datastore with.</param>
        /// <param name="policy">The policy to check for having a duplicate name.</param>
        /// <returns>True if the policy has a duplicate name otherwise false.</returns>
        /// <roseuid>51A7F4360222</roseuid>
        [ComponentMethodTypeAttribute("visible")]
        public abstract bool IsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy);

        /// <summary>
        /// Checks to see if there are any policies persisted at all.
        /// </summary>
        /// <param name="dbSession">DBSession to access the datastore with.</param>
        /// <param name="context">The execution context that will limit the coarse-grained policy selection.</param>
        /// <returns>True if there are policies defined otherwise false.</returns>
        /// <roseuid>51A7F438008C</roseuid>
        [ComponentMethodTypeAttribute("visible")]
        public abstract bool HavePoliciesBeenCreated(DBSession dbSession, string context);

        /// <summary>
        /// Forces the policy cache to check all of its entries for internal staleness instead
        /// of relying of its ages out its entries through the automatic staleness check.
        /// </summary>
        /// <param name="context">Context to force the check for.</param>
        /// <roseuid>51A7F43900E8</roseuid>
        [ComponentMethodTypeAttribute("visible")]
        public abstract void ForcePolicyCacheStaleCheck(string context);

        /// <summary>
        /// Gets or sets the observer that will be triggered before or after every operation against the Rules Service.
        /// </summary>
        /// <roseuid>61E097BD00D6</roseuid>
        public abstract AbstractRulesObserver Observer { get; set; }

        /// <summary>
        /// Gets or sets the host name to access the service at.
        /// </summary>
        public abstract string Host { get; set; }

        /// <summary>
        /// Gets or sets the host port number to access the service at.
        /// </summary>
        public abstract int Port { get; set; }

        #endregion

        #region IComponent interface implementation ...

        /// <roseuid>51A7F40D00FE</roseuid>
        public abstract void OnDispose();

        /// <roseuid>51A7F40D0272</roseuid>
        public abstract void OnInit(object initData);

        /// <roseuid>51A7F40D037E</roseuid>
        public abstract void OnReinit(object initData);

        /// <roseuid>51A7F40E0096</roseuid>
        public abstract void OnRegister();

        /// <roseuid>51A7F40E0256</roseuid>
        public abstract void OnRelease();

        /// <roseuid>51A7F40E0319</roseuid>
        public abstract InstanceInformation GetInstanceInformation();

        /// <inheritdoc/>
        public abstract void Dispose();

        #endregion
    }
}
