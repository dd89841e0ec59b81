/*
 * MediaManager answers existence questions about media and returns media models by key, guid,
 * order id or import hash. Each query is built as an AndQueryList of field filters and handed to
 * the media base data service, with synchronous and asynchronous forms. Model lookups check the
 * caching strategy first and, on a miss, load the DTO and build the full model through
 * GetComplete, all under _lock. LoadTree is serialized per root node instead. The constructor
 * stores its dependencies and finishes by registering for notifications and events; Dispose
 * suppresses finalization and then calls Dispose(true).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Extensions.Threading;

namespace VelnoLin.Business.MediaManagement
{
    public sealed partial class MediaManager : IMediaManager, IMediaManagerInternal, IDisposable
    {
        #region Member Variables

        private readonly IFenterixContainer _container;
        private readonly IPatientManager _patientManager;
        private readonly IMediaManagerCachingStrategy _cachingStrategy;
        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly IMoveMediaDataService _moveMediaService;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaQueryDataService _mediaQueryDataService;
        private readonly Func<IViewsetQueryService> _viewsetQueryService;
        private readonly ILocker _locker;
        private readonly ILogger _logger;
        private readonly IMediaBaseDescriptorDataService _mediaBaseDescriptorDataService;
        private readonly Func<IMediaLoadedProcessor> _mediaLoadedProcessorFactory;
        private readonly IFenterixEventAggregator _eventAggregator;
        /// <summary>
        /// Guards the cache check and the database load in GetMediaModel,
        /// FindMediaModelForPatientByHash and InvalidateCache, so two threads cannot interleave a
        /// cache check, a load and an invalidation within these methods.
        /// </summary>
        private readonly object _lock = new object();
        private readonly object _snapshotLock = new object();
        /// <summary>
        /// Keyed by a model's root node and used only by LoadTree, so calls passing the same root
        /// node are serialized.
        /// </summary>
        private readonly ResourceBasedLock _loadTreeRootLock;

        private WeakEventSubscriptionManager _patientRelatedSubscriptions;
        private bool _isDisposed;
        private readonly Services.Notifications.Contract.INotificationSendingManager _notificationSendingManager;

        #endregion

        #region Construction, Initialization, Disposal


        /// <summary>
        /// Filters on the "Key" field and awaits the data service's asynchronous existence check;
        /// the Guid overload below does the same on the "Guid" field.
        /// </summary>
        public async Task<bool> DoesMediumExistAsync(int mediaId, CancellationToken cancellationToken)
        {
            var queryResult = new AndQueryList();
            queryResult.AddQueryEntry("Key", mediaId);
            return await _mediaBaseDataService.DoesMediumExistAsync(queryResult, cancellationToken);
        }

        public async Task<bool> DoesMediumExistAsync(Guid mediaGuid, CancellationToken cancellationToken)
        {
            var queryResult = new AndQueryList();
            queryResult.AddQueryEntry("Guid", mediaGuid);
            return await _mediaBaseDataService.DoesMediumExistAsync(queryResult, cancellationToken);
        }

        /// <summary>
        /// Both arguments must be non-null or ArgumentAssert throws. The two filters are ANDed, so
        /// the result is true only when a medium carries both this patient's key and this exact
        /// import hash.
        /// </summary>
        public async Task<bool> PatientHasMediaAsync(IPatientModel patientModel, string importHash, CancellationToken cancellationToken)
        {
            ArgumentAssert.NotNull(patientModel, nameof(patientModel));
            ArgumentAssert.NotNull(importHash, nameof(importHash));

            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientModel.Key, QueryOperator.Eq);
            query.AddQueryEntry(nameof(MediaBaseDto.ImportHash), importHash, QueryOperator.Eq);

            return await _mediaBaseDataService.DoesMediumExistAsync(query, cancellationToken);
        }

        public async Task<bool> PatientHasMediaOfTypeAsync(IPatientModel patientModel, string descriptorLogicalName, CancellationToken cancellationToken)
        {
            ArgumentAssert.NotNull(patientModel, nameof(patientModel));
            ArgumentAssert.NotNull(descriptorLogicalName, nameof(descriptorLogicalName));

            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientModel.Key, QueryOperator.Eq);
            // The dotted path filters on the related descriptor's LogicalName rather than on a
            // column of the medium itself.
            query.AddQueryEntry($"Descriptor.{nameof(MediaBaseDescriptorDto.LogicalName)}", descriptorLogicalName, QueryOperator.Eq);

            return await _mediaBaseDataService.DoesMediumExistAsync(query, cancellationToken);
        }

        /// <summary>
        /// Runs the synchronous TryGetMediaByOrderId on the thread pool. The token only prevents
        /// the work from starting; once the lookup is running it is not observed.
        /// </summary>
        public async Task<IScanModel> TryGetMediaByOrderIdAsync(int orderId, CancellationToken cancellationToken)
        {
            return await Task.Run(() => TryGetMediaByOrderId(orderId), cancellationToken);
        }

        /// <summary>
        /// Dependencies are stored first. The logger is created for the runtime type, and the weak
        /// subscription manager is bound to this instance and the event aggregator.
        /// </summary>
        public MediaManager(
            IFenterixContainer container,
            IPatientManager patientManager,
            ILocker locker,
            IMediaManagerCachingStrategy cachingStrategy,
            IMediaBaseDataService mediaBaseDataService,
            IMoveMediaDataService moveMediaService,
            IMediaSummaryGateway mediaSummaryGateway,
            IMediaQueryDataService mediaQueryDataService,
            Func<IViewsetQueryService> viewsetQueryService,
            Func<IMediaLoadedProcessor> mediaLoadedProcessorFactory,
            Tools.Extensions.Events.Contracts.IFenterixEventAggregator eventAggregator,
            VelnoLin.Tools.Extensions.Logging.Contracts.ILoggerService loggerService,
            VelnoLin.Services.Notifications.Contract.INotificationSendingManager notificationSendingManager,
            VelnoLin.Data.MediaManagement.Contracts.IMediaBaseDescriptorDataService mediaBaseDescriptorDataService)
        {
            _container = container;

            _patientManager = patientManager;
            _locker = locker;
            _cachingStrategy = cachingStrategy;
            _mediaBaseDataService = mediaBaseDataService;
            _moveMediaService = moveMediaService;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaQueryDataService = mediaQueryDataService;
            _viewsetQueryService = viewsetQueryService;
            _eventAggregator = eventAggregator;
            _notificationSendingManager = notificationSendingManager;
            _logger = loggerService.GetLogger(GetType());
            _patientRelatedSubscriptions = new WeakEventSubscriptionManager(this, _eventAggregator);

            _mediaBaseDescriptorDataService = mediaBaseDescriptorDataService;
            _mediaLoadedProcessorFactory = mediaLoadedProcessorFactory;
            _loadTreeRootLock = new ResourceBasedLock();
            this._notificationSendingManager = notificationSendingManager;
            // Runs last, so any handler it registers sees every field already assigned.
            RegisterAtNotificationsAndEvents();
        }
        /// <summary>
        /// Finalization is suppressed before Dispose(true) runs, so it stays suppressed even if
        /// Dispose(true) throws.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);

            Dispose(true);
        }

        #endregion

        #region Methods


        public IMediaBaseModel LoadTree(IMediaBaseModel mediaBaseModel)
        {

            // mediaBaseModel.RootNode is the lock key. Loads of different models that share a root
            // node wait for each other, while LoadTreeFunction does the actual work.
            return _loadTreeRootLock.SerializeCallForResource(mediaBaseModel.RootNode, () =>
            {

                return LoadTreeFunction(mediaBaseModel);
            });
        }

        /// <summary>
        /// All three preconditions are checked before anything changes. The child must have no
        /// parent and be unsaved, and the target must be saved. Otherwise a
        /// FenterixInvalidOperationException is thrown and the tree is left untouched.
        /// </summary>
        public void Attach(IExtensionMediaModel child, IMediaBaseModel target)
        {
            if (child.ParentNode != null)
                throw new FenterixInvalidOperationException("Cannot attach MBM because the child already has a parent.");

            if (child.IsSaved())
                throw new FenterixInvalidOperationException("Cannot attach MBM because the child is already saved.");

            if (target.IsTransient())
                throw new FenterixInvalidOperationException("Cannot attach MBM because the target is not saved.");

            ((INewMediaBaseModel)target).AddChild(child);
            // Runs after AddChild, so the preview is created or refreshed with the child already
            // in the target's tree. Nothing is persisted here.
            child.CreateOrRefreshPreviewImage();

            // note : save/call rules is called later, client must call save
        }

        /// <summary>
        /// Synchronous counterpart of PatientHasMediaAsync, with the same null checks and the same
        /// two ANDed filters.
        /// </summary>
        public bool PatientHasMedia(IPatientModel patientModel, string importHash)
        {
            ArgumentAssert.NotNull(patientModel, nameof(patientModel));
            ArgumentAssert.NotNull(importHash, nameof(importHash));

            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientModel.Key, QueryOperator.Eq);
            query.AddQueryEntry(nameof(MediaBaseDto.ImportHash), importHash, QueryOperator.Eq);

            return _mediaBaseDataService.DoesMediumExist(query);
        }

        /// <summary>
        /// Synchronous counterpart of PatientHasMediaOfTypeAsync, matching patient key and
        /// descriptor logical name.
        /// </summary>
        public bool PatientHasMediaOfType(IPatientModel patientModel, string descriptorLogicalName)
        {
            ArgumentAssert.NotNull(patientModel, nameof(patientModel));
            ArgumentAssert.NotNull(descriptorLogicalName, nameof(descriptorLogicalName));

            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientModel.Key, QueryOperator.Eq);
            query.AddQueryEntry($"Descriptor.{nameof(MediaBaseDescriptorDto.LogicalName)}", descriptorLogicalName, QueryOperator.Eq);

            return _mediaBaseDataService.DoesMediumExist(query);
        }


        /// <summary>
        /// Passes the guid list and patient guid straight to the media query data service.
        /// </summary>
        public bool DoesPatientBelongToMediaList(IList<Guid> mediaGuidList, Guid patientGuid)
        {
            return _mediaQueryDataService.DoesPatientBelongToMediaList(mediaGuidList, patientGuid);
        }

        public bool DoesMediumExist(int mediaId)
        {
            var query = new AndQueryList();
            query.AddQueryEntry("Key", mediaId);
            return _mediaBaseDataService.DoesMediumExist(query);
        }

        public bool DoesMediumExist(Guid mediaGuid)
        {
            var query = new AndQueryList();
            query.AddQueryEntry("Guid", mediaGuid);
            return _mediaBaseDataService.DoesMediumExist(query);
        }

        /// <summary>
        /// Looks for scan-category media with this order id. No match returns null. Several
        /// distinct ids are logged and the first in the returned order is used. For example, ids 7,
        /// 7, 9 become 7, 9 after Distinct, the log lists "7, 9", and the model for 7 is loaded.
        /// </summary>
        public IScanModel TryGetMediaByOrderId(int orderId)
        {
            var queryList = new AndQueryList();
            queryList.AddQueryEntry("OrderId", orderId, QueryOperator.Eq);
            queryList.AddQueryEntry($"Descriptor.{nameof(MediaBaseDescriptorDto.Category)}", MediaCategory.Scan, QueryOperator.Eq);

            var mediaIds = _mediaBaseDataService.GetIds(queryList).Distinct().ToArray();
            if (!mediaIds.Any())
            {
                return null;
            }

            if (mediaIds.Length > 1)
            {
                _logger.Info($"For the order with id #{orderId}, more than one media id was found: {string.Join(", ", mediaIds.Select(x => x.ToString()))}");
            }

            var mediaId = mediaIds.First();
            // GetMediaModel uses an as-cast, so this also returns null when the medium for that id
            // is not an IScanModel.
            return GetMediaModel<IScanModel>(mediaId);
        }

        /// <summary>
        /// Uses the same order id and scan-category filters as TryGetMediaByOrderId, but only tests
        /// whether any id comes back and loads no model.
        /// </summary>
        public bool IsScanModelAvailableForOrderId(int orderId)
        {
            var queryList = new AndQueryList();
            queryList.AddQueryEntry("OrderId", orderId, QueryOperator.Eq);
            queryList.AddQueryEntry($"Descriptor.{nameof(MediaBaseDescriptorDto.Category)}", MediaCategory.Scan, QueryOperator.Eq);

            var mediaIds = _mediaBaseDataService.GetIds(queryList);
            return mediaIds.Any();
        }

        /// <summary>
        /// Chunkify(500) batches the keys, and each batch becomes one In query via
        /// DoGetGuidsByKeys. The guids of all batches are concatenated in batch order into a single
        /// list.
        /// </summary>
        public IList<Guid> GetGuidsByKeys(IEnumerable<int> mediaKeys)
        {
            return mediaKeys
                .Chunkify(500)
                .SelectMany(DoGetGuidsByKeys)
                .ToList();
        }

        /// <summary>
        /// ToList forces each batch's query to run inside this call rather than later during
        /// enumeration.
        /// </summary>
        private IEnumerable<Guid> DoGetGuidsByKeys(IEnumerable<int> mediaKeys)
        {
            var queryList = new AndQueryList();
            queryList.AddQueryEntry("Key", mediaKeys, QueryOperator.In);
            return _mediaBaseDataService.GetGuids(queryList)
                .ToList();
        }

        /// <summary>
        /// An empty guid is rejected. A cached model is returned as is; otherwise the DTO is loaded
        /// by guid and GetComplete builds the whole model. The as-cast yields null instead of
        /// throwing when the model is not of the requested type.
        /// </summary>
        public TMediaModelType GetMediaModel<TMediaModelType>(Guid mediaGuid) where TMediaModelType : class, IMediaBaseModel
        {
            lock (_lock)
            {
                ArgumentAssert.NotEmptyGuid(mediaGuid, nameof(mediaGuid));

                var inMemoryMediaBaseModel = _cachingStrategy.TryGetCachedModel(mediaGuid);
                if (inMemoryMediaBaseModel == null) //Load complete Tree from the database
                {
                    var mediaBaseDto = _mediaBaseDataService.GetByGuid(mediaGuid);
                    inMemoryMediaBaseModel = GetComplete(mediaBaseDto);
                }
                return inMemoryMediaBaseModel as TMediaModelType;
            }
        }

        /// <summary>
        /// Same flow as the guid overload, but the id must pass InRangeOfAKey and the cache and
        /// database are searched by key.
        /// </summary>
        public TMediaModelType GetMediaModel<TMediaModelType>(int mediaId) where TMediaModelType : class, IMediaBaseModel
        {
            lock (_lock)
            {
                ArgumentAssert.InRangeOfAKey(mediaId, nameof(mediaId));

                var inMemoryMediaBaseModel = _cachingStrategy.TryGetCachedModel(mediaId);
                if (inMemoryMediaBaseModel == null) //Load complete Tree from the database
                {
                    var mediaBaseDto = _mediaBaseDataService.GetByKey(mediaId);
                    inMemoryMediaBaseModel = GetComplete(mediaBaseDto);
                }
                return inMemoryMediaBaseModel as TMediaModelType;
            }
        }

        /// <summary>
        /// The import hash must be non-empty. The cache is searched by hash first, then the
        /// database, with everything done under _lock like the other model lookups.
        /// </summary>
        public TMediaModelType FindMediaModelForPatientByHash<TMediaModelType>(IPatientModel patientModel, string importHash)
            where TMediaModelType : class, IMediaBaseModel
        {
            lock (_lock)
            {
                Assertion.NotNull(patientModel, nameof(patientModel));
                Assertion.NotNullOrEmpty(importHash, nameof(importHash));


                var inMemoryMediaBaseModel = _cachingStrategy.TryGetCachedModel(importHash);

                // A cached model with the same hash but a different patient is ignored, and the
                // lookup falls through to the database query for this patient.
                if (inMemoryMediaBaseModel != null && inMemoryMediaBaseModel.RootNode.Patient.Guid == patientModel.Guid)
                {
                    return inMemoryMediaBaseModel as TMediaModelType;
                }

                // A key of 0 returns null without querying the database.
                if (patientModel.Key == 0)
                {
                    //Means that the patient has not been saved to the database yet, so we won't find any media yet.
                    return default;
                }

                //Load complete Tree from the database
                var queryList = new AndQueryList();
                queryList.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientModel.Key, QueryOperator.Eq);
                queryList.AddQueryEntry(nameof(MediaBaseDto.ImportHash), importHash, QueryOperator.Eq);
                // Only the first returned DTO is turned into a complete model; an empty result
                // gives null.
                var result = _mediaBaseDataService.SearchMediaBaseDtos(queryList, 0, 0);

                return (result.Any()
                        ? GetComplete(result.First())
                        : null) as
                    TMediaModelType;
            }
        }

        /// <summary>
        /// Flattens the tree and collects the media summary guid of every node, so the root and all
        /// its descendants leave the cache in one call.
        /// </summary>
        public void InvalidateCache(IRootTreeNode<IMediaSummary> rootNode)
        {
            lock (_lock)
                _cachingStrategy.RemoveModels(rootNode.Flatten().Select(x => x.MediaSummary.Guid).ToList());
        }

        /// <summary>
        /// Removes exactly the given guids from the cache, under the same lock as the lookups.
        /// </summary>
        public void InvalidateCache(IEnumerable<Guid> guids)
        {
            lock (_lock)
                _cachingStrategy.RemoveModels(guids);
        }

        #endregion
    }
}
