using BrariVan.Core.Credential;

namespace BrariVan.Core.Rules.Example.Module
{
    /// <summary>
    /// The authority of the example's context "Shipping".
    /// </summary>
    public class ShippingContextAuthority : ContextAuthority
    {
        /// <summary>
        /// Creates the authority for the caller's credentials.
        /// </summary>
        public ShippingContextAuthority(SecurityCredentials credentials)
            : base("Shipping", credentials)
        {
        }
    }
}
