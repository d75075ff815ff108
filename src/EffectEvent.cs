/*
 * Pairs an EffectEventType with an optional untyped parameter and declares EffectEvent over that
 * payload. Subscribers branch on Type and cast Parameter themselves, as the applied-effects view
 * model does with EffectAsset.
 */
using System;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    /// <summary>
    /// Effect Event Args.
    /// </summary>
    public class EffectEventArgs : EventArgs
    {
        public EffectEventType Type { get; set; }
        public object Parameter { get; set; }
        public EffectEventArgs(EffectEventType type)
        {
            this.Type = type;
        }

        public EffectEventArgs(EffectEventType type, object parameter)
        {
            this.Type = type;
            this.Parameter = parameter;
        }
    }

    /// <summary>
    /// Effect Event.
    /// </summary>
    public class EffectEvent : CompositePresentationEvent<EffectEventArgs>
    {
    }
}
