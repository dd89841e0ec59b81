/*
 * Produces the IMaintenanceService proxy that both manager factories wrap, by resolving a named
 * endpoint and generating a WCF client proxy for it.
 */
using VelnoLin.Services.MaintenanceService.Contracts.Service;
using VelnoLin.Tools.Communication;
using VelnoLin.Tools.Extensions.Communication.WcfProxy;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.WcfProxy;

namespace VelnoLin.Services.MaintenanceService.Client
{
    public class MaintenanceServiceClientProxyFactory
    {
        #region Members
        public static IMaintenanceService CreateMaintenanceService()
        {
            // The endpoint for this contract is looked up under the name maintenanceService.
            var endpoint =
                ServiceEndpointFactory.CreateServiceEndpoint<IMaintenanceService>("maintenanceService");
            // The generator is given the shared logger instance.
            var generator = new WcfClientProxyGenerator(LoggerService.GetInstance());
            return generator.Create<IMaintenanceService>(new ServiceMetadata<IMaintenanceService>(null), endpoint);
        }
        #endregion
    }
}
