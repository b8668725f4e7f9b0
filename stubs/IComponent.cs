// Stand-in for the framework's component contract.
using System;

namespace BrariVan.Framework.Component
{
    /// <summary>
    /// The life cycle every framework component goes through.
    /// </summary>
    public interface IComponent : IDisposable
    {
        /// <summary>
        /// Called when the component is disposed by its host.
        /// </summary>
        void OnDispose();

        /// <summary>
        /// Called once after the component is created.
        /// </summary>
        void OnInit(object initData);

        /// <summary>
        /// Called when the component is initialized again.
        /// </summary>
        void OnReinit(object initData);

        /// <summary>
        /// Called when the component is registered with its host.
        /// </summary>
        void OnRegister();

        /// <summary>
        /// Called when the component is released by its host.
        /// </summary>
        void OnRelease();

        /// <summary>
        /// Describes the running instance.
        /// </summary>
        InstanceInformation GetInstanceInformation();
    }
}
