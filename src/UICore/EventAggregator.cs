/*
 * Hands out one shared instance per event class. The first GetEvent call for a type builds the
 * instance with its parameterless constructor and stores it under that type, and later calls
 * return the same object. This is how publishers and subscribers of one event class reach the same
 * subscription list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VirtualCamera.UICore
{
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        /// <summary>
        /// Gets an instance of an event type. A new instance is created if it doesn't already exist.
        /// </summary>
        /// <typeparam name="TEventType">Type of event. This type must derive from <see cref="EventBase"/>.</typeparam>
        /// <returns>An instance of an event object of type <typeparamref name="TEventType"/>.</returns>
        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            EventBase existingEvent = null;
            if (!events.TryGetValue(typeof(TEventType), out existingEvent))
            {
                var newEvent = new TEventType();
                events[typeof(TEventType)] = newEvent;
                return newEvent;
            }
            else
            {
                return (TEventType)existingEvent;
            }
        }
    }
}
