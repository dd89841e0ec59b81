/*
 * Pairs a locked model with the action that releases its leases and a count of current holders.
 * MediaLockHelper increments the count for each caller and runs Unlock when the count returns to
 * zero.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    internal class MediaLock
    {
        public MediaLock(IMediaBaseModel mediaBaseModel, Action unlock)
        {
            MediaBaseModel = mediaBaseModel;
            Unlock = unlock;
        }

        public IMediaBaseModel MediaBaseModel { get; private set; }
        public Action Unlock { get; private set; }
        /// <summary>
        /// Changed only inside MediaLockHelper while it holds the monitor on its locked-model
        /// dictionary.
        /// </summary>
        public int Holders { get; set; }
    }
}
