/*
 * Keeps EventHandler subscribers as weak references, so a command does not keep the controls
 * bound to it alive. Dead references are dropped when the handlers are called or one is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VirtualCamera.UICore
{
    internal static class WeakEventHandlerManager
    {
        /// <summary>
        /// Adds the handler, creating the list with the given capacity on first use.
        /// </summary>
        public static void AddWeakReferenceHandler(ref List<WeakReference> handlers, EventHandler handler, int defaultListSize)
        {
            if (handlers == null)
            {
                handlers = new List<WeakReference>(defaultListSize);
            }

            handlers.Add(new WeakReference(handler));
        }

        /// <summary>
        /// Removes the last registration of the handler, like -= on an event.
        /// </summary>
        public static void RemoveWeakReferenceHandler(List<WeakReference> handlers, EventHandler handler)
        {
            if (handlers != null)
            {
                handlers.RemoveAll(reference => !reference.IsAlive);
                int index = handlers.FindLastIndex(reference => handler.Equals(reference.Target));
                if (index >= 0)
                {
                    handlers.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Calls every live handler with the sender and empty event args.
        /// </summary>
        public static void CallWeakReferenceHandlers(object sender, List<WeakReference> handlers)
        {
            if (handlers != null)
            {
                // Take a snapshot, so a handler may add or remove handlers.
                handlers.RemoveAll(reference => !reference.IsAlive);
                var toCall = handlers.Select(reference => reference.Target as EventHandler).Where(handler => handler != null).ToList();
                foreach (EventHandler handler in toCall)
                {
                    handler(sender, EventArgs.Empty);
                }
            }
        }
    }
}
