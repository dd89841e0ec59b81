/*
 * Backs the site settings category by holding the site configuration, loaded lazily from
 * ISiteManager, together with a pending logo stream, and hands both back to ISiteManager on save.
 * Setting TransientLogo closes any earlier stream and asks the site manager to check the new one.
 * A stream that passes is kept; otherwise a format-not-supported message is published. That check
 * result also decides whether LogoFilename accepts writes. The reload callback drops the pending
 * logo and loads the configuration again, which discards unsaved edits. Save failures become a
 * confirm message on the event aggregator instead of an exception.
 */
using System.IO;

using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;

using Evvovik.Business.SiteManagement.Contracts;
using Evvovik.Presentation.SiteManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.SiteManagement.Resources.Properties;

namespace Evvovik.Business.SiteManagement
{
    public class SiteSettingsConfigModel : ISiteSettingsConfigModel
    {
        private readonly ILayoutManager _layoutManager;
        private readonly ISiteManager _siteManager;
        /// <summary>
        /// Static, so every instance uses the aggregator passed to the most recently constructed
        /// one.
        /// </summary>
        private static IFenterixEventAggregator _eventAggregator;

        private ISiteModel _siteConfiguration;

        private Stream _transientLogo;

        /// <summary>
        /// Result of the last CheckLogo call. It starts false, so LogoFilename writes are ignored
        /// until an accepted logo has been set.
        /// </summary>
        private bool _canSaveLogo;

        public SiteSettingsConfigModel(ISection generalSection, 
            ILayoutManager layoutManager, 
            ISiteManager siteManager, 
            IFenterixEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _layoutManager = layoutManager;
            _siteManager = siteManager;

            this.InitializeSettings(generalSection);
        }

        public IContent Content { get; set; }

        public string LogoFilename
        {
            get { return SiteConfiguration.LogoFilename; }
            set
            {
                if (_canSaveLogo)
                {
                    SiteConfiguration.LogoFilename = value;
                }
            }
        }

        public ISiteModel SiteConfiguration
        {
            // Loads the configuration on first read and returns that same object afterwards, until
            // LoadConfiguration replaces it.
            get { return _siteConfiguration ?? (_siteConfiguration = _siteManager.LoadConfiguration()); }
        }

        public string SiteConfigPath
        {
            get { return _siteManager.ConfigurationFilePath; }
        }

        public Stream TransientLogo
        {
            get
            {
                return _transientLogo;
            }

            set
            {
                // The previous stream is closed even when the new one is rejected, in which case
                // the field is left empty.
                if (_transientLogo != null)
                {
                    _transientLogo.Close();
                    _transientLogo = null;
                }

                // CheckLogo also receives null when the reload path clears the logo, and its
                // result then decides whether the not-supported message is published.
                _canSaveLogo = _siteManager.CheckLogo(value);

                if (_canSaveLogo)
                {
                    _transientLogo = value;
                }
                else
                {
                    _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(BasicResources.FormatNotSupported, null));
                }
            }
        }

        private object CreateLayoutableView(ILayoutManager layoutManager)
        {
            var view = layoutManager.CreateLayoutableView<ISiteSettingsConfigView, ISiteSettingsConfigViewModel, ISiteSettingsConfigModel>(
                ContextCategory.SettingsConfig, this);
            view.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, string.Empty);
            return view.View;
        }

        private string GetNewDefaultName()
        {
            return Resources.UndefinedSiteName;
        }

        private void InitializeSettings(ISection section)
        {
            // The save and reload callbacks ignore the settings argument and act only on this
            // model's own state.
            Content = new Content(
                () => CreateLayoutableView(_layoutManager),
                (settings) =>
                {
                    this.SaveConfiguration();
                    return;
                },
                (settings) =>
                {
                    this.LoadConfiguration();
                    return;
                });

            // Order value 10 places this category between language (5) and user (30).
            section.AddCategory(
                "SiteCategory",
                Resources.Site,
                10,
                null,
                Content);
        }

        private void SaveConfiguration()
        {
            try
            {
                // TransientLogo is null when no new logo was chosen, or when the last one failed
                // the check.
                _siteManager.SaveConfiguration(SiteConfiguration, TransientLogo);
            }
            catch (System.Exception e)
            {
                var confirmMessage = new ConfirmMessage(
                    string.Format(VelnoLin.Resources.Properties.BasicResources.SaveErrorMessage,
                        e.InnerException != null ? e.InnerException.Message : e.Message), null);
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(confirmMessage);
            }
        }

        private void LoadConfiguration()
        {
            // Goes through the setter, so the pending stream is closed and _canSaveLogo is
            // recomputed.
            this.TransientLogo = null;
            _siteConfiguration = _siteManager.LoadConfiguration();
        }
    }
}
