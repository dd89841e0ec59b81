using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Business.MediaDisplay.MediaTemplate;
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
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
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
    /// client's own, the presentation's), is read from their code. And stage by stage, that what each stage of the
    /// modules resolves is registered by then.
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
        /// The client's modules in each role find, stage by stage in the order in which the module initialization
        /// service runs them, what they resolve registered by then: so the logo views that the business
        /// application's initialization registers find their view models, which the presentation module's registers;
        /// the patient module's HIPAA controller and the print report builders find the Sidexis HIPAA configuration;
        /// the reporting module's print widgets are built from their id and category. A registration's injection
        /// constructor names types that a constructor of its class takes.
        /// </summary>
        [Theory]
        [InlineData(RestRole.Standalone)]
        [InlineData(RestRole.ClientServer)]
        public void EachStageOfTheClientsModulesFindsWhatItResolvesRegistered(RestRole role)
        {
            Assert.Empty(RunInClientDomain(role, FindUnregisteredByStage));
        }

        /// <summary>
        /// The client's configurations and modules' registrations resolve as under Unity 2/3, which they rely on:
        /// the import module's registration of IExporterLocator as itself keeps its mapping, a singleton
        /// that it registers again without a lifetime (as it does ImportController, which Mono cannot build, to add
        /// IFileImportList) stays one instance, the ExportableImageViewProvider singleton is one under both of its
        /// interfaces, a singleton mapped to a class is that class's one instance when the class is resolved as itself
        /// (as the V2 stub's StartComponents resolves its WorkspaceRegistrar and ViewFilterRegistrar and the
        /// settings explorer module its controller, which Mono cannot build; here the print action locator), and a
        /// service mapped to an array (the print actions) is all its named registrations; a class registered again
        /// without a constructor keeps the injection constructor that its first registration named (the media
        /// display module's ZoneLayoutTemplate, one instance under both of its roles).
        /// </summary>
        [Fact]
        public void TheClientsRegistrationsResolveAsUnity2Does()
        {
            Assert.Empty(RunInClientDomain(RestRole.Standalone, FindUnresolved));
        }

        /// <summary>
        /// The volume loaders that the Evvovik configuration registers in every role as it initializes (read from its
        /// code), which the loader locator of each media model has the container build (so for a volume that the gallery
        /// or the light desk opens into the 3D examination), find what they take registered in either role: the media
        /// loader service in-process in Standalone, the server's through the client's streaming proxy in ClientServer.
        /// </summary>
        [Theory]
        [InlineData(RestRole.Standalone)]
        [InlineData(RestRole.ClientServer)]
        public void TheVolumeLoadersFindTheirServicesRegistered(RestRole role)
        {
            Assert.Empty(RunInClientDomain(role, FindUnregisteredForTheVolumeLoaders));
        }

        /// <summary>
        /// Every service that the API's facade stubs register in the client's container, from which a plug-in's locator
        /// hands them out, can be built in each role: what the classes registered for it take is registered, and so on
        /// down (the V1/V2 widget registrar takes the Sidexis widget order rule, the V2 printer gateway the DICOM
        /// print service and the bitmap printer).
        /// </summary>
        [Theory]
        [InlineData(RestRole.Standalone)]
        [InlineData(RestRole.ClientServer)]
        public void EveryServiceThatTheApiRegistersForPlugInsCanBeBuilt(RestRole role)
        {
            Assert.Empty(RunInClientDomain(role, FindUnbuildableForPlugIns));
        }

        private static string[] RunInClientDomain(RestRole role, CrossAppDomainDelegate callback)
        {
            // Mono does not unload a domain whose threads still run: it ends with the test host.
            var domain = ProgramDomain("Sidexis4");
            domain.SetData(nameof(RestRole), role);
            domain.DoCallBack(callback);
            // The log that the client's App.config names beside the test assembly goes with the run.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sidexis4.log"));
            return (string[])domain.GetData("failures");
        }

        /// <summary>
        /// A domain of the test run under a program's App.config (build/&lt;program&gt;/App.config), as the program starts.
        /// </summary>
        internal static AppDomain ProgramDomain(string program) => AppDomain.CreateDomain(program, null, new AppDomainSetup
        {
            ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
            ConfigurationFile = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"../../../../../build/{program}/App.config")),
        });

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
            Check("one ZoneLayoutTemplate under both of its roles", () =>
            {
                // The media display module's pre-initialization registers it, run from its code (Mono cannot run the method: it names WPF views).
                Replay(library.GetType("Evvovik.Presentation.MediaDisplay.MediaDisplayModule").Methods.Single(m => m.Name == nameof(IFenterixModule.OnPreInitialization)), container);
                return container.Resolve<ILightDeskLayoutTemplate>() is ZoneLayoutTemplate zones && zones == container.Resolve<IZoneLayoutTemplate>();
            });
            AppDomain.CurrentDomain.SetData("failures", failures.ToArray());
        }

        /// <summary>
        /// Runs a method's code on the given argument as far as Mono loads what it names: its calls (but those that name a
        /// type that does not load, WPF's), type tokens, constants, arrays and the delegates of its lambdas, which run so too.
        /// </summary>
        private static void Replay(MethodDefinition method, object argument)
        {
            var library = typeof(FenterixBootstrapper).Assembly;
            Type TypeOf(TypeReference type) => type is GenericInstanceType generic
                ? TypeOf(generic.ElementType).MakeGenericType(generic.GenericArguments.Select(TypeOf).ToArray())
                : type.Scope == type.Module ? library.GetType(NameOf(type), true) : Type.GetType(type.FullName + ", " + type.Scope.Name, true);
            var stack = new Stack<object>();
            for (var i = method.Body.Instructions[0]; i.OpCode.Code != Code.Ret; i = i.Next)
            {
                var code = i.OpCode.Code;
                if (code == Code.Ldarg_1 || code == Code.Ldstr || code == Code.Ldtoken || code == Code.Ldftn || code == Code.Ldsfld || code == Code.Ldarg_0 || code == Code.Ldnull || code >= Code.Ldc_I4_M1 && code <= Code.Ldc_I4_S)
                {
                    stack.Push(code == Code.Ldarg_1 ? argument : code == Code.Ldstr ? i.Operand : code == Code.Ldtoken ? TypeOf((TypeReference)i.Operand)
                        : code == Code.Ldftn ? ((MethodReference)i.Operand).Resolve() : code == Code.Ldc_I4_S ? (int)(sbyte)i.Operand
                        : code >= Code.Ldc_I4_M1 && code <= Code.Ldc_I4_8 ? (object)(code - Code.Ldc_I4_0) : null);
                }
                else if (code == Code.Dup || code == Code.Pop || code == Code.Stsfld || code == Code.Brtrue_S || code == Code.Box || code == Code.Newarr || code == Code.Stelem_Ref)
                {
                    var top = stack.Pop();
                    var value = code == Code.Dup ? top : code == Code.Box ? Convert.ChangeType(top, TypeOf((TypeReference)i.Operand))
                        : code == Code.Newarr ? Array.CreateInstance(TypeOf((TypeReference)i.Operand), (int)top) : null;
                    if (code == Code.Stelem_Ref)
                    {
                        var index = (int)stack.Pop();
                        ((Array)stack.Pop()).SetValue(top, index);
                    }

                    i = code == Code.Brtrue_S && top != null ? ((Instruction)i.Operand).Previous : i;
                    if (code == Code.Dup)
                    {
                        stack.Push(top);
                    }

                    stack.Push(value);
                    if (code == Code.Pop || code == Code.Stsfld || code == Code.Brtrue_S || code == Code.Stelem_Ref)
                    {
                        stack.Pop();
                    }
                }
                else if (code == Code.Call || code == Code.Callvirt || code == Code.Newobj)
                {
                    var called = (MethodReference)i.Operand;
                    var arguments = called.Parameters.Select(p => stack.Pop()).Reverse().ToArray();
                    var target = called.HasThis && code != Code.Newobj ? stack.Pop() : null;
                    object result = null;
                    try
                    {
                        var type = TypeOf(called.DeclaringType);
                        // A call on what a left-out call would have given is left out too.
                        result = called.HasThis && code != Code.Newobj && target == null ? null
                            : called.Name == nameof(Type.GetTypeFromHandle) ? arguments[0]
                            : code == Code.Newobj && typeof(Delegate).IsAssignableFrom(type)
                                ? Delegate.CreateDelegate(type, arguments[1], typeof(ClientContainerTests).GetMethod(nameof(ReplayOn), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type.GetGenericArguments()))
                            : code == Code.Newobj ? Activator.CreateInstance(type, arguments)
                            : Method(type.GetMethods().Single(m => m.Name == called.Name && m.GetGenericArguments().Length == ((called as GenericInstanceMethod)?.GenericArguments.Count ?? 0)
                                    && m.GetParameters().Select(p => p.ParameterType.IsGenericParameter ? "!" : p.ParameterType.Name)
                                        .SequenceEqual(called.Parameters.Select(p => p.ParameterType is GenericParameter ? "!" : p.ParameterType.Name))))
                                .Invoke(target, arguments);
                        MethodInfo Method(MethodInfo found) => called is GenericInstanceMethod generic ? found.MakeGenericMethod(generic.GenericArguments.Select(TypeOf).ToArray()) : found;
                    }
                    catch (Exception e) when (e.GetBaseException() is TypeLoadException || e.GetBaseException() is FileNotFoundException)
                    {
                    }

                    if (code == Code.Newobj || called.ReturnType.FullName != typeof(void).FullName)
                    {
                        stack.Push(result);
                    }
                }
                else if (code != Code.Nop)
                {
                    throw new NotSupportedException(i.ToString());
                }
            }
        }

        /// <summary>A lambda of replayed code, run on its argument.</summary>
        private static void ReplayOn<T>(MethodDefinition lambda, T argument) => Replay(lambda, argument);

        private static void FindUnregistered()
        {
            var role = (RestRole)AppDomain.CurrentDomain.GetData(nameof(RestRole));
            var registrations = RegisteredByConfigurations(role, out var library, out var configurations, out var modules, out var stubs);
            var parts = modules.Concat(stubs).ToList();
            parts.ForEach(registrations.Read);
            // What a module hands its container to, to register (Evvovik.Exposure.Common.CommonModuleHelper), registers for it.
            modules.SelectMany(module => Calls(module, IsHelper)).Select(call => ((MethodReference)call.Operand).DeclaringType.Resolve()).Distinct().ToList().ForEach(registrations.Read);
            // The registrars that the stubs register hand a plug-in's configurations to the container before they have
            // it build what takes them (Planning V3's workspace and export registrars).
            stubs.SelectMany(stub => Calls(stub, method => method.Name == "RegisterType" && method is GenericInstanceMethod)).Select(call => ((GenericInstanceMethod)call.Operand).GenericArguments[0].Resolve())
                .Where(type => type?.Name.EndsWith("Registrar") == true).Distinct().ToList().ForEach(registrations.Read);

            // The container builds the modules and stubs; the program builds the configurations.
            var missing = parts.Select(part => new { part, built = true })
                .Concat(configurations.Select(configuration => new { part = library.GetType(configuration.GetType().FullName), built = false }))
                .SelectMany(p => registrations.Missing(p.part, p.built).Select(service => new { service, of = $"{service.Name}{service.Via} ({p.part.FullName})" }))
                .ToList();
            AppDomain.CurrentDomain.SetData("failures", missing.Select(m => m.of).Distinct().ToArray());
        }

        private static void FindUnbuildableForPlugIns()
        {
            var registrations = RegisteredByConfigurations((RestRole)AppDomain.CurrentDomain.GetData(nameof(RestRole)), out _, out _, out var modules, out var stubs);
            stubs.Concat(modules).ToList().ForEach(registrations.Read);
            // What a module hands its container to, to register (Evvovik.Exposure.Common.CommonModuleHelper), registers for it.
            modules.SelectMany(module => Calls(module, IsHelper)).Select(call => ((MethodReference)call.Operand).DeclaringType.Resolve()).Distinct().ToList().ForEach(registrations.Read);
            var services = stubs.SelectMany(stub => Calls(stub, method => method is GenericInstanceMethod && (method.Name.StartsWith("Register") || method.Name == "SetRole"))
                .Select(call => ((GenericInstanceMethod)call.Operand).GenericArguments[0]).Where(type => type.Scope == type.Module && type.Namespace.StartsWith("Evvovik.Api.Common.V") && type.Resolve()?.IsInterface == true)
                .Select(type => new { type = type.Resolve(), stub })).ToList();
            var missing = services.SelectMany(s => registrations.Missing(s.type, true).Select(service => $"{service.Name}{service.Via} ({s.type.Name} of {s.stub.Name})"));
            AppDomain.CurrentDomain.SetData("failures", missing.Distinct().ToArray());
        }

        private static void FindUnregisteredForTheVolumeLoaders()
        {
            var registrations = RegisteredByConfigurations((RestRole)AppDomain.CurrentDomain.GetData(nameof(RestRole)), out var library, out _, out _, out _);
            var loaders = Calls(library.GetType(typeof(BootstrapperEvvovikConfiguration).FullName), method => method.Name == "RegisterVolumeLoader")
                .Select(call => ((GenericInstanceMethod)call.Operand).GenericArguments[0].Resolve()).ToList();
            var missing = loaders.SelectMany(loader => registrations.Missing(loader, true).Select(service => $"{service.Name}{service.Via} ({loader.Name})"));
            AppDomain.CurrentDomain.SetData("failures", (loaders.Count == 0 ? new[] { "no volume loader" } : missing).ToArray());
        }

        /// <summary>
        /// The stages of the client's modules, in the order in which the module initialization service runs them: the
        /// module manager hands it the catalog's modules dependencies first, and each registers its stages as it comes.
        /// What a stage resolves must be registered by then: by the configurations or the facade stubs, by an earlier
        /// stage, or earlier in the same one.
        /// </summary>
        private static void FindUnregisteredByStage()
        {
            var role = (RestRole)AppDomain.CurrentDomain.GetData(nameof(RestRole));
            var registrations = RegisteredByConfigurations(role, out var library, out _, out _, out var stubs);
            stubs.ForEach(registrations.Read);

            var catalog = new ModuleCatalog();
            ClientModules(ClientMappings.GetExecutionContext(role)).ToList().ForEach(catalog.Items.Add);
            var service = new ModuleInitializationService();
            var stages = new List<(TypeDefinition module, string stage)>();
            foreach (var module in catalog.CompleteListWithDependencies(catalog.Modules).Cast<FenterixModuleInfo>())
            {
                var type = library.GetType(module.ModuleType.Split(',')[0]);
                Action<IFenterixContainer> Stage(string name) => container => stages.Add((type, name));
                service.RegisterForStage(null, module.ModuleName, module.LoadOrder, module.IsLegacy, module.DependsOn, null, Stage(nameof(IFenterixModule.OnPreInitialization)),
                    Stage(nameof(IFenterixModule.OnInitialization)), Stage(nameof(IFenterixModule.OnPostInitialization)), Stage(nameof(IFenterixModule.OnStartUp)));
            }

            service.Initialize(null);
            var failures = stages.SelectMany(s => registrations.Stage(s.module, s.stage).Select(missing => $"{missing.Name}{missing.Via} ({s.module.FullName}.{s.stage})"))
                .Concat(registrations.Later().Select(missing => $"{missing.Name}{missing.Via}")).ToList();
            AppDomain.CurrentDomain.SetData("failures", failures.Distinct().ToArray());
        }

        /// <summary>
        /// What the role's configurations register: the container's registrations once the bootstrapper has run them,
        /// and those that WPF's absence stops, read from their code. With the modules of the client's catalog and the
        /// facade stubs that it loads.
        /// </summary>
        private static Registrations RegisteredByConfigurations(RestRole role, out ModuleDefinition library, out IList<IFenterixBootstrapperConfiguration> configurations,
            out List<TypeDefinition> modules, out List<TypeDefinition> stubs)
        {
            var context = ClientMappings.GetExecutionContext(role);
            var path = typeof(FenterixBootstrapper).Assembly.Location;
            var read = library = ModuleDefinition.ReadModule(path);
            var registrations = new Registrations();

            StandaloneServerContainerTests.UseAssemblyResolverWithoutEntryAssembly();
            configurations = ClientMappings.GetMappings(role, new string[0]);
            var bootstrapper = new FenterixBootstrapper(configurations.Select(c => new RegistrationsOf(c, read, registrations)).ToList(),
                "DISABLED", "DISABLED", ModuleFilter.CreateAndConfigureBySection(), context);
            bootstrapper.Run();
            registrations.Read(bootstrapper.Container, read);
            bootstrapper.Shutdown();

            modules = ClientModules(context).Select(module => read.GetType(module.ModuleType.Split(',')[0])).ToList();
            // The stubs of the program's context and of the API's other client contexts, which the client loads beside them.
            var contexts = configurations.OfType<BootstrapperOtherContextsApiConfiguration>().SelectMany(c => c.Contexts).Append(context).Select(c => (int)c).ToList();
            stubs = library.Types.Where(type => !type.IsAbstract && type.CustomAttributes.Any(attribute => attribute.AttributeType.Name == nameof(FenterixFacadeContextAttribute)
                && ((CustomAttributeArgument[])attribute.ConstructorArguments[0].Value).Any(argument => contexts.Contains(Convert.ToInt32(argument.Value))))).ToList();
            return registrations;
        }

        /// <summary>
        /// A helper that a module hands its container to, to register (Evvovik.Exposure.Common.CommonModuleHelper).
        /// </summary>
        private static bool IsHelper(MethodReference method) => !method.HasThis && method.DeclaringType.Scope == method.Module && method.Parameters.Any(p => p.ParameterType.Name == nameof(IFenterixContainer))
            && !method.Resolve().CustomAttributes.Any(attribute => attribute.AttributeType.Name == nameof(System.Runtime.CompilerServices.ExtensionAttribute));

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

            public override void ConfigureContainer(IFenterixContainer container)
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

        internal sealed class Service
        {
            public string Name;
            public string Via;
        }

        internal sealed class Registrations
        {
            private readonly HashSet<string> _registered = new HashSet<string>();
            private readonly HashSet<string> _given = new HashSet<string>();
            private readonly Dictionary<string, List<TypeReference>> _classes = new Dictionary<string, List<TypeReference>>();
            private readonly Dictionary<TypeDefinition, List<TypeReference>> _injected = new Dictionary<TypeDefinition, List<TypeReference>>();
            private readonly List<(TypeReference type, string via)> _later = new List<(TypeReference, string)>();
            private TypeReference _built;
            private string _stage;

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
            /// container builds for a role from its greatest constructor, or from the types that the call's injection
            /// constructor names; not so what a call hands an instance or a factory for.
            /// </summary>
            public void Read(TypeDefinition part) => Calls(part, IsRegistration).ToList().ForEach(Read);

            private static bool IsRegistration(MethodReference method) => method.Name.StartsWith("Register") || method.Name == "SetRole" || method.Name == "AddToRoles";

            private void Read(Instruction call)
            {
                var method = (MethodReference)call.Operand;
                var roles = method.Name == "SetRole" || method.Name == "AddToRoles";
                var given = method is GenericInstanceMethod && !roles && method.Parameters.Any(parameter =>
                        parameter.ParameterType.Name != nameof(String) && parameter.ParameterType.Name != nameof(IFenterixContainer) && !IsInjectionMembers(parameter.ParameterType));
                var types = (method as GenericInstanceMethod)?.GenericArguments.ToList() ?? TypeArguments(call);
                types.ForEach(type => Add(NameOf(type), given));
                // RegisterType<T>().SetRole<TRole>(), Register<TRole, T>(), RegisterAndResolveSingletonInstance(typeof(T), typeof(TRole), ...)
                var type = given || types.Count == 0 ? null : method.Name.StartsWith("RegisterAndResolve") ? types[0] : types.Last();
                _built = roles ? _built : type?.Scope == type?.Module && type?.Resolve() != null ? type : null;
                if (_built != null && HasInjectionMembers(call))
                {
                    _injected[_built.Resolve()] = InjectionConstructorTypes(call);
                }

                foreach (var role in _built == null ? new TypeReference[0] : roles ? types : types.Where(t => t != type))
                {
                    AddClass(NameOf(role), _built);
                }
            }

            /// <summary>
            /// Unity 5's registrations, under the stand-in's, tell what the container holds already (built or given).
            /// </summary>
            public void Read(IFenterixContainer fenterix, ModuleDefinition library)
            {
                var container = (global::Unity.IUnityContainer)fenterix.Resolve<IUnityContainer>().Resolve(typeof(global::Unity.IUnityContainer), null);
                foreach (var registration in container.Registrations)
                {
                    Add(NameOf(registration.RegisteredType), false);
                    Add(NameOf(registration.MappedToType), false);
                    // The class that the container is yet to build for a service: its constructor's parameters are followed too.
                    if (registration.MappedToType != registration.RegisteredType && library.GetType(registration.MappedToType.FullName, true) is TypeDefinition built
                        && (registration.LifetimeManager?.GetValue() ?? global::Unity.Lifetime.LifetimeManager.NoValue) == global::Unity.Lifetime.LifetimeManager.NoValue)
                    {
                        AddClass(NameOf(registration.RegisteredType), built);
                    }
                }
            }

            public void AddClass(string service, TypeReference built)
            {
                if (!_classes.TryGetValue(service, out var classes))
                {
                    _classes[service] = classes = new List<TypeReference>();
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
                var seen = new HashSet<string>();
                return (built ? Missing(part, seen, "") : Code(part, seen, "")).ToList();
            }

            /// <summary>
            /// What a module's stage needs that is not registered by then, in the order of its code: what it resolves and
            /// the widgets that it registers, as it registers its services; its code is the stage's method and the
            /// methods, getters and lambdas of the module (and of a helper that it hands its container to) that it calls.
            /// A class that the container builds needs the parameters of its constructor and what that resolves.
            /// </summary>
            public IEnumerable<Service> Stage(TypeDefinition module, string stage)
            {
                _stage = $" ({module.FullName}.{stage})";
                var method = BaseTypes(module).SelectMany(t => t.Methods).FirstOrDefault(m => m.Name == stage && m.HasBody);
                var own = new HashSet<TypeDefinition>(BaseTypes(module).SelectMany(t => t.NestedTypes.Append(t)));
                return method == null ? new Service[0] : Run(method, own, Optional(module), new HashSet<MethodDefinition>()).ToList();
            }

            private IEnumerable<Service> Run(MethodDefinition method, HashSet<TypeDefinition> own, HashSet<string> optional, HashSet<MethodDefinition> run)
            {
                if (!run.Add(method))
                {
                    yield break;
                }

                foreach (var instruction in method.Body.Instructions.Where(i => i.Operand is MethodReference))
                {
                    var called = (MethodReference)instruction.Operand;
                    var definition = called.DeclaringType.Scope == called.Module ? called.Resolve() : null;
                    var walked = definition?.HasBody == true && (own.Contains(definition.DeclaringType) || IsHelper(called) && own.Add(definition.DeclaringType));
                    var services = walked ? Run(definition, own, optional, run)
                        : instruction.OpCode == OpCodes.Ldftn ? new Service[0]
                        : called.DeclaringType.FullName == typeof(VelnoLin.Shell.Widgets.Extensions.FenterixContainerExtensions).FullName && called is GenericInstanceMethod widget ? Widget(widget.GenericArguments[0], called.Module)
                        : IsResolve(called) ? ResolvedBy(instruction).Where(t => !optional.Contains(NameOf(t))).SelectMany(t => Missing(t, new HashSet<string>(), ""))
                        : new Service[0];
                    foreach (var service in services)
                    {
                        yield return service;
                    }

                    if (!walked && instruction.OpCode != OpCodes.Ldftn && IsRegistration(called))
                    {
                        Read(instruction);
                        if (_built != null && HasInjectionMembers(instruction) && !Takes(_built.Resolve(), InjectionConstructorTypes(instruction)))
                        {
                            yield return new Service { Name = NameOf(_built), Via = " (no constructor takes its injection constructor's types)" };
                        }
                    }
                }
            }

            /// <summary>
            /// What the factories that the stages' classes take build when they are called, once all stages have run.
            /// </summary>
            public IEnumerable<Service> Later()
            {
                _stage = " (later)";
                var built = new HashSet<string>();
                for (var i = 0; i < _later.Count; i++)
                {
                    foreach (var service in built.Add(NameOf(_later[i].type)) ? Missing(_later[i].type, new HashSet<string>(), _later[i].via) : new Service[0])
                    {
                        yield return service;
                    }
                }
            }

            /// <summary>
            /// A widget as the widget catalog registration builds it: registered with the values that it hands the
            /// container for the widget's constructor, of which each type is resolved.
            /// </summary>
            private IEnumerable<Service> Widget(TypeReference widget, ModuleDefinition library)
            {
                var type = typeof(FenterixBootstrapper).Assembly.GetType(NameOf(widget), true);
                var values = typeof(WidgetCatalogRegistration).GetMethod("GetConstructorValues", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type);
                var arguments = values.GetParameters().Select(p => p.ParameterType == typeof(string) ? (object)type.Name : new WidgetCategoryModel()).ToArray();
                return ((object[])values.Invoke(null, arguments)).OfType<Type>()
                    .SelectMany(t => Missing(t.Assembly == type.Assembly ? library.GetType(t.FullName, true) : library.Import(t), new HashSet<string>(), $" via {widget.Name}"));
            }

            /// <summary>
            /// What a class's code needs: what it resolves, and what the code of each class of the library that it creates
            /// needs (the creator hands that one its constructor's arguments).
            /// </summary>
            private IEnumerable<Service> Code(TypeDefinition type, HashSet<string> seen, string via)
            {
                if (!seen.Add(type.FullName))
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
                var optional = Optional(type);
                return Calls(type, IsResolve).SelectMany(ResolvedBy).Where(t => !optional.Contains(NameOf(t)));
            }

            private static HashSet<string> Optional(TypeDefinition type) => new HashSet<string>(Calls(type, method => method.Name == "IsTypeRegistered" || method.Name == "IsRegistered")
                .Select(call => call.Operand is GenericInstanceMethod generic ? NameOf(generic.GenericArguments[0]) : null));

            private static bool IsResolve(MethodReference method) => method.Name == "Resolve" || method.Name.StartsWith("RegisterAndResolve") || method.Name == "CreateLayoutableView";

            private static IEnumerable<TypeReference> ResolvedBy(Instruction call) => call.Operand is GenericInstanceMethod generic
                ? generic.Name == "CreateLayoutableView" ? generic.GenericArguments.Take(generic.GenericArguments.Count > 1 ? 2 : 0) : generic.GenericArguments.Take(1)
                : TypeArguments(call).Take(1);

            private IEnumerable<Service> Missing(TypeReference type, HashSet<string> seen, string via)
            {
                var generic = type as GenericInstanceType;
                // The container answers for all registrations of a service: each class registered for it is built.
                if (generic?.Name == "IEnumerable`1" || type.IsArray)
                {
                    var element = generic?.GenericArguments[0] ?? ((ArrayType)type).ElementType;
                    return _classes.TryGetValue(NameOf(element), out var all) ? all.SelectMany(c => Missing(c, seen, via)).ToList() : new List<Service>();
                }

                // A factory builds its class when it is called: in a stage, once all stages have run.
                if (generic?.Name == "Func`1" || generic?.Name == "Lazy`1")
                {
                    _later.AddRange(_stage == null ? new (TypeReference, string)[0] : new[] { (generic.GenericArguments[0], via + _stage) });
                    return _stage == null ? Missing(generic.GenericArguments[0], seen, via) : new Service[0];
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

                // The constructor's parameters (those of a generic class as it is built), or the types that the registration's injection constructor names.
                var constructor = definition.Methods.Where(method => method.IsConstructor && !method.IsStatic && method.IsPublic).OrderByDescending(method => method.Parameters.Count).FirstOrDefault();
                var parameters = _injected.TryGetValue(definition, out var injected) ? injected
                    : constructor?.Parameters.Select(parameter => generic == null ? parameter.ParameterType : Substitute(parameter.ParameterType, generic)).ToList() ?? new List<TypeReference>();
                var needed = (seen.Add(NameOf(type) + "..ctor") ? parameters : new List<TypeReference>()).SelectMany(parameter => Missing(parameter, seen, $" via {definition.Name}{via}"));
                // In a stage, a class that the container builds needs what its constructor resolves then, not what its code resolves later.
                return needed.Concat(_stage == null ? Code(definition, seen, via)
                    : constructor == null || injected != null ? new Service[0]
                    : constructor.Body.Instructions.Where(i => i.Operand is MethodReference m && IsResolve(m)).SelectMany(ResolvedBy).Where(t => !Optional(definition).Contains(NameOf(t)))
                        .SelectMany(t => Missing(t, seen, $" via {definition.Name}{via}"))).ToList();
            }

            /// <summary>
            /// A parameter's type in a generic class as it is built with its arguments.
            /// </summary>
            private static TypeReference Substitute(TypeReference type, GenericInstanceType built)
            {
                if (type is GenericParameter parameter && parameter.Type == GenericParameterType.Type)
                {
                    return built.GenericArguments[parameter.Position];
                }

                if (!(type is GenericInstanceType generic))
                {
                    return type;
                }

                var substituted = new GenericInstanceType(generic.ElementType);
                generic.GenericArguments.Select(argument => Substitute(argument, built)).ToList().ForEach(substituted.GenericArguments.Add);
                return substituted;
            }
        }

        /// <summary>
        /// The types that the injection constructor of a registration names (the container resolves them), in its order.
        /// </summary>
        private static List<TypeReference> InjectionConstructorTypes(Instruction call)
        {
            for (var i = call.Previous; i != null; i = i.Previous)
            {
                if (i.OpCode == OpCodes.Newobj && ((MethodReference)i.Operand).DeclaringType.Name == nameof(FenterixInjectionConstructor))
                {
                    return TypeArguments(i);
                }
            }

            return new List<TypeReference>();
        }

        /// <summary>
        /// Whether a public constructor of a class takes the types that an injection constructor names, in their order
        /// (the values that it names besides fill the other parameters).
        /// </summary>
        private static bool Takes(TypeDefinition type, List<TypeReference> named) => type.Methods.Where(method => method.IsConstructor && !method.IsStatic && method.IsPublic).Any(constructor =>
        {
            var taken = 0;
            constructor.Parameters.ToList().ForEach(parameter => taken += taken < named.Count && NameOf(parameter.ParameterType) == NameOf(named[taken]) ? 1 : 0);
            return taken == named.Count;
        });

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
