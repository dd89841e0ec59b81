using System.Collections.Generic;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace WELVEZA.BootstrapperConfigurations;

/// <summary>
/// Creates and configures IoC bootstrapper configurations for WELVEZA project.
/// </summary>
public static class WelvezaBootstrapperConfigurationFactory
{
    /// <summary>
    /// Gets WELVEZA bootstrapper configurations.
    /// </summary>
    /// <returns>WELVEZA bootstrapper configurations to be passed to bootstrapper.</returns>
    public static IEnumerable<IFenterixBootstrapperConfiguration> GetConfiguration()
    {
        // The list is returned in a fixed order, with the serialization step first so the custom
        // TypeModel is registered before any later configuration runs.
        return new List<IFenterixBootstrapperConfiguration>
        {
            new SerializationBootstrapperConfiguration(),
            new BootstrapperEssentialConfiguration(),
            new BootstrapperRestClientConfiguration(),
            new BootstrapperClientRoleConfiguration(),
            new BootstrapperApiConfiguration(),
            new BootstrapperWelvezaConfiguration(),
            new BootstrapperInitializationServiceConfiguration(),
            new BootstrapperEvvovikConfiguration(),
        };
    }
}
