/*
 * Collects tool sections and tools in two private lists and returns copies of them. Sections must
 * be registered before the tools that reference them, because RegisterTool checks each tool's
 * section key against sections already added.
 */
using VelnoLin.Shell.Contracts.ToolsArea;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace VelnoLin.Shell.ToolsArea
{
    public class ToolsAreaRegistrar : IToolsAreaRegistrar, IToolsAreaRepository
    {
        private readonly List<ToolInfo> _registeredTools;
        private readonly List<ToolSectionInfo> _registeredSections;

        public void RegisterSection(ToolSectionInfo toolSectionInfo)
	{
            // A section whose key is already present is skipped without error, so the first
            // registration for a key wins.
            if (!_registeredSections.Any(sectionInfo => sectionInfo.Key == toolSectionInfo.Key))
                _registeredSections.Add(toolSectionInfo);
        }

        public void RegisterTool<T> (ToolInfo<T> toolInfo) where T : UIElement
        {
            // All is true on an empty list, so any tool registered before its section throws;
            // duplicate tools are not rejected.
            if (_registeredSections.All(toolSectionInfo => toolSectionInfo.Key != toolInfo.SectionKey))
                throw new System.ArgumentException($"Tools section {toolInfo.SectionKey} not found");

            _registeredTools.Add(toolInfo);
        }

        public IReadOnlyCollection<ToolSectionInfo> GetSections() => _registeredSections.ToList();

        public IReadOnlyCollection<ToolInfo> GetTools() => _registeredTools.ToList();

        public ToolsAreaRegistrar()
        {
            _registeredTools = new List<ToolInfo>();
            _registeredSections = new List<ToolSectionInfo>();
        }
    }
}
