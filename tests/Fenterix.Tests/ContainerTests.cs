using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts.Exceptions;
using Xunit;

namespace Fenterix.Tests
{
    public class ContainerTests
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

        public class Greeting
        {
            public Greeting(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }

        public class Pair
        {
            public Pair(string first, string second)
            {
                First = first;
                Second = second;
            }

            public string First { get; }

            public string Second { get; }
        }

        [Fact]
        public void ARegisteredTypeResolvesWithItsDependenciesAndLifetime()
        {
            using (var container = new FenterixContainer(new UnityContainer()))
            {
                var created = new List<object>();
                container.OnInstanceCreated(info => created.Add(info.Instance));
                container.RegisterSingletonInstance<IClock, Clock>();
                container.Register<Report>();

                var first = container.Resolve<Report>();
                var second = container.Resolve<Report>();

                Assert.NotSame(first, second);
                Assert.Same(first.Clock, second.Clock);
                Assert.Contains(first, created);
                Assert.True(container.IsTypeRegistered<IClock>());
            }
        }

        [Fact]
        public void AScopeHoldsItsOwnRegistrations()
        {
            using (var container = new FenterixContainer(new UnityContainer()))
            using (var scope = container.BeginScope("scope", c => c.RegisterType<Clock>().Scoped().SetRole<IClock>()))
            {
                Assert.Same(scope.Resolve<IClock>(), scope.Resolve<IClock>());
                Assert.False(container.IsTypeRegistered<IClock>());
            }
        }

        [Fact]
        public void AFuncWithArgumentsBuildsTheRegisteredTypeWithThem()
        {
            using (var container = new FenterixContainer(new UnityContainer()))
            {
                container.Register<Greeting>();

                var createGreeting = container.Resolve<Func<string, Greeting>>();

                Assert.Equal("hello", createGreeting("hello").Text);
            }
        }

        /// <summary>
        /// A Func whose arguments share a type passes each to the constructor's parameter of that type in turn.
        /// </summary>
        [Fact]
        public void AFuncWithTwoArgumentsOfOneTypePassesEachToItsOwnParameter()
        {
            using (var container = new FenterixContainer(new UnityContainer()))
            {
                container.Register<Pair>();

                var pair = container.Resolve<Func<string, string, Pair>>()("left", "right");

                Assert.Equal(new[] { "left", "right" }, new[] { pair.First, pair.Second });
            }
        }

        [Fact]
        public void ASingletonThatCannotBeBuiltIsReportedAsAnUnknownMapping()
        {
            using (var container = new FenterixContainer(new UnityContainer()))
            {
                var exception = Assert.Throws<FenterixUnknownTypeMappingException>(() => container.RegisterAndResolveSingletonInstance(typeof(Report), new[] { typeof(Report) }));

                Assert.Equal(typeof(Report).FullName, exception.FromType);
            }
        }
    }
}
