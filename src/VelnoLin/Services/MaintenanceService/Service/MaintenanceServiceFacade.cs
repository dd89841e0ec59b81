using System.ServiceModel;
using VelnoLin.Services.MaintenanceService.Contracts.Service;

namespace VelnoLin.Services.MaintenanceService.Service
{
    /// <summary>
    /// WCF facade of the maintenance service over the maintenance logic, as the standalone server
    /// registers it.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.Single)]
    public class MaintenanceServiceFacade : IMaintenanceService
    {
        private readonly MaintenanceServiceLogic _serviceLogic;

        public MaintenanceServiceFacade(MaintenanceServiceLogic serviceLogic)
        {
            _serviceLogic = serviceLogic;
        }
    }
}
