namespace VelnoLin.Tools.Extensions.Container
{
	using System;
	using Contracts;
	using Contracts.Exceptions;
	using DelegateFactories;
	using Interception;
	using VelnoLin.Infrastructure.Core.Assertions;
	using VelnoLin.Infrastructure.Core.Extensions;
	using VelnoLin.Tools.Extensions.Container.Extensions;
	using Microsoft.Practices.Unity;
	using System.Linq.Expressions;
	using System.Threading;
	using System.Collections.Generic;

	/// <summary>
	/// FenterixContainer acting as wrapper for <see cref="IUnityContainer"/>
	/// Gain version independence and better adaptability in handling of the ioc-container
	/// </summary>
	public class FenterixContainer : IFenterixContainer, IDisposable
	{
		private bool _isDisposed;
		private readonly IUnityContainer _container;

		private readonly ReaderWriterLock _rwLock;
		private readonly FenterixContainerInterceptor _fenterixContainerInterceptor;

		public event EventHandler<ScopeEventArgs> ScopeCreated;
		public event EventHandler<ScopeEventArgs> ScopeInitialized;
		/// <summary>
		/// Initializes a new instance of the <see cref="FenterixContainer"/> class.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <exception cref="System.ArgumentException">Value cannot be null. - container</exception>
		public FenterixContainer(IUnityContainer container)
		{
			// The lock exists before the container is assigned, and the null check runs before the
			// extensions are added.
			_rwLock = new ReaderWriterLock();
			Assertion.NotNull(container, () => container);
			_container = container;
			_fenterixContainerInterceptor = new FenterixContainerInterceptor();

			// Every FenterixContainer adds both extensions to the container it wraps, child containers
			// from BeginScope included.
			_container
				.AddExtension(new FenterixInterceptionExtension(_fenterixContainerInterceptor))
				.AddExtension(new DelegateFactoryExtension());
		}

		/// <summary>
		/// Returns if a type is registered
		/// </summary>
		/// <param name="type">Type to check for</param>
		/// <returns>True if type is registered </returns>
		public bool IsTypeRegistered(Type type)
		{
			return ExecuteReaderLockedFunc(() => _container.IsRegistered(type));
		}


		/// <summary>
		/// Returns if a type is registered
		/// </summary>
		/// <param name="type">Type to check for</param>
		/// <param name="name">Name used to register the type</param>
		/// <returns>True if type is registered under name</returns>
		public bool IsTypeRegistered(Type type, string name)
		{
			return ExecuteReaderLockedFunc(() => _container.IsRegistered(type, name));
		}

		/// <summary>Returns if a type is registered</summary>
		/// <typeparam name="TType">The type to check for</typeparam>
		/// <returns>True if <see cref="TType"/> is registered </returns>
		public bool IsTypeRegistered<TType>()
		{
			using (new TimeoutMonitor($"FenterixContainer.IsTypeRegistered<{typeof(TType).Name}>()", 200))
				return ExecuteReaderLockedFunc(() => _container.IsRegistered<TType>());
		}

		/// <summary>
		/// Returns if a type is registered
		/// </summary>
		/// <typeparam name="TType">The type to check for</typeparam>
		/// <param name="name">Name used to register the type</param>
		/// <returns>True if <see cref="TType"/> is registered under name</returns>
		public bool IsTypeRegistered<TType>(string name)
		{
			using (new TimeoutMonitor($"FenterixContainer.IsTypeRegistered<{typeof(TType).Name}>({name})", 200))
				return ExecuteReaderLockedFunc(() => _container.IsRegistered<TType>(name));
		}

		/// <summary>
		/// Resolves an unnamed object of type <see cref="T"/>.
		/// </summary>
		/// <typeparam name="T">Type to resolve</typeparam>
		/// <returns>An object of type <see cref="T"/></returns>
		public T Resolve<T>()
		{
			// A null name selects the default, unnamed registration.
			return Resolve<T>(null);
		}

		/// <summary>
		/// Resolves all objects of type <see cref="T"/>, named and unnamed
		/// </summary>
		/// <typeparam name="T">Type to resolve</typeparam>
		/// <returns>All objects of type <see cref="T"/></returns>
		public IEnumerable<T> ResolveAll<T>()
		{
			using (new TimeoutMonitor($"FenterixContainer.ResolveAll<{typeof(T).Name}>()", 200))
				return ExecuteReaderLockedFunc(() => _container.ResolveAll<T>());
		}

		/// <summary>
		/// Resolves an object of type <see cref="T"/> registered with the specified name.
		/// </summary>
		/// <typeparam name="T">Type to resolve</typeparam>
		/// <param name="name">Name of the instance</param>
		/// <returns>An object of type <see cref="T"/></returns>
		public T Resolve<T>(string name)
		{
			using (new TimeoutMonitor($"FenterixContainer.Resolve<{typeof(T).Name}>({name})", 200))
				return ExecuteReaderLockedFunc(() => _container.Resolve<T>(name));
		}

		/// <summary>
		/// Registers a type as well as one instance. The instance is instantly created
		/// </summary>
		/// <typeparam name="TImplementation"></typeparam>
		/// <param name="injectionMembers"></param>
		public void Register<TImplementation>(params FenterixInjectionMember[] injectionMembers) where TImplementation : class
		{
			Register<TImplementation>(null, injectionMembers);
		}

		/// <summary>
		/// Registers a type with the given name as well as one instance. The instance is instantly created
		/// </summary>
		/// <typeparam name="TImplementation"></typeparam>
		/// <param name="name"></param>
		/// <param name="injectionMembers"></param>
		public void Register<TImplementation>(string name, params FenterixInjectionMember[] injectionMembers) where TImplementation : class
		{
			ExecuteWriterLockedAction(() =>
			{
				_container
				.RegisterType<TImplementation>(
					name,
					injectionMembers.ToInjectionMembers());
			});
		}

		/// <summary>Registers a type in the container that will be created on demand. 
		/// A new instance is created each time the type is resolved.</summary>
		/// <param name="injectionMembers">Injection members that will be applied when the type is resolved</param>
		/// <typeparam name="TInterface">The interface under which the type is registered.  For example, <see cref="T:Microsoft.Practices.ObjectBuilder2.IBuilderPolicy" /> for an HTTP session builder. </typeparam>
		/// <typeparam name="TImplementation">The concrete type to register.  A new instance of this type will be returned if the container is asked to build an object (through a call to <see cref="M:Microsoft.Practices.Unity.IUnityContainer.Resolve``1(System.String)" />.</typeparam>
		public void Register<TInterface, TImplementation>(params FenterixInjectionMember[] injectionMembers) where TImplementation : TInterface
		{
			Register<TInterface, TImplementation>(null, injectionMembers);
		}

		/// <summary>Registers a type in the container that will be created on demand The instance will be given the specified name.
		/// A new instance is created each time the type is resolved.</summary>
		/// <param name="injectionMembers">Injection members that will be applied when the type is resolved.</param>
		/// <param name="name">Name given to the registered types mapping</param>
		/// <typeparam name="TInterface">The interface under which the type is registered.  For example, <see cref="T:Microsoft.Practices.ObjectBuilder2.IBuilderPolicy" /> for an HTTP session builder. </typeparam>
		/// <typeparam name="TImplementation">The concrete type to register. A new instance of this type will be returned if the
		///             container is asked to build an object (through a call to the <see cref="M:Microsoft.Practices.Unity.IUnityContainer.Resolve``1(System.String)" /> methods).</typeparam>
		public void Register<TInterface, TImplementation>(string name, params FenterixInjectionMember[] injectionMembers) where TImplementation : TInterface
		{
			ExecuteWriterLockedAction(() =>
			{
				_container
				.RegisterType<TInterface, TImplementation>(
					name,
					injectionMembers.ToInjectionMembers());
			});
		}



		/// <summary>Create a new instance of the class specified in <paramref name="TImplementation" /> upon initial request, and holds a reference to the
		///             object, returning the same instance for each successive request.</summary>
		/// <param name="injectionMembers">Injection members that will be applied to new instance.</param>
		/// <typeparam name="TInterface">The interface under which the type is registered.  For example, <see cref="T:Microsoft.Practices.ObjectBuilder2.IBuilderPolicy" /> for an HTTP session builder. </typeparam>
		/// <typeparam name="TImplementation">The concrete type to register.  A new instance of this type will be returned if the container is asked to
		///             build an object (through a call to the <see cref="M:Microsoft.Practices.Unity.IUnityContainer.Resolve``1(System.String)" /> methods).</typeparam>
		public void RegisterSingletonInstance<TInterface, TImplementation>(params FenterixInjectionMember[] injectionMembers)
			where TImplementation : TInterface
		{
			RegisterSingletonInstance<TInterface, TImplementation>(null, injectionMembers);
		}

		/// <summary>Create a new instance of the class specified in <paramref name="TImplementation" /> upon initial request, and holds a reference to the
		///             object, returning the same instance for each successive request.</summary>
		/// <param name="injectionMembers">Injection members that will be applied to new instance.</param>
		/// <param name="name">Name given to the registered types mapping</param>
		/// <typeparam name="TInterface">The interface under which the type is registered.  For example, <see cref="T:Microsoft.Practices.ObjectBuilder2.IBuilderPolicy" /> for an HTTP session builder. </typeparam>
		/// <typeparam name="TImplementation">The concrete type to register.  A new instance of this type will be returned if the container is asked to build an object (through a call to the <see cref="M:Microsoft.Practices.Unity.IUnityContainer.Resolve``1(System.String)" /> methods).</typeparam>
		public void RegisterSingletonInstance<TInterface, TImplementation>(string name, params FenterixInjectionMember[] injectionMembers)
			where TImplementation : TInterface
		{
			ExecuteWriterLockedAction(() =>
			{
				// A new ContainerControlledLifetimeManager per call replaces the implementation's: the
				// mappings to one class share its single instance. Registering the same mapping twice does
				// not share an object.
				_container
				.RegisterType<TInterface, TImplementation>(
					name,
					new ContainerControlledLifetimeManager(),
					injectionMembers.ToInjectionMembers());
			});
		}

		/// <summary>Create a new instance of the class specified in <paramref name="TImplementation" /> upon initial request, and holds a reference to the
		///             object, returning the same instance for each successive request.</summary>
		/// <param name="injectionMembers">Injection members that will be applied to new instance. </param>
		/// <typeparam name="TImplementation">The concrete type to register.  A new instance of this type will be returned if the container is asked to
		///             build an object (through a call to the <see cref="M:Microsoft.Practices.Unity.IUnityContainer.Resolve``1(System.String)" /> methods).</typeparam>
		public void RegisterSingletonInstance<TImplementation>(params FenterixInjectionMember[] injectionMembers)
			where TImplementation : class
		{
			ExecuteWriterLockedAction(() =>
			{
				_container
				.RegisterType<TImplementation>(
					new ContainerControlledLifetimeManager(),
					injectionMembers.ToInjectionMembers());
			});
		}

		/// <summary>Create a new instance of the class specified in <paramref name="TImplementation" /> upon initial request, and holds a reference to the
		///             object, returning the same instance for each successive request.</summary>
		/// <param name="injectionMembers">Injection members that will be applied to new instance. </param>
		/// <param name="name">Name given to the registered types mapping</param>
		/// <typeparam name="TImplementation">The concrete type to register.  A new instance of this type will be returned if the container is asked to
		///             build an object (through a call to the <see cref="M:Microsoft.Practices.Unity.IUnityContainer.Resolve``1(System.String)" /> methods).</typeparam>
		public void RegisterSingletonInstance<TImplementation>(string name, params FenterixInjectionMember[] injectionMembers)
			where TImplementation : class
		{
			ExecuteWriterLockedAction(() =>
			{
				_container
				.RegisterType<TImplementation>(
					name,
					new ContainerControlledLifetimeManager(),
					injectionMembers.ToInjectionMembers());
			});
		}

		/// <summary>
		/// Registers the type under its own mapping, resolves it once, then maps every type in
		/// typesToRegister to that same object, so all of them share one instance. The three steps
		/// take the lock separately, so other threads may register or resolve between them.
		/// typesToRegister must not be null.
		/// </summary>
		public void RegisterAndResolveSingletonInstance(Type instance, Type[] typesToRegister)
		{
			Assertion.NotNull(instance, () => instance);

			ExecuteWriterLockedAction(() =>
			{
				_container
					.RegisterType(instance, instance, string.Empty);
			});

			object singleton = null;
			try
			{
				// The resolve uses the shared lock, so it may run alongside other resolves but
				// never during a registration.
				singleton = ExecuteReaderLockedFunc(() => _container.Resolve(instance));
			}
			catch (ResolutionFailedException e)
			{
				// Resolution failures surface as FenterixUnknownTypeMappingException carrying the
				// type's full name, with the container's exception kept as the inner exception.
				throw new FenterixUnknownTypeMappingException(instance.FullName, instance.FullName, null, e);
			}

			// Reached only after a successful resolve; if the resolve fails, the self-mapping from
			// the first step stays registered.
			ExecuteWriterLockedAction(() =>
			{
				foreach (var tp in typesToRegister)
				{
					_container.RegisterInstance(tp, singleton);
				}
			});
		}

		public void Teardown(object instance)
		{
			// Teardown runs under the writer lock because it changes container state, unlike
			// BuildUp and Resolve.
			ExecuteWriterLockedAction(() => _container.Teardown(instance));
		}


		/// <summary>
		/// Build up the specified existing existing via reflection resolving dependencies suitable for constructor injection
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="t"></param>
		/// <param name="existing"></param>
		/// <returns></returns>
		public object BuildUp<T>(T t, object existing) where T : Type
		{
			return ExecuteReaderLockedFunc(() => _container.BuildUp(t, existing));
		}

		/// <summary>
		/// Resolves an unnamed object of  the specified type
		/// </summary>
		/// <param name="t">Type to resolve</param>
		/// <returns>An object of the specified type</returns>
		public object Resolve(Type t)
		{
			return ExecuteReaderLockedFunc(() => _container.Resolve(t));
		}

		/// <summary>
		/// Regiser a type mapping
		/// </summary>
		/// <param name="from">Type of fron</param>
		/// <param name="to">Type of object to resolve</param>
		public void RegisterType(Type from, Type to)
		{
			RegisterType(from, to, null);
		}

		/// <summary>
		/// Regiser a type mapping with specified name
		/// </summary>
		/// <param name="from">Type of fron</param>
		/// <param name="to">Type of object to resolve</param>
		/// <param name="name">Name given to the registered types mapping</param>
		public void RegisterType(Type from, Type to, string name)
		{
			ExecuteWriterLockedAction(() =>
			{
				_container
					.RegisterType(
						from,
						to,
						name);
			});
		}

		/// <summary>
		/// Registers a type as well as one instance. The instance is instantly created
		/// </summary>
		/// <typeparam name="TInterface"></typeparam>
		/// <param name="instance">The instance to be registered</param>
		public void RegisterSingletonInstance<TInterface>(TInterface instance) where TInterface : class
		{
			RegisterSingletonInstance(instance, null);
		}

		/// <summary>
		/// Registers a type as well as one instance using the given name. The instance is instantly created
		/// </summary>
		/// <typeparam name="TInterface"></typeparam>
		/// <param name="instance">The instance to be registered</param>
		/// <param name="name">The name of the instance</param>
		public void RegisterSingletonInstance<TInterface>(TInterface instance, string name) where TInterface : class
		{
			ExecuteWriterLockedAction(() =>
			{
				// With a ContainerControlledLifetimeManager, the container holds the given
				// instance and disposes it together with the container.
				_container
					.RegisterInstance(
						name,
						instance,
						new ContainerControlledLifetimeManager());
			});
		}
		/// <summary>
		/// Public access to the container to allow variable registration. Operation is synchronized.
		/// </summary>
		/// <param name="del">Action with <see cref="ContainerConfiguration" /></param>
		public void Fluent(Action<IContainerConfiguration> del)
		{
			// The callback fills the configuration outside the lock, so it may read from this
			// container. Only applying the result to the container is exclusive.
			var config = new ContainerConfiguration();

			del(config);
			ExecuteWriterLockedAction(() =>
			{
				config.Apply(_container);
			});
		}

		/// <summary>
		/// Use to register a completed <see cref="ContainerConfiguration"/>. Operation is synchronized.
		/// </summary>
		/// <param name="containerConfiguration"></param>
		public void Apply(ContainerConfiguration containerConfiguration)
		{
			ExecuteWriterLockedAction(() =>
			{
				containerConfiguration.Apply(_container);
			});
		}

		/// <summary>
		/// Starts a new scope of the current container instance.
		/// </summary>
		/// <param name="configurations">FenterixContainer configurations relevant just for this scope</param>
		/// <returns>Returns a <see cref="IFenterixContainer"/> instance, which is a controlled child of this instance</returns>
		public IFenterixContainer BeginScope(params Action<IContainerConfiguration>[] configurations)
		{
			return BeginScope(string.Empty, configurations);
		}

		/// <summary>
		/// Starts a new scope of the current container instance.
		/// </summary>
		/// <param name="scopeIdentifier">Name identifiying the scope</param>
		/// <param name="configurations">FenterixContainer configurations relevant just for this scope</param>
		/// <returns>Returns a <see cref="IFenterixContainer"/> instance, which is a controlled child of this instance</returns>
		public IFenterixContainer BeginScope(string scopeIdentifier, params Action<IContainerConfiguration>[] configurations)
		{
			// The scope wraps a Unity child container in a new FenterixContainer, so it gets its own
			// lock and its own interceptor. Handlers added through OnInstanceCreated or
			// OnInstanceDestroyed on this instance are not carried over to it.
			var container = new FenterixContainer(_container.CreateChildContainer());

			// Configurations are applied in the order given and before any event is raised, so
			// event handlers receive an already configured scope.
			foreach (var config in configurations)
			{
				container.Fluent(config);
			}

			// Events are raised only for a non-blank identifier; an empty or whitespace identifier
			// creates the scope silently.
			if (!string.IsNullOrWhiteSpace(scopeIdentifier) &&
				ScopeCreated != null)
			{
				// Both events get the same child container, each in its own ScopeEventArgs, with
				// ScopeCreated always raised before ScopeInitialized.
				ScopeCreated(this, new ScopeEventArgs(scopeIdentifier, container));
			}

			if (!string.IsNullOrWhiteSpace(scopeIdentifier) &&
				ScopeInitialized != null)
			{
				ScopeInitialized(this, new ScopeEventArgs(scopeIdentifier, container));
			}

			// The caller owns the returned scope and disposes it when finished.
			return container;
		}


		/// <summary>
		/// Add an handler for instances created by the container 
		/// </summary>
		/// <param name="handler"></param>
		public void OnInstanceCreated(Action<FenterixInterceptionInfo> handler)
		{
			_fenterixContainerInterceptor.AddCreatedHandler(handler);
		}

		/// <summary>
		/// Add an handler for instances destroyed by the container
		/// </summary>
		/// <param name="handler"></param>
		public void OnInstanceDestroyed(Action<FenterixInterceptionInfo> handler)
		{
			_fenterixContainerInterceptor.AddDestroyedHandler(handler);
		}

		/// <summary>
		/// Registrations, Teardown and Apply run under the exclusive writer lock; resolves run
		/// under the shared reader lock, so many resolves may run at once. Acquiring happens before
		/// the try, so a timed-out acquire never reaches the release. ReaderWriterLock throws
		/// ApplicationException once the 120000 ms (two minute) wait runs out.
		/// </summary>
		private void ExecuteWriterLockedAction(Action action)
		{
			_rwLock.AcquireWriterLock(120000);
			try
			{
				action.InvokeIfNotNull();
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
            }
		}

		/// <summary>
		/// A thread that holds the reader lock cannot take the writer lock here without upgrading.
		/// Code that runs during a resolve, such as a constructor, must therefore not call a
		/// registering method on this same container, or it waits until the timeout.
		/// </summary>
		private T ExecuteReaderLockedFunc<T>(Func<T> func)
		{
			_rwLock.AcquireReaderLock(120000);
			try
			{
				return func.InvokeIfNotNull();
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		/// <summary>
		/// The lock covers only the call that produces the sequence. Enumerating the result later
		/// happens without the lock.
		/// </summary>
		private IEnumerable<T> ExecuteReaderLockedFunc<T>(Func<IEnumerable<T>> func)
		{
			_rwLock.AcquireReaderLock(120000);
			try
			{
				return func.InvokeIfNotNull();
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		
		/// <summary>
		/// Dispose the container and all it's children
		/// </summary>
		public void Dispose()
		{
			// Repeated calls do nothing after the first. Disposing the Unity container also
			// disposes its child containers and the instances it holds.
			if (_isDisposed) return;
			_isDisposed = true;

			_container.Dispose();
		}
	}
}
