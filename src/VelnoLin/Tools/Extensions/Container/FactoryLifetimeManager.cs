using System;
using Microsoft.Practices.Unity;

namespace VelnoLin.Tools.Extensions.Container
{
    /// <summary>
    ///     A Unity <see cref="LifetimeManager" /> used for a Unity Managed Component resolved instance.
    ///     Since the <see cref="FactoryScope"/> will hold singletons for the registration, this only needs to hold a reference
    ///     to the scope.
    /// </summary>
    internal class FactoryLifetimeManager : LifetimeManager, IDisposable
    {
        private readonly FactoryScope _factoryScope;

        /// <summary>
        ///     Creates a new instance of the <see cref="FactoryLifetimeManager" />.
        /// </summary>
        /// <param name="factoryScope">The internal scope, which holds any singletons.</param>
        public FactoryLifetimeManager(FactoryScope factoryScope)
        {
            _factoryScope = factoryScope;
        }

        /// <summary>
        /// Every lookup is passed to the shared scope; this manager keeps no instance of its own.
        /// </summary>
        public override object GetValue()
        {
            return _factoryScope.GetValue();
        }

        /// <summary>
        /// Values come only from the factory scope, so the container may not store or clear one
        /// here.
        /// </summary>
        public override void SetValue(object newValue)
        {
            throw new NotSupportedException();
        }

        public override void RemoveValue()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Disposes the shared scope, which is also referenced by the other managers built from the
        /// same registration.
        /// </summary>
        public void Dispose()
        {
            _factoryScope.Dispose();
        }
    }
}
