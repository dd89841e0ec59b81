using System.ServiceModel;

namespace VelnoLin.Services.MaintenanceService.Contracts.Service
{
    /// <summary>
    /// The server's maintenance service, which the clients reach through the "maintenanceService"
    /// endpoint. No operation of it is called in this version.
    /// </summary>
    [ServiceContract]
    public interface IMaintenanceService
    {
    }
}
