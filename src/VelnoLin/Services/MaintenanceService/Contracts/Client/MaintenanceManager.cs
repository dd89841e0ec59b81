using VelnoLin.Services.MaintenanceService.Contracts.Service;

namespace VelnoLin.Services.MaintenanceService.Contracts.Client
{
    /// <summary>
    /// The client's maintenance manager over the maintenance service (a WCF proxy on clients, the
    /// service itself on the standalone server).
    /// </summary>
    public class MaintenanceManager : IMaintenanceManager
    {
        protected readonly IMaintenanceService MaintenanceService;

        public MaintenanceManager(IMaintenanceService maintenanceService)
        {
            MaintenanceService = maintenanceService;
        }
    }
}
