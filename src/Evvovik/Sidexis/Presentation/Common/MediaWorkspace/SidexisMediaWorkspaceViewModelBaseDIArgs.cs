/*
 * Holds the services a media workspace view model needs and hands them back through read-only
 * getters. The constructor keeps each service reference in a readonly field, except the logger,
 * which it obtains from the logger service for this object's runtime type. Nothing changes the
 * fields after construction, so every getter returns the same reference for the bundle's lifetime.
 * Dependency wiring only has to build this one object, and derived view models read from it what
 * they need.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    /// <summary>
    /// Bundles the dependencies of the media workspace view model base so derived view models pass
    /// one argument instead of thirteen.
    /// </summary>
    public class SidexisMediaWorkspaceViewModelBaseDIArgs
    {
        /// <summary>
        /// Readonly fields plus getter-only properties mean a view model receiving this bundle
        /// cannot swap a service; a different service set needs a new bundle.
        /// </summary>
        private readonly IPrintWorkflow _printWorkflow;
        private readonly IPanoramaRegionEditorCapability _panoramaRegionEditorCapability;
        private readonly ITransferFunctionEditorCapability _transferFunctionEditorCapability;
        private readonly IOrderManager _orderManager;
        private readonly IPatientManager _patientManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly INotifyPropertyChangedListener _npcListener;
        private readonly IMediaFrameViewModelFactory _viewModelFactory;
        private readonly IOrderProcessor _orderProcessor;
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Unlike the other fields, this is not a constructor argument; it is derived from the
        /// logger service during construction.
        /// </summary>
        private readonly ILogger _logger;
        private readonly IViewsetRepository _viewsetRepository;
        private readonly IConfirmMessageController _confirmMessageController;

        /// <summary>
        /// Internal getters limit these services to this assembly; only the media manager, viewset
        /// repository and confirm message controller are public.
        /// </summary>
        internal IOrderManager OrderManager
        {
            // Each getter returns the stored reference unchanged, so a null passed to the
            // constructor surfaces here as null rather than failing when the bundle is built.
            get { return _orderManager; }
        }

        internal IPrintWorkflow PrintWorkflow
        {
            get { return _printWorkflow; }
        }

        internal IPanoramaRegionEditorCapability PanoramaRegionEditorCapability
        {
            get { return _panoramaRegionEditorCapability; }
        }

        internal ITransferFunctionEditorCapability TransferFunctionEditorCapability
        {
            get { return _transferFunctionEditorCapability; }
        }

        internal ILogger Logger
        {
            get { return _logger; }
        }

        internal IPatientManager PatientManager
        {
            get { return _patientManager; }
        }

        internal IWorkflowManager WorkflowManager
        {
            get { return _workflowManager; }
        }

        internal INotifyPropertyChangedListener NpcListener
        {
            get { return _npcListener; }
        }

        internal IMediaFrameViewModelFactory ViewModelFactory
        {
            get { return _viewModelFactory; }
        }

        internal IOrderProcessor OrderProcessor
        {
            get { return _orderProcessor; }
        }

        /// <summary>
        /// These three have public getters, so code outside this assembly that receives the bundle
        /// can reach them, while the internal ones stay hidden.
        /// </summary>
        public IMediaManager MediaManager
        {
            get { return _mediaManager; }
        }

        public IViewsetRepository ViewsetRepository
        {
            get { return _viewsetRepository; }
        }

        public IConfirmMessageController ConfirmMessageController
        {
            get { return _confirmMessageController; }
        }

        /// <summary>
        /// The logger is made from the service for this type, so a null logger service throws here;
        /// every other argument is stored as given, with no null check.
        /// </summary>
        public SidexisMediaWorkspaceViewModelBaseDIArgs(ILoggerService loggerService, IPrintWorkflow printWorkflow, IPanoramaRegionEditorCapability panoramaRegionEditorCapability, ITransferFunctionEditorCapability transferFunctionEditorCapability, IOrderManager orderManager, IPatientManager patientManager, IWorkflowManager workflowManager, INotifyPropertyChangedListener npcListener, IMediaFrameViewModelFactory viewModelFactory, IOrderProcessor orderProcessor, IMediaManager mediaManager, IViewsetRepository viewsetRepository, IConfirmMessageController confirmMessageController)
        {
            // GetType returns the runtime type, so a subclass gets a logger named after itself
            // rather than this class.
            _logger = loggerService.GetLogger(GetType());
            // These assignments run after the logger is obtained, so if GetLogger throws, the
            // constructor stops there and no bundle is produced.
            _printWorkflow = printWorkflow;
            _panoramaRegionEditorCapability = panoramaRegionEditorCapability;
            _transferFunctionEditorCapability = transferFunctionEditorCapability;
            _orderManager = orderManager;
            _patientManager = patientManager;
            _workflowManager = workflowManager;
            _npcListener = npcListener;
            _viewModelFactory = viewModelFactory;
            _orderProcessor = orderProcessor;
            _mediaManager = mediaManager;
            _viewsetRepository = viewsetRepository;
            // No copy is made, so bundles built from the same service instances share them, and a
            // stateful service's changes show up through every bundle holding it.
            _confirmMessageController = confirmMessageController;
        }
    }
}
