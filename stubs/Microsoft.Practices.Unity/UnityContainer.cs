// Stand-in for the container of Unity 2/3 (Microsoft.Practices.Unity): IUnityContainer, UnityContainer, container
// extensions and their context, registrations and the resolution error, with the members that the code calls. The
// work is handed on to the served Unity 5 container (namespace Unity): registrations, lifetimes, injection members,
// child containers and resolution all run there. Teardown, which Unity 5 dropped, runs the extensions' strategies
// here. Empty names count as no name, as in Unity 2. Where Unity 5 differs, the registrations keep Unity 2/3's rules:
// a type registered with no type to map from keeps the registration it has; a lifetime belongs to the class that a
// registration builds (or the type an instance is registered under) and its name, so the mappings to one class share
// it and a registration without a lifetime keeps the class's, and the class resolved as itself (or as a constructor's
// parameter) has it too: where the class has no registration of its own under that name, it is registered as itself
// with the class's lifetime (a registration that the container's checks and list leave out); a mapping to an array is all named registrations of its
// element type, which Unity 5 resolves itself. An injection constructor that a registration names belongs to the
// class that it builds and its name too: a later registration of the class that names no member keeps it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity.ObjectBuilder;

namespace Microsoft.Practices.Unity
{
    public interface IUnityContainer : IDisposable
    {
        IUnityContainer Parent { get; }

        IEnumerable<ContainerRegistration> Registrations { get; }

        IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers);

        IUnityContainer RegisterInstance(Type t, string name, object instance, LifetimeManager lifetime);

        object Resolve(Type t, string name, params ResolverOverride[] resolverOverrides);

        IEnumerable<object> ResolveAll(Type t, params ResolverOverride[] resolverOverrides);

        object BuildUp(Type t, object existing, string name, params ResolverOverride[] resolverOverrides);

        void Teardown(object o);

        IUnityContainer AddExtension(UnityContainerExtension extension);

        IUnityContainer CreateChildContainer();
    }

    public class UnityContainer : IUnityContainer
    {
        private static readonly ConditionalWeakTable<global::Unity.IUnityContainer, UnityContainer> Wrappers = new ConditionalWeakTable<global::Unity.IUnityContainer, UnityContainer>();

        private readonly global::Unity.IUnityContainer _inner;
        private readonly UnityContainer _parent;
        private readonly Bridge _bridge = new Bridge();
        private readonly List<IBuilderStrategy> _strategies = new List<IBuilderStrategy>();
        // Lifetime managers of the code's own kind and the classes' (SetLifetime), disposed with the container as
        // Unity 2/3 does; Unity 5 would dispose one as soon as a registration of the same type replaces it (e.g. a
        // factory registered under its own type and then under the same type as its role), leaving the new
        // registration's shared factory disposed.
        private readonly List<IDisposable> _lifetimeManagers = new List<IDisposable>();
        // The lifetime of each class (or instance type) and name, as Unity 2/3 keeps it; Unity 5's registrations ask it through ClassLifetime.
        private readonly Dictionary<Tuple<Type, string>, global::Unity.Lifetime.LifetimeManager> _lifetimes = new Dictionary<Tuple<Type, string>, global::Unity.Lifetime.LifetimeManager>();
        // The classes and names registered as themselves only for a mapping's lifetime, which Unity 2/3 would not count as registered.
        private readonly HashSet<Tuple<Type, string>> _classesOnly = new HashSet<Tuple<Type, string>>();
        // The injection constructor of each class and name, as Unity 2/3 keeps it.
        private readonly Dictionary<Tuple<Type, string>, InjectionMember> _constructors = new Dictionary<Tuple<Type, string>, InjectionMember>();

        public UnityContainer() : this(new global::Unity.UnityContainer(), null)
        {
        }

        private UnityContainer(global::Unity.IUnityContainer inner, UnityContainer parent)
        {
            _inner = inner;
            _parent = parent;
            Wrappers.Add(inner, this);
            ((global::Unity.UnityContainer)inner).AddExtension(_bridge);
            // Each container answers for IUnityContainer with itself, children included.
            inner.RegisterInstance(typeof(IUnityContainer), null, this, new global::Unity.Lifetime.ExternallyControlledLifetimeManager());
        }

        /// <summary>The wrapper of a Unity 5 container, e.g. the one that a factory is called with.</summary>
        internal static UnityContainer Wrap(global::Unity.IUnityContainer inner)
        {
            lock (Wrappers)
            {
                return Wrappers.TryGetValue(inner, out var wrapper) ? wrapper : new UnityContainer(inner, inner.Parent == null ? null : Wrap(inner.Parent));
            }
        }

        public IUnityContainer Parent => _parent;

        public IEnumerable<ContainerRegistration> Registrations =>
            _inner.Registrations.Where(r => r.RegisteredType != r.MappedToType || !IsClassOnly(r.RegisteredType, r.Name))
                .Select(r => new ContainerRegistration(r.RegisteredType, r.MappedToType, r.Name)).ToList();

        internal bool IsRegistered(Type t, string name) => _inner.IsRegistered(t, NoEmpty(name)) && !IsClassOnly(t, NoEmpty(name));

        private bool IsClassOnly(Type type, string name)
        {
            lock (_classesOnly)
            {
                if (_classesOnly.Contains(Tuple.Create(type, name)))
                {
                    return true;
                }
            }

            return _parent?.IsClassOnly(type, name) == true;
        }

        public IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            name = NoEmpty(name);
            injectionMembers = WithClassConstructor(to, name, injectionMembers ?? new InjectionMember[0]);
            var members = injectionMembers.Select(m => m.ToUnity()).ToArray();
            Keep(lifetimeManager);
            lock (_classesOnly)
            {
                _classesOnly.Remove(Tuple.Create(from ?? to, name));
            }

            if (to.ContainsGenericParameters)
            {
                // Unity 5 gives each closed type of an open one its own lifetime.
                _inner.RegisterType(from ?? to, to, name, (global::Unity.Lifetime.ITypeLifetimeManager)LifetimeBridge.ForType(lifetimeManager), members);
                return this;
            }

            if (from == null && lifetimeManager == null && members.Length == 0 && _inner.IsRegistered(to, name))
            {
                return this;
            }

            if (lifetimeManager != null)
            {
                SetLifetime(to, name, LifetimeBridge.ForType(lifetimeManager));
                if (from != null && from != to && !to.IsArray && !_inner.IsRegistered(to, name))
                {
                    // Unity 2/3 keeps the lifetime under the class that the mapping builds, with the constructor that it names.
                    lock (_classesOnly)
                    {
                        _classesOnly.Add(Tuple.Create(to, name));
                    }

                    _inner.RegisterType(to, to, name, new ClassLifetime(this, to, name), (injectionMembers ?? new InjectionMember[0]).OfType<InjectionConstructor>().Select(m => m.ToUnity()).ToArray());
                }
            }

            if (to.IsArray && from != null && from != to)
            {
                // Unity 5 would build the mapped array through its constructor.
                _inner.RegisterType(from, from, name, new ClassLifetime(this, to, name), new global::Unity.Injection.InjectionFactory(container => container.Resolve(to, null)));
                return this;
            }

            _inner.RegisterType(from ?? to, to, name, new ClassLifetime(this, to, name), members);
            return this;
        }

        public IUnityContainer RegisterInstance(Type t, string name, object instance, LifetimeManager lifetime)
        {
            name = NoEmpty(name);
            Keep(lifetime);
            lock (_classesOnly)
            {
                _classesOnly.Remove(Tuple.Create(t, name));
            }

            SetLifetime(t, name, (global::Unity.Lifetime.LifetimeManager)LifetimeBridge.ForInstance(lifetime));
            _inner.RegisterInstance(t, name, instance, new ClassLifetime(this, t, name));
            return this;
        }

        /// <summary>The registration's members; with none, the injection constructor that an earlier one named for the class and name.</summary>
        private InjectionMember[] WithClassConstructor(Type to, string name, InjectionMember[] injectionMembers)
        {
            lock (_constructors)
            {
                var constructor = injectionMembers.OfType<InjectionConstructor>().LastOrDefault();
                if (constructor != null)
                {
                    _constructors[Tuple.Create(to, name)] = constructor;
                }

                return injectionMembers.Length == 0 && _constructors.TryGetValue(Tuple.Create(to, name), out var kept) ? new[] { kept } : injectionMembers;
            }
        }

        private void SetLifetime(Type type, string name, global::Unity.Lifetime.LifetimeManager lifetime)
        {
            lock (_lifetimes)
            {
                _lifetimes[Tuple.Create(type, name)] = lifetime;
            }

            Keep(lifetime);
        }

        /// <summary>The lifetime of a class and name, this container's or else its parent's; none means a new object on every resolve.</summary>
        private global::Unity.Lifetime.LifetimeManager LifetimeOf(Type type, string name)
        {
            lock (_lifetimes)
            {
                if (_lifetimes.TryGetValue(Tuple.Create(type, name), out var lifetime))
                {
                    return lifetime;
                }
            }

            return _parent?.LifetimeOf(type, name);
        }

        private void Keep(object lifetimeManager)
        {
            if (lifetimeManager is IDisposable disposable)
            {
                _lifetimeManagers.Add(disposable);
            }
        }

        public object Resolve(Type t, string name, params ResolverOverride[] resolverOverrides)
        {
            try
            {
                return _inner.Resolve(t, NoEmpty(name), ToUnity(resolverOverrides));
            }
            catch (global::Unity.ResolutionFailedException e)
            {
                throw new ResolutionFailedException(t, name, e.Message, e);
            }
        }

        public IEnumerable<object> ResolveAll(Type t, params ResolverOverride[] resolverOverrides)
        {
            try
            {
                return global::Unity.UnityContainerExtensions.ResolveAll(_inner, t, ToUnity(resolverOverrides)).ToList();
            }
            catch (global::Unity.ResolutionFailedException e)
            {
                throw new ResolutionFailedException(t, null, e.Message, e);
            }
        }

        public object BuildUp(Type t, object existing, string name, params ResolverOverride[] resolverOverrides)
        {
            try
            {
                return _inner.BuildUp(t, existing, NoEmpty(name), ToUnity(resolverOverrides));
            }
            catch (global::Unity.ResolutionFailedException e)
            {
                throw new ResolutionFailedException(t, name, e.Message, e);
            }
        }

        /// <summary>Runs PreTearDown of every strategy in the chain (the parents' first), then PostTearDown in reverse.</summary>
        public void Teardown(object o)
        {
            if (o == null)
            {
                throw new ArgumentNullException(nameof(o));
            }

            var chain = Chain().ToList();
            var context = new BuilderContext(o.GetType(), null, o);
            chain.ForEach(s => s.PreTearDown(context));
            Enumerable.Reverse(chain).ToList().ForEach(s => s.PostTearDown(context));
        }

        public IUnityContainer AddExtension(UnityContainerExtension extension)
        {
            extension.InitializeExtension(new ExtensionContext(this, new StagedStrategyChain<UnityBuildStage>(AddStrategy)));
            return this;
        }

        public IUnityContainer CreateChildContainer() => new UnityContainer(_inner.CreateChildContainer(), this);

        public void Dispose()
        {
            _inner.Dispose();
            Enumerable.Reverse(_lifetimeManagers).ToList().ForEach(lifetimeManager => lifetimeManager.Dispose());
        }

        private IEnumerable<IBuilderStrategy> Chain()
        {
            lock (_strategies)
            {
                return (_parent == null ? Enumerable.Empty<IBuilderStrategy>() : _parent.Chain()).Concat(_strategies.ToList()).ToList();
            }
        }

        private void AddStrategy(IBuilderStrategy strategy, UnityBuildStage stage)
        {
            lock (_strategies)
            {
                _strategies.Add(strategy);
            }

            _bridge.Add(new StrategyBridge(strategy), (global::Unity.Builder.UnityBuildStage)Enum.Parse(typeof(global::Unity.Builder.UnityBuildStage), stage.ToString()));
        }

        private static string NoEmpty(string name) => string.IsNullOrEmpty(name) ? null : name;

        private static global::Unity.Resolution.ResolverOverride[] ToUnity(ResolverOverride[] overrides) =>
            (overrides ?? new ResolverOverride[0]).Select(o => o.ToUnity()).ToArray();

        /// <summary>
        /// Gives access to Unity 5's strategy chain of the wrapped container, whose constructor choice it narrows to the
        /// public constructors where a class has one, as Unity 2/3 chooses (Unity 5 would take an internal one too).
        /// </summary>
        private sealed class Bridge : global::Unity.Extension.UnityContainerExtension
        {
            protected override void Initialize()
            {
                foreach (var constructors in ((IEnumerable<global::Unity.Processors.MemberProcessor>)Context.BuildPlanStrategies).OfType<global::Unity.Processors.ConstructorProcessor>())
                {
                    if (!(constructors.SelectMethod.Target is PublicConstructors))
                    {
                        constructors.SelectMethod = new PublicConstructors(constructors.SelectMethod).Select;
                    }
                }
            }

            internal void Add(global::Unity.Strategies.BuilderStrategy strategy, global::Unity.Builder.UnityBuildStage stage) => Context.Strategies.Add(strategy, stage);
        }

        private sealed class PublicConstructors
        {
            private readonly Func<Type, System.Reflection.ConstructorInfo[], object> _select;

            internal PublicConstructors(Func<Type, System.Reflection.ConstructorInfo[], object> select) => _select = select;

            internal object Select(Type type, System.Reflection.ConstructorInfo[] constructors) =>
                _select(type, constructors.Any(c => c.IsPublic) ? constructors.Where(c => c.IsPublic).ToArray() : constructors);
        }

        /// <summary>
        /// A Unity 5 registration's lifetime: the one that the container keeps for the class and name that it builds.
        /// The container disposes that one; Unity 5 disposes this one when a registration replaces it.
        /// </summary>
        private sealed class ClassLifetime : global::Unity.Lifetime.SynchronizedLifetimeManager, global::Unity.Lifetime.ITypeLifetimeManager, global::Unity.Lifetime.IInstanceLifetimeManager
        {
            private readonly UnityContainer _container;
            private readonly Type _type;
            private readonly string _name;

            internal ClassLifetime(UnityContainer container, Type type, string name)
            {
                _container = container;
                _type = type;
                _name = name;
            }

            private global::Unity.Lifetime.LifetimeManager Lifetime => _container.LifetimeOf(_type, _name);

            public override object GetValue(global::Unity.Lifetime.ILifetimeContainer container = null) => Lifetime?.GetValue(container) ?? NoValue;

            public override object TryGetValue(global::Unity.Lifetime.ILifetimeContainer container = null) => Lifetime?.TryGetValue(container) ?? NoValue;

            /// <summary>A mapping's build that the class's own registration has set already (Unity 5 resolves the class) releases the lock instead.</summary>
            public override void SetValue(object newValue, global::Unity.Lifetime.ILifetimeContainer container = null)
            {
                var lifetime = Lifetime;
                if (lifetime?.TryGetValue(container) == NoValue)
                {
                    lifetime.SetValue(newValue, container);
                }
                else
                {
                    (lifetime as global::Unity.Lifetime.SynchronizedLifetimeManager)?.Recover();
                }
            }

            public override void RemoveValue(global::Unity.Lifetime.ILifetimeContainer container = null) => Lifetime?.RemoveValue(container);

            protected override object SynchronizedGetValue(global::Unity.Lifetime.ILifetimeContainer container) => GetValue(container);

            protected override void SynchronizedSetValue(object newValue, global::Unity.Lifetime.ILifetimeContainer container) => SetValue(newValue, container);

            /// <summary>A build that failed releases the lock that the class's lifetime took for it.</summary>
            protected override void TryExit() => (Lifetime as global::Unity.Lifetime.SynchronizedLifetimeManager)?.Recover();

            protected override void Dispose(bool disposing)
            {
            }

            protected override global::Unity.Lifetime.LifetimeManager OnCreateLifetimeManager() => new ClassLifetime(_container, _type, _name);
        }

        /// <summary>Runs a strategy of the old kind inside Unity 5's build, with the object built so far.</summary>
        private sealed class StrategyBridge : global::Unity.Strategies.BuilderStrategy
        {
            private readonly IBuilderStrategy _strategy;

            internal StrategyBridge(IBuilderStrategy strategy)
            {
                _strategy = strategy;
            }

            public override void PreBuildUp(ref global::Unity.Builder.BuilderContext context)
            {
                var view = new BuilderContext(context.Type, context.Name, context.Existing);
                _strategy.PreBuildUp(view);
                context.Existing = view.Existing;
            }

            public override void PostBuildUp(ref global::Unity.Builder.BuilderContext context)
            {
                var view = new BuilderContext(context.Type, context.Name, context.Existing);
                _strategy.PostBuildUp(view);
                context.Existing = view.Existing;
            }
        }
    }

    /// <summary>What an extension gets from the container it is added to.</summary>
    public class ExtensionContext
    {
        internal ExtensionContext(IUnityContainer container, StagedStrategyChain<UnityBuildStage> strategies)
        {
            Container = container;
            Strategies = strategies;
        }

        public IUnityContainer Container { get; private set; }

        public StagedStrategyChain<UnityBuildStage> Strategies { get; private set; }
    }

    /// <summary>Base of a container extension: Initialize runs once when the extension is added.</summary>
    public abstract class UnityContainerExtension
    {
        public IUnityContainer Container { get; private set; }

        protected ExtensionContext Context { get; private set; }

        public void InitializeExtension(ExtensionContext context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            Container = context.Container;
            Initialize();
        }

        protected abstract void Initialize();
    }

    /// <summary>One registration: the type asked for, the type built and the name.</summary>
    public class ContainerRegistration
    {
        internal ContainerRegistration(Type registeredType, Type mappedToType, string name)
        {
            RegisteredType = registeredType;
            MappedToType = mappedToType;
            Name = name;
        }

        public Type RegisteredType { get; private set; }

        public Type MappedToType { get; private set; }

        public string Name { get; private set; }
    }

    /// <summary>Thrown when the container cannot build what was asked for.</summary>
    [Serializable]
    public class ResolutionFailedException : Exception
    {
        public ResolutionFailedException(Type typeRequested, string nameRequested, string message, Exception innerException)
            : base(message, innerException)
        {
            TypeRequested = typeRequested?.FullName;
            NameRequested = nameRequested;
        }

        public string TypeRequested { get; private set; }

        public string NameRequested { get; private set; }
    }
}
