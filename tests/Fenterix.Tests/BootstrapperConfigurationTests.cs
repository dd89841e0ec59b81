using System;
using System.Linq;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The configuration set that BootstrapperConfigurationFactory gives each role, as the programs ask for it
    /// (essential layer only, so that no WPF type is touched under Mono).
    /// </summary>
    public class BootstrapperConfigurationTests
    {
        [Theory]
        [InlineData(RestRole.Standalone, typeof(BootstrapperStandaloneServerConfiguration))]
        [InlineData(RestRole.ClientServer, typeof(BootstrapperRestClientConfiguration))]
        public void EachClientRoleGetsItsServerSideBesideTheEssentialLayer(RestRole role, Type serverSide)
        {
            var types = new BootstrapperConfigurationFactory().GetMappings(new ClientRoleRequirement(role), new EssentialLayerRequirement()).Select(configuration => configuration.GetType()).ToList();

            Assert.Equal(new[]
            {
                typeof(BootstrapperShutdownConfiguration), typeof(BootstrapperClientRoleConfiguration), serverSide, typeof(BootstrapperApiConfiguration),
                typeof(BootstrapperEssentialConfiguration), typeof(BootstrapperEvvovikConfiguration), typeof(BootstrapperInitializationServiceConfiguration)
            }, types);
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
    }
}
