/*
 * Connects the main window's drag and drop and Paste command to the import controller.
 * Collaborators are kept in static fields shared by all handlers. Adapt must run first: it creates
 * the validator and warning view model, subscribes the window events and registers the Paste
 * binding. The warning adorner is attached later, on ContentRendered. Dragging validates the
 * dropped paths and shows an invalid-selection message. Dropping and pasting validate, expand
 * folders into files, and then either add the files or open the volume or multiple files dialog,
 * depending on the count.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Extensions.IO;
using Evvovik.Business.Import.Utils;
using Evvovik.ImportModule.Helper;
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.ImportModule.Utils;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.ImportModule
{
   public class WpfEnvironmentToImportAdapter
   {
      private static Window _mainWindow;
      private static ImportWarningViewModel _importWarningViewModel;
      private static ImportWarningAdorner _importWarningAdorner;
      private static IFileSelectionValidator _fileSelectionValidator;
      private static AdornerLayer _myAdornerLayer;
      private static IConfirmMessageController _confirmMessageController;

      public static void Adapt(
         Window mainWindow,
         ImportController controller,
         IConfirmMessageController confirmMessageController)
      {
         _fileSelectionValidator = new FileSelectionValidator();
         _confirmMessageController = confirmMessageController;
         // The message starts empty and is filled during drag-over only while the selection is
         // invalid. Header and footer stay fixed.
         _importWarningViewModel = new ImportWarningViewModel
                                       {
                                          Header = Resources.Properties.Resources.InvalidSelection,
                                          Message = string.Empty,
                                          Footer = Resources.Properties.Resources.PleaseCorrectYourSelection
                                       };
         _mainWindow = mainWindow;
         // The adorner cannot be attached until the window has rendered, so that work is deferred
         // to this event.
         _mainWindow.ContentRendered += MainWindow_ContentRendered;
         // The controller is captured by these lambdas rather than stored, so each handler uses
         // the controller passed to this call.
         _mainWindow.DragOver += (sender, e) => OnDragOver(e, controller);
         _mainWindow.Drop += (sender, e) => OnDrop(e, controller);
         // Leaving the window clears any warning shown during drag-over.
         _mainWindow.DragLeave += (sender, e) => CleanUpAdorner();

         // WPF calls the CanExecute delegate to enable or disable Paste, and runs AddFromClipboard
         // when Paste is invoked.
         var pasteCommandBinding = new CommandBinding(
            ApplicationCommands.Paste,
            (sender, e) => AddFromClipboard(controller),
            (sender, e) => e.CanExecute = CanAddFromClipboard(controller));
         mainWindow.CommandBindings.Add(pasteCommandBinding);
      }

      private static void MainWindow_ContentRendered(object sender, System.EventArgs e)
      {
         // wire up the adorner to the LayoutRoot, needs to be created here, because at load time
         // the control is not rendered yet.
         if (!(_mainWindow.FindName("LayoutRoot") is System.Windows.Controls.Grid root))
         {
            return;
         }

         _importWarningAdorner = new ImportWarningAdorner(root, _importWarningViewModel);
         _myAdornerLayer = AdornerLayer.GetAdornerLayer(root);
         // GetAdornerLayer returns null when no adorner layer exists above the element. In that
         // case the adorner is created but not displayed.
         _myAdornerLayer?.Add(_importWarningAdorner);
      }

      private static void AddFromClipboard(ImportController controller)
      {
         // An image takes precedence over a file list when both are on the clipboard.
         if (Clipboard.ContainsImage())
         {
            BitmapSource bitmapSource = Clipboard.GetImage();

            if (bitmapSource != null)
            {
               controller.AddItems(new[] { new StaticStreamProvider(bitmapSource) }, false);
            }
         }
         else if (Clipboard.ContainsFileDropList())
         {
            // The list is materialised once because it is validated, counted and flattened
            // afterwards.
            List<string> fileNames = GetFileDropListTyped().ToList();
            FileSelectionValidationResult validationResult = _fileSelectionValidator.Validate(fileNames);
            if (!validationResult.IsValidFileSelection)
            {
               // An invalid file list is reported in a confirm message instead of the drag-over
               // adorner, and nothing is imported.
               _confirmMessageController.Show(
                  new ConfirmMessage(
                     new[] { FileImportHelper.BuildMessageFromFileSelectionValidationResult(validationResult) },
                     Resources.Properties.Resources.InvalidSelection));
               return;
            }

            // Only entries that are accessible directories count here. A directory switches to the
            // volume-aware rule below.
            int containsDirectory = fileNames?.Count(x => x.IsAccessibleDirectory()) ?? 0;
            List<string> flattenFileNames = FileImportHelper.FlattenDirectories(fileNames.ToArray()).ToList();

            // Take a minimum of 10 and a maximum of 50. A folder expanding to 5 files is added
            // directly, while one expanding to 20 opens the dialog so a volume can be chosen.
            // Loose files are added directly up to 50, and 60 open the dialog.
            if (containsDirectory > 0)
            {
               long count = flattenFileNames?.Count() ?? 0;
               long minItemsForVolume = SidexisCommonConfiguration.MinimumItemsForVolumeImportProcess;
               if (count < minItemsForVolume && flattenFileNames.Count() <= SidexisCommonConfiguration.MaximumItemsPerImportProcess)
               {
                  controller.AddItems(flattenFileNames.BuildStreamProviders());
               }
               else
               {
                  controller.ShowVolumeOrMultipleFileSelectionDialog(flattenFileNames, null);
               }
            }
            else
            {
               if (flattenFileNames.Count() <= SidexisCommonConfiguration.MaximumItemsPerImportProcess)
               {
                  controller.AddItems(flattenFileNames.BuildStreamProviders());
               }
               else
               {
                  controller.ShowVolumeOrMultipleFileSelectionDialog(flattenFileNames, null);
               }
            }
         }
      }

      /// <summary>
      /// Also called by WPF to refresh the paste command state, so file lists are validated and an
      /// invalid one reported only when pasting.
      /// </summary>
      private static bool CanAddFromClipboard(ImportController controller)
      {
         // Paste is disabled whenever the controller rejects drag and drop or import, whatever the
         // clipboard holds.
         if (!controller.CanDragDropToList || !controller.CanImport)
         {
            return false;
         }

         if (Clipboard.ContainsImage())
         {
            return true;
         }

         if (Clipboard.ContainsFileDropList())
         {
            return true;
         }

         return false;
      }

      /// <summary>
      /// A drop is accepted only when it carries file paths, the selection validates, and the
      /// controller allows both drag and drop and import.
      /// </summary>
      private static bool CanDrop(DragEventArgs e, ImportController controller)
      {
         if (!e.Data.GetDataPresent(DataFormats.FileDrop))
         {
            return false;
         }

         // The as cast yields null when the payload is not a string array, and that null is passed
         // on to the validator.
         string[] fileNames = e.Data.GetData(DataFormats.FileDrop) as string[];

         FileSelectionValidationResult validationResult = _fileSelectionValidator.Validate(fileNames);

         return validationResult.IsValidFileSelection && controller.CanDragDropToList && controller.CanImport;
      }

      /// <summary>
      /// This converts the untyped StringCollection into a typed sequence. The clipboard list is
      /// read only when the sequence is first enumerated.
      /// </summary>
      private static IEnumerable<string> GetFileDropListTyped()
      {
         StringCollection collection = Clipboard.GetFileDropList();
         foreach (string filename in collection)
         {
            yield return filename;
         }
      }

      /// <summary>
      /// Only a non-empty, invalid selection shows the warning and blocks the drop. Null, empty or
      /// valid data clears the warning and allows Copy. The controller flags are not checked here;
      /// CanDrop checks them on drop.
      /// </summary>
      private static void OnDragOver(DragEventArgs e, ImportController controller)
      {
         string[] fileNames = e.Data.GetData(DataFormats.FileDrop) as string[];

         FileSelectionValidationResult validationResult = _fileSelectionValidator.Validate(fileNames);
         if (fileNames != null && fileNames.Length > 0 && !validationResult.IsValidFileSelection)
         {
            // The adorner reads its text from this shared view model, so it is redrawn after the
            // message changes.
            _importWarningViewModel.Message =
               FileImportHelper.BuildMessageFromFileSelectionValidationResult(validationResult);
            // The adorner exists only once ContentRendered has found LayoutRoot.
            _importWarningAdorner?.InvalidateVisual();
            // None makes the cursor show that dropping is not allowed.
            e.Effects = DragDropEffects.None;
         }
         else
         {
            CleanUpAdorner();
            e.Effects = DragDropEffects.Copy;
         }
      }

      /// <summary>
      /// This follows the same count rules as AddFromClipboard. e.Handled is set only when the
      /// files are added directly, not when the dialog is opened.
      /// </summary>
      private static void OnDrop(DragEventArgs e, ImportController controller)
      {
         if (CanDrop(e, controller))
         {
            string[] fileNames = e.Data.GetData(DataFormats.FileDrop) as string[];
            int containsDirectory = fileNames?.Count(x => x.IsAccessibleDirectory()) ?? 0;
            List<string> flattenFileNames = FileImportHelper.FlattenDirectories(fileNames.ToArray()).ToList();

            if (containsDirectory > 0)
            {
               long count = flattenFileNames?.Count() ?? 0;
               long minItemsForVolume = SidexisCommonConfiguration.MinimumItemsForVolumeImportProcess;
               if (count < minItemsForVolume && flattenFileNames.Count() <= SidexisCommonConfiguration.MaximumItemsPerImportProcess)
               {
                  controller.AddItems(flattenFileNames.BuildStreamProviders());
                  e.Handled = true;
               }
               else
               {
                  controller.ShowVolumeOrMultipleFileSelectionDialog(flattenFileNames, null);
               }
            }
            else
            {
               if (flattenFileNames.Count() <= SidexisCommonConfiguration.MaximumItemsPerImportProcess)
               {
                  controller.AddItems(flattenFileNames.BuildStreamProviders());
                  e.Handled = true;
               }
               else
               {
                  controller.ShowVolumeOrMultipleFileSelectionDialog(flattenFileNames, null);
               }
            }
         }
         else
         {
            // not executed on copy, so we need to clean it up too on drop!
            CleanUpAdorner();
         }
      }

      /// <summary>
      /// Empties the message and asks the adorner to redraw. It is called on valid drag-over, on
      /// drag leave and on a rejected drop.
      /// </summary>
      private static void CleanUpAdorner()
      {
         _importWarningViewModel.Message = string.Empty;
         _importWarningAdorner?.InvalidateVisual();
      }
   }
}
