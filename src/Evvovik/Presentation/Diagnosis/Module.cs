/*
 * Plugs the diagnosis panel into the host's module system. Initialization registers the
 * integration as a singleton and maps the model, view and view model interfaces. Startup then
 * resolves the integration and subscribes it to shell events, which makes the panel appear for
 * diagnosis-capable workspaces.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Presentation.Diagnosis.Contracts;
using System;

namespace Evvovik.Presentation.Diagnosis
{
    /// <summary />
    [FenterixModule(ModuleName = "Presentation.Diagnosis")]
    public class Module : FenterixModuleBase
    {
        /// <inheritdoc/>
        public override Uri ModuleResourceDictionaryUri
        {
            get
            {
                // A WPF pack URI pointing to the resource dictionary compiled into this module's
                // assembly.
                return new Uri(@"pack://application:,,,/Evvovik.Presentation.DiagnosisModule;component/Resources/ModuleResourceDictionary.xaml");
            }
        }

        /// <inheritdoc/>
        public override void OnInitialization(IFenterixContainer container)
        {
            // A single instance means one set of event subscriptions and one reused panel view.
            container.RegisterSingletonInstance<DiagnosisUiIntegration>();
            container.Register<IDiagnosisModel, DiagnosisModel>();
            container.Register<IDiagnosisView, DiagnosisView>();
            container.Register<IDiagnosisViewModel, DiagnosisViewModel>();
        }

        /// <inheritdoc/>
        public override void OnStartUp(IFenterixContainer container)
        {
            // Resolves the singleton registered during initialization and starts its event
            // handling.
            container.Resolve<DiagnosisUiIntegration>().AdaptEventsToDiagnosis();
        }
    }
}
