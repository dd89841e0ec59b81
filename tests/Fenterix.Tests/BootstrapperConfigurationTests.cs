using System;
using System.Linq;
using Evvovik.Sidexis.Client;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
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
