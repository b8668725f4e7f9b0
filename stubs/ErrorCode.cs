// Stand-in for the framework's error codes: the ones the Rules component uses.
namespace BrariVan.Framework.ErrorHandling
{
    /// <summary>
    /// Error codes of framework exceptions.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// A component could not be created or initialized.
        /// </summary>
        ComponentInitializationError,

        /// <summary>
        /// A policy has the name or the criteria of another policy in its context.
        /// </summary>
        DuplicatePolicy
    }
}
