namespace BrariVan.Core.Rules
{
    /// <summary>
    /// Indicates what reason a policy is being executed.
    /// </summary>
    /// <roseuid>61E096FC023C</roseuid>
    public enum ExecutionReason
    {
        /// <summary>
        /// The stimulus for policy execution was its initial triggered fired.
        /// </summary>
        /// <roseuid>61E097620280</roseuid>
        InitialPolicyApplication,

        /// <summary>
        /// The stimulus for policy execution was its monitor triggered fired.
        /// </summary>
        /// <roseuid>61E0976201C0</roseuid>
        Monitoring,

        /// <summary>
        /// The stimulus for policy execution was explicit aka it was directed by the client to execute the policy.
        /// </summary>
        /// <roseuid>61E0976201E2</roseuid>
        ContextSpecific
    }
}
