/*
 * Checks the cases where the rules component refuses a request or does not run something. These
 * cases are a policy whose name or criteria another policy already has, a query that selects no
 * policy, rules and actions that are skipped or disabled, and a rule with no executor in the
 * module. Each test gets the component and a session from RulesJobTests and TestDatabase, and
 * stores fresh policies with unique names and criteria. Results are compared as whole strings
 * built by RulesJobTests.Describe, so the expected strings follow its "Type Name
 * executed/success/childFailures subject [children]" format.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.ErrorHandling;
using Xunit;

namespace BrariVan.Core.Rules.Tests
{
    /// <summary>
    /// The refusals, and the rules and actions that do not run.
    /// </summary>
    public class RulesErrorTests
    {
        [Fact]
        public void CreatePolicyRefusesADuplicateNameAndADuplicateCriteria()
        {
            using (Rules rules = RulesJobTests.GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy());
                RulesPolicy sameName = TestDatabase.NewPolicy();
                sameName.Name = created.Name;
                RulesPolicy sameCriteria = TestDatabase.NewPolicy();
                // Only the criteria is copied, so this policy keeps its own fresh name, and the
                // refusal message is expected to contain that name.
                sameCriteria.Criteria = created.Criteria;

                RulesException nameRefused = Assert.Throws<RulesException>(() => rules.CreatePolicy(session, sameName));
                RulesException criteriaRefused = Assert.Throws<RulesException>(() => rules.CreatePolicy(session, sameCriteria));

                // Both refusals carry the same error code, so the code alone does not tell a name
                // clash from a criteria clash.
                Assert.Equal(ErrorCode.DuplicatePolicy, nameRefused.Code);
                Assert.Equal(ErrorCode.DuplicatePolicy, criteriaRefused.Code);
                Assert.Contains(sameCriteria.Name, criteriaRefused.Message);
                // Neither refused policy may be stored: sameName kept its own unique criteria, so
                // nothing is found under it, and only the first policy is found under the shared
                // criteria.
                Assert.Empty(RulesJobTests.Find(rules, session, sameName.Criteria));
                Assert.Single(RulesJobTests.Find(rules, session, created.Criteria));
            }
        }

        [Fact]
        public void ExecutePolicyByAQueryThatSelectsNoPolicyDoesNotExecute()
        {
            using (Rules rules = RulesJobTests.GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                ExecutionResult result = rules.ExecutePolicy("Orders", RulesJobTests.Args(session), new PolicyQuery("no-such-criteria"));

                // Nothing stands between "Policy" and the flags because no policy was selected, so
                // the result has an empty name. The three flags, executed, success and child
                // failures, are all false.
                Assert.Equal("Policy  False/False/False", RulesJobTests.Describe(result));
            }
        }

        [Fact]
        public void SkippedAndDisabledRulesAndDisabledActionsAreMarkedAsFailures()
        {
            using (Rules rules = RulesJobTests.GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                Rule disabledRule = TestDatabase.NewRule("Approve", "Notify");
                disabledRule.IsEnabled = false;
                Rule ruleWithDisabledAction = TestDatabase.NewRule("Approve", "Notify", "Notify");
                ruleWithDisabledAction.Actions.First().IsEnabled = false;
                // The rules run in this order: a rule named "Skip", a disabled rule, and a rule
                // whose first of two actions is disabled.
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy(TestDatabase.NewRule("Skip", "Notify"), disabledRule, ruleWithDisabledAction));

                ExecutionResult result = rules.ExecutePolicy("Orders", created.Id, RulesJobTests.Args(session));

                // The skipped rule and the disabled rule report not executed. The third rule runs,
                // its disabled action reports not executed, and its second action notifies. Those
                // unexecuted children set the child-failures flag on the rule and on the policy,
                // while both still report success.
                Assert.Equal("Policy " + created.Name + " True/True/True [Rule Skip False/False/False, Rule Approve False/False/False, " +
                             "Rule Approve True/True/True [Action Notify False/False/False, Action Notify True/True/False notified for ContextSpecific]]",
                             RulesJobTests.Describe(result));

                Rule onlyRule = TestDatabase.NewRule("Approve", "Notify");
                onlyRule.Actions.First().IsEnabled = false;
                RulesPolicy withDisabledActionOnly = rules.CreatePolicy(session, TestDatabase.NewPolicy(onlyRule));

                // A rule whose only action is disabled is enough to make the policy report child
                // failures.
                Assert.True(rules.ExecutePolicy("Orders", withDisabledActionOnly.Id, RulesJobTests.Args(session)).HasChildFailures);
            }
        }

        [Fact]
        public void ARuleThatTheModuleHasNoExecutorForIsNotFound()
        {
            using (Rules rules = RulesJobTests.GetRules())
            using (DBSession session = TestDatabase.Open())
            {
                RulesPolicy created = rules.CreatePolicy(session, TestDatabase.NewPolicy(TestDatabase.NewRule("Missing")));

                // A rule named "Missing" has no executor. That lookup failure comes out of
                // ExecutePolicy as a KeyNotFoundException, not as a failed result.
                Assert.Throws<KeyNotFoundException>(() => rules.ExecutePolicy(created, RulesJobTests.Args(session)));
            }
        }
    }
}
