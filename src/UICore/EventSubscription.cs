/*
 * Subscription that runs its action on the publishing thread. It holds the action and the filter
 * through delegate references. GetExecutionStrategy reads both once; while both are alive it
 * returns a call that casts the payload, asks the filter and passes an accepted payload to
 * InvokeAction, which the background and dispatcher subscriptions override. When either has been
 * collected it returns null, and the event drops the subscription.
 */
using System;

namespace VirtualCamera.UICore
{
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference _actionReference;
        private readonly IDelegateReference _filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            _actionReference = actionReference;
            _filterReference = filterReference;
        }

        /// <summary>
        /// The subscriber's action, or null once it has been collected.
        /// </summary>
        public Action<TPayload> Action
        {
            get { return (Action<TPayload>)_actionReference.Target; }
        }

        public virtual Action<object> GetExecutionStrategy()
        {
            Action<TPayload> action = this.Action;
            Predicate<TPayload> filter = (Predicate<TPayload>)_filterReference.Target;
            if (action == null || filter == null)
            {
                return null;
            }

            return argument =>
            {
                TPayload payload = (TPayload)argument;
                if (filter(payload))
                {
                    InvokeAction(action, payload);
                }
            };
        }

        /// <summary>
        /// Calls the action on the current thread.
        /// </summary>
        public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            action(argument);
        }
    }
}
