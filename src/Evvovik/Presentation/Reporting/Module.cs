/*
 * Registers the reporting module's views, services, report builder rules, print actions, toolbar
 * and widgets with the container, split across three lifecycle phases. OnPreInitialization maps
 * the print view, its view model, the template provider and the preview workflow, plus two report
 * builder rules and the evaluator that works over them. OnInitialization registers the print media
 * toolbar and keeps the startup delegate it returns, then adds command, selection and toggle
 * widgets to the startup and print-preview toolbar categories. OnStartUp runs that stored delegate
 * and resolves the report service and print media model, so the toolbar step depends on
 * OnInitialization having run first.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Business.Reporting;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Business.Reporting.Toolbar;
using Evvovik.Business.Reporting.Widgets;
using Evvovik.Reporting.Resources.Properties;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;
using Evvovik.Sidexis.Business.Common.Reporting;
using Evvovik.Sidexis.Presentation.Common.Widget;
using Evvovik.Presentation.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Widgets;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.RuleEvaluation;
using ReportingResources = Evvovik.Reporting.Resources.Properties.Resources;

namespace Evvovik.Presentation.Reporting
{
    /// <summary>
    ///     The print reporting module.
    /// </summary>
    [FenterixModule(ModuleName = "Presentation.Reporting")]
    public class Module : FenterixModuleBase
    {
        /// <summary>
        /// Pack URI of the XAML resource dictionary inside this module's assembly; built once per
        /// module instance and exposed through ModuleResourceDictionaryUri.
        /// </summary>
        private readonly Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.Presentation.ReportingModule;component/Resources/ModuleResourceDictionary.xaml");

        /// <summary>
        /// Delegate returned by RegisterToolbar in OnInitialization and invoked with the container
        /// in OnStartUp; it stays null until OnInitialization has run.
        /// </summary>
        private Action<IFenterixContainer> _startupPrintMediaToolBar;

        #region Override

        /// <summary>
        ///     Gets the module resource dictionary uri.
        /// </summary>
        public override Uri ModuleResourceDictionaryUri
        {
            // Returns the same Uri instance on every call rather than building a new one.
            get { return _moduleResourceUri; }
        }

        /// <summary>
        ///     Executed during pre-initialization.
        /// </summary>
        /// <param name="container">
        ///     The container.
        /// </param>
        public override void OnPreInitialization(IFenterixContainer container)
        {
            // registor print services
            container.Register<IPrintMediaView, PrintMediaView>();
            // The view and its view model are registered as separate interface-to-type mappings,
            // so each is resolved independently.
            container.Register<IPrintMediaViewModel, PrintMediaViewModel>();

            // Template provider and print workflow are plain interface mappings; the preview
            // workflow is the implementation handed out for IPrintWorkflow.
            container.Register<IReportTemplateProvider, ReportTemplateProvider>();
            container.Register<IPrintWorkflow, PreviewPrintWorkflow>();

            //register report builders
            container.Register<IEnumerable<IReportBuilderRule>, IReportBuilderRule[]>();
            // Each rule is registered under its own freshly generated GUID name, giving the media
            // frame rule and the workspace rule distinct names under the same interface; the array
            // mapping just above is what lets IEnumerable of rules be resolved from these named
            // entries.
            container.Register<IReportBuilderRule, ReportBuilderRule<IMediaFrameModel, MediaFrameSingleImageReportBuilder>>(Guid.NewGuid().ToString());
            // Second rule, pairing the workspace model type with the workspace report builder,
            // named the same way as the first.
            container.Register<IReportBuilderRule, ReportBuilderRule<IMediaWorkspaceModel, MediaWorkspaceReportBuilder>>(Guid.NewGuid().ToString());
            // The evaluator is typed over the rule interface with Type as its second argument and
            // works with the rule collection registered above.
            container.Register<IRuleEvaluator<IReportBuilderRule, Type>, RuleEvaluator<IReportBuilderRule, Type>>();

            //register print actions
            container.RegisterPrintAction<StandardImagePrintAction>();
            // Print actions for a single image and for a workspace, one registration per action
            // type.
            container.RegisterPrintAction<StandardWorkspacePrintAction>();
        }

        /// <summary>
        ///     Executed during initialization.
        /// </summary>
        /// <param name="container">
        ///     The container.
        /// </param>
        public override void OnInitialization(IFenterixContainer container)
        {
            // register print media toolbar
            _startupPrintMediaToolBar = container.RegisterToolbar<IToolbarView, PrintMediaToolbarVisibilityController, PrintMediaWidgetCollectPolicy>(ReportingResources.Label_ToolbarTitle);
                
            // IToolbarView is the view type passed to RegisterToolbar above; this line maps it to
            // ToolbarView.
            container.Register<IToolbarView, ToolbarView>();
            // Registered here and explicitly resolved in OnStartUp.
            container.Register<IPrintMediaModel, PrintMediaModel>();

            // single image print - default category
            container.RegisterCommandWidget<ImagePrintWidget, PrintWidgetViewFactory<ImagePrintWidget>>(ToolbarRegistrationCategory.All, WidgetCategories.Startup, "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconPrint.png", null, WidgetResources.ToolTip_EnabledSingleImagePrintCommandWidget, WidgetResources.ToolTip_DisabledSingleImagePrintCommandWidget, id: SidexisWidgetIds.SingleImagePrint);

            // workspace print - default category
            container.RegisterCommandWidget<WorkspacePrintWidget, PrintWidgetViewFactory<WorkspacePrintWidget>>(ToolbarRegistrationCategory.All, WidgetCategories.Startup, "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconMultiplePrint.png", null, WidgetResources.ToolTip_EnabledMultipleImagePrintCommandWidget, WidgetResources.ToolTip_DisabledMultipleImagePrintCommandWidget, id: SidexisWidgetIds.MultipleImagePrint);

            // print media
            container.RegisterCommandWidget<ZoomInWidget>(ToolbarRegistrationCategory.PrintPreview, WidgetCategories.ViewAssist, UIResources.Icon_ZoomInWidget, null, ReportingResources.ToolTip_EnabledZoomInWidget, ReportingResources.ToolTip_DisabledZoomInWidget);
            // Zoom, fit and actual-size widgets all target the PrintPreview category under the
            // ViewAssist group; each takes an icon and separate enabled and disabled tooltips.
            container.RegisterCommandWidget<ZoomOutWidget>(ToolbarRegistrationCategory.PrintPreview, WidgetCategories.ViewAssist, UIResources.Icon_ZoomOutWidget, null, ReportingResources.ToolTip_EnabledZoomOutWidget, ReportingResources.ToolTip_DisabledZoomOutWidget);
            container.RegisterCommandWidget<FitToWholePageWidget>(ToolbarRegistrationCategory.PrintPreview, WidgetCategories.ViewAssist, UIResources.Icon_ShowFitWholePage, null, ReportingResources.ToolTip_EnabledFitToWholePageWidget, ReportingResources.ToolTip_DisabledFitToWholePageWidget);
            container.RegisterCommandWidget<FitToWidthWidget>(ToolbarRegistrationCategory.PrintPreview, WidgetCategories.ViewAssist, UIResources.Icon_ShowFitToWidth, null, ReportingResources.ToolTip_EnabledFitToWidthWidget, ReportingResources.ToolTip_DisabledFitToWidthWidget);
            container.RegisterCommandWidget<ShowActualSizeWidget>(ToolbarRegistrationCategory.PrintPreview, WidgetCategories.ViewAssist, UIResources.Icon_ShowActualSize, null, ReportingResources.ToolTip_EnabledShowActualSizeWidget, ReportingResources.ToolTip_DisabledShowActualSizeWidget);
            // Unlike the command widgets, the printer selection and printer settings widgets use
            // their own view factories, a display name as category and the WideSmall presentation
            // size.
            container.RegisterWidget<PrinterSelectionWidget, PrinterSelectionWidgetViewFactory>(ToolbarRegistrationCategory.PrintPreview, ReportingResources.PrintingToolbar_PrinterCategoryDisplayName, WidgetPresentationSize.WideSmall);
            container.RegisterWidget<PrinterSettingsWidget, PrinterSettingsWidgetViewFactory>(ToolbarRegistrationCategory.PrintPreview, ReportingResources.PrintingToolbar_PrinterSettingsCategoryDisplayName, WidgetPresentationSize.WideSmall);
            // The anonymized patient info toggle uses the same category display name as the
            // printer settings widget above.
            container.RegisterToggleCommandWidget<AnonymizedPatientInfoWidget>(ToolbarRegistrationCategory.PrintPreview, ReportingResources.PrintingToolbar_PrinterSettingsCategoryDisplayName, UIResources.Icon_AnonymizedPatientInfoWidget, null, ReportingResources.ToolTip_EnabledAnonymizedPatientInfoWidget, ReportingResources.ToolTip_DisabledAnonymizedPatientInfoWidget);
        }

        /// <summary>
        ///     Executed during startup.
        /// </summary>
        /// <param name="container">
        ///     The container.
        /// </param>
        public override void OnStartUp(IFenterixContainer container)
        {
            // Runs the toolbar startup delegate stored during OnInitialization; if it was never
            // set, this step is skipped.
            _startupPrintMediaToolBar.InvokeIfNotNull(container);

            // The resolved instances are discarded; resolving them here only forces the report
            // service and print media model to be created at startup.
            container.Resolve<IReportService>();
            container.Resolve<IPrintMediaModel>();
        }

        #endregion
    }
}
