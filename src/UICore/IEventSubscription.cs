using System;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// A subscription kept by an EventBase.
    /// </summary>
    public interface IEventSubscription
    {
        /// <summary>
        /// Returns what to run with a published payload, or null when the subscriber is gone.
        /// </summary>
        Action<object> GetExecutionStrategy();
    }
}
