namespace Evvovik.Presentation.PatientManagement
{
    using VelnoLin.Shell.Contracts.Settings;
    using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
    using Evvovik.Sidexis.Business.Common.Contracts.Help;
    using Evvovik.ImportModule.Resources.Properties;
    using VelnoLin.Shell.Settings;
    using VelnoLin.Shell.Contracts.Layout;
    using VelnoLin.Tools.Context;
    
    /// <summary>
    /// Controlls editing of HIPAA confiruguration
    /// </summary>
    public class HipaaConfigController
    {
        /// <summary>
        /// Content used for the settings dialog
        /// </summary>
        private readonly IContent data;

        /// <summary>
        /// Hipaa gateway
        /// </summary>
        private readonly IHipaaConfigurationGateway hipaaConfigurationGateway;

        /// <summary>
        /// Hipass writer
        /// </summary>
        private readonly IHipaaConfigurationWriter hipaaConfigurationWriter;

        /// <summary>
        /// The view model
        /// </summary>
        private HipaaConfigViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="HipaaConfigController"/> class.
        /// </summary>
        /// <param name="settingsManager">
        /// The settings manager.
        /// </param>
        /// <param name="hipaaConfigurationGateway">
        /// The HIPAA configuration gateway.
        /// </param>
        /// <param name="hipaaConfigurationWriter">
        /// The HIPAA configuration writer.
        /// </param>
        public HipaaConfigController(
            ISettingsManager settingsManager,
            IHipaaConfigurationGateway hipaaConfigurationGateway,
            IHipaaConfigurationWriter hipaaConfigurationWriter)
        {
            this.hipaaConfigurationGateway = hipaaConfigurationGateway;
            this.hipaaConfigurationWriter = hipaaConfigurationWriter;

            // The view model exists only between view creation and the close callback. Save goes
            // through this.viewModel, so saving after close, or before any view was created, hits
            // a null reference.
            this.data = new Content(
                this.CreateHipaaConfigurationView,
                settings => this.viewModel.SaveConfiguration(),
                settings => { this.viewModel = null; });

            // The category is registered once per controller. The view itself is built lazily each
            // time the settings page asks for it.
            var setting = settingsManager.GetSection(HippaConfigSection.UiWorkspaceSelect_Patient.ToString());
            setting.AddCategory(
                "PatientDisplayCategory",
                Evvovik.ImportModule.Resources.Properties.Resources.HipaaCategoryName,
                10,
                null,
                this.data,
                null);           
        }

        /// <summary>
        /// Creates the hipaa configuartionview.
        /// </summary>
        /// <returns>HIPPA configuration view.</returns>
        private object CreateHipaaConfigurationView()
        {
            // The view model reports validation errors and the modified state back into the shared
            // content object, which lets the settings dialog enable or block saving.
            this.viewModel = new HipaaConfigViewModel(
                this.hipaaConfigurationGateway,
                this.hipaaConfigurationWriter,
                validationError => this.data.ValidationError = validationError,
                isModified => this.data.IsModified = isModified);

            var view = new LayoutableView(new HipaaConfigView(this.viewModel), ContextCategory.ChildWorkspace);
            view.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
            return view.View;
        }
    }
}
