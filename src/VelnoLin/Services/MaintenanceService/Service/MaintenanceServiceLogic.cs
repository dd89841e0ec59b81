namespace VelnoLin.Services.MaintenanceService.Service
{
    /// <summary>
    /// The server's maintenance logic, one instance per process (the container keeps it as a
    /// singleton); the service facade forwards to it.
    /// </summary>
    public class MaintenanceServiceLogic
    {
    }
}
