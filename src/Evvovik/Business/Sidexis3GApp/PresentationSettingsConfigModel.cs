/*
 * Adds a "PresentationCategory" entry to a general settings section and backs its page with the
 * global PresentationConfiguration. The Content object built in the constructor holds three
 * delegates: a view factory, a save callback and a load callback. The load callback fills _cfg
 * from the categorized configuration. The view edits CephProjectionType on that _cfg, which flags
 * the content as modified. The save callback writes _cfg back and then broadcasts a
 * PresentationSettingsNotification.
 */
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Types;
using Evvovik.Business.Sidexis3GApp.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts.Settings;
using Evvovik.Presentation.Sidexis3GApp.Contracts.Settings;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Common.Resources.Properties;


namespace Evvovik.Business.Sidexis3GApp
{
    public class PresentationSettingsConfigModel : NotifyPropertyChangedBase,
        IPresentationSettingsConfigModel
    {
        private readonly ILayoutManager _layoutManager;
        private readonly VelnoLin.Shell.Settings.Content _content;
        private readonly IFenterixCategorizedConfiguration _configuration;
        private readonly INotificationClient _notificationClient;
        /// <summary>
        /// Null until the load delegate runs; the property and SaveConfiguration both work on this
        /// one instance.
        /// </summary>
        private PresentationConfiguration _cfg;

        public PresentationSettingsConfigModel(ISection generalSection, ILayoutManager layoutManager,
            IFenterixCategorizedConfiguration configuration, INotificationClient notificationClient) 
        {
            // delegates for calling save and load configuration.
            _content = new VelnoLin.Shell.Settings.Content(CreateLayoutableView,
                settings => SaveConfiguration(),
                settings => LoadConfiguration());

            generalSection.AddCategory("PresentationCategory",
                Resources.PresentationConfigurationTitle, 30, null, _content);

            _layoutManager = layoutManager;
            _configuration = configuration;
            _notificationClient = notificationClient;
        }

        public CephProjectionType CephProjectionType
        {
            // Both accessors dereference _cfg, so the property may only be used after
            // LoadConfiguration has run.
            get { return _cfg.CephProjectionType; }
            set
            {
                // Only a real change sets IsModified, so assigning the current value leaves the
                // content unmodified.
                if (_cfg.CephProjectionType != value)
                {
                    _content.IsModified = true;
                    _cfg.CephProjectionType = value;
                }
            }
        }

        private void LoadConfiguration()
        {
            LoadConfig();
        }
        
        private void SaveConfiguration()
        {
            // With no configuration loaded, saving neither stores anything nor sends a
            // notification.
            if (_cfg != null)
            {
                _configuration.StoreGlobalConfigurationFor(_cfg);
                // Sent only after the store call returns, so listeners can reload the already
                // stored values.
                _notificationClient.Inform(new PresentationSettingsNotification());
            }
        }

        private void LoadConfig()
        {
            _cfg = _configuration.LoadGlobalConfigurationFor<PresentationConfiguration>();
        }


        /// <summary>
        /// Creates a layoutable view of the section's content represented by PresentationSettingsConfigView and PresentationSettingsConfigViewModel.
        /// </summary>
        /// <returns>A view to add to the layout manager</returns>
        private object CreateLayoutableView()
        {

            // Passes this instance as the model, so the created view model edits this object's
            // _cfg.
            LayoutableView layoutedMemberView = _layoutManager.CreateLayoutableView<IPresentationSettingsConfigView,
                IPresentationSettingsConfigViewModel, IPresentationSettingsConfigModel>(VelnoLin.Tools.Context.ContextCategory.Settings, this);

            layoutedMemberView.RegisterContextHelp(Sidexis.Business.Common.Contracts.Help.Help.HelpFilename,
                Resources.HelpTitle, string.Empty);


            // Only the inner View is handed back, matching the object-returning factory given to
            // Content.
            return layoutedMemberView.View;
        }
    }
}
