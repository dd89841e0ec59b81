using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Shell.Contracts.Export
{
    /// <summary>
    /// Interface for registration of printers
    /// </summary>
    public interface IPrintPlugin : IExportPlugin
    {
        /// <summary>
        /// Name of printer/plugin
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Executes the print action
        /// </summary>
        void Print(IEnumerable<IFenterixRasterImage> pages);
    }
}
