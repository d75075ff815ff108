using System;
using System.Collections.Generic;
using System.Linq;

namespace VirtualCamera.UICore
{
    internal class WeakDelegatesManager
    {
        /// <summary>
        /// Adds a listener.
        /// </summary>
        /// <param name="listener">The listener.</param>
        public void AddListener(Delegate listener)
        {
            listeners.Add(new DelegateReference(listener, false));
        }

        /// <summary>
        /// Removes the listener.
        /// </summary>
        /// <param name="listener">The listener.</param>
        public void RemoveListener(Delegate listener)
        {
            listeners.RemoveAll(reference => { Delegate target = reference.Target; return listener.Equals(target) || target == null; });
        }

        /// <summary>
        /// Raises the event for each attached listener.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public void Raise(params object[] args)
        {
            // Take a snapshot
            listeners.RemoveAll(listener => listener.Target == null);
            var toCall = listeners.ToList().Select(listener => listener.Target).Where(listener => listener != null);
            foreach (var eventHandler in toCall)
            {
                eventHandler.DynamicInvoke(args);
            }
        }

        private readonly List<DelegateReference> listeners = new List<DelegateReference>();
    }
}
