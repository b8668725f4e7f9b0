// Stand-in for the framework's kinds of component instance.
namespace BrariVan.Framework.Component
{
    /// <summary>
    /// The kinds of instance a component factory can create.
    /// </summary>
    public enum ComponentInstanceType
    {
        /// <summary>
        /// An instance reached through a host and port.
        /// </summary>
        Remote,

        /// <summary>
        /// A local wrapper around the secure implementation.
        /// </summary>
        Wrapper
    }
}
