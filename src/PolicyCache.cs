/*
 * Keeps one context's enabled policies in memory, sorted by MatchingOrdinal and indexed by id, and
 * reloads them from the database when they may be out of date. Every lookup first calls IsStale:
 * an explicit invalidation forces a reload. Otherwise, once the check interval has passed, it
 * reads the context's latest modification date and compares it with the start of the last load.
 * Queries run against the cached collection. Lookups by id fall back to the database for ids
 * missing from the index and keep what they fetch until the next refresh clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.Rules;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.Rules
{
    class PolicyCache
    {
        RulesPolicyCollection _policies;

        SecurityCredentials _credentials;

        /// <summary>
        /// Rebuilt from _policies on every refresh, plus entries that GetPolicy adds one at a time
        /// for ids the load did not include.
        /// </summary>
        private IDictionary<int,RulesPolicy> _policiesById = new Dictionary<int, RulesPolicy>();

        private string _context;
        private DateTime _lastRefreshDate;
        private DateTime _nextStaleCheckDate;
        private TimeSpan _staleCheckInterval;
        private bool _isInvalidated;

        ///<summary>
        /// Constructor.
        ///</summary>
        public PolicyCache(SecurityCredentials credentials, string context)
        {
            _credentials = credentials;
            _context = context;
            // Read once here, so a changed interval setting affects only caches created
            // afterwards.
            _staleCheckInterval = Rules.ConfigurationManager.OtherConfiguration.PolicyCacheStaleCheckInterval;
            // The first load happens in the constructor, so _policies is filled before any lookup.
            Refresh();
        }

        /// <summary>Finds the policies which match a given Policy Query.
        /// </summary>
        /// <param name="policyQuery">the PolicyQuery used to find matches. This controls the
        /// result returned (that is, the actual policies).
        /// </param>
        /// <returns>The matching policies.</returns>
        public RulesPolicyCollection FindPolicies(PolicyQuery policyQuery)
        {
            if (policyQuery == null)
            {
                throw new ArgumentNullException("policyQuery");
            }
            if (IsStale())
            {
                Refresh();
            }
            RulesPolicyCollection result = policyQuery.FindPolicies(_policies);
            return result;
        }

        public bool TryGetPolicy(PolicyQuery policyQuery, out RulesPolicy resultPolicy)
        {
            if (policyQuery == null)
            {
                throw new ArgumentNullException("policyQuery");
            }
            if (IsStale())
            {
                Refresh();
            }
            bool policyFound = policyQuery.TryGetPolicy(_policies, out resultPolicy);
            return policyFound;
        }

        ///<summary>
        /// Retrieves a policy by it's ID from the internally cached policies.
        ///</summary>
        public RulesPolicy GetPolicy(int policyId)
        {
            if (IsStale())
            {
                Refresh();
            }
            RulesPolicy policy;
            if (_policiesById.ContainsKey(policyId))
            {
                policy = _policiesById[policyId];
            }
            else
            {
                //If it is not already loaded in the policies
                //then go and load it.
                policy = RetrievePolicy(policyId);
                // The fetched policy stays under its id until the next Refresh clears the index.
                _policiesById.Add(policyId, policy);

            }

            return policy;
        }

        private RulesPolicy RetrievePolicy(int policyId)
        {
            RulesPolicy policy = null;
            DBSession dbSession = DBSession.OpenNew(_credentials);
            try
            {
                // Connect returns the session used inside the block; the finally block closes
                // whichever session the variable then holds.
                using (dbSession = dbSession.Connect())
                {
                    RulesPolicyDAO policyDAO = RulesPolicyDAO.Instance();
                    policy = policyDAO.Retrieve(dbSession, policyId);
                }
            }
            finally
            {
                if (dbSession != null)
                {
                    dbSession.Close();
                }
            }
            return policy;
        }

        internal void Invalidate()
        {
            _isInvalidated = true;
        }

        public void Refresh()
        {
            // The time is taken before the load, so a change saved during the load compares newer
            // than this and is found by the next stale check.
            DateTime refreshStartDate = DateTime.Now;
            _policies = GetAllEnabledPolicies();

            // Clearing first drops the entries GetPolicy added since the last load.
            _policiesById.Clear();
            foreach (RulesPolicy policy in _policies)
            {
                _policiesById.Add(policy.Id, policy);
            }

            _isInvalidated = false;
            _lastRefreshDate = refreshStartDate;
            // Example: with a 5-minute interval and a load started at time t, no database check
            // happens before t plus 5 minutes unless the cache is invalidated or ForceStaleCheck
            // is called.
            _nextStaleCheckDate = _lastRefreshDate + _staleCheckInterval;
        }

        public void ForceStaleCheck()
        {
            _nextStaleCheckDate = DateTime.Now;
        }

        private RulesPolicyCollection GetAllEnabledPolicies()
        {
            DBSession dbSession = DBSession.OpenNew(_credentials);
            RulesPolicyCollection result = null;
            try
            {
                PolicyComponentDAO policyComponentDAO = PolicyComponentDAO.Instance();
                using (dbSession = dbSession.Connect())
                {
                    result = policyComponentDAO.FindEnabledPoliciesByContext(dbSession, _context);
                }
                // Sorted ascending, so queries see the policy with the lowest MatchingOrdinal
                // first.
                result.ApplySort("MatchingOrdinal", System.ComponentModel.ListSortDirection.Ascending);
            }
            finally
            {
                if (dbSession != null)
                {
                    dbSession.Close();
                }
            }
            return result;
        }

        private bool IsStale()
        {
            bool result = false;
            // An invalidation answers at once, without a database query.
            if (_isInvalidated)
            {
                result = true;
            }
            else if (DateTime.Now >= _nextStaleCheckDate)
            {
                DBSession dbSession = null;
                try
                {
                    dbSession = DBSession.OpenNew(_credentials);
                    using (dbSession = dbSession.Connect())
                    {
                        using (Rules securityManager = RulesFactory.GetInstance(_credentials))
                        {

                            DateTime? lastModifiedDate = GetContextLastModifiedDate(dbSession, _context);
                            // Greater-or-equal also counts a change stamped at the moment a load
                            // started. Example: a load starts at t, a policy is saved at t plus 2
                            // minutes and the check runs at t plus 6 minutes, so the result is
                            // stale and the caller reloads.
                            if (lastModifiedDate != null && lastModifiedDate >= _lastRefreshDate)
                            {
                                result = true;
                            }
                        }
                    }
                    // The next check is rescheduled whether or not the cache was stale; when it
                    // was, Refresh sets it again from the new load time.
                    _nextStaleCheckDate = DateTime.Now + _staleCheckInterval;
                }
                finally
                {
                    if (dbSession != null)
                    {
                        dbSession.Close();
                    }
                }
            }
            return result;
        }

        private DateTime? GetContextLastModifiedDate(DBSession dbSession, String context)
        {
            DateTime? result = null;
            IList dbMaxDateValue = RulesPolicyDAO.Instance().GetContextLastModifiedDate(dbSession, context);
            const Int32 maxDateLocationInArrayList = 0;
            // An empty result or a null first value yields null, which IsStale treats as not
            // stale.
            if (dbMaxDateValue != null && dbMaxDateValue.Count > 0 && dbMaxDateValue[maxDateLocationInArrayList] != null)
            {
                DateTime dbMaxDate = (DateTime)dbMaxDateValue[maxDateLocationInArrayList];
                using (DataAccess.DataAccess dataAccess = DataAccessFactory.GetInstance())
                {
                    // Converted to local time so it compares with _lastRefreshDate, which comes
                    // from DateTime.Now.
                    result = dataAccess.ToLocalDateTime(dbMaxDate, true);
                }
            }
            return result;
        }
    }
}
