namespace VelnoLin.Services.MaintenanceService.Contracts.Client
{
    /// <summary>
    /// The client side of the maintenance service, as the container hands it out.
    /// </summary>
    public interface IMaintenanceManager
    {
    }
}
