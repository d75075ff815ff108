using System;

namespace VirtualCamera.Windows
{
    /// <summary>
    /// The buttons a MessageBoxDialog shows; each is a bit of its own, so they combine with |.
    /// </summary>
    [Flags]
    public enum MessageBoxButtons
    {
        OK = 1,
        Cancel = 2,
        Yes = 4,
        No = 8
    }
}
