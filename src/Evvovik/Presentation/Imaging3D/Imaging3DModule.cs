/*
 * Registers the 3D examination workspace with the application's container and shell when the
 * module loads. The constructor reads the presentation configuration once. OnInitialization then
 * registers the layout, workspace and view-model types and hooks the workspace type into ordering,
 * open-media, navigation and the workspace prototypes; it also registers the toolbar and its four
 * view-changing command widgets. The toolbar registration hands back a startup action that is kept
 * in a field. OnStartUp registers the workspace icon and runs that action, so OnInitialization has
 * to run before OnStartUp. The same workspace key string is passed to every workspace registration
 * here, including the icon.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.Imaging3D;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
using Evvovik.Sidexis.Presentation.Common.Widget;
using Evvovik.Imaging3D.Resources.Properties;
using CommonUIResources = Evvovik.Sidexis.Common.Resources.Properties.UIResources;
using MFTypeResources = Evvovik.Sidexis.Common.Resources.Properties.MFTypeResources;
using Uri = System.Uri;

namespace Evvovik.Presentation.Imaging3D
{
    [FenterixModule(ModuleName = "Presentation.Imaging3D")]
    public class Imaging3DModule : FenterixModuleBase
    {
        /// <summary>
        /// Pack URI to the resource dictionary inside the module's own assembly; it is built once
        /// per module instance and returned unchanged by ModuleResourceDictionaryUri.
        /// </summary>
        private readonly Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.Presentation.Imaging3DModule;component/Resources/ModuleResourceDictionary.xaml");
        private PresentationConfiguration _configuration;
        /// <summary>
        /// Startup action returned by the toolbar registration in OnInitialization and run only in
        /// OnStartUp; it stays null until OnInitialization has run.
        /// </summary>
        private System.Action<IFenterixContainer> _startupImaging3DToolBar;

        public Imaging3DModule(VelnoLin.Business.Model.Contracts.Configuration.IFenterixCategorizedConfiguration configuration)
        {
            // Loaded once at construction; the only setting read here is CephProjectionType, which
            // OnInitialization uses to pick the AP or PA label for a tooltip.
            _configuration = configuration.LoadGlobalConfigurationFor<PresentationConfiguration>();
        }

        public override Uri ModuleResourceDictionaryUri
        {
            get
            {
                return _moduleResourceUri;
            }
        }

        public override void OnInitialization(IFenterixContainer container)
        {
            //initialize business and modelbase
            container.Register<IImaging3DLayoutProviderFactory, Imaging3DLayoutProviderFactory>();

            //Register ViewModel & View
            container.Register<IImaging3DLayoutViewModelFactory, Layouts.Imaging3DLayoutViewModelFactory>();
            // These registrations come before the Resolve of IImaging3DWorkspace further down,
            // which relies on the workspace type being registered here.
            container.Register<IInspectableMediaFrameVolPanoramaViewModel, InspectableMediaFrameVolPanoramaViewModel>();
            container.Register<IPanoramaInspectorViewModel, PanoramaInspectorViewModel>();
            container.Register<IImaging3DWorkspace, Imaging3DWorkspace>();
            container.Register<IImaging3DWorkspaceView, Imaging3DWorkspaceView>();
            container.Register<IImaging3DWorkspaceViewModel, Imaging3DWorkspaceViewModel>();

            // Resolved once and captured by the ordering lambda below, so every later ordering
            // query uses this same media manager.
            var mediaManger = container.Resolve<IMediaManager>();


            //register for workspace selection
            var workspaceSorterHintRegistrar = container.Resolve<IOrderHintBasedMediaWorkspaceSorterRegistrar>();
            // Each media summary gets an order hint from this lambda: 100 when
            // TryRetrieveVolumeDirectly returns a volume for it, and 210 when it returns null. For
            // example, a summary whose volume can be retrieved directly is hinted 100, while one
            // without is hinted 210.
            workspaceSorterHintRegistrar.RegisterWorkspaceType("Examination3D",
                mediaSummary => Imaging3DWorkspace.TryRetrieveVolumeDirectly(mediaManger, mediaSummary) != null ? 100 : 210);


            container.Resolve<IOpenMediaRegistrar>().RegisterWorkspaceInOpenMediaControl("Examination3D",
                                                                        OpenMediaCategories.Exam,
                                                                        Resources.ExaminationDeskFriendlyTypeName,
                                                                        UIResources.Icon3DExaminationDesk,
                                                                        null,
                     Resources.Tooltip_EnabledViewIn3DExamination, Resources.Tooltip_DisabledViewIn3DExamination,
                                               Resources.ExaminationDeskFriendlyTypeNameWithHyphen);

            container.Resolve<IMediaWorkspaceNavigationRegistrar>().RegisterWorkspaceForMediaWorkspaceNavigation("Examination3D",
                                                                                                                 OpenMediaCategories.Exam,
                                                                                                                 Resources.ExaminationDeskFriendlyTypeName,
                                                                                                                 UIResources.Icon3DExaminationDesk);


            var sessionManager = container.Resolve<IMediaWorkspaceManager>();
            var imaging3DWorkspace = container.Resolve<IImaging3DWorkspace>();
            // The workspace instance resolved above is handed to the workspace manager as the
            // prototype for this workspace type.
            sessionManager.RegisterPrototype(imaging3DWorkspace);

            // The returned action is not run here; it is kept in the field and invoked in
            // OnStartUp.
            _startupImaging3DToolBar = container.RegisterToolbar<IToolbarView, Imaging3DToolbarVisibilityController, Imaging3DWidgetCollectPolicy>(Resources.Title_Toolbar);


            container.Register<IToolbarView, ToolbarView>();

            // Picks the frontal ceph label from configuration: CephProjectionType.AP yields the AP
            // label and any other value yields the PA label. Only the disabled tooltip of the
            // AP/PA widget embeds it, through string.Format; the enabled tooltip is a fixed
            // resource.
            var apPaversion = _configuration.CephProjectionType == CephProjectionType.AP ? MFTypeResources.Label_Ceph_Frontal_AP : MFTypeResources.Label_Ceph_Frontal_PA;
            var disbaledTooltip = string.Format(Resources.Tooltip_DisabledChangeViewToApPaWidget, apPaversion);
            // Four command widgets, each with its own icon and its own enabled and disabled
            // tooltips, all registered in the All toolbar category and the Main widget category.
            container.RegisterCommandWidget<ChangeViewToGalaxisWidget>(ToolbarRegistrationCategory.All, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.Main,
                                                                       CommonUIResources.Icon_3DView,
                                                                        Resources.Tooltip_EnabledChangeViewToGalaxisWidget,
                                                                        Resources.Tooltip_DisabledChangeViewToGalaxisWidget);
            container.RegisterCommandWidget<ChangeViewToApPaWidget>(ToolbarRegistrationCategory.All, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.Main,
                                                                        CommonUIResources.Icon_CephAPView,
                                                                        Resources.Tooltip_EnabledChangeViewToApPaWidget,
                                                                        disbaledTooltip);
            container.RegisterCommandWidget<ChangeViewToLateralWidget>(ToolbarRegistrationCategory.All, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.Main,
                                                                       CommonUIResources.Icon_CephLateralView,
                                                                        Resources.Tooltip_EnabledChangeViewToLateralWidget,
                                                                        Resources.Tooltip_DisabledChangeViewToLateralWidget);
            container.RegisterCommandWidget<ChangeViewToMprWidget>(ToolbarRegistrationCategory.All, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.Main,
                                                                       CommonUIResources.Icon_MprView,
                                                                        Resources.Tooltip_EnabledChangeViewToMprWidget,
                                                                        Resources.Tooltip_DisabledChangeViewToMprWidget);

            // The workspace, sorter registrar and session manager resolved earlier are passed to
            // Teardown only after all of their registrations above are done.
            container.Teardown(imaging3DWorkspace);
            container.Teardown(workspaceSorterHintRegistrar);
            container.Teardown(sessionManager);

        }

        /// <summary>
        /// Runs after OnInitialization: registers the icon under the same workspace key, then runs
        /// the toolbar startup action stored during initialization.
        /// </summary>
        public override void OnStartUp(IFenterixContainer container)
        {
            container.Resolve<IMediaSessionIconRegistrar>().RegisterIconForWorkspaceType("Examination3D", new Uri(@"pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Icon3DExamination.png"));

            _startupImaging3DToolBar.InvokeIfNotNull(container);
        }
    }
}
