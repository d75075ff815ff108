/*
 * Static command objects shared across the application, created once when the class is first used,
 * so every caller refers to the same two instances.
 */
using VirtualCamera.UICore;

namespace VirtualCamera
{
    public static class ControlPanelCommands
    {
        #region Properties

        /// <summary>
        /// Identifies the composite routed command that handles the selecting all commands.
        /// </summary>
        public static readonly CompositeCommand SelectAllItemsCommand = new CompositeCommand();
        /// <summary>
        /// Identifies the composite routed command that handles the deleting space in the browser window.
        /// </summary>
        public static readonly CompositeCommand DeleteItemsCommand = new CompositeCommand();
        #endregion

    }
}
