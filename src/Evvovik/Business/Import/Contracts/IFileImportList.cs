using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// The list of the interactive import that files are added to (by the file dialog, by dropping, by a monitor).
    /// </summary>
    public interface IFileImportList
    {
        bool CanDragDropToList { get; set; }

        /// <summary>
        /// Gathers the import items of the files; <paramref name="deleteOverride"/> replaces the configured deletion of
        /// imported files.
        /// </summary>
        void AddItems(IEnumerable<IStreamProvider> streamProviders, bool? deleteOverride = null);
    }
}
