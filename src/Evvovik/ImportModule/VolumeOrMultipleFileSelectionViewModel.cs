/*
 * Backs a dialog where the user imports a selection either as one volume or as multiple files, or
 * aborts. Each command passes the selected paths, the active workflow step and the screen shown
 * before the dialog to the internal workflow handler. Which options are offered is recomputed from
 * the selection count on every read. Multiple files need a non-null selection no larger than
 * MaximumItemsPerImportProcess. A volume needs at least MinimumItemsForVolumeImportProcess items
 * and feature support for volume data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Presentation.Common;
using Evvovik.ImportModule.HelperTypes;
using Evvovik.ImportModule.InternalWorkflow;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.ImportModule
{
   public class VolumeOrMultipleFileSelectionViewModel : ViewModelBase
   {
      private readonly IInternalWorkflowHandler _internalWorkflowHandler;
      private readonly IEnumerable<string> _selectedItems;
      private readonly IFenterixFeatureInfo _featureInfo;
      private readonly IWorkflowManager _workflowManager;
      /// <summary>
      /// This screen is handed to the workflow handler by every command, so it can return to the
      /// screen that was active before the dialog opened.
      /// </summary>
      private readonly LayoutableView _screenBeforeVolumeOrMultipleFileSelectionDialog;

      public VolumeOrMultipleFileSelectionViewModel(
         IInternalWorkflowHandler internalWorkflowHandler,
         IWorkflowManager workflowManager, 
         IEnumerable<string> selectedItems,
         LayoutableView screenBeforeVolumeOrMultipleFileSelectionDialog,
         IFenterixFeatureInfo featureInfo)
      {
         _internalWorkflowHandler = internalWorkflowHandler;

         // Aborting is always executable. The other two commands use the same checks as the
         // Is...Possible properties.
         AbortSelectionCommand = new FenterixCommand(DoAbortSelection, o => true);
         OpenFolderAsVolumeCommand = new FenterixCommand(DoOpenFolderAsVolume, CanOpenFolderAsVolume);
         OpenFolderAsMultipleFilesCommand = new FenterixCommand(DoOpenFolderAsMultipleFiles, CanOpenFolderAsMultipleFiles);

         _selectedItems = selectedItems;
         _workflowManager = workflowManager;
         _screenBeforeVolumeOrMultipleFileSelectionDialog = screenBeforeVolumeOrMultipleFileSelectionDialog;
         _featureInfo = featureInfo;
      }

      /// <summary>
      /// AbortOnly is always included, since aborting is always offered; the other two flags are
      /// added only when the matching property below is true, and take precedence in the converters.
      /// </summary>
      public VolumeOrMultipleFileCapability VolumeOrMultipleFileCapability
      {
         get
         {
            // For example, with a maximum of 50, a minimum of 10 and volume support, 30 items give
            // AbortOnly | Volume | MultipleFiles. With 60 items, MultipleFiles drops out.
            return
               VolumeOrMultipleFileCapability.AbortOnly | 
               (IsOpenFolderAsVolumePossible ? VolumeOrMultipleFileCapability.Volume : 0) |
               (IsOpenFolderAsMultipleFilesPossible ? VolumeOrMultipleFileCapability.MultipleFiles : 0);
         }
      }

      private bool CanOpenFolderAsMultipleFiles(object arg)
      {
         return IsOpenFolderAsMultipleFilesPossible;
      }

      private bool CanOpenFolderAsVolume(object arg)
      {
         return IsOpenFolderAsVolumePossible;
      }

      public bool IsOpenFolderAsMultipleFilesPossible
      {
         get
         {
            // Count() enumerates the sequence on every read. A null selection gives null.
            long? selectedItemsCount = _selectedItems?.Count();
            long maximumItemsPerImportProcess = SidexisCommonConfiguration.MaximumItemsPerImportProcess;

            // With a null count, the lifted comparison is false, so a null selection reaches the
            // final return and yields false.
            if (selectedItemsCount > maximumItemsPerImportProcess)
            {
               return false;
            }

            return selectedItemsCount != null;
         }
      }

      /// <summary>
      /// This is true exactly when neither import option is offered, leaving abort as the only
      /// choice.
      /// </summary>
      public bool IsAbortOnly => !IsOpenFolderAsMultipleFilesPossible && !IsOpenFolderAsVolumePossible;

      public bool IsOpenFolderAsVolumePossible
      {
         get
         {
            long? selectedItemsCount = _selectedItems?.Count();
            long minItemsForVolume = SidexisCommonConfiguration.MinimumItemsForVolumeImportProcess;

            // A null count makes the comparison false, and && then skips the feature check. At the
            // minimum count exactly, a volume is possible if the feature is supported.
            return (selectedItemsCount >= minItemsForVolume && _featureInfo.SupportsVolumeData);
         }
      }

      private void DoOpenFolderAsMultipleFiles(object obj)
      {
         // The active step is read when the command runs, not when the dialog was built.
         _internalWorkflowHandler.OpenFolderAsMultipleFiles(
            _selectedItems, 
            _workflowManager.ActiveWorkflowStep, 
            _screenBeforeVolumeOrMultipleFileSelectionDialog);
      }

      private void DoOpenFolderAsVolume(object obj)
      {
         _internalWorkflowHandler.OpenFolderAsVolume(
            _selectedItems, 
            _workflowManager.ActiveWorkflowStep, 
            _screenBeforeVolumeOrMultipleFileSelectionDialog);
      }

      private void DoAbortSelection(object obj)
      {
         _internalWorkflowHandler.AbortFileSelectionProcess(
            _workflowManager.ActiveWorkflowStep, 
            _screenBeforeVolumeOrMultipleFileSelectionDialog);
      }

      public IFenterixCommand AbortSelectionCommand { get; set; }

      public IFenterixCommand OpenFolderAsVolumeCommand { get; set; }

      public IFenterixCommand OpenFolderAsMultipleFilesCommand { get; set; }

      public IEnumerable<string> SelectedItems => _selectedItems;

      /// <summary>
      /// Reports 0 for a null selection. Otherwise it enumerates the sequence on each read.
      /// </summary>
      public int SelectedItemsCount => _selectedItems?.Count() ?? 0;

   }
}
