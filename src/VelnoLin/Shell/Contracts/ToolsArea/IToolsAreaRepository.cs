/*
 * Read side of the tools area: returns its sections and tools as read-only collections.
 */
using System.Collections.Generic;
using VelnoLin.Fundamentals.UI.Controls;

namespace VelnoLin.Shell.Contracts.ToolsArea
{
    public interface IToolsAreaRepository
    {
        IReadOnlyCollection<ToolSectionInfo> GetSections();
        IReadOnlyCollection<ToolInfo> GetTools();
    }
}
