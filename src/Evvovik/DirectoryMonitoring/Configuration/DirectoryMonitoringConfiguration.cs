/*
 * Root object that holds the list of directory monitors, identified to the
 * versionable-configuration contract by a fixed type string.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.DirectoryMonitoring.Configuration
{
    public class DirectoryMonitoringConfiguration : IVersionableConfiguration
    {
        public List<DirectoryMonitorConfiguration> Monitors { get; set; }

        public string TypeIdentifier { get { return "DirectoryMonitoringConfiguration"; } }
    }
}
