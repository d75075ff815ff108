using System;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// An object that can be marked active, and tells when that changes.
    /// </summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}
