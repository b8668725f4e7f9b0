using System;
using System.IO;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using Microsoft.Data.Sqlite;
using Action = BrariVan.Core.BOM.Rules.Action;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BrariVan.Core.Rules.Tests
{
    /// <summary>
    /// The one database of the test run, made anew from Rules.sql on first use, and the policies the tests store.
    /// </summary>
    public static class TestDatabase
    {
        public static readonly SecurityCredentials Credentials = new SecurityCredentials("tester");

        static TestDatabase()
        {
            using (DBSession session = DBSession.OpenNew(Credentials).Connect())
            using (SqliteCommand command = session.Connection.CreateCommand())
            {
                command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Rules.sql"));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A connected session on the test database.
        /// </summary>
        public static DBSession Open()
        {
            return DBSession.OpenNew(Credentials).Connect();
        }

        /// <summary>
        /// A policy of the context "Orders" with a name and criteria of its own.
        /// </summary>
        public static RulesPolicy NewPolicy(params Rule[] rules)
        {
            string unique = Guid.NewGuid().ToString("N");
            RulesPolicy policy = new RulesPolicy { Name = "policy-" + unique, Context = "Orders", Criteria = "criteria-" + unique };
            policy.Rules = rules;
            return policy;
        }

        /// <summary>
        /// An enabled rule with enabled actions of the given names.
        /// </summary>
        public static Rule NewRule(string name, params string[] actionNames)
        {
            Rule rule = new Rule { Name = name };
            foreach (string actionName in actionNames)
            {
                rule.Actions.Add(new Action { Name = actionName });
            }
            return rule;
        }
    }
}
