/*
 * Wires the Sidexis 3G presentation layer into the container across the module's phases.
 * OnPreInitialization stores the event aggregator and registers the view and view model types.
 * OnStartUp resolves the settings notification controller. OnInitialization registers the logo
 * view models, the about dialog factory and the license parts, and, outside silent mode, starts a
 * license check and watches patient changes. OnPostInitialization places the phase bar and menu
 * bar through the layout manager. The _eventAggregator field is shared: it is set in
 * pre-initialization and used later by OnInitialization and OnPatientChanged.
 */
using System.Windows;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.License.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Sidexis3G.Settings;
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using Evvovik.Presentation.Sidexis3GApp.AboutDialog;
using Evvovik.Presentation.Sidexis3GApp.ConfirmMessage;
using Evvovik.Presentation.Sidexis3GApp.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts.License;
using WELVEZA.License;
using Evvovik.Presentation.Sidexis3GApp.Contracts.MenuBar;
using Evvovik.Presentation.Sidexis3GApp.Contracts.ProgressMessages;
using Evvovik.Presentation.Sidexis3GApp.Contracts.Settings;
using Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation;
using Evvovik.Presentation.Sidexis3GApp.License;
using Evvovik.Presentation.Sidexis3GApp.MenuBar;
using Evvovik.Presentation.Sidexis3GApp.Settings;
using Evvovik.Presentation.Sidexis3GApp.ProgressMessages;
using Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Dialog;

namespace Evvovik.Presentation.Sidexis3GApp
{
    /// <summary>
    /// Module Implementaiton of Sidexis3GApp.Presentation
    /// </summary>
    [FenterixModule(ModuleName = "Presentation.Sidexis3GApp")]
    public class Sidexis3GAppPresentationModule : FenterixModuleBase
    {
        /// <summary>
        /// Gets the module resource dictionary URI.
        /// </summary>
        public override System.Uri ModuleResourceDictionaryUri
        {
            get
            {
                return _moduleResourceUri;
            }
        }

        /// <summary>
        /// called during initialization phase
        /// </summary>
        /// <param name="container">The container for registration and resolve</param>
        public override void OnPreInitialization(IFenterixContainer container)
        {
            // The aggregator is kept in a field because OnInitialization and OnPatientChanged use
            // it. Both rely on this method having run first, or the field is still null.
            _eventAggregator = container.Resolve<IFenterixEventAggregator>();

            // Register Settings for Sidexis3G
            container.Register<IPresentationSettingsConfigViewModel, PresentationSettingsConfigViewModel>();
            container.Register<IPresentationSettingsConfigView, PresentationSettingsConfigView>();

            // Register ConfigMessageController
            container.RegisterSingletonInstance<IConfirmMessageController, ConfirmMessageController>();

            // Register MenuBarView
            container.Register<IMenuBarView, MenuBarView>();
            container.Register<IMenuBarViewModel, MenuBarViewModel>();

            // Register MainProgressView
            container.Register<IProgressMessagesView, ProgressMessagesView>();
            container.Register<IProgressMessagesViewModel, ProgressMessagesViewModel>();
            container.Register<IProgressOverlayView, ProgressOverlayView>();

            // Register PhaseBar
            container.Register<IPhaseBarView, PhaseBarView>();
            container.Register<IPhaseBarViewModel, PhaseBarViewModel>();

            // Register HomeView
            container.Register<IHomeView, HomeView>();
            container.Register<IHomeViewModel, HomeViewModel>();
            
            // Register CompanyLogoView
            container.Register<ICompanyLogoView, CompanyLogoView>();

            // Register ProductLogoView
            container.Register<IProductLogoView, ProductLogoView>();

            // This module never resolves the controller except in OnStartUp.
            container.RegisterSingletonInstance<PresentationSettingsNotificationController>();
        }

        public override void OnStartUp(IFenterixContainer container)
        {
            // The returned instance is discarded. The call is made only so that the container
            // builds the singleton at start-up.
            container.Resolve<PresentationSettingsNotificationController>();
        }

        /// <summary>
        /// called during initialization phase
        /// </summary>
        /// <param name="container">The container for registration and resolve</param>
        public override void OnInitialization(IFenterixContainer container)
        {            
            // Both logo contracts map to Sidexis3GAppViewModel. Its constructor asserts a non-null
            // ISidexis3GAppModel, so that model must be resolvable before either logo view is
            // built.
            container.RegisterSingletonInstance<ICompanyLogoViewModel, Sidexis3GAppViewModel>();
            container.RegisterSingletonInstance<IProductLogoViewModel, Sidexis3GAppViewModel>();

            var dialogRegistrar = container.Resolve<IAboutDialogRegistrar>();
            // The lambda is stored, not run now. Each time it is invoked, it builds a new
            // SidexisAboutView and view model and resolves IRegNoLicenseModel at that moment.
            dialogRegistrar.RegisterDialogFactory(ApplicationInfo.Product, () =>
                                                                               {
                                                                                   return new SidexisAboutView
                                                                                              {
                                                                                                  ViewModel =
                                                                                                      new SidexisAboutViewModel(
                                                                                                          container.
                                                                                                              Resolve
                                                                                                             <
                                                                                                             IRegNoLicenseModel
                                                                                                             >())
                                                                                              };
                                                                               },false);

            container.RegisterSingletonInstance<IRegNoLicenseViewModel, RegNoLicenseViewModel>();
            container.RegisterSingletonInstance<IRegNoLicenseController, RegNoLicenseController>();

            //App inizialisiert den Controller
            container.Resolve<RegNoLicenseController>();

            // In silent mode no start-up license check is published and no patient subscription is
            // made, so OnPatientChanged never runs.
            if (Evvovik.Sidexis.Business.Common.Contracts.ApplicationMode.IsSilent == false)
            {
                _eventAggregator.GetEvent<LicenseEvents.CheckLicenseEvent>().Publish(string.Empty);
                // PublisherThread makes OnPatientChanged run on whichever thread publishes the
                // registration change.
                _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(OnPatientChanged, FenterixThreadOption.PublisherThread, true);
            }
        }

        /// <summary>
        /// called during initialization phase
        /// </summary>
        /// <param name="container">The container for registration and resolve</param>
        public override void OnPostInitialization(IFenterixContainer container)
        {
            // Create Workspace Toparea
            var layoutManager = container.Resolve<ILayoutManager>();

            var mainWorkflowPhaseModel = container.Resolve<IMainWorkflowPhaseModel>();
            IFenterixCommandManager commandManager = container.Resolve<IFenterixCommandManager>();
            // The phase bar is built over the main workflow phase model for the
            // WorkflowTopAreaView context. Registering it with the layout manager is what makes it
            // part of the layout.
            var phaseBarLayout = layoutManager.CreateLayoutableView<IPhaseBarView, IPhaseBarViewModel, IMainWorkflowPhaseModel>(ContextCategories.Presentation.WorkflowTopAreaView, mainWorkflowPhaseModel, null);
            layoutManager.RegisterView(phaseBarLayout);

            // The menu bar takes the command manager as its model, in the MenuBar context.
            var menuBarLayout = layoutManager.CreateLayoutableView<IMenuBarView, IMenuBarViewModel, IFenterixCommandManager>(ContextCategories.Presentation.MenuBar, commandManager, null);
            layoutManager.RegisterView(menuBarLayout);
         
        }

        private void OnPatientChanged(FenterixValueChangedEventArgs<IPatientModel> e)
        {
            // Only a change to no patient triggers a check. For example, NewValue null publishes
            // CheckLicenseEvent, while any non-null patient returns here.
            if(e.NewValue != null) return;

            _eventAggregator.GetEvent<LicenseEvents.CheckLicenseEvent>().Publish(string.Empty);
        }

        private IFenterixEventAggregator _eventAggregator;
        /// <summary>
        /// Pack URI of the resource dictionary inside the module's assembly, returned by
        /// ModuleResourceDictionaryUri.
        /// </summary>
        readonly System.Uri _moduleResourceUri = new System.Uri(@"pack://application:,,,/Evvovik.Presentation.Sidexis3GAppModule;component/Resources/ModuleResourceDictionary.xaml");
    }
}
