/*
 * Event data for a collection update that carries one read-only Background flag, set at
 * construction.
 */
using System;

namespace VelnoLin.Tools.Virtualization;

public class VirtualSlidingSlidingCacheCollectionUpdateEventArgs : EventArgs
{
    public bool Background { get; }

    public VirtualSlidingSlidingCacheCollectionUpdateEventArgs(bool background)
    {
        Background = background;
    }
}
