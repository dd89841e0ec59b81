using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Evvovik.Business.Reporting;
using Evvovik.ImportModule.Helper;
using Evvovik.MediaStorage;
using Evvovik.Presentation.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Reporting;
using Evvovik.Sidexis.Client;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Common;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The client program's container in each role, as its bootstrapper fills it from ClientMappings.GetMappings under
    /// the client's own App.config (build/Sidexis4), holds every service that the library's client modules (those of
    /// the program's module catalog), the facade stubs that the API configuration loads for the role and the client's
    /// configurations resolve. What they resolve is read from their code with Cecil: their Resolve calls (but for one
    /// that the code first finds registered) and the view and view model of each view that they have the layout manager
    /// create (CreateLayoutableView), and, for each class of the library that the container builds for them (the modules
    /// and stubs themselves, what they resolve by its class, the classes that they and the configurations register for
    /// a service, and so on down), the parameters of its constructor and what its code resolves, its own and that of the
    /// classes of the library that it creates. What the configurations register is the container's; what the modules and
    /// stubs register in their stages, and a configuration that WPF's absence stops under Mono (the shell's, the
    /// client's own, the presentation's), is read from their code.
    /// </summary>
    public class ClientContainerTests
    {
        [Theory]
        [InlineData(RestRole.Standalone)]
        [InlineData(RestRole.ClientServer)]
        public void EveryServiceThatTheClientsModulesAndConfigurationsResolveIsRegistered(RestRole role)
        {
            Assert.Empty(RunInClientDomain(role, FindUnregistered));
        }

        /// <summary>
        /// The client's configurations and modules' registrations resolve as under Unity 2/3, which they rely on
        /// (issue 37): the import module's registration of IExporterLocator as itself keeps its mapping, a singleton
        /// that it registers again without a lifetime (as it does ImportController, which Mono cannot build, to add
        /// IFileImportList) stays one instance, the ExportableImageViewProvider singleton is one under both of its
        /// interfaces, a singleton mapped to a class is that class's one instance when the class is resolved as itself
        /// (issue 56: as the V2 stub's StartComponents resolves its WorkspaceRegistrar and ViewFilterRegistrar and the
        /// settings explorer module its controller, which Mono cannot build; here the print action locator), and a
        /// service mapped to an array (the print actions) is all its named registrations.
        /// </summary>
        [Fact]
        public void TheClientsRegistrationsResolveAsUnity2Does()
        {
            Assert.Empty(RunInClientDomain(RestRole.Standalone, FindUnresolved));
        }

        private static string[] RunInClientDomain(RestRole role, CrossAppDomainDelegate callback)
        {
            // Mono does not unload a domain whose threads still run: it ends with the test host.
            var domain = AppDomain.CreateDomain("Sidexis4", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../build/Sidexis4/App.config")),
            });
            domain.SetData(nameof(RestRole), role);
            domain.DoCallBack(callback);
            return (string[])domain.GetData("failures");
        }

        private static void FindUnresolved()
        {
            TestCertificates.EnsureDataEncryptionInstalled();
            var role = (RestRole)AppDomain.CurrentDomain.GetData(nameof(RestRole));
            var library = ModuleDefinition.ReadModule(typeof(FenterixBootstrapper).Assembly.Location);
            StandaloneServerContainerTests.UseAssemblyResolverWithoutEntryAssembly();
            var bootstrapper = new FenterixBootstrapper(ClientMappings.GetMappings(role, new string[0]).Select(c => new RegistrationsOf(c, library, new Registrations())).ToList(),
                "DISABLED", "DISABLED", ModuleFilter.CreateAndConfigureBySection(), ClientMappings.GetExecutionContext(role));
            bootstrapper.Run();
            var container = bootstrapper.Container;
            // The client's modules register in their first stage, as far as Mono builds and runs them (WPF, the machine's services).
            foreach (var module in ClientModules(ClientMappings.GetExecutionContext(role)))
            {
                try
                {
                    ((IFenterixModule)container.Resolve(Type.GetType(module.ModuleType))).OnPreInitialization(container);
                }
                catch (Exception)
                {
                }
            }

            // The reporting module, which Mono cannot build, registers its print actions, and the workflow they take (here its class, unbuilt).
            container.RegisterSingletonInstance<IPrintWorkflow>((PreviewPrintWorkflow)FormatterServices.GetUninitializedObject(typeof(PreviewPrintWorkflow)));
            container.RegisterPrintAction<StandardImagePrintAction>();
            container.RegisterPrintAction<StandardWorkspacePrintAction>();

            var failures = new List<string>();
            void Check(string what, Func<bool> holds)
            {
                try
                {
                    if (!holds())
                    {
                        failures.Add(what);
                    }
                }
                catch (Exception e)
                {
                    failures.Add($"{what}: {e.GetType().Name} {e.Message}");
                }
            }

            Check("IExporterLocator", () => container.Resolve<IExporterLocator>() is ExporterLocator);
            Check("the print actions", () => container.Resolve<IPrintActionLocator>().PrintActions.Select(a => a.GetType()).SequenceEqual(new[] { typeof(StandardImagePrintAction), typeof(StandardWorkspacePrintAction) }));
            Check("one PrintActionLocator as its class", () => container.Resolve<PrintActionLocator>() == container.Resolve<IPrintActionLocator>());
            Check("one ExportableImageViewProvider", () => container.Resolve<IExportableImageViewProvider>() == container.Resolve<IImageViewExportProviderRegistrar>());
            Check("one singleton when registered again", () =>
            {
                // As the import module's stages do with ImportController, which needs WPF to be built: its initialization
                // resolves the singleton, its post-initialization registers the class again, with no lifetime.
                var helper = container.Resolve<FileImportHelper>();
                container.RegisterAndResolveSingletonInstance(typeof(FileImportHelper), typeof(FileImportHelper));
                return container.Resolve<FileImportHelper>() == helper;
            });
            AppDomain.CurrentDomain.SetData("failures", failures.ToArray());
        }

        private static void FindUnregistered()
        {
            var role = (RestRole)AppDomain.CurrentDomain.GetData(nameof(RestRole));
            var context = ClientMappings.GetExecutionContext(role);
            var path = typeof(FenterixBootstrapper).Assembly.Location;
            var library = ModuleDefinition.ReadModule(path);
            var registrations = new Registrations();

            StandaloneServerContainerTests.UseAssemblyResolverWithoutEntryAssembly();
            var configurations = ClientMappings.GetMappings(role, new string[0]);
            var bootstrapper = new FenterixBootstrapper(configurations.Select(c => new RegistrationsOf(c, library, registrations)).ToList(),
                "DISABLED", "DISABLED", ModuleFilter.CreateAndConfigureBySection(), context);
            bootstrapper.Run();
            // Unity 5's registrations, under the stand-in's, tell what the container holds already (built or given).
            var container = (global::Unity.IUnityContainer)bootstrapper.Container.Resolve<IUnityContainer>().Resolve(typeof(global::Unity.IUnityContainer), null);
            foreach (var registration in container.Registrations)
            {
                registrations.Add(NameOf(registration.RegisteredType), false);
                registrations.Add(NameOf(registration.MappedToType), false);
                // The class that the container is yet to build for a service: its constructor's parameters are followed too.
                if (registration.MappedToType != registration.RegisteredType && library.GetType(registration.MappedToType.FullName, true) is TypeDefinition built
                    && (registration.LifetimeManager?.GetValue() ?? global::Unity.Lifetime.LifetimeManager.NoValue) == global::Unity.Lifetime.LifetimeManager.NoValue)
                {
                    registrations.AddClass(NameOf(registration.RegisteredType), built);
                }
            }

            bootstrapper.Shutdown();

            var modules = ClientModules(context).Select(module => library.GetType(module.ModuleType.Split(',')[0]));
            // The stubs of the program's context and of the API's other client contexts, which the client loads beside them.
            var contexts = configurations.OfType<BootstrapperOtherContextsApiConfiguration>().SelectMany(c => c.Contexts).Append(context).Select(c => (int)c).ToList();
            var stubs = library.Types.Where(type => !type.IsAbstract && type.CustomAttributes.Any(attribute => attribute.AttributeType.Name == nameof(FenterixFacadeContextAttribute)
                && ((CustomAttributeArgument[])attribute.ConstructorArguments[0].Value).Any(argument => contexts.Contains(Convert.ToInt32(argument.Value)))));
            var parts = modules.Concat(stubs).ToList();
            parts.ForEach(registrations.Read);
            // What a module hands its container to, to register (148's CommonModuleHelper), registers for it.
            modules.SelectMany(module => Calls(module, method => !method.HasThis && method.DeclaringType.Scope == method.Module && method.Parameters.Any(p => p.ParameterType.Name == nameof(QuaraRix))
                    && !method.Resolve().CustomAttributes.Any(attribute => attribute.AttributeType.Name == nameof(System.Runtime.CompilerServices.ExtensionAttribute))))
                .Select(call => ((MethodReference)call.Operand).DeclaringType.Resolve()).Distinct().ToList().ForEach(registrations.Read);

            // The container builds the modules and stubs; the program builds the configurations.
            var missing = parts.Select(part => new { part, built = true })
                .Concat(configurations.Select(configuration => new { part = library.GetType(configuration.GetType().FullName), built = false }))
                .SelectMany(p => registrations.Missing(p.part, p.built).Select(service => new { service, of = $"{service.Name}{service.Via} ({p.part.FullName})" }))
                .ToList();
            AppDomain.CurrentDomain.SetData("failures", missing.Select(m => m.of).Distinct().ToArray());
        }

        /// <summary>The modules of the client's catalog (the library's) in the context, in their order.</summary>
        internal static IEnumerable<ModuleInfo> ClientModules(ModuleExecutionContext context)
        {
            var path = typeof(FenterixBootstrapper).Assembly.Location;
            return new FenterixDirectoryModuleCatalog(Path.GetDirectoryName(path), Path.GetFileName(path), context,
                LoggerService.GetInstance().GetLogger(typeof(ClientContainerTests)), new ModuleCatalogTests.ProbingResult(), ModuleFilter.CreateAndConfigureBySection(), null).Modules;
        }

        /// <summary>
        /// A configuration's registrations only, as the bootstrapper makes them before anything starts.
        /// </summary>
        private sealed class RegistrationsOf : FenterixBootstrapperConfigurationBase
        {
            private readonly IFenterixBootstrapperConfiguration _configuration;
            private readonly ModuleDefinition _library;
            private readonly Registrations _registrations;

            public RegistrationsOf(IFenterixBootstrapperConfiguration configuration, ModuleDefinition library, Registrations registrations)
            {
                _configuration = configuration;
                _library = library;
                _registrations = registrations;
            }

            public override void ConfigureContainer(QuaraRix container)
            {
                try
                {
                    _configuration.ConfigureContainer(container);
                }
                catch (Exception e) when (e is FileNotFoundException missing && missing.FileName.StartsWith("Presentation") || e is TypeLoadException)
                {
                    _registrations.Read(_library.GetType(_configuration.GetType().FullName));
                }
            }
        }

        private sealed class Service
        {
            public string Name;
            public string Via;
        }

        private sealed class Registrations
        {
            private readonly HashSet<string> _registered = new HashSet<string>();
            private readonly HashSet<string> _given = new HashSet<string>();
            private readonly Dictionary<string, List<TypeDefinition>> _classes = new Dictionary<string, List<TypeDefinition>>();
            private readonly HashSet<TypeDefinition> _injected = new HashSet<TypeDefinition>();

            public void Add(string service, bool given)
            {
                _registered.Add(service);
                if (given)
                {
                    _given.Add(service);
                }
            }

            /// <summary>
            /// A part's registrations: the types of each Register call and each role that it sets, and the class that the
            /// container builds for a role from its greatest constructor, or from the one that the call's injection
            /// members name; not so what a call hands an instance or a factory for.
            /// </summary>
            public void Read(TypeDefinition part)
            {
                TypeDefinition built = null;
                foreach (var call in Calls(part, method => method.Name.StartsWith("Register") || method.Name == "SetRole" || method.Name == "AddToRoles"))
                {
                    var method = (MethodReference)call.Operand;
                    var roles = method.Name == "SetRole" || method.Name == "AddToRoles";
                    var given = method is GenericInstanceMethod && !roles && method.Parameters.Any(parameter =>
                            parameter.ParameterType.Name != nameof(String) && parameter.ParameterType.Name != nameof(QuaraRix) && !IsInjectionMembers(parameter.ParameterType));
                    var types = (method as GenericInstanceMethod)?.GenericArguments.ToList() ?? TypeArguments(call);
                    types.ForEach(type => Add(NameOf(type), given));
                    // RegisterType<T>().SetRole<TRole>(), Register<TRole, T>(), RegisterAndResolveSingletonInstance(typeof(T), typeof(TRole), ...)
                    var type = given || types.Count == 0 ? null : method.Name.StartsWith("RegisterAndResolve") ? types[0] : types.Last();
                    built = roles ? built : type?.Scope == type?.Module ? type?.Resolve() : null;
                    if (built != null && HasInjectionMembers(call))
                    {
                        _injected.Add(built);
                    }

                    foreach (var role in built == null ? new TypeReference[0] : roles ? types : types.Where(t => t != type))
                    {
                        AddClass(NameOf(role), built);
                    }
                }
            }

            public void AddClass(string service, TypeDefinition built)
            {
                if (!_classes.TryGetValue(service, out var classes))
                {
                    _classes[service] = classes = new List<TypeDefinition>();
                }

                classes.Add(built);
            }

            /// <summary>
            /// The services that the container needs for a part and that are not registered: what the part resolves,
            /// and for each class of the library that the container builds for it, the parameters of its constructor and
            /// what its code resolves, its own and that of the classes of the library that it creates.
            /// </summary>
            public IEnumerable<Service> Missing(TypeDefinition part, bool built)
            {
                var seen = new HashSet<IMemberDefinition>();
                return (built ? Missing(part, seen, "") : Code(part, seen, "")).ToList();
            }

            /// <summary>
            /// What a class's code needs: what it resolves, and what the code of each class of the library that it creates
            /// needs (the creator hands that one its constructor's arguments).
            /// </summary>
            private IEnumerable<Service> Code(TypeDefinition type, HashSet<IMemberDefinition> seen, string via)
            {
                if (!seen.Add(type))
                {
                    return new Service[0];
                }

                var inner = $" via {type.Name}{via}";
                var created = Calls(type, method => method.Name == ".ctor" && method.DeclaringType.Scope == method.Module)
                    .Select(call => ((MethodReference)call.Operand).DeclaringType.Resolve());
                return Resolved(type).SelectMany(t => Missing(t, seen, inner)).Concat(created.SelectMany(c => Code(c, seen, inner))).ToList();
            }

            /// <summary>
            /// What a class resolves: the type of each Resolve call, but for one that it first finds registered, and the
            /// view and view model of each view that it has the layout manager create (CreateLayoutableView&lt;TView,
            /// TViewModel, TModel&gt; resolves both).
            /// </summary>
            private static IEnumerable<TypeReference> Resolved(TypeDefinition type)
            {
                var optional = new HashSet<string>(Calls(type, method => method.Name == "IsTypeRegistered" || method.Name == "IsRegistered")
                    .Select(call => call.Operand is GenericInstanceMethod generic ? NameOf(generic.GenericArguments[0]) : null));
                return Calls(type, method => method.Name == "Resolve" || method.Name.StartsWith("RegisterAndResolve") || method.Name == "CreateLayoutableView")
                    .SelectMany(call => call.Operand is GenericInstanceMethod generic
                        ? generic.Name == "CreateLayoutableView" ? generic.GenericArguments.Take(generic.GenericArguments.Count > 1 ? 2 : 0) : generic.GenericArguments.Take(1)
                        : TypeArguments(call).Take(1))
                    .Where(t => !optional.Contains(NameOf(t)));
            }

            private IEnumerable<Service> Missing(TypeReference type, HashSet<IMemberDefinition> seen, string via)
            {
                var generic = type as GenericInstanceType;
                // The container answers for all registrations of a service.
                if (generic?.Name == "IEnumerable`1" || type.IsArray)
                {
                    return new Service[0];
                }

                if (generic?.Name == "Func`1" || generic?.Name == "Lazy`1")
                {
                    return Missing(generic.GenericArguments[0], seen, via);
                }

                var definition = type.Scope == type.Module ? type.Resolve() : null;
                var service = new Service { Name = NameOf(type), Via = via };
                // A Func with arguments builds the registered class of its result (the container's delegate factory).
                if (generic?.Name.StartsWith("Func`") == true)
                {
                    return _registered.Contains(NameOf(generic.GenericArguments.Last())) ? new Service[0] : new[] { service };
                }

                if (type is GenericParameter || _given.Contains(service.Name))
                {
                    return new Service[0];
                }

                if (definition == null || definition.IsInterface || definition.IsAbstract)
                {
                    return !_registered.Contains(service.Name) ? new[] { service }
                        : _classes.TryGetValue(service.Name, out var classes) ? classes.SelectMany(c => Missing(c, seen, via)).ToList() : new List<Service>();
                }

                var constructor = _injected.Contains(definition) ? null : definition.Methods.Where(method => method.IsConstructor && !method.IsStatic && method.IsPublic)
                    .OrderByDescending(method => method.Parameters.Count).FirstOrDefault();
                return (constructor != null && seen.Add(constructor) ? constructor.Parameters.Select(parameter => parameter.ParameterType) : new TypeReference[0])
                    .SelectMany(parameter => Missing(parameter, seen, $" via {definition.Name}{via}")).Concat(Code(definition, seen, via)).ToList();
            }
        }

        private static bool IsInjectionMembers(TypeReference type) => type.Name == nameof(FenterixInjectionMember) + "[]";

        /// <summary>
        /// Whether a call is handed injection members: the array that it takes is not empty.
        /// </summary>
        private static bool HasInjectionMembers(Instruction call)
        {
            if (!((MethodReference)call.Operand).Parameters.Any(parameter => IsInjectionMembers(parameter.ParameterType)))
            {
                return false;
            }

            for (var i = call.Previous; i != null; i = i.Previous)
            {
                if (i.OpCode == OpCodes.Newarr && ((TypeReference)i.Operand).Name == nameof(FenterixInjectionMember))
                {
                    return i.Previous.OpCode != OpCodes.Ldc_I4_0;
                }

                if (i.Operand is MethodReference method && (method.Name == nameof(Array.Empty) || method.Parameters.Any(parameter => IsInjectionMembers(parameter.ParameterType))))
                {
                    return false;
                }
            }

            return false;
        }

        internal static IEnumerable<TypeDefinition> BaseTypes(TypeDefinition type)
        {
            for (var t = type; t != null; t = t.BaseType?.Scope == type.Module ? t.BaseType.Resolve() : null)
            {
                yield return t;
            }
        }

        /// <summary>
        /// The calls that a class makes, to constructors too, in its methods, its lambdas and those of its base classes in
        /// the library.
        /// </summary>
        internal static IEnumerable<Instruction> Calls(TypeDefinition type, Func<MethodReference, bool> match) =>
            BaseTypes(type).SelectMany(t => t.NestedTypes.Concat(new[] { t })).SelectMany(t => t.Methods).Where(method => method.HasBody)
                .SelectMany(method => method.Body.Instructions)
                .Where(i => (i.OpCode == OpCodes.Call || i.OpCode == OpCodes.Callvirt || i.OpCode == OpCodes.Newobj) && match((MethodReference)i.Operand));

        /// <summary>
        /// The types that a call's typeof arguments name, in their order.
        /// </summary>
        private static List<TypeReference> TypeArguments(Instruction call)
        {
            var types = new List<TypeReference>();
            for (var i = call.Previous; i != null && !(i.Operand is MethodReference method && method.Name != nameof(Type.GetTypeFromHandle)); i = i.Previous)
            {
                if (i.OpCode == OpCodes.Ldtoken && i.Operand is TypeReference type)
                {
                    types.Insert(0, type);
                }
            }

            return types;
        }

        private static string NameOf(TypeReference type) => type.FullName.Replace('/', '+');

        private static string NameOf(Type type) => type.IsGenericType && !type.IsGenericTypeDefinition
            ? $"{type.GetGenericTypeDefinition().FullName}<{string.Join(",", type.GetGenericArguments().Select(NameOf))}>"
            : type.FullName;
    }
}
