/*
 * Code-behind of the import view. It takes the view model as DataContext and disposes it when the
 * view is unregistered from the layout. When the file grid loads, it disables the workflow,
 * refreshes each item's issue state and preselects the first row if there is one.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.ImportModule.MediaImport;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.ImportModule
{
   public partial class ImportView : UserControl, IRegistrationAware
   {
      private readonly IWorkflowManager _workflowManager;

      internal ImportView(ImportViewModel viewModel, IWorkflowManager workflowManager)
      {
         DataContext = viewModel;
         InitializeComponent();

         // This is used only by the grid's Loaded handler to disable the workflow.
         _workflowManager = workflowManager;
      }

      public void OnRegistered()
      {
      }

      public void OnUnregistered(bool saveConfiguration)
      {
         (this.DataContext as ImportViewModel)?.Dispose();
      }

      /// <summary>
      /// Runs each time the grid is loaded. It re-evaluates every item's issue state, so what the
      /// grid shows matches the current files. The first row is then selected, or none when the
      /// list is null or empty.
      /// </summary>
      private void DataGridImportFiles_OnLoaded(object sender, RoutedEventArgs e)
      {
         // Currenty this workflow step cannot be left
         _workflowManager.DisableWorkflow();

         if (DataContext is ImportViewModel viewModel)
         {
            foreach (MediaImportItemViewModel viewmodelItem in viewModel.MediaImportItems)
            {
               viewmodelItem.UpdateImportItemIssueState();
            }

            // Alternative solution for case: If DataGrid is empty, no entry is preselected.
            dataGridImportFiles.SelectedIndex = viewModel.MediaImportItems != null && viewModel.MediaImportItems.Any() ? 0 : -1;
         }
      }
   }
}
