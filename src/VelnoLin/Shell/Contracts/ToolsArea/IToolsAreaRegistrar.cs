/*
 * Write side of the tools area, registering sections and UIElement-based tools.
 */
using System.Windows;

namespace VelnoLin.Shell.Contracts.ToolsArea
{
    public interface IToolsAreaRegistrar
    {
        void RegisterSection(ToolSectionInfo toolSectionInfo);

        void RegisterTool<T>(ToolInfo<T> toolInfo) where T : UIElement;
    }
}
