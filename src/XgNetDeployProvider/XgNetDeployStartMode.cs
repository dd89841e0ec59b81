/*
 * Update modes, where only the notify mode permits the trigger-based checks.
 */
namespace XgNetDeployProvider
{
    public enum XgNetDeployStartMode
    {
        NotifyWhenUpdatesAreAvailable = 1,
        NoAutomaticUpdates            = 2
    }
}
