/*
 * Base of the events handed out by the EventAggregator. It keeps the subscription list, which
 * subclasses lock while they search or change it. InternalPublish takes, under that lock, the
 * execution strategy of every subscription and removes those whose subscriber is gone; it then
 * runs the strategies outside the lock, so a handler may subscribe or unsubscribe.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VirtualCamera.UICore
{
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> _subscriptions = new List<IEventSubscription>();

        protected ICollection<IEventSubscription> Subscriptions
        {
            get { return _subscriptions; }
        }

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            lock (this.Subscriptions)
            {
                this.Subscriptions.Add(eventSubscription);
            }
            return new SubscriptionToken();
        }

        protected virtual void InternalPublish(object argument)
        {
            List<Action<object>> strategies = new List<Action<object>>();
            lock (this.Subscriptions)
            {
                foreach (IEventSubscription subscription in this.Subscriptions.ToList())
                {
                    Action<object> strategy = subscription.GetExecutionStrategy();
                    if (strategy == null)
                    {
                        this.Subscriptions.Remove(subscription);
                    }
                    else
                    {
                        strategies.Add(strategy);
                    }
                }
            }

            foreach (Action<object> strategy in strategies)
            {
                strategy(argument);
            }
        }
    }
}
