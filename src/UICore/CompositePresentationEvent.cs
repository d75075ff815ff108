/*
 * Implements a typed publish/subscribe event. Every Subscribe overload fills in defaults and
 * funnels into the four-argument one. That overload wraps the handler and its filter in delegate
 * references, picks a subscription class by thread option and registers it through the base
 * class's InternalSubscribe. Publish hands the payload straight to InternalPublish, so delivery,
 * filtering and threading are decided by the subscription objects built here. Unsubscribe and
 * Contains search the inherited Subscriptions list under a lock on that list and match by delegate
 * equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// Represents an event that supports multiple publishers and multiple subscribers.
    /// </summary>
    /// <typeparam name="TPayload">The type of the message.</typeparam>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Cached dispatcher shared by every UI-thread subscription of this event instance; it
        /// stays null until the first such subscription asks for it.
        /// </summary>
        private IDispatcherFacade uiDispatcher;

        /// <summary>
        /// Encapsulates the infrastructure for the UI thread calls.
        /// </summary>
        private IDispatcherFacade UIDispatcher
        {
            get
            {
                // Created on first use, so an event that never gets a UI-thread subscriber never
                // builds a dispatcher.
                if (this.uiDispatcher == null)
                {
                    this.uiDispatcher = new DefaultDispatcher();
                }

                return this.uiDispatcher;
            }
        }

        /// <summary>
        /// Adds a subscription to this event to receive notifications on the 
        /// default publishing thread.
        /// </summary>
        /// <remarks>
        /// This method creates a strong reference to the delegate subscriber.
        /// For a version that takes a weak reference to the delegate subscriber,
        /// please check the overload Subscribe( Action&lt;TPayload&gt;, true ).
        /// </remarks>
        /// <param name="action">An Action&lt;TPayload&gt; delegate that references
        /// the method to be executed when the event is published.</param>
        /// <returns>A SubscriptionToken used to unsubscribe from the event.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            // Defaults to the publisher's thread, and through the next overloads to keep-alive
            // false and no filter.
            return this.Subscribe(action, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// Adds a subscription to this event to receive notifications in the 
        /// specified thread.
        /// </summary>
        /// <remarks>
        /// This method creates a strong reference to the delegate subscriber.
        /// For a version that takes a weak reference to the delegate subscriber,
        /// please check the overload Subscribe( Action&lt;TPayload&gt;, ThreadOption, true ).
        /// </remarks>
        /// <param name="action">An Action&lt;TPayload&gt; delegate that references
        /// the method to be executed when the event is published.</param>
        /// <param name="threadOption">Specifies the thread on which the Action&lt;TPayload&gt;
        /// delegate should be executed.</param>
        /// <returns>A SubscriptionToken used to unsubscribe from the event.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return this.Subscribe(action, threadOption, false);
        }

        /// <summary>
        /// Adds a subscription to this event to receive notifications on the 
        /// default publishing thread.
        /// </summary>
        /// <param name="action">An Action&lt;TPayload&gt; delegate that references
        /// the method to be executed when the event is published.</param>
        /// <param name="keepSubscriberReferenceAlive">When <see langword="true"/>, the
        /// event keep a reference to the subscriber, preventing it from being
        /// garbage collected.</param>
        /// <returns>A SubscriptionToken used to unsubscribe from the event.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        /// <summary>
        /// Adds a subscription to this event to receive notifications on the 
        /// specified thread.
        /// </summary>
        /// <param name="action">An Action&lt;TPayload&gt; delegate that references
        /// the method to be executed when the event is published.</param>
        /// <param name="threadOption">Specifies the thread on which the Action&lt;TPayload&gt;
        /// delegate should be executed.</param>
        /// <param name="keepSubscriberReferenceAlive">When <see langword="true"/>, the
        /// event keep a reference to the subscriber, preventing it from being
        /// garbage collected.</param>
        /// <returns>A SubscriptionToken used to unsubscribe from the event.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// Adds a subscription to this event to receive notifications
        /// on the thread indicated by the <paramref name="threadOption"/> parameter.
        /// </summary>
        /// <param name="action">An <see cref="Action{TPayload}"/> delegate that references
        /// the method to be executed when the event is published to the subscriber.</param>
        /// <param name="threadOption">Specifies on which thread will the <paramref name="action"/>
        /// delegate be executed.</param>
        /// <param name="keepSubscriberReferenceAlive">When <see langword="true"/>, the
        /// event keep a reference to the subscriber, preventing it from being
        /// garbage collected.</param>
        /// <param name="filter">An <see cref="Predicate{TPayload}"/> delegate that
        /// evaluates the <typeparamref name="TPayload"/> to determine if the subscriber should receive
        /// the event.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added
        /// subscription.</returns>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            // The keep-alive flag applies to the handler and to a caller-supplied filter alike, so
            // a filter that captures the subscriber follows the same lifetime.
            IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
            IDelegateReference filterReference;
            if (filter != null)
            {
                filterReference = new DelegateReference(filter, keepSubscriberReferenceAlive);
            }
            else
            {
                // Without a filter every payload is accepted; this anonymous predicate is held
                // with keep-alive true because nothing else refers to it.
                filterReference = new DelegateReference(new Predicate<TPayload>(delegate { return true; }), true);
            }

            EventSubscription<TPayload> subscription;
            // The thread option only decides which subscription class is built: PublisherThread
            // gives the plain EventSubscription, BackgroundThread the background variant and
            // UIThread the dispatcher variant, which receives the lazily created UIDispatcher. Any
            // other value falls back to the plain publisher-thread subscription.
            switch (threadOption)
            {
                case ThreadOption.PublisherThread:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case ThreadOption.BackgroundThread:
                    subscription = new BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case ThreadOption.UIThread:
                    subscription = new DispatcherEventSubscription<TPayload>(actionReference, filterReference, this.UIDispatcher);
                    break;
                default:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
            }

            // The returned token is the handle the caller keeps to identify this subscription.
            return base.InternalSubscribe(subscription);
        }

        /// <summary>
        /// Publishes the <see cref="CompositePresentationEvent{TPayload}"/>.
        /// </summary>
        /// <param name="payload">Message to pass to the subscribers.</param>
        /// <remarks>
        /// All of the <see cref="IEventSubscription{TPayload}"/> objects are processed, even if some
        /// subscriber expired. Expiration usually occurs when the object is about
        /// to be garbage collected.
        /// </remarks>
        public virtual void Publish(TPayload payload)
        {
            // Nothing here checks for subscribers or filters the payload; that is left to the base
            // class and the subscription objects.
            base.InternalPublish(payload);
        }

        /// <summary>
        /// Removes the subscription of the specifed delegate from the event.
        /// </summary>
        /// <param name="subscriber">The <see cref="Action{TPayload}"/> used when subscribing to the event.</param>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            // Locks the same Subscriptions list that other lookups here lock, so a removal does
            // not interleave with Contains or another Unsubscribe.
            lock (this.Subscriptions)
            {
                // Delegate equality compares target and method, so passing this.Handler again
                // finds the entry created from this.Handler. Only the first match is removed, so a
                // handler subscribed twice needs two calls. The cast holds for all three
                // subscription classes made in Subscribe, since each is assigned to an
                // EventSubscription of this payload type.
                IEventSubscription eventSubscription = this.Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);

                // An unknown delegate is ignored without error.
                if (eventSubscription != null)
                {
                    this.Subscriptions.Remove(eventSubscription);
                }
            }
        }

        /// <summary>
        /// Returns <see langword="true"/> if there is a subscriber of the specified delegate.
        /// </summary>
        /// <param name="subscriber">The <see cref="Action{TPayload}"/> used when subscribing to the event.</param>
        /// <returns><see langword="true"/> if there is a subscriber.</returns>
        public virtual bool Contains(Action<TPayload> subscriber)
        {
            IEventSubscription eventSubscription;
            lock (this.Subscriptions)
            {
                // Same lookup as Unsubscribe. The result is used after the lock is released, so
                // the list may change before the caller acts on it.
                eventSubscription = this.Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);
            }

            return eventSubscription != null;
        }
    }
}
