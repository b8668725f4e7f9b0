/*
 * Drives the jobs of the rules component through the wrapper the factory gives, against the shared
 * test database. The jobs covered are storing, changing, deleting, finding and selecting policies;
 * executing them by id, by instance and by query; the duplicate checks; the policy cache and its
 * forced stale check; the observer; the life cycle; and the configuration files. GetRules, Args,
 * Find and Describe are shared with RulesErrorTests: the first three fix the credentials, the
 * execution reason and the context "Orders", and Describe flattens an execution result tree into
 * one comparable string. Because every test stores policies with fresh names and criteria, tests
 * do not find one another's policies.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Configuration;
using BrariVan.Core.DAO.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.Component;
using Microsoft.Data.Sqlite;
using Xunit;

namespace BrariVan.Core.Rules.Tests
{
    /// <summary>
    /// Each job of the component, called as a caller calls it: through RulesFactory.
    /// </summary>
    public class RulesJobTests
    {
        internal static Rules GetRules()
        {
            // Every call goes through the factory with the test credentials. The factory test
            // below shows that the result is a RulesWrapper around a RulesImpl.
            return RulesFactory.GetInstance(TestDatabase.Credentials);
        }

        internal static RuleArgs Args(DBSession session)
        {
            // Every execution in these tests uses ExecutionReason.ContextSpecific, which is why
            // the expected action results end in "notified for ContextSpecific".
            return new RuleArgs(session, ExecutionReason.ContextSpecific);
        }

        internal static RulesPolicyCollection Find(Rules rules, DBSession session, string criteria)
        {
            // Always searches the context "Orders", which is the context TestDatabase.NewPolicy
            // gives every policy.
            return rules.FindPolicies(session, "Orders", new PolicyQuery(criteria));
        }

        /// <summary>
        /// The result tree as "Type Name executed/success/childFailures subject [children]".
        /// </summary>
        internal static string Describe(ExecutionResult result)
        {
            // For a policy with one rule "Approve" and one action "Notify", this gives "Policy
            // policy-… True/True/False [Rule Approve True/True/False [Action Notify
            // True/True/False notified for ContextSpecific]]".
            string text = result.ExecutionResultType + " " + result.PolicyComponentName + " " +
                          result.WasExecuted + "/" + result.WasSuccess + "/" + result.HasChildFailures;
            // The subject is added only when it is not empty, so a result without one ends at its
            // flags.
            text += result.ExecutionSubject == "" ? "" : " " + result.ExecutionSubject;
            // Children are described recursively, joined with ", " and put inside brackets. A
            // result with no children adds nothing.
            text += result.ChildResults.Count == 0 ? "" : " [" + string.Join(", ", result.ChildResults.Select(Describe)) + "]";
            return text;
        }

        private static void AssertExecuted(RulesPolicy policy, ExecutionResult result)
        {
            Assert.Equal(policy.Id, result.PolicyComponentId);
            // This is the expected tree for a policy built from NewRule("Approve", "Notify"):
            // every level was executed and succeeded, with no child failures.
            Assert.Equal("Policy " + policy.Name + " True/True/False [Rule Approve True/True/False " +
                         "[Action Notify True/True/False notified for ContextSpecific]]", Describe(result));
        }

        [Fact]
        public void TheFactoryGivesTheWrapperJoinedToTheSecureImplementationAndTheObserver()
        {
            // The host and port passed here are not kept: the wrapper reports "N/A" and -1.
            Rules rules = RulesFactory.GetInstance(TestDatabase.Credentials, "rules-host", 8080);

            RulesWrapper wrapper = Assert.IsType<RulesWrapper>(rules);
            Assert.IsType<RulesImpl>(wrapper.SecureDelegator);
            Assert.IsType<RecordingObserver>(wrapper.Observer);
            Assert.Equal("N/A", rules.Host);
            Assert.Equal(-1, rules.Port);
            // The one-argument overload used by GetRules builds the same secure implementation.
            Assert.IsType<RulesImpl>(((RulesWrapper)GetRules()).SecureDelegator);
        }

        [Fact]
        public void CreatePolicyStoresThePolicyAndGivesItBackWithItsIds()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy(TestDatabase.NewRule("Approve", "Notify")));

                // Ids are checked only to be positive, meaning they were assigned on store, at the
                // policy, rule and action level.
                Assert.True(created.Id > 0 && created.Rules.Single().Id > 0 && created.Rules.Single().Actions.Single().Id > 0);
                Assert.Equal(created.Id, Find(rules, session, created.Criteria).Single().Id);
            }
        }

        [Fact]
        public void PersistPolicyStoresTheChangeAndTheCacheReloadsIt()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy(TestDatabase.NewRule("Approve", "Notify")));
                // Finding the policy first puts it into the cache, so the later find shows that
                // PersistPolicy replaced the cached copy.
                Find(rules, session, created.Criteria);
                // The rule list is replaced whole: the stored policy should then hold only "Skip".
                created.Rules = new[] { TestDatabase.NewRule("Skip") };

                rules.PersistPolicy(session, created);

                Assert.Equal("Skip", Find(rules, session, created.Criteria).Single().Rules.Single().Name);
            }
        }

        [Fact]
        public void DeletePolicyStoresItAsInactiveAndItIsNoLongerFoundOrSelected()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy());
                RulesPolicy selected;

                rules.DeletePolicy(session, created);

                // Read straight through the DAO, the row is still there, only marked inactive.
                Assert.False(RulesPolicyDAO.Instance().Retrieve(session, created.Id).IsActive);
                Assert.Empty(Find(rules, session, created.Criteria));
                // The deleted policy is also no longer selected by a query on its criteria.
                Assert.False(rules.TryGetPolicy(session, "Orders", new PolicyQuery(created.Criteria), out selected));
            }
        }

        [Fact]
        public void FindPoliciesGivesTheMatchesInMatchingOrdinalOrder()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy first = TestDatabase.NewPolicy();
                // Created with ordinal 2, before the other policy with ordinal 1, so creation
                // order and matching order differ.
                first.MatchingOrdinal = 2;
                first = rules.CreatePolicy(session, first);
                RulesPolicy second = TestDatabase.NewPolicy();
                second.MatchingOrdinal = 1;
                second = rules.CreatePolicy(session, second);
                // The criteria is shared only after creation because CreatePolicy refuses a
                // duplicate criteria. PersistPolicy is expected to accept it here.
                second.Criteria = first.Criteria;
                rules.PersistPolicy(session, second);

                // Lower ordinal comes first: second (1) before first (2).
                Assert.Equal(new[] { second.Id, first.Id }, Find(rules, session, first.Criteria).Select(p => p.Id));
                Assert.Empty(Find(rules, session, "no-such-criteria"));
            }
        }

        [Fact]
        public void TryGetPolicyGivesTheOnePolicyTheQuerySelects()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy());
                RulesPolicy selected;

                // The query on the policy's unique criteria selects exactly that policy through
                // the out parameter.
                Assert.True(rules.TryGetPolicy(session, "Orders", new PolicyQuery(created.Criteria), out selected));
                Assert.Equal(created.Id, selected.Id);
            }
        }

        [Fact]
        public void ExecutePolicyByIdRunsTheModulesExecutors()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy(TestDatabase.NewRule("Approve", "Notify")));

                AssertExecuted(created, rules.ExecutePolicy("Orders", created.Id, Args(session)));
            }
        }

        [Fact]
        public void ExecutePolicyRunsAGivenPolicyInItsContext()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy(TestDatabase.NewRule("Approve", "Notify")));

                AssertExecuted(created, rules.ExecutePolicy(created, Args(session)));
            }
        }

        [Fact]
        public void ExecutePolicyByQueryRunsThePolicyTheQuerySelects()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy(TestDatabase.NewRule("Approve", "Notify")));

                AssertExecuted(created, rules.ExecutePolicy("Orders", Args(session), new PolicyQuery(created.Criteria)));
            }
        }

        [Fact]
        public void IsDuplicatePolicyCriteriaGivesTheOtherPolicyWithTheSameCriteria()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy());
                RulesPolicy candidate = TestDatabase.NewPolicy();
                RulesPolicy duplicate;
                // A candidate with fresh criteria matches nothing, and the out parameter is set to
                // null.
                Assert.False(rules.IsDuplicatePolicyCriteria(session, candidate, out duplicate));
                Assert.Null(duplicate);

                candidate.Criteria = created.Criteria;

                Assert.True(rules.IsDuplicatePolicyCriteria(session, candidate, out duplicate));
                Assert.Equal(created.Id, duplicate.Id);
                // A stored policy does not count as a duplicate of itself.
                Assert.False(rules.IsDuplicatePolicyCriteria(session, created, out duplicate));
            }
        }

        [Fact]
        public void IsDuplicatePolicyNameTellsWhetherAnotherPolicyOfTheContextHasTheName()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy());
                RulesPolicy candidate = TestDatabase.NewPolicy();
                Assert.False(rules.IsDuplicatePolicyName(session, candidate));

                candidate.Name = created.Name;

                Assert.True(rules.IsDuplicatePolicyName(session, candidate));
                // As with criteria, a policy's own name does not count as a duplicate.
                Assert.False(rules.IsDuplicatePolicyName(session, created));
            }
        }

        [Fact]
        public void HavePoliciesBeenCreatedTellsWhetherTheContextHasAnActivePolicy()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                rules.CreatePolicy(session, TestDatabase.NewPolicy());

                Assert.True(rules.HavePoliciesBeenCreated(session, "Orders"));
                // No test stores a policy in the context "NoPolicies".
                Assert.False(rules.HavePoliciesBeenCreated(session, "NoPolicies"));
            }
        }

        [Fact]
        public async Task AForcedStaleCheckSeesAChangeStoredByAnotherProcess()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy());
                string oldCriteria = created.Criteria;
                // Puts the old criteria into the cache before the change.
                Find(rules, session, oldCriteria);
                created.Criteria = oldCriteria + "-changed";
                // A fresh modified time makes the stored change newer than the cached copy.
                created.LastModifiedDate = DateTime.Now;
                // Storing through the DAO rather than the component stands for a change made by
                // another process. The cache is not told, so the old criteria is still found until
                // the forced check.
                RulesPolicyDAO.Instance().Persist(session, created);
                Assert.Single(Find(rules, session, oldCriteria));

                rules.ForcePolicyCacheStaleCheck("Orders");

                Assert.Empty(Find(rules, session, oldCriteria));
                Assert.Equal(created.Id, Find(rules, session, created.Criteria).Single().Id);

                // A change stamped while the cache loads, and stored after the load has read, is
                // seen too: the lock holds the load back until the stamp has been taken.
                oldCriteria = created.Criteria;
                // Stores the first change through the component, so the cache and the database
                // agree before the race below.
                rules.PersistPolicy(session, created);
                // The exclusive transaction begun here, and the rollback below, bracket the 500 ms
                // in which the background load runs and the new stamp is taken.
                using (SqliteCommand command = new SqliteCommand("BEGIN EXCLUSIVE", session.Connection))
                {
                    command.ExecuteNonQuery();
                }
                // The load runs on another thread with the old criteria, while this thread waits
                // and then takes the stamp.
                Task load = Task.Run(() => Find(rules, session, oldCriteria));
                await Task.Delay(500);
                // The stamp is taken while the load is still held back, so it is older than the
                // load's completion.
                created.LastModifiedDate = DateTime.Now;
                using (SqliteCommand command = new SqliteCommand("ROLLBACK", session.Connection))
                {
                    command.ExecuteNonQuery();
                }
                await load;
                // The change itself is stored only after the load has completed, again through the
                // DAO, so the component is not told.
                created.Criteria = oldCriteria + "-changed";
                RulesPolicyDAO.Instance().Persist(session, created);
                rules.ForcePolicyCacheStaleCheck("Orders");

                // The forced check must still see this change, so the old criteria is gone.
                Assert.Empty(Find(rules, session, oldCriteria));
            }
        }

        [Fact]
        public void TheObserverHearsEachCallBeforeAndAfterWithItsArguments()
        {
            using (Rules rules = GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                // The observer class comes from configuration, as the configuration test shows,
                // and it records each call as a string.
                RecordingObserver observer = Assert.IsType<RecordingObserver>(rules.Observer);
                RulesPolicy policy = TestDatabase.NewPolicy(TestDatabase.NewRule("Approve"));
                PolicyQuery query = new PolicyQuery(policy.Criteria);
                RuleArgs args = Args(session);
                RulesPolicy selected;
                RulesPolicy duplicate;
                // Clears any calls already recorded, so only the twelve calls below are compared.
                observer.Calls.Clear();

                RulesPolicy created = rules.CreatePolicy(session, policy);
                rules.PersistPolicy(session, created);
                rules.FindPolicies(session, "Orders", query);
                rules.TryGetPolicy(session, "Orders", query, out selected);
                rules.ExecutePolicy("Orders", created.Id, args);
                rules.ExecutePolicy(created, args);
                rules.ExecutePolicy("Orders", args, query);
                rules.IsDuplicatePolicyCriteria(session, policy, out duplicate);
                rules.IsDuplicatePolicyName(session, policy);
                rules.HavePoliciesBeenCreated(session, "Orders");
                rules.ForcePolicyCacheStaleCheck("Orders");
                rules.DeletePolicy(session, created);

                Assert.Equal(created.Id, selected.Id);
                Assert.Equal(created.Id, duplicate.Id);
                string name = policy.Name;
                string criteria = policy.Criteria;
                // In the recorded calls, a policy shows as its name, a query as its criteria, and
                // a session or args as its type name.
                string[] calls =
                {
                    "CreatePolicy(DBSession, " + name + ")", "PersistPolicy(DBSession, " + name + ")",
                    "FindPolicies(DBSession, Orders, " + criteria + ")", "TryGetPolicy(DBSession, Orders, " + criteria + ")",
                    "ExecutePolicy(Orders, " + created.Id + ", RuleArgs)", "ExecutePolicy(" + name + ", RuleArgs)",
                    "ExecutePolicy(Orders, RuleArgs, " + criteria + ")", "IsDuplicatePolicyCriteria(DBSession, " + name + ")",
                    "IsDuplicatePolicyName(DBSession, " + name + ")", "HavePoliciesBeenCreated(DBSession, Orders)",
                    "ForcePolicyCacheStaleCheck(Orders)", "DeletePolicy(DBSession, " + name + ")"
                };
                // Each call is expected as its Pre entry directly followed by its Post entry, in
                // call order, with no other entries in between.
                Assert.Equal(calls.SelectMany(call => new[] { "Pre" + call, "Post" + call }), observer.Calls);
            }
        }

        [Fact]
        public void TheLifeCycleReachesTheSecureImplementationAndDisposeLetsGoOfIt()
        {
            RulesWrapper rules = (RulesWrapper)GetRules();

            InstanceInformation information = rules.GetInstanceInformation();
            // The instance and the factory both report the component name "Rules" and this machine
            // as host.
            Assert.Equal(new[] { "Rules", Environment.MachineName }, new[] { information.ComponentName, information.Host });
            Assert.Equal(Environment.MachineName, RulesFactory.GetInstanceInformation().Host);
            // The reinit, register and release hooks are only called here: the test checks just
            // that they return without throwing.
            rules.OnReinit(TestDatabase.Credentials);
            rules.OnRegister();
            rules.OnRelease();

            rules.OnDispose();

            // After OnDispose the wrapper holds neither delegate, so any later call fails with a
            // NullReferenceException.
            Assert.Null(rules.SecureDelegator);
            Assert.Null(rules.Observer);
            Assert.Throws<NullReferenceException>(() => rules.ForcePolicyCacheStaleCheck("Orders"));
        }

        [Fact]
        public void TheConfigurationIsReadAndSavedAsTheFilesHoldIt()
        {
            ConfigurationSection configuration = Rules.Configuration;
            RuleModule module = Rules.ConfigurationManager.ContextsConfiguration.GetContext("Orders").RuleModules["OrdersModule"];
            // The context "Orders" names its rule module by assembly and namespace, and the test
            // module lives in this test assembly.
            Assert.Equal(new[] { "BrariVan.Core.Rules.Tests", "BrariVan.Core.Rules.Tests.Module" }, new[] { module.Assembly, module.Namespace });
            Assert.Equal("BrariVan.Core.Rules.RulesImpl, BrariVan.Core.Rules", Rules.ConfigurationManager.DeploymentSpec.ImplementationClass);
            Assert.Equal(typeof(RecordingObserver).FullName + ", BrariVan.Core.Rules.Tests", Rules.ConfigurationManager.DeploymentSpec.ObserverClass);
            // The configured stale-check interval is 15 minutes, so the tests force the check
            // rather than wait for it.
            Assert.Equal(TimeSpan.FromMinutes(15), Rules.ConfigurationManager.OtherConfiguration.PolicyCacheStaleCheckInterval);
            // The default configuration has an empty observer class and no contexts, unlike the
            // files read here.
            Assert.Equal("", Rules.ConfigurationDefault.GetStringParameterValue("observerClass"));
            Assert.Empty(Rules.ConfigurationDefault.GetSubsection("Contexts").GetSubsections());

            // A random value means a match can only come from this save.
            XElement saved = new XElement("parameter", new XAttribute("name", "saved"), new XAttribute("value", Guid.NewGuid()));
            configuration.Element.Add(saved);
            // The configuration is saved both as remote and as local. The remote copy is expected
            // to equal the element exactly as saved.
            Rules.SaveRemoteConfiguration(configuration);
            Rules.SaveConfiguration(configuration);
            Assert.Equal(configuration.Element.ToString(), Rules.RemoteConfiguration.Element.ToString());
            Assert.Equal(saved.Attribute("value").Value, Rules.Configuration.GetStringParameterValue("saved"));

            // Removing the parameter and saving through the manager should drop it again, leaving
            // the files as the other tests expect them.
            saved.Remove();
            Rules.ConfigurationManager.SaveConfiguration(configuration);
            Assert.Null(Rules.Configuration.GetStringParameterValue("saved"));
        }
    }
}
