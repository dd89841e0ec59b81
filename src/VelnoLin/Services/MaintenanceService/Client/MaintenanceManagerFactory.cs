/*
 * Wraps a newly created maintenance service proxy in a MaintenanceManager and returns it as
 * IMaintenanceManager, with a new proxy on every call.
 */
using VelnoLin.Services.MaintenanceService.Contracts.Client;

namespace VelnoLin.Services.MaintenanceService.Client
{
    public class MaintenanceManagerFactory
    {
        #region Members
        public static IMaintenanceManager CreateMaintenanceManager()
        {
            return new MaintenanceManager(MaintenanceServiceClientProxyFactory.CreateMaintenanceService());
        }
        #endregion
    }
}
