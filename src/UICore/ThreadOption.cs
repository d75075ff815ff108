namespace VirtualCamera.UICore
{
    /// <summary>
    /// The thread on which a subscriber of a CompositePresentationEvent is called.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>
        /// The thread that publishes the event.
        /// </summary>
        PublisherThread,

        /// <summary>
        /// The UI thread, through the application's dispatcher.
        /// </summary>
        UIThread,

        /// <summary>
        /// A thread pool thread.
        /// </summary>
        BackgroundThread
    }
}
