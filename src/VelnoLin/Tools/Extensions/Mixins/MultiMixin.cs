/*
 * Resolves the mixin container for one target object. The containers are held in a list that is
 * also passed to the base class, and a match is found by reference identity rather than by
 * equality.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Mixins
{
    internal class MultiMixin : Mixin
    {
        private readonly object _target;
        private readonly List<MixinContainer> _mixins;

        internal MultiMixin(object target, List<MixinContainer> mixins) : base(mixins)
        {
            _target = target;
            _mixins = mixins;
        }

        internal override MixinContainer GetOrCreateContainer()
        {
            MixinContainer mixinContainer;
            mixinContainer = _mixins.FirstOrDefault(container => ReferenceEquals(container.Target, _target));
            if (mixinContainer == null)
            {
                mixinContainer = new MixinContainer(_target);
                // The new container is appended to the shared list, so later lookups for the same
                // target return it instead of creating another.
                _mixins.Add(mixinContainer);
            }
            return mixinContainer;
        }
    }
}
