namespace VelnoLin.Common.Registration
{
    using System.Collections.Generic;
    using System.Linq;
    using BootstrapperConfigurations;
    using Tools.Extensions.Container.Contracts;

    /// <summary>
    /// Factory to define configurations needed to be called by bootstrappers.
    /// </summary>
    public class BootstrapperConfigurationFactory
    {
        /// <summary>
        /// Gets all feature bootstrapper configurations and associated role and layer bootstrapper configurations needed.
        /// </summary>
        /// <returns>A list containing all needed feature and associated role and layer bootstrapper configurations.</returns>
        public IList<IFenterixBootstrapperConfiguration> GetMappings(RoleRequirement roleRequirement, LayerRequirement layerRequirement) =>
            new IFenterixBootstrapperConfiguration[] { new BootstrapperShutdownConfiguration() }
            .Concat(roleRequirement.GetConfigurations())
            .Concat(layerRequirement.GetConfigurations())
            .ToList();
    }
}
