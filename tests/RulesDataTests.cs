/*
 * Tests finding policies by criteria in memory and sorting the collection by a property, using
 * policies built directly rather than read from a database.
 */
using System.ComponentModel;
using System.Linq;
using BrariVan.Core.BOM.Rules;
using Xunit;

namespace BrariVan.Core.Rules.Tests
{
    public class RulesDataTests
    {
        /// <summary>
        /// Each tuple becomes a policy with only Name, Criteria and MatchingOrdinal set, added in
        /// the given order.
        /// </summary>
        private static RulesPolicyCollection Policies(params (string Name, string Criteria, int Ordinal)[] values)
        {
            RulesPolicyCollection policies = new RulesPolicyCollection();
            policies.AddRange(values.Select(value => new RulesPolicy { Name = value.Name, Criteria = value.Criteria, MatchingOrdinal = value.Ordinal }));
            return policies;
        }

        [Fact]
        public void PolicyQueryFindsTheMatchesAndGetsOnlyAUniqueOne()
        {
            RulesPolicyCollection policies = Policies(("a", "x", 0), ("b", "y", 0), ("c", "x", 0));
            RulesPolicy policy;

            Assert.Equal(new[] { "a", "c" }, new PolicyQuery("x").FindPolicies(policies).Select(p => p.Name));
            // Two policies match "x", so TryGetPolicy fails and sets the out policy to null; it
            // succeeds only on exactly one match.
            Assert.False(new PolicyQuery("x").TryGetPolicy(policies, out policy));
            Assert.Null(policy);

            Assert.True(new PolicyQuery("y").TryGetPolicy(policies, out policy));
            Assert.Equal("b", policy.Name);

            Assert.Empty(new PolicyQuery("z").FindPolicies(policies));
            Assert.False(new PolicyQuery("z").TryGetPolicy(policies, out policy));
            Assert.Null(policy);
        }

        [Fact]
        public void ApplySortOrdersByThePropertyAndKeepsTheOrderOfEqualValues()
        {
            RulesPolicyCollection policies = Policies(("a", "x", 2), ("b", "x", 1), ("c", "x", 2), ("d", "x", 0));

            policies.ApplySort("MatchingOrdinal", ListSortDirection.Ascending);
            Assert.Equal(new[] { "d", "b", "a", "c" }, policies.Select(p => p.Name));

            // The sort is stable in both directions: a and c share ordinal 2 and keep their order
            // a, c in both the ascending and the descending result.
            policies.ApplySort("MatchingOrdinal", ListSortDirection.Descending);
            Assert.Equal(new[] { "a", "c", "b", "d" }, policies.Select(p => p.Name));
        }
    }
}
