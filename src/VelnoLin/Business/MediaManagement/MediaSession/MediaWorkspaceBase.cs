/*
 * Abstract base for a patient workspace that holds media frames and keeps a derived list of the
 * media those frames are rooted in: every change to the frame list raises change notifications and
 * rebuilds the media list through UpdateMedia. It tracks a current frame, forwarding that frame's
 * property changes and selection changes through the event aggregator. ToDto and FromDto save and
 * rebuild the workspace; during a restore each frame type is resolved by name, frames are handed
 * to the subclass's RestoreFrames, and the current-frame metadata is applied only after a fully
 * successful restore. The workspace registers as an image-export provider when constructed,
 * unregisters in OnClosing, and OnClosed clears both lists and publishes one closed event per
 * media tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using static VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using static VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using static VelnoLin.Business.MediaManagement.Contracts.Events.MediaFramePropertyChangedEvents;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Memory.Contracts;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Represents one workspace for a single patient (media contained in a single workspace always must be
    /// bound to exactly one patient!). Therefore a patient might have multiple media workspaces.
    /// </summary>
    public abstract class MediaWorkspaceBase : NotifyPropertyChangedBase, IMediaWorkspaceModelInternal, IImageViewExportProvider
    {
        /// <summary>
        /// Single shared rejection that CanRemoveQuery returns when a requested frame is not in
        /// this workspace; being static, it is built once for all instances.
        /// </summary>
        private static readonly IEnumerable<QueryRejection> _frameNotContained =
            new QueryRejection("MediaFrame is not contained in Workspace").AsEnumerable();

        // services
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IMediaFrameFactory _mediaFrameFactory;
        private readonly IMediaFrameModelRenderService _renderService;
        private readonly IImageViewExportProviderRegistrar _imageViewExportProviderRegistrar;
        private readonly IMediaBaseModelToSummaryHelper _baseToSummaryHelper;
        private readonly IMemoryInfo _memoryInfo;

        // backing
        private readonly ChangeActionList<IMediaFrameModel> _frames;
        /// <summary>
        /// Derived from the frames' MediaRoot values by UpdateMedia, which runs after every change
        /// to _frames.
        /// </summary>
        private readonly ChangeActionList<IMediaBaseModel> _media;
        /// <summary>
        /// Cleared and refilled on each ToDto call, and this same list object is passed to the
        /// returned persistence bag.
        /// </summary>
        private readonly List<MediaFramePersistenceBag> _persistedFrames;


        private string _logicalTypeName;
        private string _logicalCategoryName;
        private IMediaFrameModel _currentMediaFrame;
        private string _title;
        private DateTime _creationTimeStamp;

        #region MetaDataMapper

        /// <summary>
        /// Replaced with a fresh mapper by DefineMapV1 when InitializeMapper runs.
        /// </summary>
        private static GenericTypeMapper metaDataMapper = new GenericTypeMapper();

        [MapperAttribute]
        public static GenericTypeMapper MetaDataMapper
        {
            get { return metaDataMapper; }
            private set { metaDataMapper = value; }
        }

        #endregion

        // name reference used during serialization
        private readonly Dictionary<string, string> typeNameMigrationMap = new Dictionary<string, string>
        {
            {
                "VelnoLin.Business.Model.MediaFrame.MediaFrameRasterImageModel, VelnoLin.Business.Model",
                "MediaFrameRasterImageModel"
            },
            {
                "VelnoLin.Business.Model.MediaFrame.MediaFrameVol3DModel, VelnoLin.Business.Model",
                "MediaFrameVol3DModel"
            },
            {
                "VelnoLin.Business.Model.MediaFrame.MediaFrameVolPanoramaModel, VelnoLin.Business.Model",
                "MediaFrameVolPanoramaModel"
            },
            {
                "VelnoLin.Business.Model.MediaFrame.MediaFrameVolSliceCurvedModel, VelnoLin.Business.Model",
                "MediaFrameVolSliceCurvedModel"
            },
            {
                "VelnoLin.Business.Model.MediaFrame.MediaFrameVolSliceModel, VelnoLin.Business.Model",
                "MediaFrameVolSliceModel"
            },
            {
                "VelnoLin.Business.Model.MediaFrame.MediaFrameVolThickSliceModel, VelnoLin.Business.Model",
                "MediaFrameVolThickSliceModel"
            }
        };

        #region Constructor

        /// <summary>
        /// Fields are assigned before the provider registration at the end, so the workspace is
        /// fully set up when the registrar receives it.
        /// </summary>
        protected MediaWorkspaceBase(MediaWorkspaceBaseDIArgs diArgs, string logicalTypeName, string logicalCategoryName,
            string title)
        {
            Locker = diArgs.Locker;
            _imageViewExportProviderRegistrar = diArgs.ImageViewExportProviderRegistrar;
            _memoryInfo = diArgs.MemoryInfo;
            _renderService = diArgs.RenderService;
            _eventAggregator = diArgs.EventAggregator;
            MixinContainer = new MixinContainer(this);
            _mediaFrameFactory = diArgs.MediaFrameFactory;
            _baseToSummaryHelper = diArgs.BaseToSummaryHelper;
            MediaSessionManager = diArgs.MediaSessionManager;

            // Each new instance gets its own identity; FromDto later overwrites it with the
            // persisted Guid.
            Guid = Guid.NewGuid();
            CreationTimeStamp = DateTime.Now;
            LoggerService = diArgs.LoggerService;
            // Logger is obtained for the runtime type, so messages carry the concrete workspace
            // class rather than this base class.
            Logger = LoggerService.GetLogger(GetType());

            FenterixCommandManager = diArgs.CommandManager;

            // Export view info is computed from the frames, so a frame change also announces
            // ExportableImageViewInfo, then rebuilds Media from the new frame set.
            _frames = new ChangeActionList<IMediaFrameModel>(() =>
            {
                RaisePropertyChanged(nameof(MediaFrames));
                RaisePropertyChanged(nameof(ExportableImageViewInfo));
                UpdateMedia();
            });

            _media = new ChangeActionList<IMediaBaseModel>(() => RaisePropertyChanged(nameof(Media)));
            _logicalTypeName = logicalTypeName;
            _logicalCategoryName = logicalCategoryName;
            _title = title;

            _persistedFrames = new List<MediaFramePersistenceBag>();

            // Undone by UnregisterProvider in OnClosing.
            _imageViewExportProviderRegistrar.RegisterProvider(this);
        }

        #endregion

        #region Properties

        public virtual string LogicalCategoryName
        {
            // Reads and writes of the string fields share Lock, but notifications are raised after
            // the lock is released, so handler code never runs while the lock is held.
            get { lock (Lock) return _logicalCategoryName; }
            protected set
            {
                lock (Lock)
                {
                    if (_logicalCategoryName == value) return;
                    _logicalCategoryName = value;
                }

                RaisePropertyChanged(nameof(LogicalCategoryName));
            }
        }

        public virtual string LogicalTypeName
        {
            get { lock (Lock) return _logicalTypeName; }
            protected set
            {
                // Returning from inside the lock when the value is unchanged also skips the
                // notification below.
                lock (Lock)
                    if (_logicalTypeName == value) return;
                    else
                        _logicalTypeName = value;
                RaisePropertyChanged(nameof(LogicalTypeName));
            }
        }

        public virtual string Title
        {
            get { lock (Lock) return _title; }
            set
            {
                lock (Lock)
                    if (_title == value) return;
                    else
                        _title = value;

                RaisePropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Unlike the string properties, this neither locks nor raises a change notification.
        /// </summary>
        public DateTime CreationTimeStamp
        {
            get { return _creationTimeStamp; }
            protected set
            {
                if (_creationTimeStamp == value) return;
                _creationTimeStamp = value;
            }
        }

        public MixinContainer MixinContainer { get; }

        public IMediaSessionManager MediaSessionManager { get; }

        /// <summary>
        /// Read-only view for callers; subclasses change the list through MediaFramesInternal.
        /// </summary>
        public IFenterixReadOnlyList<IMediaFrameModel> MediaFrames => _frames;

        public IFenterixReadOnlyList<IMediaBaseModel> Media => _media;

        public IMediaFrameModel CurrentMediaFrame
        {
            get { lock (Lock) return _currentMediaFrame; }
            set
            {
                // Previous frame is kept so the subclass hook and the published event can report
                // both the old and the new selection.
                var oldCurrentMediaFrameModel = _currentMediaFrame;

                lock (Lock)
                {
                    // Setting the same frame again does nothing: no handler rewiring, hook,
                    // notification or event.
                    if (_currentMediaFrame == value)
                        return;

                    // Null clears the selection; any non-null frame must already be in
                    // MediaFrames, otherwise the setter throws and nothing changes.
                    if (value != null && !MediaFrames.Contains(value))
                        throw new FenterixInvalidArgumentException("Media Workspace does not contain the specified Media Frame");

                    // Handler is moved from the old frame to the new one, so only the current
                    // frame's property changes are forwarded.
                    if (_currentMediaFrame != null) _currentMediaFrame.PropertyChanged -= HandleCurrentMediaFramePropertyChanged;

                    _currentMediaFrame = value;
                    if (_currentMediaFrame != null) _currentMediaFrame.PropertyChanged += HandleCurrentMediaFramePropertyChanged;
                }

                // Hook, notification and aggregator event all run outside the lock, in this order.
                CurrentMediaFrameChanged(oldCurrentMediaFrameModel, value);

                RaisePropertyChanged(nameof(CurrentMediaFrame));

                _eventAggregator.GetEvent<CurrentMediaFrameChangedEvent>().Publish(
                    new CurrentMediaFrameChangedEventArgs(this, oldCurrentMediaFrameModel, value));
            }
        }

        /// <summary>
        /// Frames are snapshotted with ToList before projecting; each frame yields one entry whose
        /// id is its Guid, which RenderExportableImageView later matches against viewInfo.ViewId.
        /// </summary>
        public virtual IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo =>
            MediaFrames.ToList().Select(frame => new ExportableImageViewInfo(frame.Guid, frame.MediaRoot, string.Empty,
                string.Empty, LogicalTypeName, Title, frame.Title, this));

        public Guid Guid { get; protected set; }

        /// <summary>
        /// Zero means no key: UpdateKey refuses it and ClearKey sets it.
        /// </summary>
        public int Key { get; protected set; }

        #endregion

        #region Protected

        protected object Lock { get; } = new object();

        /// <summary>
        /// Guid.Empty means no saved Guid, which makes ResetGuid a no-op.
        /// </summary>
        protected Guid BackupGuid { get; set; } = Guid.Empty;

        /// <summary>
        /// Zero means no saved key, which makes ResetKey a no-op.
        /// </summary>
        protected int BackupKey { get; set; }

        protected ILocker Locker { get; }

        protected ILoggerService LoggerService { get; }

        protected ILogger Logger { get; }

        protected IFenterixCommandManager FenterixCommandManager { get; }

        /// <summary>
        /// Bulk-change capable view used by subclasses and by UpdateMedia for grouped edits.
        /// </summary>
        protected IBulkChangeCapableList<IMediaFrameModel> MediaFramesInternal => _frames;

        protected IBulkChangeCapableList<IMediaBaseModel> MediaInternal => _media;

        #endregion

        #region Methods

        /// <summary>
        /// Input is materialized once so the memory check and the abstract Add see the same items;
        /// when memory is short the call returns without adding anything.
        /// </summary>
        public virtual void Add(IEnumerable<IMediaSummaryContainer> items)
        {
            var list = items as IList<IMediaSummaryContainer> ?? items.ToList();

            if (!IsEnoughMemoryAvailableToOpenMedia(list)) return;
            Add(list, out _);
        }

        /// <summary>
        /// Unlike the overload taking summary containers, this path performs no memory check.
        /// </summary>
        public virtual void Add(AddFramesContext addFramesContext)
        {
            Add(addFramesContext, out _);
        }

        /// <summary>
        /// Each frame's MediaRoot is mapped to its summary container and unmapped roots are
        /// dropped; the query is deferred, so mapping happens when the abstract Add enumerates it.
        /// </summary>
        public virtual void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            var items = addFramesContext.Frames
                .Select(frame => _baseToSummaryHelper.GetMediaContainerForRepresentative(frame.MediaRoot))
                .Where(m => m != null);
            Add(items, out frames);
        }

        /// <summary>
        /// Uses the same mapping and null filtering as Add(AddFramesContext, out ...).
        /// </summary>
        public virtual bool CanAdd(AddFramesContext addFramesContext) =>
            CanAdd(addFramesContext.Frames
                .Select(frame => _baseToSummaryHelper.GetMediaContainerForRepresentative(frame.MediaRoot))
                .Where(m => m != null));

        public abstract void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames);

        /// <summary>
        /// Consumed by IsEnoughMemoryAvailableToOpenMedia, which totals the returned tokens.
        /// </summary>
        public abstract IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media);

        public abstract bool CanAdd(IEnumerable<IMediaSummaryContainer> media);

        public abstract void Remove(IEnumerable<IMediaFrameModel> frames);

        public abstract void Show();

        public virtual IEnumerable<QueryObjection> CanCloseQuery()
        {
            return QueryObjection.None;
        }

        /// <summary>
        /// Except yields requested frames absent from the workspace; for example, requesting {A, X}
        /// from a workspace holding {A, B} leaves {X}, so the rejection is returned. An empty
        /// request yields no objection.
        /// </summary>
        public virtual IEnumerable<QueryObjection> CanRemoveQuery(IEnumerable<IMediaFrameModel> frames)
        {
            var hasFrames = frames.Except(MediaFrames).Any();
            return (hasFrames ? _frameNotContained : QueryObjection.None);
        }

        /// <summary>
        /// Frame and media lists stay untouched here; they are cleared later in OnClosed.
        /// </summary>
        public virtual void OnClosing()
        {
            _imageViewExportProviderRegistrar.UnregisterProvider(this);

            if (CurrentMediaFrame != null)
                CurrentMediaFrame.PropertyChanged -= HandleCurrentMediaFramePropertyChanged;

            foreach (IMediaFrameModel mediaFrameModel in MediaFrames)
                mediaFrameModel.OnClosing();
        }

        /// <summary>
        /// For each frame, the Guids of its whole media tree are gathered, events are collected,
        /// both lists are cleared, and only then are the events published.
        /// </summary>
        public virtual void OnClosed()
        {
            List<MediaFrameClosedEventArgs> eventArgs = new();

            foreach (IMediaFrameModel mediaFrameModel in MediaFrames)
            {
                mediaFrameModel.OnClosed();

                var mediumToRemove = mediaFrameModel.MediaRoot;

                // When the medium has a root node the whole tree from that root is released;
                // otherwise the medium and its own children are.
                var descendants =
                    mediumToRemove.RootNode?.GetSelfAndAllChildrenModels().ToList() ??
                    mediumToRemove.GetSelfAndAllChildrenModels().ToList();

                List<Guid> mediaGuidsToRelease = new ();

                foreach (var mediaBaseModel in descendants)
                {
                    mediaGuidsToRelease.Add(mediaBaseModel.Guid);
                }

                // Only one closed event is kept per media tree: if an earlier event already
                // releases this frame's root, the later frame adds none. A medium without a root
                // node uses its own Guid, as the descendant lookup above falls back to the medium
                // itself.
                if (!eventArgs.Any(x => x.MediaGuidsToRelease.Contains(mediumToRemove.RootNode?.Guid ?? mediumToRemove.Guid)))
                {
                    // For example, two frames rooted under the same root R: the first adds an
                    // event whose release list contains R and its children, and the second finds R
                    // there and adds nothing.
                    eventArgs.Add(new (mediumToRemove.Guid, mediaGuidsToRelease));
                }
            }

            // Clearing frames triggers the change callback, so UpdateMedia runs with no frames and
            // removes every medium before the explicit clear.
            _frames.Clear();

            _media.Clear();

            // Published after both lists are empty, so receivers see the workspace already
            // emptied.
            foreach (MediaFrameClosedEventArgs args in eventArgs)
            {
                _eventAggregator.GetEvent<MediaFrameClosedEvent>().Publish(args);
            }
        }

        public virtual bool ShouldBePersisted()
        {
            return Media.Any;
        }

        /// <summary>
        /// Order matters: identity fields come first, every frame is restored independently,
        /// subclasses may filter the results, RestoreFrames rebuilds the workspace, and metadata is
        /// applied last because it looks up the current frame among the restored frames.
        /// </summary>
        public WorkspaceRestorationResult FromDto(Guid expectedPatientGuid,
            MediaWorkspacePersistenceBag persistedWorkspace)
        {
            List<WorkspaceRestorationIssue> restorationIssues = new();

            OnBeforeFromDto();

            Guid = persistedWorkspace.Dto.Guid;
            CreationTimeStamp = persistedWorkspace.Dto.CreationTimeStamp;
            Key = persistedWorkspace.Dto.Key;

            // DateTime.MinValue is the default value of DateTime, and such a timestamp is replaced
            // by 1 January 1900.
            if (CreationTimeStamp == DateTime.MinValue)
                CreationTimeStamp = new DateTime(1900, 1, 1);

            // ToList runs every frame restore immediately, so restorationIssues is complete before
            // RestoreFrames runs and before the issues are concatenated below.
            var restoredFrames = persistedWorkspace.Frames
                .Select(mediaFramePersistanceBag =>
                    TryRestoreMediaFrame(mediaFramePersistanceBag, expectedPatientGuid, restorationIssues))
                .ToList();

            var restorationResult = RestoreFrames(OnAfterFromDto(restoredFrames));

            if (restorationResult.OverallSuccess)
            {
                // Skipped on partial failure, leaving CurrentMediaFrame as it was.
                MetaDataMapper.Map(persistedWorkspace.Metadata, this);
            }

            return new WorkspaceRestorationResult(restorationResult.OverallSuccess,
                restorationIssues.Concat(restorationResult.Issues));
        }

        /// <summary>
        /// Failures never escape: each one is logged, added to restorationIssues and returned
        /// inside the result, so one bad frame does not stop the remaining frames.
        /// </summary>
        protected FrameRestorationResult TryRestoreMediaFrame(MediaFramePersistenceBag mediaFramePersistenceBag,
            Guid expectedPatientGuid, List<WorkspaceRestorationIssue> restorationIssues)
        {
            try
            {
                var frameLogicalTypeName = mediaFramePersistenceBag.Dto.FrameTypeQualifiedName;
                // Removes the version, culture and key suffix from an assembly-qualified name,
                // e.g. "A.B.MediaFrameVolSliceModel, VelnoLin.Business.Model, Version=..." becomes
                // "A.B.MediaFrameVolSliceModel, VelnoLin.Business.Model".
                var versionIndex = frameLogicalTypeName.IndexOf(", Version=", StringComparison.Ordinal);
                if (versionIndex > -1)
                {
                    frameLogicalTypeName = frameLogicalTypeName.Substring(0, versionIndex);
                }

                // A name in the migration map becomes its short logical identifier, e.g. the
                // MediaFrameVol3DModel entry maps to "MediaFrameVol3DModel"; a name not in the map
                // falls back to the full original FrameTypeQualifiedName, not the stripped one.
                frameLogicalTypeName = typeNameMigrationMap
                .ContainsKey(frameLogicalTypeName)
                    ? typeNameMigrationMap[frameLogicalTypeName]
                    : mediaFramePersistenceBag
                        .Dto.FrameTypeQualifiedName;

                // Every loadable type in every loaded assembly is scanned for a non-inherited
                // MediaFrameDtoTypeKeyAttribute whose LogicalIdentifier matches; the first match
                // wins. The scan repeats for each frame.
                Type serializedFrameModelType = AppDomain
                    .CurrentDomain
                    .GetAssemblies()
                    .SelectMany(assembly => assembly.GetLoadableTypes())
                    .FirstOrDefault(type =>
                        type.GetCustomAttributes<MediaFrameDtoTypeKeyAttribute>(false)
                            .Any(mediaFrameDtoTypeKeyAttribute =>
                                mediaFrameDtoTypeKeyAttribute.LogicalIdentifier == frameLogicalTypeName));

                if (serializedFrameModelType == null)
                {
                    // Fallback for names without a matching attribute; Type.GetType(string)
                    // returns null rather than throwing when the type cannot be found.
                    serializedFrameModelType = Type.GetType(frameLogicalTypeName);
                }

                if (serializedFrameModelType == null)
                {
                    // Thrown inside the try, so the general catch below records it as
                    // FrameRestoreException.
                    throw new FenterixInvalidArgumentException("Could not restore frame of type '" +
                                                          frameLogicalTypeName +
                                                          "'. The type cannot be resolved. Are you missing a type name mapping?");
                }

                // ReSharper disable once SuspiciousTypeConversion.Global
                IMediaFrameModelInternal serializedFrameModel =
                    (IMediaFrameModelInternal)_mediaFrameFactory.CreateNewWithoutDefaultAnnotations(
                        serializedFrameModelType);
                // Excluded-media and moved-media exceptions are caught separately below and
                // recorded as their own issue kinds; any other exception becomes
                // FrameRestoreException.
                serializedFrameModel.FromDto(expectedPatientGuid, mediaFramePersistenceBag);

                return new FrameRestorationResult(serializedFrameModel);
            }
            catch (FenterixMediaExcludedException exception)
            {
                Logger.Info($"Frame restoration unsuccessful, referenced media {exception.MediaBaseModel} was excluded due to system constraints.");
                restorationIssues.Add(WorkspaceRestorationIssue.MediaExcluded);
                return new FrameRestorationResult(exception);
            }
            catch (FenterixMediaMovedException exception)
            {
                Logger.Info($"Frame restoration unsuccessful, referenced media {exception.MediaBaseModel} was moved to another patient.");
                restorationIssues.Add(WorkspaceRestorationIssue.MediaMoved);
                return new FrameRestorationResult(exception);
            }
            catch (Exception exception)
            {
                Logger.Error($"Exception while restoring frame {mediaFramePersistenceBag}", exception);
                restorationIssues.Add(WorkspaceRestorationIssue.FrameRestoreException);
                return new FrameRestorationResult(exception);
            }
        }

        /// <summary>
        /// This method is invoked when a MediaWorkspace is restored after persistence. It reevaluates the image sources of all frames and then calls OnPostActivated.
        /// </summary>
        public void OnActivated()
        {
            // Only frames implementing IMediaFrameModelInternal are reevaluated; the subclass hook
            // runs after all of them.
            foreach (var mediaFrame in _frames.OfType<IMediaFrameModelInternal>())
            {
                mediaFrame.ReevaluateImageSourceHack();
            }
            
            OnPostActivated();
        }

        /// <summary>
        /// This method is invked as soon as all MediaFrames AND Annotations have been restored after a persistence / after aka restore.
        /// Implementers have now the chance to e.g. restore references to child objects and resolve object projections into actual object instances.
        /// </summary>
        protected virtual void OnPostActivated()
        {
        }

        /// <summary>
        /// Also limited to frames implementing IMediaFrameModelInternal.
        /// </summary>
        public void OnRestoreCompleted()
        {
            foreach (var mediaFrame in _frames.OfType<IMediaFrameModelInternal>())
                mediaFrame.OnRestoreCompleted();
        }

        /// <summary>
        /// Hooks surround the whole export; LastModified is stamped with local time on every call,
        /// while the other identity fields come from the workspace.
        /// </summary>
        public VelnoLin.Business.MediaManagement.Contracts.MediaSession.MediaWorkspacePersistenceBag ToDto()
        {
            OnBeforeToDto();

            // ReSharper disable ArrangeRedundantParentheses
            MediaWorkspaceDto workspaceDto = new MediaWorkspaceDto
            {
                Guid = this.Guid,
                Key = this.Key,
                CreationTimeStamp = this.CreationTimeStamp,
                WorkspaceType = GetLogicalTypeNameForPersistence(),
                WorkspaceCategory = LogicalCategoryName,
                LastModified = DateTime.Now,
                MediaFrameDtos = new List<MediaFrameDto>()
            };
            // ReSharper restore ArrangeRedundantParentheses

            _persistedFrames.Clear();
            // Frames not implementing IMediaFrameModelInternal are left out of the persisted data
            // entirely.
            foreach (var mediaFrame in MediaFrames.OfType<IMediaFrameModelInternal>())
            {
                var persistedFrame = mediaFrame.ToDto();
                _persistedFrames.Add(persistedFrame);

                workspaceDto.MediaFrameDtos.Add(persistedFrame.Dto);
            }

            var mappedMetadata = this.Map();

            OnAfterToDto();

            return new MediaWorkspacePersistenceBag(workspaceDto, mappedMetadata, _persistedFrames);
        }

        /// <summary>
        /// Yields the workspace itself first, then the persistence objects of each
        /// ISessionPersistenceAware frame in frame order; Aggregate flattens them into one list.
        /// </summary>
        public virtual IEnumerable<ISessionPersistenceAware> GetPersistenceObjects()
        {
            return this.AsEnumerable().Concat(MediaFrames.OfType<ISessionPersistenceAware>().Aggregate(
                new List<ISessionPersistenceAware>(),
                ((list, frame) =>
                {
                    list.AddRange(frame.GetPersistenceObjects());
                    return list;
                })));
        }

        /// <summary>
        /// Restores the Guid saved by UpdateGuid: after UpdateGuid(N) on Guid G, ResetGuid sets
        /// Guid back to G and clears the backup, so a second ResetGuid does nothing.
        /// </summary>
        public void ResetGuid()
        {
            if (Guid.Empty == BackupGuid) return;
            Guid = BackupGuid;
            BackupGuid = Guid.Empty;
        }

        /// <summary>
        /// Use this method to update dependant objects which rely on guids as references, if their dependencies get a new Guid instance after some time.
        /// </summary>
        /// <param name="map"></param>
        public virtual void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map)
        {
        }

        /// <summary>
        /// Each call overwrites the backup, so after two updates ResetGuid returns only to the
        /// intermediate Guid.
        /// </summary>
        public void UpdateGuid(Guid newGuid)
        {
            if (Guid.Equals(newGuid, Guid.Empty))
                throw new FenterixInvalidArgumentException(
                    "The value of the given new Guid for the id is the empty Guid what is not allowed.");

            BackupGuid = Guid;
            Guid = newGuid;
        }

        /// <summary>
        /// Zero is refused because it means no key; the previous key is saved for ResetKey.
        /// </summary>
        public void UpdateKey(int newKey)
        {
            if (newKey == 0)
                throw new FenterixInvalidArgumentException(
                    "The value of the given new key for the id is 0 what is not allowed. Please use ClearKey().");

            BackupKey = Key;
            Key = newKey;
        }

        /// <summary>
        /// Clearing the backup too means a later ResetKey cannot bring the old key back.
        /// </summary>
        public void ClearKey()
        {
            Key = 0;
            BackupKey = 0;
        }

        /// <summary>
        /// Like ResetGuid, it works once per UpdateKey and then clears the backup.
        /// </summary>
        public void ResetKey()
        {
            if (BackupKey == 0)
                return;

            Key = BackupKey;
            BackupKey = 0;
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Single throws unless exactly one frame has the view's Guid; rendering works on the
        /// factory's copy, with mirroring annotations forced visible and given high-contrast icons.
        /// </summary>
        public virtual BitmapSource RenderExportableImageView(ExportableImageViewInfo viewInfo, Size desiredSize,
            VisualScaling overlayScalingFactor, out double? resolution)
        {
            var frame = _mediaFrameFactory.Copy(MediaFrames.Single(frame => frame.Guid == viewInfo.ViewId));
            frame.Adapt(FrameAdaptMode.ToData);

            foreach (var annotation in frame.Annotations.Where(a => a is IMirroringAnnotationModel))
            {
                var mirroringAnnotation = (IMirroringAnnotationModel)annotation;
                mirroringAnnotation.UseHighContrastIcons = true;
                mirroringAnnotation.IsHidden = false;
            }

            // The using disposes the renderer on every path; a null renderer yields a null image
            // and a null resolution.
            using (var renderService = _renderService.TryGetRenderer(frame))
            {
                if (renderService == null)
                {
                    resolution = null;
                    Logger.Warn($"Cannot render frame for export view item: {viewInfo.ViewId}");
                    return null;
                }

                var image =
                    renderService.Render(desiredSize, overlayScalingFactor, null, out var dpiToResolutionMultiplier);

                // 25.4 is millimetres per inch; for example, a multiplier of 254 gives a
                // resolution of 0.1.
                resolution = 25.4 / dpiToResolutionMultiplier;

                return image;
            }
        }

        #endregion

        #region Abstract

        /// <summary>
        /// Receives failed as well as successful frame results and decides the overall success and
        /// any further issues.
        /// </summary>
        protected abstract WorkspaceRestorationResult RestoreFrames(
            IEnumerable<FrameRestorationResult> frames);

        /// <summary>
        /// Runs after the selection has changed and outside the lock, before the property
        /// notification and aggregator event.
        /// </summary>
        protected virtual void CurrentMediaFrameChanged(IMediaFrameModel oldCurrentMediaFrameModel,
            IMediaFrameModel newCurrentMediaFrameModel)
        {
        }

        /// <summary>
        /// Subclasses may persist a type name that differs from the displayed LogicalTypeName.
        /// </summary>
        protected virtual string GetLogicalTypeNameForPersistence()
        {
            return LogicalTypeName;
        }

        /// <summary>
        /// Lets subclasses filter or replace frame results before RestoreFrames sees them.
        /// </summary>
        protected virtual IEnumerable<FrameRestorationResult> OnAfterFromDto(
            IEnumerable<FrameRestorationResult> frames) => frames;

        protected virtual void OnAfterToDto()
        {
        }

        protected virtual void OnBeforeFromDto()
        {
        }

        protected virtual void OnBeforeToDto()
        {
        }

        /// <summary>
        /// Frames whose root is null are skipped, and the HashSet counts a root shared by several
        /// frames once. For example, roots {R1, R2} with media {R2, R3}: R2 is kept, R3 is removed
        /// and R1 is added at the end, all in one bulk change.
        /// </summary>
        protected virtual void UpdateMedia()
        {
            var current = new HashSet<IMediaBaseModel>();

            var toRemove = new List<IMediaBaseModel>();

            foreach (var mediaFrameModel in MediaFrames)
            {
                if (mediaFrameModel.MediaRoot == null) continue;
                current.Add(mediaFrameModel.MediaRoot);
            }

            foreach (var medium in _media)
            {
                if (current.Contains(medium))
                    current.Remove(medium);
                else
                    toRemove.Add(medium);
            }

            using (_media.BeginBulkChange())
            {
                foreach (var medium in toRemove)
                {
                    _media.Remove(medium);
                }

                foreach (var medium in current)
                {
                    _media.Add(medium);
                }
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds the static mapper through DefineMapV1.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        /// <summary>
        /// On save, the current frame's Guid is written, or Guid.Empty when there is none. On load,
        /// CurrentMediaFrame is set through its setter to the frame with that Guid, or to null when
        /// no frame matches.
        /// </summary>
        private static void DefineMapV1()
        {
            MetaDataMapper = new GenericTypeMapper();

            MetaDataMapper
                .DefineMap<MediaWorkspaceBase>(1, "VelnoLin.Business.Model.MediaSession.MediaWorkspaceBase", true)
                .Action((mediaWorkspaceBase, meta) =>
                        {
                            meta.SetValue("CurrentMediaFrame", "VelnoLin.Business.Model.MediaSession.MediaWorkspaceBase",
                                1,
                                mediaWorkspaceBase.CurrentMediaFrame?.Guid ?? new Guid());
                        },
                        (meta, mediaWorkspaceBase) => mediaWorkspaceBase.CurrentMediaFrame =
                            mediaWorkspaceBase.MediaFrames.FirstOrDefault(mediaFrameModel =>
                                mediaFrameModel.Guid == meta.GetValue<Guid>("CurrentMediaFrame")));
        }

        #region Helpers

        /// <summary>
        /// The input is materialized once, passed to the subclass cost calculation, and the summed
        /// cost is checked against available memory.
        /// </summary>
        protected bool IsEnoughMemoryAvailableToOpenMedia(IEnumerable<IMediaSummaryContainer> media)
        {
            return _memoryInfo.IsMemoryAvailable(
                (CalcAddMemCost((
                    (media) as IList<IMediaSummaryContainer> ?? media.ToList()))).CalculateTotalMemCost());
        }

        /// <summary>
        /// Media are mapped to summary containers, unmapped ones are dropped, and containers
        /// sharing an Info.Hash are counted once by keeping the first of each group.
        /// </summary>
        protected bool IsEnoughMemoryAvailableToOpenMedia(IEnumerable<IMediaBaseModel> media)
        {
            return IsEnoughMemoryAvailableToOpenMedia(
                // ReSharper disable once ArrangeRedundantParentheses
                (
                    media.Select(m => _baseToSummaryHelper.GetMediaContainerForRepresentative(m))
                        .Where(s => s != null)
                        .GroupBy(mediaSummaryContainer => mediaSummaryContainer.Info.Hash)
                        .Select(g => g.First()))
                // ReSharper restore ArrangeRedundantParentheses
                .ToList()
            );
        }

        /// <summary>
        /// Only the property name is forwarded; the sender frame is not included in the event
        /// arguments.
        /// </summary>
        private void HandleCurrentMediaFramePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _eventAggregator.GetEvent<MediaFramePropertyChangedEvent>().Publish(
                new MediaFramePropertyChangedEventEventArgs(e.PropertyName));
        }

        #endregion
    }
}
