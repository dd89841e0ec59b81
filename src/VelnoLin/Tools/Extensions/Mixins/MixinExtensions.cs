using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.Mixins
{
    /// <summary>
    /// Gives access to the values mixed into an object.
    /// </summary>
    public static class MixinExtensions
    {
        /// <summary>
        /// The containers of the objects that are no <see cref="IMixinHost"/>; they, and so their
        /// targets, are kept for the lifetime of the process.
        /// </summary>
        private static readonly List<MixinContainer> _unsafeContainers = new List<MixinContainer>();

        /// <summary>
        /// The values mixed into the <paramref name="host"/>, kept in its own container.
        /// </summary>
        public static Mixin Mixin(this IMixinHost host)
        {
            return new SingleMixin(host);
        }

        /// <summary>
        /// The values mixed into any <paramref name="target"/>, kept in a container of a process-wide
        /// list that holds the target alive.
        /// </summary>
        public static Mixin UnsafeMixin(this object target)
        {
            return new MultiMixin(target, _unsafeContainers);
        }
    }
}
