/*
 * Holds the state of a print preview. Printer, paper size and orientation live on the print
 * service's current printer, and each change re-renders the preview through the stored
 * PreviewPrintWorkflowResult. Start finds a report builder by the print object's type via the rule
 * evaluator and builds a 192 DPI preview. The build callbacks store the result and turn its
 * document into an XPS document exposed as PrintDocument. RenderPrintDocument rebuilds at printer
 * resolution, prints, and calls Finish, which runs the caller's finish action and CleanupState.
 * Build and builder-creation failures are logged and shown as confirm messages instead of being
 * thrown.
 */
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.RuleEvaluation;
using VelnoLin.Tools.Types;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Reporting.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using static Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Reporting;
using System;
using System.Collections.Generic;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using PageOrientation = VelnoLin.Presentation.Printing.Contracts.PageOrientation;
using HipaaConfigurationChangedEvent = Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents.HipaaConfigurationChangedEvent;

namespace Evvovik.Business.Reporting
{
   public partial class PrintMediaModel : NotifyPropertyChangedBase, IPrintMediaModel, IInteractionContextTarget<PrintPreviewAction>
   {
      public IInteractionContext<PrintPreviewAction> InteractionContext { get; set; }

      private readonly IFenterixEventAggregator _eventAggregator;
      private readonly Func<IPrinterPropertiesDialogAdapter> _printerPropertiesDialogFactory;
      private readonly IUserInputController _userInputController;
      private readonly IReportXpsDocumentCreator _reportXpsDocumentCreator;
      private readonly ILogger _logger;
      private readonly IRuleEvaluator<IReportBuilderRule, Type> _ruleEvaluator;
      private readonly IPrintService _printService;

      /// <summary>
      /// Set by Start and invoked by Finish, so Start must run before Finish.
      /// </summary>
      private Action _finishAction;
      /// <summary>
      /// The XPS form of the current preview. It is closed whenever it is replaced, and it must be
      /// non-null for CanRenderPrintDocument to return true.
      /// </summary>
      private XpsDocument _xpsDocument;
      /// <summary>
      /// Null until the first build callback and again after CleanupState. While null,
      /// ReRenderPreview and RenderPrintDocument do nothing. It is also stored after a failed
      /// build, so changing a setting retries the build.
      /// </summary>
      private PreviewPrintWorkflowResult _currentPreviewPrintWorkflowResult;
      private bool _isPatientInfoAnonymized;

      private FixedDocumentSequence _printDocument;
      public FixedDocumentSequence PrintDocument
      {
         get { return _printDocument; }
         set { CompareSetRaiseProperty(ref _printDocument, value, () => PrintDocument); }
      }

      public PrintMediaModel(
         IPrintService printService,
         ILoggerService loggerService,
         IRuleEvaluator<IReportBuilderRule, Type> ruleEvaluator,
         IFenterixEventAggregator eventAggregator,
         Func<IPrinterPropertiesDialogAdapter> printerPropertiesDialogFactory,
         IUserInputController userInputController,
         IReportXpsDocumentCreator reportXpsDocumentCreator)
      {
         _logger = loggerService.GetLogger(GetType());
         _ruleEvaluator = ruleEvaluator;
         _printService = printService;
         _eventAggregator = eventAggregator;
         _printerPropertiesDialogFactory = printerPropertiesDialogFactory;
         _userInputController = userInputController;
         _reportXpsDocumentCreator = reportXpsDocumentCreator;
      }

      public IEnumerable<IPrinter> AvailablePrinters
      {
         get { return _printService.AvailablePrinters; }
      }

      public IPrinter SelectedPrinter
      {
         get { return _printService.CurrentPrinter; }
         set
         {
            // Re-selecting the current printer is ignored, so no redundant re-render happens.
            if (value == _printService.CurrentPrinter)
            {
               return;
            }
            _printService.CurrentPrinter = value;
            RaisePropertyChanged(() => SelectedPrinter);

            // The new printer can change resolution, paper size and orientation, all of which
            // GetSettings reads.
            ReRenderPreview();
         }
      }

      public PageOrientation SelectedPageOrientation
      {
         get { return SelectedPrinter.PageOrientation; }
         set
         {
            // The orientation is stored on the current printer, and GetSettings turns it into the
            // report layout format on the next render.
            if (_printService.CurrentPrinter.PageOrientation == value)
            {
               return;
            }
            _printService.CurrentPrinter.PageOrientation = value;

            ReRenderPreview();
         }
      }

      public IEnumerable<PageOrientation> AvailablePageOrientations { get; } = new List<PageOrientation>();

      public bool IsPatientInfoAnonymized
      {
         get { return _isPatientInfoAnonymized; }
         set
         {
            if (_isPatientInfoAnonymized == value)
            {
               return;
            }
            _isPatientInfoAnonymized = value;
            RaisePropertyChanged(() => IsPatientInfoAnonymized);

            // GetSettings copies this flag into AnonymizePatient, so the preview is rebuilt with
            // or without patient data.
            ReRenderPreview();
         }
      }

      public IEnumerable<PaperSize> AvailablePaperSizes
      {
         get { return _printService.CurrentPrinter.SupportedPaperSizes; }
      }

      public PaperSize SelectedPaperSize
      {
         get { return _printService.CurrentPrinter.PageSize; }
         set
         {
            if (_printService.CurrentPrinter.PageSize == value)
            {
               return;
            }
            _printService.CurrentPrinter.PageSize = value;
            RaisePropertyChanged(() => SelectedPaperSize);

            // Picking a larger paper size re-runs a build, including one that previously failed
            // with ReportPageTooSmallException.
            ReRenderPreview();
         }
      }

      /// <summary>
      /// Maps an exception to the user message. A null exception, as passed from Start when no rule
      /// is found, matches neither check and yields PrintErrorGeneral.
      /// </summary>
      private static string ChooseResource(Exception e)
      {
         if (e is ReportPageTooSmallException)
         {
            return Resources.ErrorRenderSize;
         }

         if (e is PrintSystemException)
         {
            return string.Format(Resources.PrintError_PrintSystemException, e.Message);
         }

         return Resources.PrintErrorGeneral;
      }

      /// <summary>
      /// Runs action at most twice. On the first PrintSystemException it calls refreshAction and
      /// loops again. On a second PrintSystemException it calls failAction and returns. A success
      /// ends the loop at once, and other exception types propagate unchanged.
      /// </summary>
      private static void TryRefreshRetry(Action action, Action refreshAction, Action<PrintSystemException> failAction)
      {
         var refreshed = false;
         bool retryRequired;
         do
         {
            retryRequired = false;
            try
            {
               action();
            }
            catch (PrintSystemException e)
            {
               retryRequired = true;

               if (refreshed)
               {
                  failAction(e);
                  return;
               }
               else
               {
                  refreshAction();
                  refreshed = true;
               }
            }
         } while (retryRequired);
      }

      private void ReRenderPreview()
      {
         if (_currentPreviewPrintWorkflowResult == null)
         {
            return;
         }

         // User input is locked for as long as the re-render request runs, then released when the
         // lock is disposed.
         using (_userInputController.Lock())
         {
            _currentPreviewPrintWorkflowResult.ReRenderRequest(_currentPreviewPrintWorkflowResult.Builder, GetSettings(true));
         }
      }

      private void OnPrintPreview(PreviewPrintWorkflowResult payload)
      {
         _currentPreviewPrintWorkflowResult = payload;
         // Announced again so bindings re-read the flag whenever a new preview result arrives.
         RaisePropertyChanged(() => IsPatientInfoAnonymized);
         UpdateDocument(_currentPreviewPrintWorkflowResult.Document);
      }

      private void BuildReportPreview(IReportBuilder builder, ReportBuildSettings settings)
      {
         // Preview builds report back through OnReportPreviewCreated or OnReportPreviewFailed, and
         // both store a new PreviewPrintWorkflowResult.
         builder.BuildReport(settings, ReportStyles.Default,
            result => OnReportPreviewCreated(builder, result),
            exception => OnReportPreviewFailed(builder, exception));
      }

      private void BuildReport(IReportBuilder builder, ReportBuildSettings settings, Action<DocumentPaginator> documentHandler)
      {
         // Print builds hand only the document to documentHandler. A failure goes through the same
         // path as a failed preview, which replaces the stored result and shows the error.
         builder.BuildReport(settings, ReportStyles.Default,
            reportResult => documentHandler(reportResult.Document),
            exception => OnReportPreviewFailed(builder, exception));
      }

      private void OnReportPreviewCreated(IReportBuilder builder, ReportResult reportResult)
      {
         var previewPrintWorkflowResult = new PreviewPrintWorkflowResult(builder, reportResult.Document, BuildReportPreview, BuildReport);

         OnPrintPreview(previewPrintWorkflowResult);
      }

      private void OnReportPreviewFailed(IReportBuilder builder, Exception e)
      {
         // The result carries a null document, so the preview goes empty but the builder stays
         // available for a retry.
         var previewPrintWorkflowResult = new PreviewPrintWorkflowResult(builder, null, BuildReportPreview, BuildReport);

         PublishErrorMessage(e);
         OnPrintPreview(previewPrintWorkflowResult);
      }

      private void UpdateDocument(DocumentPaginator document)
      {
         // The previous XPS document is closed before being replaced. A null document leaves both
         // _xpsDocument and PrintDocument null.
         _xpsDocument.InvokeOnInstanceIfNotNull(i => i.Close());
         _xpsDocument = document != null ? _reportXpsDocumentCreator.CreateReport(document) : null;
         PrintDocument = _xpsDocument.InvokeOnInstanceIfNotNull(i => i.GetFixedDocumentSequence());
         RaisePropertyChanged(() => PrintDocument);
      }

      private ReportBuildSettings GetSettings(bool preview)
      {
         // The lower of the two axes is used. For example, a 600×300 resolution gives 300, but
         // only print builds use it, since previews always target 192 DPI.
         var resolution = Math.Min(_printService.CurrentPrinter.PageResolution.X, _printService.CurrentPrinter.PageResolution.Y);
         var paperSize = (Size)_printService.CurrentPrinter.PageSize;

         return new ReportBuildSettings
         {
            AnonymizePatient = IsPatientInfoAnonymized,
            TargetDPI = preview ? 192d : resolution,
            TargetSize = paperSize,
            LayoutFormat = _printService.CurrentPrinter.PageOrientation.ToReportLayoutFormat(),
            ShowFindings = true
         };
      }

      private void OnHipaaConfigChanged(object payload)
      {
         ReRenderPreview();
      }

      /// <summary>
      /// Runs a step of the print workflow; its failure is reported to the user instead of thrown.
      /// </summary>
      private void SafePrintAction(Action action)
      {
         try
         {
            action();
         }
         catch (Exception e)
         {
            PublishErrorMessage(e);
         }
      }

      private void PublishErrorMessage(Exception e)
      {
         if (e is PrintSystemException)
         {
            // Print system errors and all other failures are logged with different texts; the user
            // message comes from ChooseResource in both cases.
            _logger.Error("Unexpected Windows print system exception was thrown", e);
         }
         else
         {
            _logger.Error("Could not complete print workflow.", e);
         }

         _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(ChooseResource(e), null));
      }

      public bool CanRenderPrintDocument()
      {
         return _printService.CurrentPrinter != null && _xpsDocument != null;
      }

      public void RenderPrintDocument()
      {
         // This does nothing if no preview result exists. The print build uses printer resolution
         // instead of the preview's 192 DPI.
         _currentPreviewPrintWorkflowResult?.CreatePrintableDocument(_currentPreviewPrintWorkflowResult.Builder,
            GetSettings(false), doc =>
            {
               var xpsDoc = _reportXpsDocumentCreator.CreateReport(doc);
               var sourceDocument = doc.Source as IReportDocument;
               PageOrientation? oldPageOrientation = null;
               // The print ticket's orientation is set to match the built report's layout format,
               // Portrait or otherwise Landscape, and the previous value is remembered. This only
               // happens when the document source is an IReportDocument.
               var changed = sourceDocument != null && _printService.CurrentPrinter
                  .TrySetPageOrientationOnCurrentPrintTicket((sourceDocument.LayoutFormat == ReportLayoutFormats.Portrait) ? PageOrientation.Portrait : PageOrientation.Landscape,
                     out oldPageOrientation);

               _printService.Print(xpsDoc, _printService.CurrentPrinter);

               // The ticket's orientation is restored only if the earlier change succeeded and
               // reported a previous value.
               if (changed && oldPageOrientation.HasValue)
               {
                  _printService.CurrentPrinter.TrySetPageOrientationOnCurrentPrintTicket(oldPageOrientation.Value, out oldPageOrientation);
               }

               // Finish runs only after the print call returns. A failed print build never reaches
               // this callback.
               Finish();
            });
      }

      public void OpenPrinterProperties()
      {
         var selectedPrinter = _printService.CurrentPrinter;
         var printerPropertiesDialog = _printerPropertiesDialogFactory();
         // The native orientation is captured before the dialog, so a change made in the dialog
         // can be detected afterwards.
         var old = selectedPrinter.NativePageOrientation;

         var dialogResult = printerPropertiesDialog.ShowDialog(selectedPrinter);

         // A cancelled or undecided dialog (false or null) leaves the settings and preview
         // untouched.
         if (dialogResult != true)
         {
            return;
         }

         var current = selectedPrinter.NativePageOrientation;

         if (current != old)
         {
            // An orientation changed in the dialog is copied into the printer's PageOrientation,
            // which GetSettings uses for the layout.
            selectedPrinter.PageOrientation = current;
         }

         RaisePropertyChanged(() => SelectedPrinter);
         ReRenderPreview();
      }

      public void Start(object printObject, Action finishAction)
      {
         _finishAction = finishAction;

         var rule = _ruleEvaluator.Validate(printObject.GetType());

         if (rule == null)
         {
            _logger.Error($"Could not retrieve printing rule for object type {printObject.GetType()}");
            // Passing null logs the general failure text and shows PrintErrorGeneral.
            PublishErrorMessage(null);
            return;
         }

         SafePrintAction(() =>
         {
            var builder = rule.CreateBuilder(printObject);
            if (builder == null)
            {
               // The exception is caught by SafePrintAction and shown to the user as
               // PrintErrorGeneral.
               throw new VelnoLin.Tools.Exceptions.FenterixInvalidOperationException("ReportBuilder is not available.");
            }
            BuildReportPreview(builder, GetSettings(true));
         });

         //Print preview hipaa changed is subscribed in all hipaa conditions (needed to concurent delete printpreview)
         _eventAggregator.GetEvent<HipaaConfigurationChangedEvent>().Subscribe(OnHipaaConfigChanged);
      }

      public void Finish()
      {
         // The finish action set by PreviewPrintWorkflow calls CleanupState itself. The second
         // call here finds the result already null, so the builder is disposed only once.
         _finishAction();
         CleanupState();
      }

      public void CleanupState()
      {
         // This removes the HIPAA subscription that Start adds, even when the build failed.
         _eventAggregator.GetEvent<HipaaConfigurationChangedEvent>().Unsubscribe(OnHipaaConfigChanged);

         (_currentPreviewPrintWorkflowResult?.Builder as IDisposable)?.Dispose();
         _currentPreviewPrintWorkflowResult = null;
      }
   }
}
