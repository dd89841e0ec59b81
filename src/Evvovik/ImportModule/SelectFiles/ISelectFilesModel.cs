/*
 * Contract for the file-selection dialog: open it, optionally with a previous view, cancel it, or
 * start importing the chosen paths.
 */
using System.Collections.Generic;
using VelnoLin.Shell.Contracts.Layout;

namespace Evvovik.ImportModule.SelectFiles
{
  public interface ISelectFilesModel
  {
    int NrOfAlreadyOpenedFiles { get; set; }

    LayoutableView PreservedWorkspace { get; }

    void OpenDialog(LayoutableView previousView = null);

    void CancelDialog();

    void StartImport(List<string> selectedItems);
  }
}
