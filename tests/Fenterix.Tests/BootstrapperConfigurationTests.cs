using System;
using System.Linq;
using Evvovik.Sidexis.Client;
using Microsoft.Practices.Unity;
using Mono.Cecil;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The configuration set that BootstrapperConfigurationFactory gives each role, as the programs ask for it: the
    /// client's own call (ClientMappings, shell layer) and the server program's (essential layer).
    /// </summary>
    public class BootstrapperConfigurationTests
    {
        [Theory]
        [InlineData(RestRole.Standalone, typeof(BootstrapperStandaloneServerConfiguration))]
        [InlineData(RestRole.ClientServer, typeof(BootstrapperRestClientConfiguration))]
        public void EachClientRoleGetsItsServerSideBesideTheShellLayer(RestRole role, Type serverSide)
        {
            var types = ClientMappings.GetMappings(role, new string[0]).Select(configuration => configuration.GetType()).ToList();

            Assert.Equal(new[]
            {
                typeof(BootstrapperShutdownConfiguration), typeof(BootstrapperClientRoleConfiguration), serverSide, typeof(BootstrapperApiConfiguration),
                typeof(BootstrapperOtherContextsApiConfiguration),
                typeof(BootstrapperEssentialConfiguration), typeof(BootstrapperEvvovikConfiguration), typeof(BootstrapperWidgetConfiguration),
                typeof(BootstrapperPresentationConfiguration), typeof(BootstrapperShellConfiguration), typeof(BootstrapperInitializationServiceConfiguration),
                typeof(ClientConfiguration)
            }, types);
        }

        /// <summary>
        /// The client's presentation configuration gives each workspace view model (each resolve of the factory that
        /// its base arguments take) a frame view model factory of its own, to which it adds its frames' creation hooks.
        /// The configuration's call that registers the factory is read from its code and made on a container: the
        /// configuration also names the frames' classes, which Mono no longer loads once a test has tried to build one
        /// (their base MediaFrameBase names PresentationCore types).
        /// </summary>
        [Fact]
        public void EachWorkspaceViewModelGetsAFrameViewModelFactoryOfItsOwn()
        {
            var library = typeof(BootstrapperPresentationConfiguration).Assembly;
            var call = (GenericInstanceMethod)ClientContainerTests.Calls(ModuleDefinition.ReadModule(library.Location).GetType(typeof(BootstrapperPresentationConfiguration).FullName),
                method => method is GenericInstanceMethod generic && generic.GenericArguments.Any(type => type.Name == nameof(MediaFrameViewModelFactory))).Single().Operand;
            var container = new FenterixContainer(new UnityContainer());
            container.RegisterSingletonInstance<IFenterixContainer>(container);
            container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());

            // The call as made: no name, no injection members.
            var register = typeof(IFenterixContainer).GetMethods().Single(method => method.Name == call.Name && method.GetGenericArguments().Length == call.GenericArguments.Count
                && method.GetParameters().Select(parameter => parameter.ParameterType.Name).SequenceEqual(call.Parameters.Select(parameter => parameter.ParameterType.Name)));
            register.MakeGenericMethod(call.GenericArguments.Select(type => library.GetType(type.FullName, true)).ToArray())
                .Invoke(container, register.GetParameters().Select(parameter => (object)Array.CreateInstance(parameter.ParameterType.GetElementType(), 0)).ToArray());

            Assert.NotSame(container.Resolve<IMediaFrameViewModelFactory>(), container.Resolve<IMediaFrameViewModelFactory>());
        }

        [Fact]
        public void TheServerRoleGetsTheServerAndRestServerConfigurations()
        {
            var types = new BootstrapperConfigurationFactory().GetMappings(new ServerRoleRequirement(), new EssentialLayerRequirement()).Select(configuration => configuration.GetType()).ToList();

            Assert.Equal(new[]
            {
                typeof(BootstrapperShutdownConfiguration), typeof(BootstrapperServerRoleConfiguration), typeof(BootstrapperRestServerConfiguration), typeof(BootstrapperApiConfiguration),
                typeof(BootstrapperEssentialConfiguration), typeof(BootstrapperEvvovikConfiguration), typeof(BootstrapperInitializationServiceConfiguration)
            }, types);
        }

        /// <summary>
        /// The client's start gives the render service the media models' renderer factory beside the frames' one, so that a
        /// medium's preview is rendered (read from the code: the factory builds frames, whose types Mono does not load).
        /// </summary>
        [Fact]
        public void ThePresentationsStartGivesTheRenderServiceTheMediasRendererFactory()
        {
            Assert.Contains("MediaBaseModelRendererFactory", ResolvedAtStart(typeof(BootstrapperPresentationConfiguration), nameof(FenterixBootstrapperConfigurationBase.InitializeComponents)));
        }

        /// <summary>
        /// A medium that no renderer takes (a raster image on the server, whose render service holds only the viewset scan
        /// factory; a surface on the client) keeps its preview: the medium asks the render service whether it can render it
        /// before it renders, as the render service throws where no factory takes the item (read from the code: the medium
        /// holds WPF types, which Mono does not load).
        /// </summary>
        [Fact]
        public void AMediumThatNoRendererTakesKeepsItsPreview()
        {
            var refresh = ModuleDefinition.ReadModule(typeof(BootstrapperPresentationConfiguration).Assembly.Location).GetType("VelnoLin.Business.MediaManagement.MediaBase.MediaBaseModel")
                .Methods.Single(method => method.Name == "CreateOrRefreshPreviewImage").Body.Instructions.ToList();
            var asked = refresh.FindIndex(instruction => (instruction.Operand as MethodReference)?.Name == "CanRender");

            Assert.True(asked >= 0 && refresh[asked + 1].OpCode.FlowControl == Mono.Cecil.Cil.FlowControl.Cond_Branch);
            Assert.True(refresh.FindIndex(instruction => (instruction.Operand as MethodReference)?.Name == "Render") > asked);
        }

        /// <summary>
        /// The frame factory (VelnoLin.Business.MediaManagement.MediaFrame) makes a frame by resolving the interface of its kind (TryGetFrameType), as the media
        /// renderer asks it for a preview's slice frame and the desks for theirs; the presentation configuration registers
        /// a class under each (read from the code, as Mono does not load the frames).
        /// </summary>
        [Fact]
        public void ThePresentationRegistersAFrameUnderEachKindThatTheFrameFactoryMakes()
        {
            var library = ModuleDefinition.ReadModule(typeof(BootstrapperPresentationConfiguration).Assembly.Location);
            var kinds = library.GetType("VelnoLin.Business.MediaManagement.MediaFrame.MediaFrameFactory").Methods
                .Where(method => method.Name == "TryGetFrameType" && method.Parameters[0].ParameterType.Name == nameof(Type)).SelectMany(method => method.Body.Instructions)
                .Select(instruction => instruction.Operand).OfType<TypeReference>().Select(type => type.FullName).Where(name => name.Contains(".IMediaFrame")).Distinct().ToList();
            var registered = ClientContainerTests.Calls(library.GetType(typeof(BootstrapperPresentationConfiguration).FullName), method => method.Name == "Register")
                .Select(call => call.Operand).OfType<GenericInstanceMethod>().Select(method => method.GenericArguments[0].FullName);

            Assert.Equal(6, kinds.Count);
            Assert.Empty(kinds.Except(registered));
        }

        /// <summary>
        /// In the Standalone role the client's start builds the raw data eraser service, whose schedule starts with it, as
        /// the server's host builds it.
        /// </summary>
        [Fact]
        public void TheStandaloneStartBuildsTheRawDataEraserService()
        {
            Assert.Contains("IRawDataEraserService", ResolvedAtStart(typeof(BootstrapperStandaloneServerConfiguration), nameof(FenterixBootstrapperConfigurationBase.InitializeModules)));
        }

        private static string[] ResolvedAtStart(Type configuration, string stage) =>
            ModuleDefinition.ReadModule(configuration.Assembly.Location).GetType(configuration.FullName).Methods
                .Single(method => method.Name == stage).Body.Instructions
                .Select(instruction => instruction.Operand).OfType<GenericInstanceMethod>().Where(method => method.Name == "Resolve")
                .Select(method => method.GenericArguments[0].Name).ToArray();
    }
}
