/*
 * Identifies the interfaces that ILegacyInterfaceSecurityManager.IsEnabled checks, with implicit
 * values counting up from 0.
 */
namespace VelnoLin.Business.Model.Contracts.LegacyInterfaces
{
    public enum LegacyInterfaces
    {
        AppServicesV4,
        AppServicesV5,
        CommonAPI,
        DirectDental,
        DSHub,
        SidexisLink,
        WelveZa,
        Slida,
        PlanningAPI
    }
}
