/*
 * Exposes the policy cache's stale check interval, read from the rules configuration, with the
 * base class given the rules component name.
 */
using System;
using System.Diagnostics;
using BrariVan.Core.Configuration;
using BrariVan.Utility.Common.Configuration.ConfigSections;


namespace BrariVan.Core.Rules
{
    [DebuggerNonUserCode]
    public class OtherRulesConfiguration : OtherComponentConfiguration
    {
        private const String PolicyCacheStaleCheckIntervalParameterName = "policyCacheStaleCheckInterval";

        public TimeSpan PolicyCacheStaleCheckInterval
        {
            get
            {
                String policyCacheStaleCheckIntervalText = Rules.Configuration.GetStringParameterValue(PolicyCacheStaleCheckIntervalParameterName);
                // The setting is in whole minutes and is parsed on every read: "5" gives a
                // five-minute interval, and text that is not an integer makes Int32.Parse throw
                // FormatException.
                int numMinutes = Int32.Parse(policyCacheStaleCheckIntervalText);
                TimeSpan policyCacheStaleCheckInterval = new TimeSpan(0, numMinutes, 0);
                return policyCacheStaleCheckInterval;
            }
        }

        internal OtherRulesConfiguration()
            : base("BrariVan.Core.Rules")
        { }
    }
}
