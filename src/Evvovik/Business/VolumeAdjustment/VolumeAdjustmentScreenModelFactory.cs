/*
 * Creates volume adjustment screen models. The constructor receives the shared services once, and
 * Create passes them, with the volume and processing token of one request, to a new
 * VolumeAdjustmentScreenModel.
 */
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.VolumeAdjustment
{
    /// <summary>
    /// Each Create call builds a new, separate screen model, and the factory keeps no per-session
    /// state, so one instance can serve many requests.
    /// </summary>
    public class VolumeAdjustmentScreenModelFactory : IVolumeAdjustmentScreenModelFactory
    {
        private readonly ILoggerService _loggerService;
        private readonly ILayoutManager _layoutManager;
        private readonly IFenterixCategorizedConfiguration _configuration;
        private readonly ISidexisMediaFrameFactory _mediaFrameFactory;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly ILockManager _lockManager;
        private readonly IMediaLockHelper _mediaLockHelper;
        private readonly IWorkflowManager _workflowManager;

        public VolumeAdjustmentScreenModelFactory(
            ILoggerService loggerService,
            ILayoutManager layoutManager,
            IFenterixCategorizedConfiguration configuration,
            ISidexisMediaFrameFactory mediaFrameFactory,
            IFenterixEventAggregator eventAggregator,
            ILockManager lockManager,
            IMediaLockHelper mediaLockHelper,
            IWorkflowManager workflowManager)
        {
            _loggerService = loggerService;
            _layoutManager = layoutManager;
            _configuration = configuration;
            _mediaFrameFactory = mediaFrameFactory;
            _eventAggregator = eventAggregator;
            _lockManager = lockManager;
            _mediaLockHelper = mediaLockHelper;
            _workflowManager = workflowManager;
        }

        /// <summary>
        /// The new screen model completes the given token with success or cancellation. Because its
        /// constructor tries to lock the volume and cancels the token when that fails, a caller can
        /// see a cancellation before Create returns.
        /// </summary>
        public IVolumeAdjustmentScreenModel Create(IVolumeModel volume, ProcessingToken<PanoramaRegionEditorResult> processingToken)
        {
            // The arguments follow the screen model's own parameter order, which differs from this
            // factory's constructor order.
            return new VolumeAdjustmentScreenModel(_loggerService, _layoutManager, _workflowManager, _configuration, _mediaFrameFactory,
                _eventAggregator, volume, processingToken, _lockManager, _mediaLockHelper);
        }
    }
}
