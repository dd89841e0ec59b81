/*
 * View-model contract for the file-selection dialog, with a file filter, change notification, and
 * submit or cancel actions.
 */
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.ImportModule.SelectFiles
{
  public interface ISelectFilesViewModel : IViewModel<ISelectFilesModel>, INotifyPropertyChanged
  {
    string FileImportFilter { get; }

    void SelectFiles(List<string> files);

    void CancelDialog();
  }
}
