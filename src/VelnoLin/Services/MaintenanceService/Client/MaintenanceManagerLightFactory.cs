/*
 * Returns a MaintenanceManagerLight built over a maintenance service proxy from the shared proxy
 * factory, creating a new proxy on every call.
 */
namespace VelnoLin.Services.MaintenanceService.Client
{
    public class MaintenanceManagerLightFactory
    {
        #region Members
        public static MaintenanceManagerLight CreateMaintenanceManagerLight()
        {
            return new MaintenanceManagerLight(MaintenanceServiceClientProxyFactory.CreateMaintenanceService());
        }
        #endregion
    }
}
