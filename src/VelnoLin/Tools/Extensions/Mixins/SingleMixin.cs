/*
 * Returns the container that a host already owns and never creates one itself.
 */
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Extensions.Mixins
{
    internal class SingleMixin : Mixin
    {
        private readonly IMixinHost _target;

        internal SingleMixin(IMixinHost target)
        {
            _target = target;
        }

        internal override MixinContainer GetOrCreateContainer()
        {
            var mixinContainer = _target.MixinContainer;
            // A host that has not assigned its container fails with an assertion exception instead
            // of returning null.
            if (mixinContainer == null) {

                throw new FenterixAssertionFailedException("Mixin Container is not initialized, use _mixinContainer = new MixinContainer(this) in constructor");
            }
            return mixinContainer;
        }
    }
}
