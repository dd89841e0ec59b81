namespace VelnoLin.Tools.Extensions.Events.Contracts
{
    /// <summary>
    /// This chooses where a subscriber runs when an event is published: on the caller's thread, on
    /// the UI thread, or on a background thread.
    /// </summary>
    public enum FenterixThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread,

        /// <summary>
        /// Other names of the UI thread that subscribers use.
        /// </summary>
        DispatcherThread = UIThread,
        DispatcherThreadSync = UIThread,
        UIDispatcher = UIThread,
        Main = UIThread,

        /// <summary>
        /// Other names of the background thread that subscribers use.
        /// </summary>
        Background = BackgroundThread,
        BackgroundThreadAwait = BackgroundThread,

        /// <summary>
        /// Another name of the publisher's thread that subscribers use.
        /// </summary>
        CurrentThread = PublisherThread
    }
}
