using System;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// Holds a delegate, strongly or weakly.
    /// </summary>
    public interface IDelegateReference
    {
        /// <summary>
        /// The delegate, or null once its target has been collected.
        /// </summary>
        Delegate Target { get; }
    }
}
