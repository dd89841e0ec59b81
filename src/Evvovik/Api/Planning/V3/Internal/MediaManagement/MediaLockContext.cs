/*
 * Carries a lock's unlock action on a media model's mixin between the before-loading and loaded
 * hooks.
 */
using System;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    internal class MediaLockContext
    {
        public MediaLockContext(Action unlockAction)
        {
            UnlockAction = unlockAction;
        }

        public Action UnlockAction { get; private set; }
    }
}
