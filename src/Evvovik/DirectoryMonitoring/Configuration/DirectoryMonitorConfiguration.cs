/*
 * Holds the settings of one monitored directory: its identity, display name and icon, folder path,
 * subfolder and source-deletion switches, association mode and file extension patterns.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace Evvovik.DirectoryMonitoring.Configuration
{
    public class DirectoryMonitorConfiguration
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string Directory { get; set; }
        public string Icon { get; set; }
        public bool IncludeSubfolders { get; set; }
        public bool DeleteSourceFiles { get; set; }
        public bool InteractiveAssociation { get; set; }
        public List<string> FileExtensions { get; set; }
    }
}
