/*
 * Bundles eleven services into one object, so a workspace type can take a single constructor
 * argument instead of eleven separate dependencies. The constructor copies each argument into a
 * readonly field, and each field is read back through a matching property. All properties except
 * MediaSessionManager are internal, so code in other assemblies can read only the session manager.
 * No argument is checked, so whatever the container supplies, null included, is handed on
 * unchanged to whoever reads the property.
 */
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Memory.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Passes media workspace dependencies
    /// </summary>
    public class MediaWorkspaceBaseDIArgs
    {
        /// <summary>
        /// Readonly and set only in the constructor, so the set of services an instance carries
        /// cannot change after it is built.
        /// </summary>
        private readonly ILoggerService _loggerService;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly INamespaceRepository _namespaceRepository;
        private readonly IMediaFrameFactory _mediaFrameFactory;
        private readonly IMediaFrameModelRenderService _renderService;
        private readonly IImageViewExportProviderRegistrar _imageViewExportProviderRegistrar;
        private readonly IMemoryInfo _memoryInfo;
        private readonly IMediaBaseModelToSummaryHelper _baseToSummaryHelper;
        private readonly IFenterixCommandManager _fenterixCommandManager;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly ILocker _locker;

        /// <summary>
        /// The parameter order differs from the field order: locker comes fifth, between the frame
        /// factory and the render service. A caller passing arguments by position must follow this
        /// list, because several neighbouring parameters are distinct interfaces and a swap would
        /// fail to compile only where the types differ.
        /// </summary>
        public MediaWorkspaceBaseDIArgs(
            ILoggerService loggerService,
            IFenterixEventAggregator eventAggregator,
            INamespaceRepository namespaceRepository, 
            IMediaFrameFactory mediaFrameFactory, 
            ILocker locker, 
            IMediaFrameModelRenderService renderService, 
            IImageViewExportProviderRegistrar imageViewExportProviderRegistrar,
            IMemoryInfo memoryInfo,
            IMediaBaseModelToSummaryHelper baseToSummaryHelper,
            IFenterixCommandManager fenterixCommandManager,
            IMediaSessionManager mediaSessionManager)
        {
            _loggerService = loggerService;
            _eventAggregator = eventAggregator;
            _namespaceRepository = namespaceRepository;
            _mediaFrameFactory = mediaFrameFactory;
            _locker = locker;
            _renderService = renderService;
            _imageViewExportProviderRegistrar = imageViewExportProviderRegistrar;
            _memoryInfo = memoryInfo;
            _baseToSummaryHelper = baseToSummaryHelper;
            _fenterixCommandManager = fenterixCommandManager;
            _mediaSessionManager = mediaSessionManager;
        }

        /// <summary>
        /// Internal, so these services are visible only inside this assembly.
        /// </summary>
        internal ILoggerService LoggerService => _loggerService;
        internal IMemoryInfo MemoryInfo => _memoryInfo;
        internal IImageViewExportProviderRegistrar ImageViewExportProviderRegistrar => _imageViewExportProviderRegistrar;
        internal IMediaFrameModelRenderService RenderService => _renderService;
        internal ILocker Locker => _locker;
        internal IMediaFrameFactory MediaFrameFactory => _mediaFrameFactory;
        internal INamespaceRepository NamespaceRepository => _namespaceRepository;
        internal IFenterixEventAggregator EventAggregator => _eventAggregator;
        internal IMediaBaseModelToSummaryHelper BaseToSummaryHelper => _baseToSummaryHelper;
        internal IFenterixCommandManager CommandManager => _fenterixCommandManager;
        /// <summary>
        /// The only public accessor, and therefore the only service that code outside the assembly
        /// can reach through this object.
        /// </summary>
        public IMediaSessionManager MediaSessionManager => _mediaSessionManager;
    }
}
