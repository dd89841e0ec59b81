/*
 * Base for media types that take an unlock callback after construction.
 */
using System;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    public abstract class UnlockableMedia
    {
        internal abstract void EnableUnlockMedia(Action unlock);
    }
}
