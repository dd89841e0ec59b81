// Stand-in for the lifetime managers, injection members and resolver overrides of Unity 2/3
// (Microsoft.Practices.Unity) that the code passes to the container. Each is turned into its Unity 5 counterpart
// when registered: container-controlled and hierarchical lifetimes become Unity 5's own; a lifetime manager of the
// code's own kind is asked for its value by Unity 5 through LifetimeBridge.
using System;
using System.Linq;

namespace Microsoft.Practices.Unity
{
    /// <summary>Holds the object that a registration hands out; null means none yet, so the container builds one.</summary>
    public abstract class LifetimeManager
    {
        public abstract object GetValue();

        public abstract void SetValue(object newValue);

        public abstract void RemoveValue();
    }

    /// <summary>A lifetime manager whose value is read and written under a lock.</summary>
    public abstract class SynchronizedLifetimeManager : LifetimeManager
    {
        private readonly object _lock = new object();

        public override object GetValue()
        {
            lock (_lock)
            {
                return SynchronizedGetValue();
            }
        }

        public override void SetValue(object newValue)
        {
            lock (_lock)
            {
                SynchronizedSetValue(newValue);
            }
        }

        protected abstract object SynchronizedGetValue();

        protected abstract void SynchronizedSetValue(object newValue);
    }

    /// <summary>One object for the container and its children, disposed with the container.</summary>
    public class ContainerControlledLifetimeManager : SynchronizedLifetimeManager, IDisposable
    {
        private object _value;

        protected override object SynchronizedGetValue() => _value;

        protected override void SynchronizedSetValue(object newValue) => _value = newValue;

        public override void RemoveValue() => Dispose();

        public void Dispose()
        {
            (_value as IDisposable)?.Dispose();
            _value = null;
        }
    }

    /// <summary>One object per container: a child container builds its own.</summary>
    public class HierarchicalLifetimeManager : ContainerControlledLifetimeManager
    {
    }

    /// <summary>Hands a lifetime manager on to Unity 5.</summary>
    internal static class LifetimeBridge
    {
        /// <summary>No manager means a new object on every resolve (Unity 5's default).</summary>
        internal static global::Unity.Lifetime.LifetimeManager ForType(LifetimeManager manager)
        {
            if (manager == null)
            {
                return null;
            }

            if (manager.GetType() == typeof(HierarchicalLifetimeManager))
            {
                return new global::Unity.Lifetime.HierarchicalLifetimeManager();
            }

            return (global::Unity.Lifetime.LifetimeManager)ForInstance(manager);
        }

        /// <summary>An instance without a manager is held by the container.</summary>
        internal static global::Unity.Lifetime.IInstanceLifetimeManager ForInstance(LifetimeManager manager)
        {
            if (manager == null || manager.GetType() == typeof(ContainerControlledLifetimeManager))
            {
                return new global::Unity.Lifetime.ContainerControlledLifetimeManager();
            }

            return new Forwarding(manager);
        }

        private sealed class Forwarding : global::Unity.Lifetime.LifetimeManager, global::Unity.Lifetime.ITypeLifetimeManager, global::Unity.Lifetime.IInstanceLifetimeManager
        {
            private readonly LifetimeManager _manager;

            internal Forwarding(LifetimeManager manager)
            {
                _manager = manager;
            }

            public override object GetValue(global::Unity.Lifetime.ILifetimeContainer container = null) => _manager.GetValue() ?? NoValue;

            public override object TryGetValue(global::Unity.Lifetime.ILifetimeContainer container = null) => GetValue(container);

            public override void SetValue(object newValue, global::Unity.Lifetime.ILifetimeContainer container = null) => _manager.SetValue(newValue);

            public override void RemoveValue(global::Unity.Lifetime.ILifetimeContainer container = null) => _manager.RemoveValue();

            protected override global::Unity.Lifetime.LifetimeManager OnCreateLifetimeManager() => new Forwarding(_manager);
        }
    }

    /// <summary>Something that a registration adds to how its type is built.</summary>
    public abstract class InjectionMember
    {
        internal abstract global::Unity.Injection.InjectionMember ToUnity();
    }

    /// <summary>Picks the constructor whose parameters match the given values, which are passed to it.</summary>
    public class InjectionConstructor : InjectionMember
    {
        private readonly object[] _parameterValues;

        public InjectionConstructor(params object[] parameterValues)
        {
            _parameterValues = parameterValues ?? new object[0];
        }

        internal override global::Unity.Injection.InjectionMember ToUnity() =>
            new global::Unity.Injection.InjectionConstructor(_parameterValues.Select(v => v is InjectionParameterValue p ? p.ToUnity() : v).ToArray());
    }

    /// <summary>Builds the registered type by calling a factory with the resolving container.</summary>
    public class InjectionFactory : InjectionMember
    {
        private readonly Func<IUnityContainer, Type, string, object> _factory;

        public InjectionFactory(Func<IUnityContainer, object> factoryFunc)
        {
            if (factoryFunc == null)
            {
                throw new ArgumentNullException(nameof(factoryFunc));
            }

            _factory = (container, type, name) => factoryFunc(container);
        }

        public InjectionFactory(Func<IUnityContainer, Type, string, object> factoryFunc)
        {
            _factory = factoryFunc ?? throw new ArgumentNullException(nameof(factoryFunc));
        }

        internal override global::Unity.Injection.InjectionMember ToUnity() =>
            new global::Unity.Injection.InjectionFactory((container, type, name) => _factory(UnityContainer.Wrap(container), type, name));
    }

    /// <summary>A constructor argument that the container works out when it builds.</summary>
    public abstract class InjectionParameterValue
    {
        internal abstract object ToUnity();
    }

    /// <summary>A constructor argument resolved from the container, by type and name.</summary>
    public class ResolvedParameter<TParameter> : InjectionParameterValue
    {
        private readonly string _name;

        public ResolvedParameter() : this(null)
        {
        }

        public ResolvedParameter(string name)
        {
            _name = string.IsNullOrEmpty(name) ? null : name;
        }

        internal override object ToUnity() => new global::Unity.Injection.ResolvedParameter<TParameter>(_name);
    }

    /// <summary>Changes one resolve.</summary>
    public abstract class ResolverOverride
    {
        internal abstract global::Unity.Resolution.ResolverOverride ToUnity();
    }

    /// <summary>Gives the constructor parameter of this name the value, for one resolve.</summary>
    public class ParameterOverride : ResolverOverride
    {
        private readonly string _parameterName;
        private readonly object _parameterValue;

        public ParameterOverride(string parameterName, object parameterValue)
        {
            _parameterName = parameterName;
            _parameterValue = parameterValue;
        }

        internal override global::Unity.Resolution.ResolverOverride ToUnity() => new global::Unity.Resolution.ParameterOverride(_parameterName, _parameterValue);
    }
}
