/*
 * Decides whether an edited set of directory monitors differs from the persisted set.
 * CheckModification first compares the counts. It then pairs each monitor with a persisted one of
 * the same Name and hands the pair to CheckMonitorConfigurationsAreEqual. It returns true at the
 * first difference it finds.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.DirectoryMonitoring.Configuration
{
    internal class MonitoringConfigurationModificationChecker
    {
        public static bool CheckModification(
            IEnumerable<DirectoryMonitorConfiguration> monitors,
            IEnumerable<DirectoryMonitorConfiguration> persistedMonitors)
        {
            // Both sequences are enumerated here and again below, so a lazy sequence is evaluated
            // more than once.
            if (persistedMonitors.Count() != monitors.Count())
                return true;

            foreach (var monitor in monitors)
            {
                // Pairing is by Name, not Guid, so a renamed monitor finds no partner and counts
                // as modified.
                var persistedMonitor = persistedMonitors.FirstOrDefault(i => i.Name == monitor.Name);
                if (persistedMonitor == null)
                    return true;

                if (!CheckMonitorConfigurationsAreEqual(monitor, persistedMonitor))
                    return true;
            }

            return false;
        }

        internal static bool CheckMonitorConfigurationsAreEqual(DirectoryMonitorConfiguration configuration1,
                                                      DirectoryMonitorConfiguration configuration2)
        {
            if (configuration1.Guid != configuration2.Guid)
                return false;

            if (configuration1.Name != configuration2.Name)
                return false;

            // Directory is compared through ToLower, so C:\Data and c:\data count as equal. Name
            // and Icon are compared exactly.
            if (configuration1.Directory.ToLower() != configuration2.Directory.ToLower())
                return false;

            if (configuration1.Icon != configuration2.Icon)
                return false;

            if (configuration1.IncludeSubfolders != configuration2.IncludeSubfolders)
                return false;

            if (configuration1.DeleteSourceFiles != configuration2.DeleteSourceFiles)
                return false;

            if (configuration1.InteractiveAssociation != configuration2.InteractiveAssociation)
                return false;

            // SequenceEqual is order-sensitive: {".jpg", ".png"} against {".png", ".jpg"} counts
            // as a change.
            return configuration1.FileExtensions.SequenceEqual(configuration2.FileExtensions);
        }
    }
}
