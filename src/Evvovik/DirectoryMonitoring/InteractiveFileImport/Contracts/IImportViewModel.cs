using System.Collections;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    public interface IImportViewModel : IViewModel<IImportModel>
    {
        /// <summary>
        /// The items selected in the list of the view.
        /// </summary>
        IList SelectedMediaItems { get; set; }
    }
}
