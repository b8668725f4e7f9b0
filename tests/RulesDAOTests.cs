/*
 * Tests the policy data access objects on a database session: storing a policy and reading it back
 * with its rules and actions, replacing them on update, finding a context's active policies, and
 * reading a context's newest modification date. Each test opens its own session through
 * TestDatabase and disposes it at the end. Store creates the one-rule policies that the finding
 * and dating tests use.
 */
using System;
using System.Linq;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DAO.Rules;
using BrariVan.Core.DataAccess;
using Xunit;

namespace BrariVan.Core.Rules.Tests
{
    public class RulesDAOTests
    {
        /// <summary>
        /// Sets only the context, the active flag and the date on the built policy, then returns
        /// the policy that CreateAndLoad gives back, whose Id the callers compare against.
        /// </summary>
        private static RulesPolicy Store(DBSession session, string context, bool isActive, DateTime lastModifiedDate)
        {
            RulesPolicy policy = TestDatabase.NewPolicy(TestDatabase.NewRule("Approve", "Notify"));
            policy.Context = context;
            policy.IsActive = isActive;
            policy.LastModifiedDate = lastModifiedDate;
            return RulesPolicyDAO.Instance().CreateAndLoad(session, policy);
        }

        [Fact]
        public void APolicyIsStoredAndReadBackWithItsRulesActionsAndIds()
        {
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy policy = TestDatabase.NewPolicy(TestDatabase.NewRule("Approve", "Notify", "Log"), TestDatabase.NewRule("Skip"));
                policy.MatchingOrdinal = 7;
                // The 89 milliseconds make the round trip check the stored time to the
                // millisecond, because DateTime equality compares ticks and ignores Kind.
                policy.LastModifiedDate = new DateTime(2026, 3, 4, 5, 6, 7, 89, DateTimeKind.Local);

                RulesPolicy stored = RulesPolicyDAO.Instance().CreateAndLoad(session, policy);
                RulesPolicy read = RulesPolicyDAO.Instance().Retrieve(session, stored.Id);

                Assert.True(stored.Id > 0);
                // Context and IsActive are not set above, so these expected values rely on
                // TestDatabase.NewPolicy building a policy that is active and in "Orders".
                Assert.Equal(new object[] { policy.Name, "Orders", policy.Criteria, 7, true, policy.LastModifiedDate },
                             new object[] { read.Name, read.Context, read.Criteria, read.MatchingOrdinal, read.IsActive, read.LastModifiedDate });
                Assert.Equal(new[] { "Approve", "Skip" }, read.Rules.Select(r => r.Name));
                Assert.Equal(new[] { "Notify", "Log" }, read.Rules.First().Actions.Select(a => a.Name));
                // Append adds each rule's own Id after its action ids, so the check covers every
                // rule and action id assigned on storing.
                Assert.All(read.Rules.SelectMany(r => r.Actions.Select(a => a.Id).Append(r.Id)), id => Assert.True(id > 0));
                // An id that was never stored reads back as null instead of throwing.
                Assert.Null(RulesPolicyDAO.Instance().Retrieve(session, -1));
            }
        }

        [Fact]
        public void PersistUpdatesThePolicyAndReplacesItsRulesAndActions()
        {
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy policy = Store(session, "Orders", true, DateTime.Now);
                policy.Name = policy.Name + "-renamed";
                // After Persist, the old Approve rule must be gone and both Log actions must
                // remain, duplicate included, in this order.
                policy.Rules = new[] { TestDatabase.NewRule("Skip", "Log", "Log") };

                RulesPolicyDAO.Instance().Persist(session, policy);
                RulesPolicy read = RulesPolicyDAO.Instance().Retrieve(session, policy.Id);

                Assert.Equal(policy.Name, read.Name);
                Assert.Equal("Skip", Assert.Single(read.Rules).Name);
                Assert.Equal(new[] { "Log", "Log" }, read.Rules.Single().Actions.Select(a => a.Name));
            }
        }

        [Fact]
        public void OnlyTheActivePoliciesOfTheContextAreFound()
        {
            using (DBSession session = TestDatabase.Open())
            {
                // A new 32-digit hex context keeps policies from other tests or runs out of the
                // result. The "-other" context below also shows the lookup matches the whole
                // context, not a prefix.
                string context = Guid.NewGuid().ToString("N");
                RulesPolicy active = Store(session, context, true, DateTime.Now);
                Store(session, context, false, DateTime.Now);
                Store(session, context + "-other", true, DateTime.Now);

                RulesPolicyCollection found = PolicyComponentDAO.Instance().FindEnabledPoliciesByContext(session, context);

                Assert.Equal(active.Id, Assert.Single(found).Id);
                Assert.Equal("Notify", found[0].Rules.Single().Actions.Single().Name);
            }
        }

        [Fact]
        public void TheContextsNewestDateIsGivenInUtcOrNullWhenItHasNoPolicies()
        {
            using (DBSession session = TestDatabase.Open())
            {
                string context = Guid.NewGuid().ToString("N");
                DateTime newest = new DateTime(2026, 5, 6, 7, 8, 9, DateTimeKind.Local);
                Store(session, context, true, newest.AddDays(-1));
                // The newest date belongs to the inactive policy, so inactive policies also count
                // toward the date. The result is in UTC: at UTC+1, local 07:08:09 comes back as
                // 06:08:09.
                Store(session, context, false, newest);

                Assert.Equal(newest.ToUniversalTime(), Assert.Single(RulesPolicyDAO.Instance().GetContextLastModifiedDate(session, context)));
                // A context with no policies still gives exactly one entry, and that entry is
                // null.
                Assert.Null(Assert.Single(RulesPolicyDAO.Instance().GetContextLastModifiedDate(session, context + "-empty")));
            }
        }
    }
}
