/*
 * Static command objects for the playback and capture buttons, created once when the class is
 * first used, so every caller refers to the same five instances. The control panel registers its
 * commands with them.
 */
using VirtualCamera.UICore;

namespace VirtualCamera
{
    public static class VirtualCaptureCommands
    {
        #region Properties

        /// <summary>
        /// Identifies the composite command that plays or pauses the opened source.
        /// </summary>
        public static readonly CompositeCommand PlayPauseCommand = new CompositeCommand();
        /// <summary>
        /// Identifies the composite command that stops the opened source.
        /// </summary>
        public static readonly CompositeCommand StopCommand = new CompositeCommand();
        /// <summary>
        /// Identifies the composite command that starts or stops recording a video.
        /// </summary>
        public static readonly CompositeCommand ExportCommand = new CompositeCommand();
        /// <summary>
        /// Identifies the composite command that snaps a picture.
        /// </summary>
        public static readonly CompositeCommand CaptureImageCommand = new CompositeCommand();
        /// <summary>
        /// Identifies the composite command that starts or stops capturing an animation.
        /// </summary>
        public static readonly CompositeCommand CaptureToGifCommand = new CompositeCommand();
        #endregion

    }
}
