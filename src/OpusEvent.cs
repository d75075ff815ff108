/*
 * Defines OpusEvent and its payload, which is a kind tag plus an optional untyped parameter. The
 * event class adds nothing to CompositePresentationEvent beyond fixing that payload type.
 */
using System;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    /// <summary>
    /// Opus Event Args
    /// </summary>
    public class OpusEventArgs : EventArgs
    {
        public OpusType Type { get; set; }
        public object Parameter { get; set; }
        public OpusEventArgs(OpusType type)
        {
            this.Type = type;
        }

        public OpusEventArgs(OpusType type, object parameter)
        {
            this.Type = type;
            this.Parameter = parameter;
        }
    }

    public class OpusEvent : CompositePresentationEvent<OpusEventArgs>
    {
    }
}
