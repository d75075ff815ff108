using System;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    /// <summary>
    /// Editing Action Events.
    /// </summary>
    public class EditingActionEvent : CompositePresentationEvent<EditingActionEventArgs>
    {
    }
}
