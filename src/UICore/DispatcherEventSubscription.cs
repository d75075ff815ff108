/*
 * Event subscription that queues the subscriber's action, together with its payload, on a
 * dispatcher abstraction instead of calling it directly, so handlers run later on that
 * dispatcher's thread. The base EventSubscription keeps the action and filter references; only the
 * last invoke step is overridden here.
 */
namespace VirtualCamera.UICore
{
    using System;

    /// <summary>
    /// Represents a subscription to a particular event of an <see cref="IEventAggregator"/>, which can be optimized
    /// for dispatching within the UI thread.
    /// </summary>
    /// <typeparam name="TPayload"></typeparam>
    public class DispatcherEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        /// <summary>
        /// Kept as given and used for every invocation; when null, the action runs on the
        /// publishing thread.
        /// </summary>
        private readonly IDispatcherFacade dispatcher;

        /// <summary>
        /// Initializes a new instance of <see cref="EventSubscription{TPayload}"/> based on an <paramref name="actionReference"/> wrapped in a <see cref="DelegateReference"/> and a <paramref name="filterReference"/> wrapped in a <see cref="DelegateReference"/>.
        /// </summary>
        /// <param name="actionReference">Reference that stores the action to be executed when the <see cref="IEventAggregator"/> publishes the event, wrapped in a <see cref="DelegateReference"/>.</param>
        /// <param name="filterReference">Reference that stores the filter to be executed when the <see cref="IEventAggregator"/> publishes the event, wrapped in a <see cref="DelegateReference"/>.</param>
        /// <param name="dispatcher">Abstraction for UI thread dispatching. Can be null.</param>
        public DispatcherEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference, IDispatcherFacade dispatcher)
            : base(actionReference, filterReference)
        {
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Invokes the delegate in the given <paramref name="action"/> asynchronously in the UI thread, using the provided <paramref name="argument"/>.
        /// </summary>
        /// <param name="action">The action to be invoked.</param>
        /// <param name="argument">The payload to be sent by the event.</param>
        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            // BeginInvoke returns without waiting, so the publisher goes on before the handler
            // runs, and the handler sees the payload only when the dispatcher gets to it. With no
            // dispatcher the base call runs the handler at once.
            if (this.dispatcher == null)
            {
                base.InvokeAction(action, argument);
                return;
            }
            this.dispatcher.BeginInvoke(action, argument);
        }
    }
}
