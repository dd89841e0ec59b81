/*
 * Wraps an extension payload with its media description and a delete callback, both given at
 * construction, plus an unlock callback assigned later through EnableUnlockMedia. ReleaseLock runs
 * that unlock callback at most once and then clears it. EnableUnlockMedia throws if a callback is
 * still pending, so a new one can only be assigned after the previous one was released.
 */
using System;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    public abstract class ExtensionModelBag : UnlockableMedia
    {
    }

    public sealed class ExtensionModelBag<TModel> : ExtensionModelBag
    {
        private readonly Action _delete;
        private Action _unlock; 

        internal ExtensionModelBag(TModel payload, ExtensionMediaInfo mediaInfo, Action delete)
        {
            _delete = delete;
            Payload = payload;
            MediaInfo = mediaInfo;
        }

        public TModel Payload { get; private set; }

        public ExtensionMediaInfo MediaInfo { get; private set; }

        public void ReleaseLock()
        {
            // Locking on the instance stops two concurrent ReleaseLock calls from both running the
            // callback before it is cleared.
            lock (this)
            {
                if (_unlock == null)
                {
                    return;
                }
                _unlock();
                _unlock = null;
            }
        }

        public void DeleteMedia()
        {
           _delete();
        }

        internal override void EnableUnlockMedia(Action unlock)
        {
            if (_unlock != null)
            {
                throw new Exception("The extension bag instance has already an unlock method assigned.");
            }
            _unlock = unlock;
        }
    }
}
