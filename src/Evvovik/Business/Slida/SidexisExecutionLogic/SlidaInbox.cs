using System;
using System.IO;
using System.Text;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.TokenProcessors;

namespace Evvovik.Business.Slida.SidexisExecutionLogic
{
    /// <summary>
    /// The SLIDA mailbox file of this station (its SLIDA configuration names it): the tokens that the practice software
    /// writes into it are read, validated and processed when the inbox starts and whenever the file changes.
    /// </summary>
    public sealed class SlidaInbox : IDisposable
    {
        private const int DefaultCodePage = 1252;
        private const int FileOpenMaxTries = 10;

        private readonly IFenterixCategorizedConfiguration _configuration;
        private readonly TokenProcessingContext _context;
        private readonly IFenterixContainer _container;
        private readonly object _processing = new object();
        private SlidaBinaryFileProtocolProcessor _processor;
        private FileSystemWatcher _watcher;

        public SlidaInbox(IFenterixCategorizedConfiguration configuration, ITokenProcessingLogger logger, ITokenProcessingPatient patient,
            ITokenProcessingMedia media, ITokenProcessingWorkflow workflow, ITokenProcessingOrder order, IFenterixContainer container)
        {
            _configuration = configuration;
            _container = container;
            _context = new TokenProcessingContext { Logger = logger, Patient = patient, Media = media, Workflow = workflow, Order = order };
        }

        /// <summary>
        /// Starts watching the mailbox file; without a mailbox file in the configuration SLIDA input is off.
        /// </summary>
        public void Start(string stationName)
        {
            var slidaConfiguration = _configuration.LoadStationSpecificConfigurationFor<SlidaConfiguration>();
            if (string.IsNullOrWhiteSpace(slidaConfiguration.MailboxFile))
            {
                _context.Logger.LogInfo("No SLIDA mailbox file is configured for this station.");
                return;
            }

            _context.Configuration = new SlidaProcessingConfiguration(slidaConfiguration);
            _context.SlidaEncoding = Encoding.GetEncoding(int.TryParse(slidaConfiguration.EncodingPage, out var codePage) ? codePage : DefaultCodePage);
            _processor = new SlidaBinaryFileProtocolProcessor(_context, stationName, FileOpenMaxTries, _container);

            var mailbox = slidaConfiguration.MailboxFile;
            _watcher = new FileSystemWatcher(Path.GetDirectoryName(mailbox), Path.GetFileName(mailbox))
            {
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName
            };
            _watcher.Changed += (sender, args) => Process();
            _watcher.Created += (sender, args) => Process();
            _watcher.EnableRaisingEvents = true;

            Process();
        }

        /// <summary>
        /// Processes the tokens in the mailbox file, one run at a time.
        /// </summary>
        public void Process()
        {
            lock (_processing)
            {
                if (_processor == null || !File.Exists(_context.Configuration.GetMailboxFileName()))
                {
                    return;
                }

                _watcher.EnableRaisingEvents = false;
                try
                {
                    _processor.Process();
                }
                catch (Exception exception)
                {
                    _context.Logger.LogError("SLIDA input could not be processed: " + exception.Message);
                }

                _watcher.EnableRaisingEvents = true;

                _processor.ProcessingInfos.ForEach(_context.Logger.LogInfo);
                _processor.ProcessingWarnings.ForEach(_context.Logger.LogWarn);
                _processor.ProcessingErrors.ForEach(_context.Logger.LogError);
            }
        }

        public void Dispose()
        {
            lock (_processing)
            {
                _watcher?.Dispose();
                _processor = null;
            }
        }
    }
}
