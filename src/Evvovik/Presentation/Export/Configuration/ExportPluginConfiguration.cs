/*
 * Versionable configuration that holds two lists of plugin items, each an identifier with an
 * activation state, under a fixed type identifier string.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Presentation.Export.Configuration
{
    public class ExportPluginConfiguration : IVersionableConfiguration
    {
        public ExportPluginConfiguration()
        {
            // Both lists start empty rather than null, but the public setters can still replace
            // them.
            NotSupportedPlugins = new List<ExportPluginConfigurationItem>();
            SupportedPlugins = new List<ExportPluginConfigurationItem>();
        }

        public string TypeIdentifier
        {
            get { return "ExportPluginConfiguration"; }
        }

        public List<ExportPluginConfigurationItem> NotSupportedPlugins { get; set; }
        public List<ExportPluginConfigurationItem> SupportedPlugins { get; set; }
    }

    public class ExportPluginConfigurationItem
    {
        public string Identifier { get; set; }
        public bool ActivationState { get; set; }
    }
}
