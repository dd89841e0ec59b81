namespace Evvovik.Presentation.PatientManagement
{
    using System;
    using System.Linq;
    using System.Windows.Media;
    using JetBrains.Annotations;
    using VelnoLin.Business.FindingManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Locking;
    using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
    using VelnoLin.Business.OrderManagement.Contracts;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Tools.Extensions.Media;
    using VelnoLin.Tools.Types;
    using Evvovik.Presentation.PatientManagement.Contracts;
    using Evvovik.Sidexis.Presentation.Common.Contracts;
    using Evvovik.Sidexis.Presentation.Common.Extensions;
    using StringExtensions = VelnoLin.Tools.Extensions.StringExtensions;
    using VelnoLin.Tools.Extensions.Events;

    /// <summary>
    /// Corresponds a MediaSummary containing in a PatientAccoridonItem
    /// </summary>
    public class AccordionItemViewModel : NotifyPropertyChangedBase, IAccordionItemViewModel
    {
        /// <summary>
        /// The patient model
        /// </summary>
        private readonly IPatientModel _patientModel;

        /// <summary>
        /// The OrderManager
        /// </summary>
        private readonly IOrderManager _orderManager;

        /// <summary>
        /// The lock pool
        /// </summary>
        private readonly MediaLockPool _mediaLockPool;

        /// <summary>
        /// The finding manager
        /// </summary>
        private readonly IFindingManager _findingManager;

        /// <summary>
        /// The media descriptor name resolver
        /// </summary>
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;

        /// <summary>
        /// Order processor that handles further processing of orders after the user has
        /// decided to order a media object
        /// </summary>
        private readonly IOrderProcessor _orderProcessor;

        /// <summary>
        /// The media preview image
        /// </summary>
        private readonly ImageSource _previewImage;

        /// <summary>
        /// The backing store for the <see cref="HasDiagnosis"/> property
        /// </summary>
        private bool _hasDiagnosis;

        /// <summary>
        /// A value indicating whether the track is locked
        /// </summary>
        private bool _isLocked;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccordionItemViewModel" /> class.
        /// </summary>
        /// <param name="patientModel">The patient</param>
        /// <param name="imageRepository">The image repository</param>
        /// <param name="orderManager">The OrderManager</param>
        /// <param name="mediaLockPool">The lock pool</param>
        /// <param name="findingManager">The finding manager</param>
        /// <param name="eventAggregator">The event aggregator</param>
        /// <param name="mediaDescriptorNameResolver">The media descriptor name resolver.</param>
        /// <param name="mediaSummaryContainer">The data</param>
        /// <param name="orderProcessor">Processes portation of orders outside of Gx</param>
        public AccordionItemViewModel(
            IPatientModel patientModel,
            IImageRepository imageRepository,
            IOrderManager orderManager,
            MediaLockPool mediaLockPool,
            IFindingManager findingManager,
            VelnoLin.Tools.Extensions.Events.Contracts.IFenterixEventAggregator eventAggregator,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            IMediaSummaryContainer mediaSummaryContainer,
            IOrderProcessor orderProcessor)
        {
            _patientModel = patientModel;
            this._orderManager = orderManager;
            this._mediaLockPool = mediaLockPool;
            this._findingManager = findingManager;
            this._mediaDescriptorNameResolver = mediaDescriptorNameResolver;

            // Any findings change refreshes this item, whatever media id the event carries, so
            // HasDiagnosis is re-read from the finding manager each time.
            eventAggregator.GetEvent<FindingEvents.FindingCreatedEvent>().Subscribe(argument => this.UpdateHasFinding());
            eventAggregator.GetEvent<FindingEvents.FindingModifiedEvent>().Subscribe(argument => this.UpdateHasFinding());
            eventAggregator.GetEvent<FindingEvents.FindingDeletedEvent>().Subscribe(argument => this.UpdateHasFinding());

            this.Media = mediaSummaryContainer;
            this._orderProcessor = orderProcessor;

            // The command is always executable; whether ordering is offered for this media is
            // exposed separately through CanCreateNewOrderWithMedia.
            this.CreateOrderCommand = new FenterixUICommand(
                this.OnCreateOrder,
                _ => true);

            // The pool can outlive this item, but its event holds the handler's target (this item)
            // only weakly, so the pool does not keep this view model alive.
            this._mediaLockPool.LocksUpdated += (sender, eventArgs) => this.UpdateLockState();
            // Media must already be assigned, since the preview path and descriptor are read from
            // it. When no preview image is returned, the large descriptor icon is used instead.
            this._previewImage = imageRepository.GetPreviewImage(this.Media.Info.PreviewImagePath) ??
                                imageRepository.TryGetBigDescriptorIcon(this.Media.Info.MediaDescriptor);

            // Both states are computed once up front, because the events above only fire on later
            // changes.
            this.UpdateLockState();
            this.UpdateHasFinding();
        }

        /// <summary>
        /// Gets the create order command
        /// </summary>
        public IFenterixUICommand CreateOrderCommand { get; private set; }

        /// <summary>
        /// Gets the patient
        /// </summary>
        public IPatientModel PatientModel
        {
            get
            {
                return this._patientModel;
            }
        }

        /// <summary>
        /// Gets the media
        /// </summary>
        [UsedImplicitly]
        public IMediaSummaryContainer Media { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the media is locked
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return this._isLocked;
            }

            private set
            {
                this.CompareSetRaiseProperty(ref this._isLocked, value, () => this.IsLocked);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this item has a diagnosis
        /// </summary>
        [UsedImplicitly]
        public bool HasDiagnosis
        {
            get
            {
                return this._hasDiagnosis;
            }

            private set
            {
                this.CompareSetRaiseProperty(ref this._hasDiagnosis, value, () => this.HasDiagnosis);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this media is outsourced
        /// </summary>
        [UsedImplicitly]
        public bool IsOutsourced
        {
            get
            {
                return this.Media.Info.IsOutsourced;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this media is loadable
        /// </summary>
        [UsedImplicitly]
        public bool IsEnabled
        {
            get
            {
                return this.Media.GetLoadCapabilityInfo().IsLoadable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this media is deleted
        /// </summary>
        [UsedImplicitly]
        public bool IsDeleted
        {
            get
            {
                return this.Media.Info.IsDeleted;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this media is hidden
        /// </summary>
        [UsedImplicitly]
        public bool IsHidden
        {
            get
            {
                return this.Media.Info.IsHidden;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user can select this media to start a new order with it.
        /// </summary>
        /// <remarks>
        /// Disables ordering for media objects that we currently know cannot be ordered
        /// anyway. This is just to reduce confusion and different kinds of errors in the
        /// portation subsystem. Later releases would need to either reactivate this menu
        /// item for these media, or improve it and adapt the designs, when Customer has
        /// demanded additional ordering capabilities.
        /// </remarks>
        [UsedImplicitly]
        public bool CanCreateNewOrderWithMedia
        {
            get
            {
                // Ordering is offered for every classification except these four, so a newly added
                // classification is orderable by default.
                return (this.Media.Info.MediaDescriptor.Classification != MediaClassification.External) &&
                    (this.Media.Info.MediaDescriptor.Classification != MediaClassification.Awarium) &&
                    (this.Media.Info.MediaDescriptor.Classification != MediaClassification.Remote) &&
                    (this.Media.Info.MediaDescriptor.Classification != MediaClassification.UnknownMultimedia);
            }
        }

        /// <summary>
        /// Gets the image description
        /// </summary>
        [UsedImplicitly]
        public string ImageDescription
        {
            get
            {
                return this._mediaDescriptorNameResolver.ShortName(this.Media.Info.MediaDescriptor);
            }
        }

        /// <summary>
        /// Gets the image preview
        /// </summary>
        [UsedImplicitly]
        public ImageSource PreviewImage
        {
            get
            {
                return this._previewImage;
            }
        }

        /// <summary>
        /// Gets the record date property
        /// </summary>
        [UsedImplicitly]
        public DateTime RecordDate
        {
            get
            {
                return this.Media.Info.CreationTimeStamp;
            }
        }

        /// <summary>
        /// Gets a time lap from now as a displayable string.
        /// </summary>
        [UsedImplicitly]
        public string RecordTimeLap
        {
            get
            {
                return GetTimeDifference(this.RecordDate);
            }
        }

        /// <summary>
        /// Creates a certain time difference to now as a string representation.
        /// </summary>
        /// <param name="dateTime">The date to compare to now.</param>
        /// <returns>The time difference as a string.</returns>
        private static string GetTimeDifference(DateTime dateTime)
        {
            // Only the year is compared, so any date in year 1 counts as unset and shows "-"; for
            // example a timestamp of DateTime.MinValue plus one hour still yields "-".
            if (dateTime.Year != DateTime.MinValue.Year)
            {
                return dateTime.GetPeriodUntilNow();
            }

            return "-";
        }

        /// <summary>
        /// Handles the execution of <see cref="CreateOrderCommand"/>
        /// </summary>
        /// <param name="data">Ignored</param>
        private void OnCreateOrder(object data)
        {
            // The order is saved before it is handed to the processor, so the processor works on a
            // persisted order.
            var orderModel = this._orderManager.CreateOrderModel(this._patientModel, this.Media.Info.MediaDescriptor, VelnoLin.Tools.Order.OrderExecutionMode.Manual);
            this._orderManager.SaveOrder(orderModel);

            // The order is already saved at this point, so it stays saved even if processing
            // fails.
            this._orderProcessor.ProcessOrderSafe(orderModel, true);
        }

        /// <summary>
        /// Updates the lock state of <see cref="IsLocked"/>
        /// </summary>
        private void UpdateLockState()
        {
            // A pool-wide lock overrides the per-media set, so the item shows as locked even when
            // its Guid is not in LockedMedia.
            this.IsLocked = this._mediaLockPool.AllMediaLocked || this._mediaLockPool.LockedMedia.Contains(this.Media.Info.Guid);
        }

        /// <summary>
        /// Updates the finding state of <see cref="HasDiagnosis"/>
        /// </summary>
        private void UpdateHasFinding()
        {
            this.HasDiagnosis = this._findingManager.HasFinding(this.Media.Info.Id);
        }
    }
}
