using System;

namespace BrariVan.Core.Rules
{
    /// <summary>
    /// Indicates what type of execution was performed.
    /// </summary>
    /// <roseuid>61E096FC0200</roseuid>
    public enum ExecutionResultType
    {
        /// <summary>
        /// A monitoring policy execution result.
        /// </summary>
        /// <roseuid>61E097620294</roseuid>
        PolicyMonitor,

        /// <summary>
        /// A future use option.
        /// </summary>
        /// <roseuid>61E09762001F</roseuid>
        Policy,

        /// <summary>
        /// A future use option.
        /// </summary>
        /// <roseuid>61E097620033</roseuid>
        Rule,

        /// <summary>
        /// A future use option.
        /// </summary>
        /// <roseuid>61E0976201D4</roseuid>
        Action
    }
}
