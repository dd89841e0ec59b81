/*
 * Adapts the API's tools-area registrations to the platform's registrar. It copies section data
 * field by field and translates each tool's info into the platform's generic ToolInfo.
 */
using Evvovik.Api.Common.V2.ToolsArea;
using System.Windows;
using IToolsAreaRegistrar = Evvovik.Api.Common.V2.ToolsArea.IToolsAreaRegistrar;

namespace Evvovik.Api.Common.V2.Internal.ToolsArea
{
    public class ToolsAreaRegistrar : IToolsAreaRegistrar
    {
        private readonly VelnoLin.Shell.Contracts.ToolsArea.IToolsAreaRegistrar _fenterixToolsAreaRegistrar;

        public ToolsAreaRegistrar(VelnoLin.Shell.Contracts.ToolsArea.IToolsAreaRegistrar fenterixToolsAreaRegistrar)
        {
            _fenterixToolsAreaRegistrar = fenterixToolsAreaRegistrar;
        }

        public void RegisterSection(ToolSectionInfo toolSectionInfo)
        {
            // Section key, display name and order hint pass through unchanged.
            _fenterixToolsAreaRegistrar.RegisterSection(new VelnoLin.Shell.Contracts.ToolsArea.ToolSectionInfo(toolSectionInfo.Key, toolSectionInfo.DisplayName, toolSectionInfo.OrderHint));
        }

        /// <summary>
        /// The view factory and close callbacks are wrapped in lambdas that read toolInfo's
        /// delegates at each call. Two tools whose views share one type get the same key.
        /// </summary>
        public void RegisterTool<T>(ToolInfo<T> toolInfo) where T : UIElement
        {
            // The API's tools have no key of their own; a tool is known by the type of its view.
            _fenterixToolsAreaRegistrar.RegisterTool(new VelnoLin.Shell.Contracts.ToolsArea.ToolInfo<T>(
                typeof(T).FullName,
                toolInfo.SectionKey,
                toolInfo.DisplayName,
                () => toolInfo.ViewFactory(),
                view => toolInfo.CloseView(view),
                toolInfo.Icon,
                toolInfo.OrderHint));            
        }
    }
}
