using VelnoLin.Services.MaintenanceService.Contracts.Service;

namespace VelnoLin.Services.MaintenanceService.Client
{
    /// <summary>
    /// The maintenance manager for tools that need only the service connection, without the
    /// container's manager.
    /// </summary>
    public class MaintenanceManagerLight
    {
        protected readonly IMaintenanceService MaintenanceService;

        public MaintenanceManagerLight(IMaintenanceService maintenanceService)
        {
            MaintenanceService = maintenanceService;
        }
    }
}
