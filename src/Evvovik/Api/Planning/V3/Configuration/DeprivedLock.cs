namespace Evvovik.Api.Planning.V3.Configuration
{
    using System;

    /// <summary>
    ///     A class that represents a media lock (write access) that is forcefully taken away.
    /// </summary>
    public sealed class DeprivedLock
    {
        /// <summary>
        /// Internal, so only the host creates these; neither argument is checked, so the name may
        /// be null or empty.
        /// </summary>
        internal DeprivedLock(Guid deprivedMediaGuid, string clientFriendlyName)
        {
            ClientFriendlyName = clientFriendlyName;
            DeprivedMediaGuid = deprivedMediaGuid;
        }

        /// <summary>
        ///     The guid of the deprived media (but possibly not its current guid!)
        /// </summary>
        public Guid DeprivedMediaGuid { get; private set; }

        /// <summary>
        ///     The friendly name of the client who has the media open.
        /// </summary>
        public string ClientFriendlyName { get; private set; }
    }
}
