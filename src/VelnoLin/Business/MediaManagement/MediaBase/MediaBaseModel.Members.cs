/*
 * Holds one media item's stored record (MediaBaseDto) and the model state built around it. That
 * state covers a lazily created descriptor and anatomic region collection, the preview image,
 * custom DAP and region, the parent/child tree, and the patient and order owners. Most properties
 * read and write the record in memory only. Update persists metadata, then the record, then a
 * changed preview, and Delete, Restore, Hide and UnHide each save the record at once. _lock guards
 * the record swap, the lazy caches, Load and Update; _treeLock guards only the child list. Load
 * runs the loader once per model through MediaBaseLoadFacade.
 */
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Types;
using VelnoLin.Resources;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    public abstract partial class MediaBaseModel : NotifyPropertyChangedBase, IMediaBaseModelRoot, IMediaBaseModelInternal
    {

        #region Fields

        /// <summary>
        /// Guards the swap of _mediaBase, the lazily built _mediaDescriptor and _classicRegions,
        /// and the whole of Load and Update.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// A separate lock for the child list only, so tree changes never wait on a running Load or
        /// Update.
        /// </summary>
        private readonly object _treeLock = new object();
        private readonly List<IMediaBaseModel> _children = new List<IMediaBaseModel>();
        private readonly ILogger _logger;
        private readonly ILocker _locker;
        private readonly ILoaderSaverLocator _loaderSaverLocator;
        private readonly IOrderManager _orderManager;
        private readonly IMediaBaseDescriptorFactoryInternal _mediaBaseDescriptorFactoryInternal;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly IFindingDataService _findingDataService;
        private readonly IRenderService _renderService;
        private readonly INamespace _baseNamespace;

        /// <summary>
        /// Replaced as a whole by AttachMediaBase. Most public properties read and write straight
        /// through to it.
        /// </summary>
        private MediaBaseDto _mediaBase;
        private IMediaBaseDescriptorModel _mediaDescriptor;
        private IAcquisitionInfoSource _acquisitionInfoSource;
        private ClassicRegionCollection _classicRegions;
        private IMediaBaseModel _parentNode;
        private IPatientModel _patient;
        private IOrderModel _order;
        /// <summary>
        /// Set only by ConfirmMediaHasNoPatient and cleared by SetPatient. While it is set,
        /// GetFilepath places files here instead of beside the patient's media.
        /// </summary>
        private string _storagePathWithoutPatient;
        private BitmapSource _previewImage;
        /// <summary>
        /// Set by the PreviewImage setter and cleared only after Update has written the preview, so
        /// an unchanged preview is not saved again.
        /// </summary>
        private bool _previewImageModified;
        private bool _isLoaded;
        private bool _disposed;
        /// <summary>
        /// Null until first asked for, so the finding query runs lazily on the first HasFinding
        /// read.
        /// </summary>
        private bool? _hasFinding;
        private ulong _calculatedMemorySize;
        private double? _customDap;
        /// <summary>
        /// Takes the value of _customDap each time the generic metadata is stored, so it holds the
        /// DAP last written.
        /// </summary>
        private double? _unmodifiedCustomDap;
        private string _customRegion;

        #endregion

        /// <summary>
        /// Some services arrive as parameters and the rest are resolved from the container. The
        /// logger is requested for the runtime type, so a derived class logs under its own type.
        /// </summary>
        protected MediaBaseModel(IFenterixContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal,
            INamespaceRepository namespaceRepository, IRenderService renderService, IFindingDataService findingDataService)
        {
            _locker = locker;
            _logger = loggerService.GetLogger(GetType());
            _loaderSaverLocator = loaderSaverLocator;
            _orderManager = orderManagementFacade;
            _mediaBaseDescriptorFactoryInternal = mediaBaseDescriptorFactoryInternal;
            _renderService = renderService;
            _findingDataService = findingDataService;
            _baseNamespace = namespaceRepository.GetNamespaceFor(MediaBaseModelConstants.GenericMetadataNamespaceName);
            _mediaBaseDataService = container.Resolve<IMediaBaseDataService>();
            _mediaBaseDescriptorManager = container.Resolve<IMediaBaseDescriptorManager>();
            _mediaDescriptorNameResolver = container.Resolve<IMediaDescriptorNameResolver>();
            ChunkService = container.Resolve<IChunkService>();
            MixinContainer = new MixinContainer(this);

            // A new media is incomplete until Insert has stored it.
            _mediaBase = new MediaBaseDto
            {
                Guid = System.Guid.NewGuid(),
                CreationTimeStamp = DateTime.Now,
                State = MediaState.Incomplete,
            };
        }

        #region Storage

        protected IChunkService ChunkService { get; }

        /// <summary>
        /// The extension of the file that holds the media's binary data, e.g. ".dcm".
        /// </summary>
        protected string DataFileExtension { get; set; }

        /// <summary>
        /// Whether the media keeps binary data in a file of its own; media without it (scans,
        /// cases) need no codec either.
        /// </summary>
        protected virtual bool CodecRequired => true;

        /// <summary>
        /// Defaults to the codec rule, and derived kinds may override the two separately.
        /// </summary>
        protected virtual bool HasBinaryData => CodecRequired;

        protected string ContentType => FileType;

        public MediaBaseDto MediaBase => _mediaBase;

        /// <summary>
        /// Clears the descriptor and region caches so their next reads rebuild them from the new
        /// record. LoadBaseMetadata runs after the lock is released.
        /// </summary>
        public void AttachMediaBase(MediaBaseDto mediaBase)
        {
            lock (_lock)
            {
                _mediaBase = mediaBase;
                _mediaDescriptor = null;
                _classicRegions = null;
            }

            LoadBaseMetadata();
        }

        /// <summary>
        /// The file that takes the binary data: beside the other media of its patient, or in the
        /// storage path confirmed for a media without patient.
        /// </summary>
        protected string GetFilepath()
        {
            // For example, with a confirmed storage path "X", a guid g and ".dcm" as the
            // extension, the file is X\g.dcm. Otherwise the extension is appended to the chunk
            // service's virtual path of the record.
            if (_storagePathWithoutPatient != null)
                return Path.Combine(_storagePathWithoutPatient, Guid + DataFileExtension);

            return ChunkService.GetVirtualPath(MediaBase) + DataFileExtension;
        }

        protected void SaveBinaryData(string filePath, Stream stream)
        {
            // The whole stream is buffered because ChunkService.Save takes a byte array. The
            // stream passed in is not disposed here; it stays the caller's.
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                ChunkService.Save(filePath, memoryStream.ToArray());
            }
        }

        /// <summary>
        /// The preview lies beside the media file, with the extension ".preview.jpg".
        /// </summary>
        protected void SavePreviewStream(Stream previewStream)
        {
            if (previewStream == null)
                return;

            // A preview path, once set, is reused. For example "c.dcm" becomes "c.preview.jpg",
            // and since only the last extension is cut, "c.bin.gz" becomes "c.bin.preview.jpg".
            if (string.IsNullOrEmpty(MediaBase.PreviewFilePath))
            {
                var filePath = string.IsNullOrEmpty(MediaBase.FilePath) ? GetFilepath() : MediaBase.FilePath;
                var extension = Path.GetExtension(filePath);
                MediaBase.PreviewFilePath = string.IsNullOrEmpty(extension)
                    ? filePath + ".preview.jpg"
                    : filePath.Substring(0, filePath.Length - extension.Length) + ".preview.jpg";
            }

            SaveBinaryData(MediaBase.PreviewFilePath, previewStream);
            // Only a stored record (non-zero key) is saved here; for an unstored one the new
            // preview path stays on the record in memory.
            if (Id != 0)
                _mediaBaseDataService.Save(MediaBase);
        }

        /// <summary>
        /// Stores the generic metadata (name, memory size, custom DAP and region) and the metadata
        /// of the media kind.
        /// </summary>
        protected void SaveMetaDataInternal()
        {
            // Reads the backing field _customDap rather than the CustomDap property, so the stored
            // value does not pass through the X-ray check of the getter.
            _baseNamespace.StoreMetadataFor<IMediaBaseModel, MediaBaseMetadata>(this, new MediaBaseMetadata
            {
                Name = Name,
                CalculatedMemorySize = CalculatedMemorySize,
                CustomDap = _customDap,
                CustomRegion = _customRegion,
            });
            _unmodifiedCustomDap = _customDap;
            StoreDerivedMetadata();
        }

        /// <summary>
        /// Saves the record with its links to patient, parent and root.
        /// </summary>
        protected void SaveMediaBaseInternal()
        {
            // Regions that were never materialised keep the stored text. A null patient or parent
            // clears that link. The root falls back to this model when the top ancestor is not an
            // IMediaBaseModelRoot.
            MediaBase.AnatomicRegions = _classicRegions?.ToFdiCsv() ?? MediaBase.AnatomicRegions;
            MediaBase.PatientKey = _patient?.Key;
            MediaBase.Parent = _parentNode?.Guid;
            MediaBase.RootNode = (RootNode ?? (IMediaBaseModel)this).Guid;
            // The default file type is written into the record only when the record has none.
            if (string.IsNullOrEmpty(MediaBase.FileType))
                MediaBase.FileType = DefaultFileType;
            _mediaBaseDataService.Save(MediaBase);
        }

        /// <summary>
        /// The class of the file type, by which the loaders and savers are found: a detail XG volume's file type names its
        /// series after it ("XG.Volume.3"), which the XG volume loader reads itself; any other file type (a Planning V3
        /// plug-in's media descriptor name, under which its loader is registered) is its own class.
        /// </summary>
        public static string GetFileFormatClass(IMediaBaseModel mediaBaseModel) =>
            mediaBaseModel.FileType == null ? null : System.Text.RegularExpressions.Regex.Replace(mediaBaseModel.FileType, @"\.\d+$", string.Empty);

        #endregion

        #region IMediaBaseModel

        public MixinContainer MixinContainer { get; }

        public event Action Updated;

        public Guid Guid
        {
            get => MediaBase.Guid;
            set => MediaBase.Guid = value;
        }

        public int Id => MediaBase.Key;

        public DateTime CreationTimeStamp
        {
            get => MediaBase.CreationTimeStamp;
            set => MediaBase.CreationTimeStamp = value;
        }

        public string Name
        {
            get => MediaBase.Name;
            set
            {
                MediaBase.Name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Built on first read from the record's descriptor and cached until AttachMediaBase or
        /// RefreshMetadata clears it. It stays null when the record has no descriptor.
        /// </summary>
        public IMediaBaseDescriptorModel MediaDescriptor
        {
            get
            {
                lock (_lock)
                {
                    if (_mediaDescriptor == null && MediaBase.Descriptor != null)
                        _mediaDescriptor = _mediaBaseDescriptorFactoryInternal.CreateMediaBaseDescriptorModel(MediaBase.Descriptor);
                    return _mediaDescriptor;
                }
            }
            private set
            {
                lock (_lock)
                {
                    _mediaDescriptor = value;
                    // Only an internal descriptor model is written back into the record; any other
                    // kind is cached without changing the record.
                    if (value is IMediaBaseDescriptorModelInternal descriptor)
                        MediaBase.Descriptor = descriptor.MediaBaseDescriptor;
                }

                RaisePropertyChanged(nameof(MediaDescriptor));
            }
        }

        public IAcquisitionInfoSource AcquisitionInfoSource
        {
            get => _acquisitionInfoSource;
            // AcquisitionInfo is derived from the source, so its change is announced as well.
            protected set
            {
                _acquisitionInfoSource = value;
                RaisePropertyChanged(nameof(AcquisitionInfoSource));
                RaisePropertyChanged(nameof(AcquisitionInfo));
            }
        }

        public IAcquisitionInfo AcquisitionInfo => _acquisitionInfoSource?.AcquisitionInfo;

        /// <summary>
        /// Deserialised on first read from the record's region text, and subscribed to so later
        /// edits reach ClassicRegionsOnCollectionChanged.
        /// </summary>
        public ClassicRegionCollection ClassicRegions
        {
            get
            {
                lock (_lock)
                {
                    if (_classicRegions == null)
                    {
                        _classicRegions = ClassicRegionCollection.SafeDeserialize(MediaBase.AnatomicRegions);
                        _classicRegions.CollectionChanged += ClassicRegionsOnCollectionChanged;
                    }
                    return _classicRegions;
                }
            }
            set
            {
                lock (_lock)
                {
                    // Moving the handler from the old collection to the new one keeps only the
                    // current collection subscribed. A null value becomes an empty collection, and
                    // the record's text is rewritten at once.
                    if (_classicRegions != null)
                        _classicRegions.CollectionChanged -= ClassicRegionsOnCollectionChanged;
                    _classicRegions = value ?? new ClassicRegionCollection();
                    _classicRegions.CollectionChanged += ClassicRegionsOnCollectionChanged;
                    MediaBase.AnatomicRegions = _classicRegions.ToFdiCsv();
                }

                RaisePropertyChanged(nameof(ClassicRegions));
            }
        }

        [Obsolete("Use 'TryGetOrderFromTree' instead.")]
        public IOrderModel Order => _order;

        public BitmapSource PreviewImage
        {
            get => _previewImage;
            set
            {
                _previewImage = value;
                _previewImageModified = true;
                RaisePropertyChanged(nameof(PreviewImage));
            }
        }

        public string ImportHash
        {
            get => MediaBase.ImportHash;
            protected set => MediaBase.ImportHash = value;
        }

        /// <summary>
        /// The memory that the loaded data takes, in bytes; known from the metadata before loading.
        /// </summary>
        public ulong CalculatedMemorySize
        {
            get => _calculatedMemorySize;
            protected set => _calculatedMemorySize = value;
        }

        /// <summary>
        /// The first read queries the finding service, and later reads return the cached answer
        /// until RefreshFindingRelatedData runs again.
        /// </summary>
        public bool HasFinding
        {
            get
            {
                if (!_hasFinding.HasValue)
                    RefreshFindingRelatedData();
                return _hasFinding.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Walks the ParentNode chain to the top, so a model with no parent is its own root. It
        /// returns null if the top node is not an IMediaBaseModelRoot.
        /// </summary>
        public IMediaBaseModelRoot RootNode
        {
            get
            {
                IMediaBaseModel node = this;
                while (node.ParentNode != null)
                    node = node.ParentNode;
                return node as IMediaBaseModelRoot;
            }
        }

        public IMediaBaseModel ParentNode => _parentNode;

        /// <summary>
        /// Returns a copy taken under the tree lock, so callers can iterate while children are
        /// being added.
        /// </summary>
        public IEnumerable<IMediaBaseModel> ChildNodes
        {
            get
            {
                lock (_treeLock)
                    return _children.ToList();
            }
        }

        /// <summary>
        /// A custom DAP replaces the acquired one.
        /// </summary>
        public double? EffectiveDap => CustomDap ?? AcquisitionInfo?.General?.ImageAreaDoseProduct;

        /// <summary>
        /// Both getter and setter are gated by IsAllowedToSetCustomDap. For example, setting 2.5 on
        /// a media whose descriptor is not X-ray stores null, and the getter hides any stored value
        /// while the descriptor is not X-ray.
        /// </summary>
        public double? CustomDap
        {
            get => IsAllowedToSetCustomDap ? _customDap : null;
            set
            {
                _customDap = IsAllowedToSetCustomDap ? value : null;
                RaisePropertyChanged(nameof(CustomDap));
                RaisePropertyChanged(nameof(EffectiveDap));
            }
        }

        /// <summary>
        /// A dose area product belongs to X-ray media only.
        /// </summary>
        public virtual bool IsAllowedToSetCustomDap => MediaDescriptor?.IsXRay == true;

        /// <summary>
        /// A custom region wins over the acquired one; for the take type the acquired value wins
        /// over the descriptor's.
        /// </summary>
        public string EffectiveRegion => CustomRegion ?? AcquisitionInfo?.General?.Region;

        public string EffectiveTakeType => AcquisitionInfo?.General?.TakeType ?? MediaDescriptor?.ClassicTakeType;

        public string CustomRegion => _customRegion;

        public bool IsLoaded
        {
            get => _isLoaded;
            set
            {
                _isLoaded = value;
                RaisePropertyChanged(nameof(IsLoaded));
            }
        }

        public bool IsInitial
        {
            get => MediaBase.IsInitial;
            set => MediaBase.IsInitial = value;
        }

        public bool IsDisposed => _disposed;

        public bool? WasCreatedOnSite
        {
            get => MediaBase.WasCreatedOnSite;
            set => MediaBase.WasCreatedOnSite = value;
        }

        /// <summary>
        /// A null or empty file type in the record falls back to DefaultFileType, which is null
        /// unless a derived kind overrides it.
        /// </summary>
        public string FileType
        {
            get => string.IsNullOrEmpty(MediaBase.FileType) ? DefaultFileType : MediaBase.FileType;
            protected set => MediaBase.FileType = value;
        }

        public virtual string DefaultFileType => null;

        public string FilePath => MediaBase.FilePath;

        /// <summary>
        /// Outsourced once moved out and not brought back in since.
        /// </summary>
        public bool IsOutsourced => MediaBase.OutsourcedDate.HasValue
                                    && (!MediaBase.InsourcedDate.HasValue || MediaBase.InsourcedDate < MediaBase.OutsourcedDate);

        /// <summary>
        /// The setter changes the record in memory only; Delete and Restore save at once, otherwise
        /// the change waits for the next Update.
        /// </summary>
        public bool IsDeleted
        {
            get => MediaBase.IsDeleted;
            set
            {
                MediaBase.IsDeleted = value;
                RaisePropertyChanged(nameof(IsDeleted));
            }
        }

        public bool IsHidden
        {
            get => MediaBase.IsHidden;
            set
            {
                MediaBase.IsHidden = value;
                RaisePropertyChanged(nameof(IsHidden));
            }
        }

        public bool? IsReimport
        {
            get => MediaBase.IsReimport;
            set => MediaBase.IsReimport = value;
        }

        public string Vendor
        {
            get => MediaBase.Vendor;
            set => MediaBase.Vendor = value;
        }

        public MediaState State
        {
            get => MediaBase.State;
            set => MediaBase.State = value;
        }

        public IPatientModel Patient
        {
            get => _patient;
            private set
            {
                _patient = value;
                RaisePropertyChanged(nameof(Patient));
            }
        }

        /// <summary>
        /// Callers wait on the lock, so the loader runs once. IsLoaded is set only after the loader
        /// returns, so if loading throws the model stays unloaded and a later call tries again.
        /// </summary>
        public void Load()
        {
            lock (_lock)
            {
                if (IsLoaded)
                    return;

                new MediaBaseLoadFacade(_loaderSaverLocator, ChunkService).LoadDynamic(this);
                IsLoaded = true;
            }
        }

        /// <summary>
        /// Only clears the cache; the next MediaDescriptor read rebuilds it from the record.
        /// </summary>
        public void RefreshMetadata()
        {
            lock (_lock)
                _mediaDescriptor = null;
            RaisePropertyChanged(nameof(MediaDescriptor));
        }

        /// <summary>
        /// Loading a media that is not loaded yet holds its data for good; reading a file holds the
        /// file's bytes while they are decoded, which a volume loader spares.
        /// </summary>
        public IEnumerable<MemCostToken> CalcLoadMemCost()
        {
            if (IsLoaded)
                return Enumerable.Empty<MemCostToken>();

            // For example, an unloaded raster image with CalculatedMemorySize 40 MB costs 40 MB
            // kept and 40 MB temporary, while a volume of the same size costs 40 MB kept and 0
            // temporary.
            var temporaryMemCost = this is IVolumeModel ? 0UL : CalculatedMemorySize;
            return new MemCostToken[] { new LoadMediaMemCostToken(this, CalculatedMemorySize, temporaryMemCost) };
        }

        /// <summary>
        /// Saves the changed metadata and record of a stored media.
        /// </summary>
        public void Update()
        {
            // Metadata is stored before the record, and the preview is written last and only when
            // it changed and is not null. Updated is raised after the lock is released.
            lock (_lock)
            {
                SaveMetaDataInternal();
                SaveMediaBaseInternal();
                if (_previewImageModified && PreviewImage != null)
                {
                    SavePreviewStream(PreviewImage.ToJpgStream());
                    _previewImageModified = false;
                }
            }

            Updated?.Invoke();
        }

        public void RefreshFindingRelatedData()
        {
            var hadFinding = _hasFinding;
            // A media with no key is never queried and counts as having no finding. The change
            // event also fires on the first query, because the cache then moves from null to a
            // value.
            _hasFinding = Id != 0 && _findingDataService.HasAnyFindingsForMedia(Id);
            if (hadFinding != _hasFinding)
                RaisePropertyChanged(nameof(HasFinding));
        }

        public void UpdateOnFindingCreatedOrModified()
        {
            RefreshFindingRelatedData();
            CreateOrRefreshPreviewImage();
        }

        public void CreateOrRefreshPreviewImage()
        {
            // Renders a 150×150 preview. When the service cannot render, or returns null, the
            // current preview is kept.
            var image = _renderService.CanRender(this) ? _renderService.Render(this, new Size(150, 150)) : null;
            if (image != null)
                ReplacePreviewImage(image);
        }

        public virtual void CreateSnapshotIfNecessary()
        {
        }

        #endregion

        #region Tree and owners

        /// <summary>
        /// A child that is already present is ignored before its parent link is touched. The parent
        /// link is set only on MediaBaseModel children, and outside the tree lock.
        /// </summary>
        public void AddChild(IMediaBaseModel mediaBaseModel)
        {
            lock (_treeLock)
            {
                if (_children.Contains(mediaBaseModel))
                    return;
                _children.Add(mediaBaseModel);
            }

            if (mediaBaseModel is MediaBaseModel child)
                child._parentNode = this;
        }

        public void SetOrder(IOrderModel orderModel)
        {
            _order = orderModel;
        }

        /// <summary>
        /// A patient and a patient-less storage path exclude each other: each of these two methods
        /// clears the other's state, and GetFilepath depends on which one is set.
        /// </summary>
        public void SetPatient(IPatientModel patientModel)
        {
            _storagePathWithoutPatient = null;
            Patient = patientModel;
        }

        public void ConfirmMediaHasNoPatient(string storagePath)
        {
            Patient = null;
            _storagePathWithoutPatient = storagePath;
        }

        /// <summary>
        /// Unlike the IsDeleted setter, this saves the record immediately and stamps or clears the
        /// deletion date.
        /// </summary>
        public void Delete()
        {
            MediaBase.IsDeleted = true;
            MediaBase.DeletionDate = DateTime.Now;
            _mediaBaseDataService.Save(MediaBase);
            RaisePropertyChanged(nameof(IsDeleted));
        }

        public void Restore()
        {
            MediaBase.IsDeleted = false;
            MediaBase.DeletionDate = null;
            _mediaBaseDataService.Save(MediaBase);
            RaisePropertyChanged(nameof(IsDeleted));
        }

        /// <summary>
        /// Unlike the IsHidden setter, Hide and UnHide save the record immediately.
        /// </summary>
        public void Hide()
        {
            MediaBase.IsHidden = true;
            _mediaBaseDataService.Save(MediaBase);
            RaisePropertyChanged(nameof(IsHidden));
        }

        public void UnHide()
        {
            MediaBase.IsHidden = false;
            _mediaBaseDataService.Save(MediaBase);
            RaisePropertyChanged(nameof(IsHidden));
        }

        #endregion

        #region Descriptor sharpening

        /// <summary>
        /// The constant magnification variant ("_C") of a P1, P2 or P10 panorama taken with constant zoom.
        /// </summary>
        private string PanoramaConstantZoomSharpening()
        {
            // For example, logical name "P1" with constant zoom gives "P1_C". Otherwise the result
            // is null.
            return IsPanoramaWithPossiblePostfix(MediaDescriptor?.LogicalName) && AcquisitionInfo?.General?.ConstantZoom == true
                ? MediaDescriptor.LogicalName + "_C"
                : null;
        }

        /// <summary>
        /// The artifact reduction variant ("_A") of a P1, P2 or P10 panorama taken with suppressed artifacts.
        /// </summary>
        private string PanoramaArtifactReductionSharpening()
        {
            // For example, "P2" taken with suppressed artifacts gives "P2_A". Otherwise the result
            // is null.
            return IsPanoramaWithPossiblePostfix(MediaDescriptor?.LogicalName) && AcquisitionInfo?.General?.SuppressArtifacts == true
                ? MediaDescriptor.LogicalName + "_A"
                : null;
        }

        /// <summary>
        /// Only a more specific variant of the current descriptor may take its place.
        /// </summary>
        private bool DescriptorChangeAllowedTo(string logicalName)
        {
            // The check uses an ordinal prefix. From "P1", "P1_C" is allowed, while "P1" itself
            // and "P2" are not; with no current descriptor, no change is allowed.
            var current = MediaDescriptor?.LogicalName;
            return current != null && logicalName != current && logicalName.StartsWith(current, StringComparison.Ordinal);
        }

        #endregion
        /// <summary>
        /// Returns null when the record has no preview path or the file does not exist. After the
        /// ConfigureAwait(false) calls, the reading and conversion may continue off the caller's
        /// context.
        /// </summary>
        [SuppressMessage("ReSharper", "LocalizableElement")]
        public async Task<BitmapSource> LoadPreview(CancellationToken cancellationToken)
        {
            if (String.IsNullOrEmpty(MediaBase.PreviewFilePath))
            {
                return null;
            }
            if (await ChunkService.ExistsAsync(MediaBase.PreviewFilePath, cancellationToken))
            {
                var stream = await ChunkService.LoadAsync(MediaBase.PreviewFilePath, cancellationToken).ConfigureAwait(false);
                var memoryStream = await stream.ToMemoryStreamAsync().ConfigureAwait(false);
                return (BitmapSource)memoryStream.ToBitmapImage();
            }
            return null;
        }
    }
}
