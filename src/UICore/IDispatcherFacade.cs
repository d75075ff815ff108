using System;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// Queues a one-argument call on the UI thread.
    /// </summary>
    public interface IDispatcherFacade
    {
        void BeginInvoke(Delegate method, object arg);
    }
}
