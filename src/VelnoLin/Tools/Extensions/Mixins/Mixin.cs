using System;

namespace VelnoLin.Tools.Extensions.Mixins
{
    /// <summary>
    /// Reads and writes the values mixed into an object, one value per type, in the object's
    /// <see cref="MixinContainer"/>.
    /// </summary>
    public abstract class Mixin
    {
        private readonly object _syncRoot;

        internal Mixin() : this(null)
        {
        }

        /// <summary>
        /// Every access locks the <paramref name="syncRoot"/>, or the container when there is none.
        /// </summary>
        internal Mixin(object syncRoot)
        {
            _syncRoot = syncRoot;
        }

        internal abstract MixinContainer GetOrCreateContainer();

        /// <summary>
        /// Stores the <paramref name="value"/> under its type <typeparamref name="T"/>, replacing the one stored before.
        /// </summary>
        public void Set<T>(T value)
        {
            Locked(container => container.Set(typeof(T), value));
        }

        /// <summary>
        /// The value stored under the type <typeparamref name="T"/>, default when there is none.
        /// </summary>
        public T Get<T>()
        {
            return Locked(container => container.TryGet(typeof(T), out var value) ? (T)value : default(T));
        }

        /// <summary>
        /// The value stored under the type <typeparamref name="T"/>; when there is none, the one that
        /// <paramref name="create"/> makes, which is stored.
        /// </summary>
        public T Get<T>(Func<T> create)
        {
            return Locked(container =>
            {
                if (container.TryGet(typeof(T), out var value))
                    return (T)value;

                var created = create();
                container.Set(typeof(T), created);
                return created;
            });
        }

        public bool Has<T>()
        {
            return Locked(container => container.TryGet(typeof(T), out _));
        }

        public void Remove<T>()
        {
            Locked(container => container.Remove(typeof(T)));
        }

        private void Locked(Action<MixinContainer> action)
        {
            Locked(container =>
            {
                action(container);
                return true;
            });
        }

        private TResult Locked<TResult>(Func<MixinContainer, TResult> func)
        {
            if (_syncRoot != null)
            {
                lock (_syncRoot)
                    return func(GetOrCreateContainer());
            }

            var container = GetOrCreateContainer();
            lock (container)
                return func(container);
        }
    }
}
