/*
 * Subscription variant whose InvokeAction queues the action on the thread pool instead of running
 * it on the publishing thread.
 */
using System;
using System.Threading;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// Event subscription that invokes its action on a thread pool thread.
    /// </summary>
    public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        #region Ctors

        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            : base(actionReference, filterReference)
        {
        }

        #endregion

        #region Methods

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            // Returns at once, so the publisher does not wait, and several payloads may be handled
            // at the same time and out of order.
            ThreadPool.QueueUserWorkItem(o => action(argument));
        }

        #endregion
    }
}
