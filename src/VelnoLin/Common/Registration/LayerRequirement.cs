namespace VelnoLin.Common.Registration
{
    using System.Collections.Generic;
    using BootstrapperConfigurations;
    using Presentation.Printing;
    using Tools.Extensions.Container.Contracts;

    /// <summary>
    /// Defines what layers are required by any given work unit to construct a bootstrapper.
    /// </summary>
    public abstract class LayerRequirement
    {
        #region Constructors

        protected internal LayerRequirement()
        {
        }

        #endregion Constructors

        /// <summary>
        /// Gets the (bootstrapper) configuration dependencies that matches the given role.
        /// </summary>
        /// <returns>The configuration dependencies associated with the given role.</returns>
        internal abstract IEnumerable<IFenterixBootstrapperConfiguration> GetConfigurations();
    }

    /// <summary>
    /// The essential layer requirement.
    /// </summary>
    public class EssentialLayerRequirement : LayerRequirement
    {
        /// <summary>
        /// Essential, Evvovik and initialization service come in every layer requirement; the
        /// factory appends these after the role configurations, so any ordering dependency must
        /// hold across both lists.
        /// </summary>
        internal override IEnumerable<IFenterixBootstrapperConfiguration> GetConfigurations() =>
            new IFenterixBootstrapperConfiguration[]
            {
                new BootstrapperEssentialConfiguration(), new BootstrapperEvvovikConfiguration(), new BootstrapperInitializationServiceConfiguration()
            };
    }
    
    /// <summary>
    /// Necessary layer requirement to manage client role requirements.
    /// </summary>
    public sealed class ClientRoleRequirement : RoleRequirement
    {
        /// <summary>
        /// Fixed at construction, so one requirement instance always yields the same client or
        /// standalone choice.
        /// </summary>
        private readonly RestRole _role;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="role">Specifies the type of client the application should launch as.</param>
        public ClientRoleRequirement(RestRole role) => _role = role;

        /// <summary>
        /// The role.
        /// </summary>
        public RestRole Role => _role;
        
        /// <summary>
        /// Only ClientServer connects through the REST client; every other role value starts a
        /// standalone server in-process, so adding a role means deciding which branch it should
        /// take.
        /// </summary>
        internal override IEnumerable<IFenterixBootstrapperConfiguration> GetConfigurations() => new IFenterixBootstrapperConfiguration[]
        {
            new BootstrapperClientRoleConfiguration(),
            Role == RestRole.ClientServer
                ? (IFenterixBootstrapperConfiguration)new BootstrapperRestClientConfiguration()
                : new BootstrapperStandaloneServerConfiguration(),
            new BootstrapperApiConfiguration(),
        };
    }

    /// <summary>
    /// Necessary layer requirement to render Presentation and adhere to the Rendering Pipeline.
    /// </summary>
    public class PresentationAndRenderingLayerRequirement : LayerRequirement
    {
        /// <summary>
        /// Presentation adds only its own configuration on top of the essential set, placed before
        /// the initialization service as in the shell layer.
        /// </summary>
        internal override IEnumerable<IFenterixBootstrapperConfiguration> GetConfigurations() =>
            new IFenterixBootstrapperConfiguration[]
            {
                new BootstrapperEssentialConfiguration(), new BootstrapperEvvovikConfiguration(), new BootstrapperPresentationConfiguration(), new BootstrapperInitializationServiceConfiguration()
            };
    }

    /// <summary>
    /// Necessary layer requirement to manage server role requirements.
    /// </summary>
    public sealed class ServerRoleRequirement : RoleRequirement
    {
        /// <summary>
        /// The server role always uses the REST server side; it shares the API configuration with
        /// the client role, so that configuration must not assume either role.
        /// </summary>
        internal override IEnumerable<IFenterixBootstrapperConfiguration> GetConfigurations() => new IFenterixBootstrapperConfiguration[]
        {
            new BootstrapperServerRoleConfiguration(),
            new BootstrapperRestServerConfiguration(),
            new BootstrapperApiConfiguration(),
        };
    }

    /// <summary>
    /// Necessary layer requirement to mount the Shell and adhere to the Rendering Pipeline. Use this layer when building an application.
    /// </summary>
    public sealed class ShellLayerRequirement : LayerRequirement
    {
        /// <summary>
        /// Shell is the superset: it repeats the presentation set and adds widgets before
        /// presentation and the shell after it, so one shell requirement is enough for an
        /// application.
        /// </summary>
        internal override IEnumerable<IFenterixBootstrapperConfiguration> GetConfigurations() =>
            new IFenterixBootstrapperConfiguration[]
            {
                new BootstrapperEssentialConfiguration(), new BootstrapperEvvovikConfiguration(), new BootstrapperWidgetConfiguration(), new BootstrapperPresentationConfiguration(),
                new BootstrapperShellConfiguration(), new BootstrapperInitializationServiceConfiguration()
            };
    }
}
