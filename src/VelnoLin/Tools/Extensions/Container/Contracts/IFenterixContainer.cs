/*
 * Declares a disposable dependency-injection container. It registers types, factories and single
 * instances, each optionally under a name, and resolves them by generic or runtime type. It can
 * also open child scopes and hook the creation and destruction of instances. Registrations can be
 * made directly or through the IContainerConfiguration callbacks that Fluent and BeginScope
 * accept.
 */
namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    using System;
    using System.Collections.Generic;

    public interface IFenterixContainer : IDisposable
    {
        event EventHandler<ScopeEventArgs> ScopeCreated;
        event EventHandler<ScopeEventArgs> ScopeInitialized;

        bool IsTypeRegistered(Type type);

        bool IsTypeRegistered(Type type, string name);

        bool IsTypeRegistered<TType>();

        bool IsTypeRegistered<TType>(string name);

        T Resolve<T>();

        IEnumerable<T> ResolveAll<T>();

        T Resolve<T>(string name);

        /// <summary>
        /// The constraint TImplementation : TInterface makes the compiler reject a mapping whose
        /// implementation does not derive from or implement the interface.
        /// </summary>
        void Register<TInterface, TImplementation>(params FenterixInjectionMember[] injectionMembers) where TImplementation : TInterface;

        void Register<TInterface, TImplementation>(string name, params FenterixInjectionMember[] injectionMembers) where TImplementation : TInterface;

        void RegisterAndResolveSingletonInstance(Type instance, params Type[] typesToRegister);

        void RegisterSingletonInstance<TInterface, TImplementation>(params FenterixInjectionMember[] injectionMembers) where TImplementation : TInterface;
        void RegisterSingletonInstance<TInterface, TImplementation>(string name, params FenterixInjectionMember[] injectionMembers) where TImplementation : TInterface;

        void RegisterSingletonInstance<TImplementation>(params FenterixInjectionMember[] injectionMembers) where TImplementation : class;
        void RegisterSingletonInstance<TImplementation>(string name, params FenterixInjectionMember[] injectionMembers) where TImplementation : class;

        void Register<TImplementation>(string name, params FenterixInjectionMember[] injectionMembers) where TImplementation : class;
        void Register<TImplementation>(params FenterixInjectionMember[] injectionMembers) where TImplementation : class;

        void Teardown(object instance);

        /// <summary>
        /// T is constrained to Type, so the first argument is a Type object and not an instance;
        /// the object to build up is passed separately as existing.
        /// </summary>
        object BuildUp<T>(T type, object existing) where T : Type;

        object Resolve(Type type);

        void RegisterType(Type from, Type to);

        void RegisterType(Type from, Type to, string name);

        void RegisterSingletonInstance<TInterface>(TInterface instance) where TInterface : class;

        void RegisterSingletonInstance<TInterface>(TInterface instance, string name) where TInterface : class;

        void Fluent(Action<IContainerConfiguration> delegateAction);

        void Apply(ContainerConfiguration containerConfiguration);

        /// <summary>
        /// The returned scope is itself an IFenterixContainer and therefore IDisposable; params
        /// lets callers pass zero or more configuration actions.
        /// </summary>
        IFenterixContainer BeginScope(params Action<IContainerConfiguration>[] configurations);
        IFenterixContainer BeginScope(string scopeIdentifier, params Action<IContainerConfiguration>[] configurations);

        void OnInstanceCreated(Action<FenterixInterceptionInfo> handler);
        
        void OnInstanceDestroyed(Action<FenterixInterceptionInfo> handler);
    }
}
