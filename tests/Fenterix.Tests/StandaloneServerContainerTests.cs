using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Practices.Unity;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Runtime;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The container that the bootstrapper builds for a client in the Standalone role (the server's data layer
    /// in-process), with the role's configurations up to the essential layer (the shell layer above it is WPF's), on the
    /// hibernate.cfg beside the program that names the SQLite database of <see cref="DataLayerSqliteTests"/>.
    /// </summary>
    [Collection("SQLite data layer")]
    public class StandaloneServerContainerTests
    {
        [Fact]
        public void EveryServiceThatTheStandaloneServerConfigurationRegistersResolves()
        {
            // The configuration's registrations, read from a container of its own.
            var own = new UnityContainer();
            new BootstrapperStandaloneServerConfiguration().ConfigureContainer(new FenterixContainer(own));
            var registrations = own.Registrations.ToList();

            using (var program = new ConstructedServicesTests.Program())
            {
                var container = program.Container.Resolve<IUnityContainer>();
                Assert.Empty(registrations.Select(registration =>
                {
                    try
                    {
                        container.Resolve(registration.RegisteredType, registration.Name);
                        return null;
                    }
                    catch (Exception e)
                    {
                        return $"{registration.RegisteredType}: {e.GetBaseException().Message}";
                    }
                }).Where(failure => failure != null));
            }
        }

        /// <summary>
        /// The test host has no entry assembly, beside which the bootstrapper's assembly resolver reads a program's
        /// binding redirects: the resolver is built up to there (its probing lists), without redirects and hook.
        /// </summary>
        internal static void UseAssemblyResolverWithoutEntryAssembly()
        {
            var resolver = FormatterServices.GetUninitializedObject(typeof(ExternalAssemblyResolver));
            Assert.Throws<TargetInvocationException>(() => typeof(ExternalAssemblyResolver).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0].Invoke(resolver, new object[] { null }));
            typeof(ExternalAssemblyResolver).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, resolver);
        }
    }
}
