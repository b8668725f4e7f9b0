/*
 * Reads and writes policies across three tables: each rules row points at its policy through
 * policy_id, and each actions row points at its rule through rule_id. Writes go from the top down:
 * CreateAndLoad and Persist store the policy row first, then InsertRules adds each rule followed
 * by its actions under the ids just returned. Reads go the same way, with Select filling the
 * policies and SelectRules and SelectActions issuing one query per policy and per rule. Dates
 * enter the table through ToUniversalTime and leave it through DataAccess.ToLocalDateTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;
using Microsoft.Data.Sqlite;
using Action = BrariVan.Core.BOM.Rules.Action;

namespace BrariVan.Core.DAO.Rules
{
    /// <summary>
    /// Stores policies with their rules and actions. Dates are stored in UTC and read back in local time.
    /// </summary>
    public class RulesPolicyDAO
    {
        /// <summary>
        /// The column order fixes the reader indices 0 to 6 used in Select, so any column added or
        /// moved here must be matched there.
        /// </summary>
        private const string SelectPolicies = "SELECT id, name, context, criteria, matching_ordinal, is_active, last_modified_date FROM policies WHERE ";

        /// <summary>
        /// The class holds no fields besides this instance, so one object is returned to every
        /// caller.
        /// </summary>
        private static RulesPolicyDAO _instance = new RulesPolicyDAO();

        /// <summary>
        /// The shared instance.
        /// </summary>
        public static RulesPolicyDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// The policy with its rules and actions, active or not; null when there is none.
        /// </summary>
        public RulesPolicy Retrieve(DBSession dbSession, int policyId)
        {
            // No is_active filter is added, so a deleted policy is returned as well.
            RulesPolicyCollection policies = Select(dbSession, "id = $value", policyId);
            return policies.Count == 0 ? null : policies[0];
        }

        /// <summary>
        /// Inserts the policy, its rules and its actions, and returns the policy read back with its new ids.
        /// </summary>
        public RulesPolicy CreateAndLoad(DBSession dbSession, RulesPolicy policy)
        {
            int policyId;
            using (SqliteCommand command = CreatePolicyCommand(dbSession, policy,
                "INSERT INTO policies (name, context, criteria, matching_ordinal, is_active, last_modified_date) " +
                "VALUES ($name, $context, $criteria, $matchingOrdinal, $isActive, $lastModifiedDate) RETURNING id"))
            {
                // SQLite hands the new id back as a 64-bit integer; Convert.ToInt32 narrows it and
                // throws OverflowException for an id beyond the int range.
                policyId = Convert.ToInt32(command.ExecuteScalar());
            }
            InsertRules(dbSession, policyId, policy.Rules);
            // The policy is read back rather than patched, so the caller gets the ids assigned to
            // the policy, its rules and its actions, while the object passed in keeps its old ids.
            return Retrieve(dbSession, policyId);
        }

        /// <summary>
        /// Updates the policy and replaces its rules and actions.
        /// </summary>
        public void Persist(DBSession dbSession, RulesPolicy policy)
        {
            // The statements run in order. The actions are deleted while their rules still exist
            // for the subquery to find, and only then are the rules deleted; deleting the rules
            // first would leave the subquery empty and the actions behind. InsertRules then writes
            // the rules afresh, so every rule and action gets a new id on each Persist.
            using (SqliteCommand command = CreatePolicyCommand(dbSession, policy,
                "UPDATE policies SET name = $name, context = $context, criteria = $criteria, matching_ordinal = $matchingOrdinal, " +
                "is_active = $isActive, last_modified_date = $lastModifiedDate WHERE id = $id; " +
                "DELETE FROM actions WHERE rule_id IN (SELECT id FROM rules WHERE policy_id = $id); " +
                "DELETE FROM rules WHERE policy_id = $id"))
            {
                // Only this update and its deletes use $id, so it is added here rather than in
                // CreatePolicyCommand, which CreateAndLoad shares.
                command.Parameters.AddWithValue("$id", policy.Id);
                command.ExecuteNonQuery();
            }
            InsertRules(dbSession, policy.Id, policy.Rules);
        }

        /// <summary>
        /// A list of one item: the newest modification date of the context's policies in UTC, or null
        /// when the context has none.
        /// </summary>
        public IList GetContextLastModifiedDate(DBSession dbSession, string context)
        {
            object lastModifiedDate = null;
            // No is_active filter is applied, so deleted policies count too, and the value is
            // returned as stored, without the local-time conversion that Select applies.
            using (SqliteCommand command = CreateCommand(dbSession, "SELECT MAX(last_modified_date) FROM policies WHERE context = $context"))
            {
                command.Parameters.AddWithValue("$context", context);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    // MAX over no rows still yields one row holding NULL, so the null check, not
                    // Read alone, decides the empty case.
                    if (reader.Read() && !reader.IsDBNull(0))
                    {
                        lastModifiedDate = reader.GetDateTime(0);
                    }
                }
            }
            return new List<object> { lastModifiedDate };
        }

        /// <summary>
        /// The policies that the condition selects, with their rules and actions, in the order of their ids;
        /// the condition names its value $value.
        /// </summary>
        internal RulesPolicyCollection Select(DBSession dbSession, string condition, object value)
        {
            RulesPolicyCollection result = new RulesPolicyCollection();
            // The condition is appended after WHERE as given, and only $value is bound.
            // PolicyComponentDAO, for example, passes "context = $value AND is_active = 1" with
            // the context name as the value.
            using (SqliteCommand command = CreateCommand(dbSession, SelectPolicies + condition + " ORDER BY id"))
            using (DataAccess.DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                command.Parameters.AddWithValue("$value", value);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        RulesPolicy policy = new RulesPolicy();
                        policy.Id = reader.GetInt32(0);
                        policy.Name = reader.GetString(1);
                        policy.Context = reader.GetString(2);
                        // Criteria may be NULL, because CreatePolicyCommand writes a null criteria
                        // as DBNull, and it is read back as null.
                        policy.Criteria = reader.IsDBNull(3) ? null : reader.GetString(3);
                        policy.MatchingOrdinal = reader.GetInt32(4);
                        policy.IsActive = reader.GetBoolean(5);
                        policy.LastModifiedDate = dataAccess.ToLocalDateTime(reader.GetDateTime(6), true);
                        result.Add(policy);
                    }
                }
            }
            // Rules are loaded only after the policy reader and the DataAccess instance are
            // disposed, so each nested query runs with no reader of this method open. One policy
            // with three rules costs one policy query, one rule query and three action queries.
            foreach (RulesPolicy policy in result)
            {
                policy.Rules = SelectRules(dbSession, policy.Id);
            }
            return result;
        }

        private static ICollection<Rule> SelectRules(DBSession dbSession, int policyId)
        {
            List<Rule> rules = new List<Rule>();
            // Ordering by id makes the order of rules the same on every load.
            using (SqliteCommand command = CreateCommand(dbSession, "SELECT id, name, is_enabled FROM rules WHERE policy_id = $parentId ORDER BY id"))
            {
                command.Parameters.AddWithValue("$parentId", policyId);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Rule rule = new Rule();
                        rule.Id = reader.GetInt32(0);
                        rule.Name = reader.GetString(1);
                        rule.IsEnabled = reader.GetBoolean(2);
                        rules.Add(rule);
                    }
                }
            }
            foreach (Rule rule in rules)
            {
                rule.Actions = SelectActions(dbSession, rule.Id);
            }
            return rules;
        }

        private static ICollection<Action> SelectActions(DBSession dbSession, int ruleId)
        {
            List<Action> actions = new List<Action>();
            using (SqliteCommand command = CreateCommand(dbSession, "SELECT id, name, is_enabled FROM actions WHERE rule_id = $parentId ORDER BY id"))
            {
                command.Parameters.AddWithValue("$parentId", ruleId);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Action action = new Action();
                        action.Id = reader.GetInt32(0);
                        action.Name = reader.GetString(1);
                        // GetBoolean reads back the integer that the bool bound by InsertChild was
                        // stored as.
                        action.IsEnabled = reader.GetBoolean(2);
                        actions.Add(action);
                    }
                }
            }
            return actions;
        }

        private static void InsertRules(DBSession dbSession, int policyId, ICollection<Rule> rules)
        {
            foreach (Rule rule in rules)
            {
                // Each rule's new id comes from RETURNING and is passed as $parentId to its
                // actions, so a rule is always inserted before its actions. The Id properties of
                // the given objects are not updated.
                int ruleId = InsertChild(dbSession, "INSERT INTO rules (policy_id, name, is_enabled) VALUES ($parentId, $name, $isEnabled) RETURNING id",
                                         policyId, rule.Name, rule.IsEnabled);
                foreach (Action action in rule.Actions)
                {
                    InsertChild(dbSession, "INSERT INTO actions (rule_id, name, is_enabled) VALUES ($parentId, $name, $isEnabled) RETURNING id",
                                ruleId, action.Name, action.IsEnabled);
                }
            }
        }

        /// <summary>
        /// Shared by rules and actions: the SQL must use $parentId, $name and $isEnabled and end
        /// with RETURNING id, whose value is returned.
        /// </summary>
        private static int InsertChild(DBSession dbSession, string sql, int parentId, string name, bool isEnabled)
        {
            using (SqliteCommand command = CreateCommand(dbSession, sql))
            {
                command.Parameters.AddWithValue("$parentId", parentId);
                command.Parameters.AddWithValue("$name", name);
                command.Parameters.AddWithValue("$isEnabled", isEnabled);
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        private static SqliteCommand CreatePolicyCommand(DBSession dbSession, RulesPolicy policy, string sql)
        {
            SqliteCommand command = CreateCommand(dbSession, sql);
            command.Parameters.AddWithValue("$name", policy.Name);
            command.Parameters.AddWithValue("$context", policy.Context);
            // A null criteria is bound as DBNull.Value, because Microsoft.Data.Sqlite does not
            // accept a plain null as a parameter value.
            command.Parameters.AddWithValue("$criteria", (object)policy.Criteria ?? DBNull.Value);
            command.Parameters.AddWithValue("$matchingOrdinal", policy.MatchingOrdinal);
            command.Parameters.AddWithValue("$isActive", policy.IsActive);
            // ToUniversalTime treats a date of kind Unspecified, such as the default on a new
            // RulesPolicy, as local time before converting it.
            command.Parameters.AddWithValue("$lastModifiedDate", policy.LastModifiedDate.ToUniversalTime());
            return command;
        }

        private static SqliteCommand CreateCommand(DBSession dbSession, string sql)
        {
            SqliteCommand command = dbSession.Connection.CreateCommand();
            command.CommandText = sql;
            return command;
        }
    }
}
