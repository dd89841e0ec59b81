/*
 * Pairs an extension media description with a lock-release callback. Every ReleaseLock call
 * invokes that callback, unlike the one-shot release in ExtensionModelBag.
 */
using System;
using Evvovik.Api.Planning.V3.MediaModelTypes;

namespace Evvovik.Api.Planning.V3.Runtime.Media
{
    public class MediaAttachResult
    {
        private readonly Action _releaseLocks;

        internal MediaAttachResult(ExtensionMediaInfo mediaInfo, Action releaseLocks)
        {
            _releaseLocks = releaseLocks;
            MediaInfo = mediaInfo;
        }

        public ExtensionMediaInfo MediaInfo { get; private set; }

        public void ReleaseLock()
        {
            _releaseLocks();
        }
    }
}
