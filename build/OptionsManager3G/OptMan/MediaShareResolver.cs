/*
 * Resolves the media share lazily: the first GetMediaShare call resolves IMediaShare from the
 * container and caches it, and later calls return the cached object. A null result is resolved
 * again on the next call.
 */
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace SIDEXISNG.OptMan
{
    public class MediaShareResolver
    {
        private IFenterixContainer _container;
        private IMediaShare _mediaShare;

        public MediaShareResolver(IFenterixContainer container)
        {
            _container = container;
        }

        public IMediaShare GetMediaShare()
        {
            if(_mediaShare == null)
            {
                _mediaShare = _container.Resolve<IMediaShare>();
            }

            return _mediaShare;
        }
    }
}
