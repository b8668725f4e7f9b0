/*
 * Builds an example end to end on one database session. It runs the Rules.sql script and stores
 * two policies of the "Shipping" context that differ in name and criteria. It then looks each
 * policy up by its criteria string, executes the one whose criteria is "priority=normal" and
 * prints the result tree. The session opened first is handed to every later call, so the script,
 * the inserts and the lookups all run on its connection.
 */
using System;
using System.IO;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using Microsoft.Data.Sqlite;
using Action = BrariVan.Core.BOM.Rules.Action;

namespace BrariVan.Core.Rules.Example
{
    /// <summary>
    /// Makes a fresh database, creates two shipping policies, finds them and executes the standard one.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            SecurityCredentials credentials = new SecurityCredentials("example");
            using (DBSession session = DBSession.OpenNew(credentials).Connect())
            {
                using (SqliteCommand command = session.Connection.CreateCommand())
                {
                    // The script is read from the application's base directory, so it has to be
                    // deployed beside the executable; it runs as one command before any policy is
                    // stored.
                    command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Rules.sql"));
                    command.ExecuteNonQuery();
                }

                using (Rules rules = RulesFactory.GetInstance(credentials))
                {
                    // Express gets two enabled Label actions; Standard gets one enabled and one
                    // disabled.
                    rules.CreatePolicy(session, NewPolicy("Express", "priority=high", true));
                    rules.CreatePolicy(session, NewPolicy("Standard", "priority=normal", false));

                    foreach (string criteria in new[] { "priority=high", "priority=normal" })
                    {
                        foreach (RulesPolicy policy in rules.FindPolicies(session, "Shipping", new PolicyQuery(criteria)))
                        {
                            Console.WriteLine("Found " + policy.Name + " (id " + policy.Id + ") for " + criteria);
                        }
                    }

                    RuleArgs ruleArgs = new RuleArgs(session, ExecutionReason.InitialPolicyApplication);
                    // The root result is printed with no indent, and Print adds two spaces for
                    // each level of children below it.
                    Print(rules.ExecutePolicy("Shipping", ruleArgs, new PolicyQuery("priority=normal")), "");
                }
            }
        }

        private static RulesPolicy NewPolicy(string name, string criteria, bool withSecondLabel)
        {
            // The object initializers add to the lists that Rule and RulesPolicy create in their
            // field initializers. The first Label keeps the default IsEnabled of true, and only
            // the second follows withSecondLabel.
            Rule dispatch = new Rule { Name = "Dispatch", Actions = { new Action { Name = "Label" } } };
            dispatch.Actions.Add(new Action { Name = "Label", IsEnabled = withSecondLabel });
            return new RulesPolicy { Name = name, Context = "Shipping", Criteria = criteria, Rules = { dispatch } };
        }

        private static void Print(ExecutionResult result, string indent)
        {
            // The subject is appended only when it is not the empty string.
            Console.WriteLine(indent + result.ExecutionResultType + " " + result.PolicyComponentName + " (id " + result.PolicyComponentId + "):" +
                              " executed=" + result.WasExecuted + " success=" + result.WasSuccess + " childFailures=" + result.HasChildFailures +
                              (result.ExecutionSubject == "" ? "" : ", " + result.ExecutionSubject));
            foreach (ExecutionResult child in result.ChildResults)
            {
                Print(child, indent + "  ");
            }
        }
    }
}
