/*
 * One folder entry of the older configuration, whose values the migration copies into a monitor
 * entry.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.DirectoryMonitoring.Configuration.Migration
{
    public class FolderConfiguration
    {
        /// <summary>
        /// The migration copies this into the monitor's Directory.
        /// </summary>
        public string Value { get; set; }

        public string Name { get; set; }

        public Guid Guid { get; set; }

        public string Icon { get; set; }

        public bool IncludeSubfolders { get; set; }

        public bool DeleteSourceFiles { get; set; }

        public string ExtensionsString { get; set; }

        public bool InteractiveAssociation { get; set; }

        public List<string> FileExtensions { get; set; }
    }
}
