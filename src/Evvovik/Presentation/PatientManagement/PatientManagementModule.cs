/*
 * Registers the patient management module's types with the container and wires them together
 * across its lifecycle hooks. OnPreInitialization registers models and services, creates the
 * patient settings section and registers the HIPAA configuration controller. OnInitialization
 * registers views, view models and the move-media workflow, and OnPostInitialization hooks a "/p"
 * command line switch. OnStartUp connects the display model, starts the patient screen facade and
 * creates the controller. Later hooks resolve what earlier ones registered, so they depend on
 * running in that order.
 */
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.PatientManagement;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.PatientManagement;
using Evvovik.Business.PatientManagement.Contracts;
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.Presentation.PatientManagement.Contracts;
using FixationControler = Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement.IHipaaConfigurationGateway;
using FixationSaver = Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement.IHipaaConfigurationWriter;
using PsMgmt = Evvovik.Business.PatientManagement;
using VelnoLin.Resources;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;

namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// The module name given here is the one under which this module is declared to the module
    /// framework.
    /// </summary>
    [FenterixModule(ModuleName = "Presentation.PatientManagement")]
    public class PatientManagementModule: FenterixModuleBase
    {
        /// <summary>
        /// Key of the settings section created in OnPreInitialization.
        /// </summary>
        private const string HIPA_CONFIGURATION_SECTION_KEY = "UiWorkspaceSelect_Patient";
        /// <summary>
        /// Pack URI of the resource dictionary returned through ModuleResourceDictionaryUri.
        /// </summary>
        private readonly Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.Presentation.PatientManagementModule;component/Resources/ModuleResourceDictionary.xaml");
        #region IFenterixModule Members

        /// <summary>
        /// Path to the resource dictionary that is loaded at startup
        /// </summary>
        public override Uri ModuleResourceDictionaryUri => _moduleResourceUri;

        public override void OnPreInitialization(IFenterixContainer container)
        {
            // The model and the patient management service are per request, so each resolve yields
            // a new instance, while the facade is a single shared object.
            container.Fluent(c => c.RegisterType<PatientManagementModel>().SetRole<IPatientManagementModel>().PerRequest());
            container.Fluent(c => c.RegisterType<PsMgmt.PatientManagement>().SetRole<IPatientManagement>().PerRequest());
            container.Fluent(c => c.RegisterType<PatientScreenFacade>().SetRole<IPatientSelectionWorkflowStepContext>().Singleton());
            // Shared as well: one patient list for the patient screens and the import's patient selection, which updates it.
            container.RegisterSingletonInstance<IPatientSearch, PatientSearch>();
            container.RegisterSingletonInstance<IPatientListModel, PatientListModel>();

            // The same resource string serves as both title arguments, and the section gets the
            // patient settings icon.
            container.Resolve<ISettingsManager>().CreateSection(HIPA_CONFIGURATION_SECTION_KEY, Evvovik.ImportModule.Resources.Properties.Resources.PatientSettingsTitle, Evvovik.ImportModule.Resources.Properties.Resources.PatientSettingsTitle, 
                                                                new Uri(ModuleResources.PatientSettingsIconUri), 2);

            // The injection constructor fixes which constructor the controller is built with: the
            // one taking the settings manager and the two HIPAA configuration interfaces.
            container.RegisterSingletonInstance<HipaaConfigController>(
                new FenterixInjectionConstructor(
                    typeof(ISettingsManager),
                    typeof(FixationControler),
                    typeof(FixationSaver)));    
        }

        public override void OnInitialization(IFenterixContainer container)
        {
            // These use plain Register. The display model below is registered as a singleton
            // instance, so the command line interpreter and RegisterPatientDisplayView in
            // OnStartUp share one object.
            container.Register<IPatientDisplayView, PatientDisplayView>();
            container.Register<IPatientDisplayViewModel, PatientDisplayViewModel>();
            container.Register<IPatientManagementView, PatientManagementView>();
            container.Register<IPatientManagementViewModel, PatientManagementViewModel>();
            container.Register<IPatientEditorViewModel, PatientEditorViewModel>();
            container.Register<IPatientListSelectionViewModel, PatientListSelectionViewModel>();
            container.Register<ILastMediaConfigModel, LastMediaConfigModel>();
            container.RegisterSingletonInstance<IPatientDisplayModel, PatientDisplayModel>();
            
            container.Register<IMoveMediaViewModel, MoveMediaViewModel>();
            container.Register<IMoveMediaView, MoveMediaView>();
            container.Register<Evvovik.Sidexis.Business.Common.Contracts.PatientManagement.IMoveMediaWorkflow, MoveMediaWorkflow>();
            container.Register<MediaMovedHelper>();
        }
        
        public override void OnPostInitialization(IFenterixContainer container)
        {
            // The "/p" switch is routed to CommandLineInterpreter.Execute, which is built from the
            // resolved patient management service and display model.
            container.Resolve<ICommandLineHandler>().RegisterCommand("/p", new CommandLineInterpreter(container.Resolve<IPatientManagement>(), container.Resolve<IPatientDisplayModel>()).Execute);
        }

        public override void OnStartUp(IFenterixContainer container)
        {
            var pDiplayModel = container.Resolve<IPatientDisplayModel>();
            container.Resolve<IPatientManagement>().RegisterPatientDisplayView(pDiplayModel);

            // A model resolved by its concrete type is handed to the shared facade's Start.
            var patientManagementModel = container.Resolve<PatientManagementModel>();
            container.Resolve<PatientScreenFacade>().Start(patientManagementModel);

            // create the HIPA controller
            container.Resolve<HipaaConfigController>();

        }

        #endregion
    }
}
