/*
 * Queues a one-argument call on the current WPF application's dispatcher at Normal priority and
 * returns without waiting. When Application.Current is null, the call is dropped and the method
 * never runs.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// Encapsulates the default "blessed" infrastructure for making method calls on the UI thread.
    /// </summary>
    public class DefaultDispatcher : IDispatcherFacade
    {
        /// <summary>
        /// Invokes the <paramref name="method"/> asynchronously on the UI thread.
        /// </summary>
        /// <param name="method">The <see cref="System.Delegate"/> to be invoked.</param>
        public void BeginInvoke(Delegate method, object arg)
        {           
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, method, arg);
            }
        }
    }
}
