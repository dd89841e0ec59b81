/*
 * Manages the site-wide configuration and its logo file. The configuration model is loaded from
 * global configuration storage on first use through the SiteModel property, cached, and exposed
 * through the dental chart, default user and formatted info properties. Each load remembers the
 * stored logo filename, so a later save can delete that logo when the model being saved has no
 * logo filename. Saves delete or write the logo through the chunk service, store the
 * configuration, then drop the cached model and formatter so the next read reloads from storage.
 * Logo read and write failures are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.SiteManagement
{
    public class SiteManager : ISiteManager
    {
        private readonly IFenterixCategorizedConfiguration _fenterixConfiguration;
        private readonly ILoggerService _loggerService;
        private readonly IUserManager _userManager;
        private readonly ILogger _logger;
        private readonly Func<IChunkService> _chunkService;
        private readonly IMediaShare _mediaShare;
        /// <summary>
        /// Created on demand by FormattedSiteInfo and set to null by each save, so a fresh
        /// formatter follows each reload of the model.
        /// </summary>
        private SiteFormatter _siteFormatter;

        /// <summary>
        /// Logo filename read by the most recent load, sync or async; the saves compare against it
        /// to decide whether the logo was removed.
        /// </summary>
        private string _oldLogoFilename;
        private ISiteModel _siteModel;
        private readonly string _configurationFilePath;
        public string ConfigurationFilePath => _configurationFilePath;
        public bool IsDentalChartFDI => SiteModel.IsFdi;
        public bool IsDentalChartADA => SiteModel.IsAda;
        public Guid? DefaultUserGuid => SiteModel.DefaultUserGuid;

        public IEnumerable<string> FormattedSiteInfo
        {
            get
            {
                // The formatter is built from the model current at first access and reused until
                // a save drops it.
                _siteFormatter ??= new SiteFormatter(SiteModel);
                return _siteFormatter.ParseFormat();
            }
        }

        /// <summary>
        /// Invokes the injected factory on every access, so each logo operation uses whatever
        /// instance the factory returns at that moment.
        /// </summary>
        private IChunkService ChunkService => _chunkService();
        /// <summary>
        /// The configuration is loaded lazily on first use and cached until a save clears it.
        /// </summary>
        private ISiteModel SiteModel => _siteModel ??= LoadConfiguration();

        public SiteManager(IFenterixCategorizedConfiguration fenterixConfiguration,
            ILoggerService loggerService,
            IUserManager userManager,
            Func<IChunkService> chunkService,
            PathGenerator pathGenerator,
            IMediaShare mediaShare)
        {
            _chunkService = chunkService;
            _logger = loggerService.GetLogger(GetType());
            _fenterixConfiguration = fenterixConfiguration;
            _loggerService = loggerService;
            _userManager = userManager;
            // Only the directory of the global site configuration path is kept; logo files are
            // saved and deleted inside it, next to the configuration.
            _configurationFilePath = Path.GetDirectoryName(pathGenerator.GetGlobalPath<SiteConfigurationModel>());
            _mediaShare = mediaShare;
        }

        public ISiteModel LoadConfiguration()
        {
            var siteConfigurationModel = _fenterixConfiguration.LoadGlobalConfigurationFor<SiteConfigurationModel>();
            // Calling this directly, not just through SiteModel, also overwrites the remembered
            // logo filename.
            _oldLogoFilename = siteConfigurationModel.LogoFilename;
            // The model gets a new PathGenerator built from the logger service rather than the one
            // passed to the constructor.
            return new SiteModel(siteConfigurationModel, _userManager, _chunkService.Invoke(),
                new PathGenerator(_loggerService));
        }

        public async Task<ISiteModel> LoadConfigurationAsync(CancellationToken cancellationToken)
        {
            var siteConfigurationModel =
                await _fenterixConfiguration.LoadGlobalConfigurationForAsync<SiteConfigurationModel>(cancellationToken)
                    .ConfigureAwait(false);
            // Sets the same remembered filename as the synchronous load, though the cached
            // SiteModel is only filled through the synchronous path.
            _oldLogoFilename = siteConfigurationModel.LogoFilename;
            return new SiteModel(siteConfigurationModel, _userManager, _chunkService.Invoke(),
                new PathGenerator(_loggerService));
        }

        public void SaveConfiguration(ISiteModel siteModel, Stream logoStream)
        {
            //HACK: Hangs onto old logoFilename even after removed through UI
            if (string.IsNullOrEmpty(siteModel.LogoFilename) && !string.IsNullOrEmpty(_oldLogoFilename))
            {
                // Example: the last load read "logo.png" and the user cleared the logo, so
                // siteModel.LogoFilename is empty and logo.png is deleted; if the model still
                // names a file, nothing is deleted here.
                DeleteLogo(_oldLogoFilename);
            }

            if (logoStream is not null)
            {
                // A new logo is written under the model's filename after any deletion; a null
                // stream leaves existing logo files untouched.
                SaveLogo(logoStream, siteModel.LogoFilename);
            }

            // Runs even when logo handling failed, because SaveLogo and DeleteLogo log and swallow
            // their exceptions.
            _fenterixConfiguration.StoreGlobalConfigurationFor(siteModel.Configuration);

            // Clearing the cache forces the next SiteModel access to reload and refresh
            // _oldLogoFilename.
            _siteModel = null;
            _siteFormatter = null;
        }

        public async Task SaveConfigurationAsync(ISiteModel siteModel, Stream logoStream,
            CancellationToken cancellationToken)
        {
            //HACK: Hangs onto old logoFilename even after removed through UI
            if (string.IsNullOrEmpty(siteModel.LogoFilename) && !string.IsNullOrEmpty(_oldLogoFilename))
            {
                await DeleteLogoAsync(_oldLogoFilename, cancellationToken).ConfigureAwait(false);
            }

            if (logoStream is not null)
            {
                await SaveLogoAsync(logoStream, siteModel.LogoFilename, cancellationToken).ConfigureAwait(false);
            }

            // As in the synchronous save, the cached model and formatter are dropped, so the next
            // SiteModel access reloads from storage and refreshes the remembered logo filename.
            _fenterixConfiguration.StoreGlobalConfigurationFor(siteModel.Configuration);
            _siteModel = null;
            _siteFormatter = null;
        }

        public bool CheckLogo(Stream logoStream)
        {
            // A null stream counts as valid, so callers with no new logo pass the check.
            if (logoStream is not null)
            {
                //HACK: Cleaner validation
                try
                {
                    // Decoding the stream as a bitmap is the whole validation; any exception means
                    // the data is not a usable image. The stream stays open for the later save.
                    logoStream.LoadBitmapImageWithoutClosingStream();
                }
                catch (Exception e)
                {
                    _logger.Error(e.Message, e);
                    return false;
                }
            }

            return true;
        }

        private void SaveLogo(Stream logoStream, string filename)
        {
            try
            {
                // Rewinds the stream, since CheckLogo or other reads may have left it at the end;
                // a non-seekable stream throws here and the error is only logged.
                logoStream.Position = 0;

                ChunkService.Save(Path.Combine(ConfigurationFilePath, filename), logoStream);
            }
            catch (Exception e)
            {
                _logger.Error("Saving the site logo caused an error", e);
            }
        }

        private async Task SaveLogoAsync(Stream logoStream, string filename, CancellationToken cancellationToken)
        {
            try
            {
                logoStream.Position = 0;

                // Cancellation surfaces as an exception inside the try, so it is logged like any
                // other failure and the configuration save continues.
                await ChunkService.SaveAsync(Path.Combine(ConfigurationFilePath, filename), logoStream,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.Error("Saving the site logo caused an error", e);
            }
        }

        private void DeleteLogo(string filename)
        {
            try
            {
                ChunkService.Delete(Path.Combine(ConfigurationFilePath, filename));

                // The same filename is also removed from the media share's UNC path; if the first
                // delete throws, this second delete is skipped.
                ChunkService.Delete(Path.Combine(_mediaShare.UncPath, filename));
            }
            catch (Exception e)
            {
                _logger.Error("Deleting the site logo caused an error", e);
            }
        }

        private async Task DeleteLogoAsync(string filename, CancellationToken cancellationToken)
        {
            try
            {
                // Deletes the copy under the configuration directory; a cancellation is caught and
                // logged like any other error.
                await ChunkService.DeleteAsync(Path.Combine(ConfigurationFilePath, filename), cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.Error("Deleting the site logo caused an error", e);
            }
        }
    }
}
