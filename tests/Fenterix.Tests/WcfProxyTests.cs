using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Description;
using VelnoLin.Tools.Communication;
using VelnoLin.Tools.Extensions.Communication.WcfProxy;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;

namespace Fenterix.Tests
{
    public class WcfProxyTests
    {
        [ServiceContract]
        public interface IEchoService
        {
            [OperationContract]
            string Echo(string text, int times);

            [OperationContract]
            void Fail(string reason);
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class EchoService : IEchoService
        {
            public string Echo(string text, int times) => string.Concat(System.Linq.Enumerable.Repeat(text, times));

            public void Fail(string reason) => throw new FaultException(reason);
        }

        [Fact]
        public void GeneratedProxyForwardsCallsToTheServiceOverWcf()
        {
            var address = new Uri($"http://localhost:{FreePort()}/echo");
            var host = new ServiceHost(new EchoService());
            host.AddServiceEndpoint(typeof(IEchoService), new BasicHttpBinding(), address);
            host.Open();
            try
            {
                var endpoint = new ServiceEndpoint(ContractDescription.GetContract(typeof(IEchoService)), new BasicHttpBinding(), new EndpointAddress(address));
                var proxy = new WcfClientProxyGenerator(LoggerService.GetInstance()).Create(new ServiceMetadata<IEchoService>(new[] { "Fail" }), endpoint);

                Assert.Equal("abab", proxy.Echo("ab", 2));
                // A fault reaches the caller as it is, and the channel stays usable.
                Assert.ThrowsAny<FaultException>(() => proxy.Fail("no"));
                Assert.Equal("x", proxy.Echo("x", 1));
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void ProxyRecoversWhenTheServiceComesUpAfterAFailedCall()
        {
            var address = new Uri($"http://localhost:{FreePort()}/echo");
            var endpoint = new ServiceEndpoint(ContractDescription.GetContract(typeof(IEchoService)), new BasicHttpBinding(), new EndpointAddress(address));
            var proxy = new WcfClientProxyGenerator(LoggerService.GetInstance()).Create(new ServiceMetadata<IEchoService>(), endpoint);

            Assert.ThrowsAny<CommunicationException>(() => proxy.Echo("a", 1));

            var host = new ServiceHost(new EchoService());
            host.AddServiceEndpoint(typeof(IEchoService), new BasicHttpBinding(), address);
            host.Open();
            try
            {
                Assert.Equal("aaa", proxy.Echo("a", 3));
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void MetadataRefusesToSilenceAMethodTheServiceLacks()
        {
            Assert.Throws<Exception>(() => new ServiceMetadata<IEchoService>(new[] { "Missing" }));
            Assert.False(new ServiceMetadata<IEchoService>(new[] { "Fail" }).IsLoggingEnabled("Fail"));
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
