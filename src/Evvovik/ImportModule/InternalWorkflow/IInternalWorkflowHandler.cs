/*
 * Declares the import workflow's actions for confirming or cancelling patient selection and for
 * opening a folder selection as files or as a volume, or aborting it, while observers receive
 * batches of media import items.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Business.Import.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.ImportModule.InternalWorkflow
{
  public interface IInternalWorkflowHandler : IObservable<IEnumerable<IMediaImportItem>>
  {
    void CancelPatientSelection();

    void ProceedWithSelectedPatient(IPatientModel selectedPatient);

    /// <summary>
    /// The open and abort methods take the workflow step and view that were active before the
    /// selection dialog.
    /// </summary>
    void OpenFolderAsMultipleFiles(IEnumerable<string> selectedItems, IWorkflowStep _workspaceBeforeCall, LayoutableView screenBeforeVolumeOrMultipleFileSelectionDialog);

    void OpenFolderAsVolume(IEnumerable<string> selectedItems, IWorkflowStep _workspaceBeforeCall, LayoutableView screenBeforeVolumeOrMultipleFileSelectionDialog);

    void AbortFileSelectionProcess(IWorkflowStep _workspaceBeforeCall, LayoutableView screenBeforeVolumeOrMultipleFileSelectionDialog);
  }
}
