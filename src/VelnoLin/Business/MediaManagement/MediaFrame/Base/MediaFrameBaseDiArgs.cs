/*
 * Bundles the services a media frame needs into one constructor argument, so derived frames hand
 * MediaFrameBase a single object. The arguments are stored as given, with no null checks, and
 * exposed only through internal getters, so code outside this assembly can build the bundle but
 * cannot read from it.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    public class MediaFrameBaseDIArgs
    {
        private readonly IMediaManager _mediaManager;
        private readonly INamespaceRepository _namespaceRepository;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IFilterLocator _filterLocator;
        private readonly ILoggerService _loggerService;
        private readonly IFenterixCategorizedConfiguration _fenterixCategorizedConfiguration;
        private readonly IFenterixEventAggregator _eventAggregator;

        /// <summary>
        /// Any argument may be null here; MediaFrameBase copes with a null logger service by
        /// leaving its logger null.
        /// </summary>
        public MediaFrameBaseDIArgs(IMediaManager mediaManager, INamespaceRepository namespaceRepository, Func<IProgressSequence> progressSequenceFactory, IFilterLocator filterLocator, ILoggerService loggerService, IFenterixCategorizedConfiguration fenterixCategorizedConfiguration, IFenterixEventAggregator eventAggregator)
        {
            _mediaManager = mediaManager;
            _namespaceRepository = namespaceRepository;
            _progressSequenceFactory = progressSequenceFactory;
            _filterLocator = filterLocator;
            _loggerService = loggerService;
            _fenterixCategorizedConfiguration = fenterixCategorizedConfiguration;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Internal getters, readable only within this assembly, where MediaFrameBase uses the
        /// media manager, filter locator, logger service and progress factory.
        /// </summary>
        internal IMediaManager MediaManager => _mediaManager;

        internal INamespaceRepository NamespaceRepository => _namespaceRepository;

        internal IFilterLocator FilterLocator => _filterLocator;

        internal ILoggerService LoggerService => _loggerService;

        internal IFenterixEventAggregator EventAggregator => _eventAggregator;

        internal Func<IProgressSequence> ProgressSequenceFactory => _progressSequenceFactory;

        internal IFenterixCategorizedConfiguration FenterixCategorizedConfiguration => _fenterixCategorizedConfiguration;
    }
}
