using System;
using System.Linq;
using Microsoft.Practices.Unity;
using VelnoLin.Tools.Extensions.Container;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// Registrations as FenterixContainer.Fluent and BeginScope make them: a ContainerConfiguration applied to the
    /// Unity container that the bootstrapper creates.
    /// </summary>
    public class ContainerConfigurationTests
    {
        public interface IClock
        {
        }

        public class Clock : IClock
        {
        }

        public class Report
        {
            public Report(IClock clock)
            {
                Clock = clock;
            }

            public IClock Clock { get; }
        }

        private static void Apply(IUnityContainer container, Action<ContainerConfiguration> register)
        {
            var configuration = new ContainerConfiguration();
            register(configuration);
            configuration.Apply(container);
        }

        [Fact]
        public void ATypeResolvesWithItsDependenciesAndItsLifetime()
        {
            using (var container = new UnityContainer())
            {
                Apply(container, c => c.RegisterType<Clock>().Singleton().SetRole<IClock>());
                Apply(container, c => c.RegisterType<Report>());

                var first = container.Resolve<Report>();
                var second = container.Resolve<Report>();

                Assert.NotSame(first, second);
                Assert.IsType<Clock>(first.Clock);
                Assert.Same(first.Clock, second.Clock);
            }
        }

        [Fact]
        public void AScopedTypeIsOnePerChildContainer()
        {
            using (var container = new UnityContainer())
            {
                Apply(container, c => c.RegisterType<Clock>().Scoped().SetRole<IClock>());

                using (var scope = container.CreateChildContainer())
                using (var otherScope = container.CreateChildContainer())
                {
                    Assert.Same(scope.Resolve<IClock>(), scope.Resolve<IClock>());
                    Assert.NotSame(scope.Resolve<IClock>(), otherScope.Resolve<IClock>());
                }
            }
        }

        [Fact]
        public void ASingletonFactoryRunsOnceAndJoinsItsRoleCollection()
        {
            using (var container = new UnityContainer())
            {
                var calls = 0;
                Apply(container, c => c.Register(() => { calls++; return new Clock(); }).Singleton().AddToRoles<IClock>());

                var clock = container.Resolve<Clock>();

                Assert.Same(clock, container.Resolve<Clock>());
                Assert.Same(clock, container.ResolveAll<IClock>().Single());
                Assert.Equal(1, calls);
            }
        }

        [Fact]
        public void AnInstanceResolvesByItsOwnTypeAndItsRoles()
        {
            using (var container = new UnityContainer())
            {
                var clock = new Clock();
                Apply(container, c => c.RegisterSingletonInstance(clock).SetRole<IClock>());

                Assert.Same(clock, container.Resolve<Clock>());
                Assert.Same(clock, container.Resolve<IClock>());
                Assert.Same(clock, container.Resolve<Report>().Clock);
            }
        }

        [Fact]
        public void AScopedFactoryIsRefusedBeforeAnythingIsRegistered()
        {
            using (var container = new UnityContainer())
            {
                Assert.Throws<NotSupportedException>(() => Apply(container, c => c.Register(() => new Clock()).Scoped().SetRole<IClock>()));
                Assert.False(container.IsRegistered<IClock>());
            }
        }
    }
}
