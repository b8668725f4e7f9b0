using BrariVan.Core.Credential;

namespace BrariVan.Core.Rules.Tests.Module
{
    /// <summary>
    /// The authority of the tests' context "Orders".
    /// </summary>
    public class OrdersContextAuthority : ContextAuthority
    {
        /// <summary>
        /// Creates the authority for the caller's credentials.
        /// </summary>
        public OrdersContextAuthority(SecurityCredentials credentials)
            : base("Orders", credentials)
        {
        }
    }
}
