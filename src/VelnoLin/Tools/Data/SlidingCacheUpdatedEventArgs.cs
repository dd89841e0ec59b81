/*
 * Carries one Background flag, fixed at construction and exposed read-only with an update
 * notification.
 */
using System;

namespace VelnoLin.Tools.Data
{
    public class SlidingCacheUpdatedEventArgs : EventArgs
    {
        private readonly bool _background;

        public bool Background => _background;

        public SlidingCacheUpdatedEventArgs(bool background)
        {
            _background = background;
        }
    }
}
