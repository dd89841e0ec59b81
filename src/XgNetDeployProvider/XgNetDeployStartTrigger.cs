/*
 * Events that may start a check; 0 is the fallback when parsing fails.
 */
namespace XgNetDeployProvider
{
    public enum XgNetDeployStartTrigger
    {
        OnWindowsUserLogin = 0,
        OnSidexisStart     = 1,
        OnSidexisEnd       = 2
    }
}
