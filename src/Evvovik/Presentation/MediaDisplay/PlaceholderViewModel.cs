/*
 * View model for a viewset placeholder on the light desk. When its model is replaced, it rewires
 * pass-through notifications for position and size, then resolves the host scan from the model's
 * host guid through the media manager. CanResumeViewset decides whether the viewset can be
 * resumed: it needs a host scan whose order is cancelled or deactivated, and whose creation time
 * is not older than the template's last usage. ResumeViewsetCommand and SetCursorAndToolbarCommand
 * both rely on that check; the second turns its result into a cursor sign and a double-click flag.
 */
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Order;
using Evvovik.Business.MediaDisplay;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.MediaDisplay.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaDisplay
{
    public class PlaceholderViewModel : ViewModelBase<PlaceholderModel>, ILightDeskElementViewModel
    {
        protected IMediaManager MediaManager { get; }
        protected INotifyPropertyChangedTalkThroughListener NotifyPropertyChangedListener { get; }
        protected IOrderProcessor OrderProcessor { get; }
        protected IViewsetQueryService ViewsetQueryService { get; }
        protected IViewsetRepository ViewsetRepository { get; }

        #region Members

        /// <summary>
        /// Stays null until ModelChanged finds an existing host medium; it is also null when that
        /// medium is not an IScanModel.
        /// </summary>
        private IScanModel _viewsetScan;
        private string _cursorSign;
        private bool _isTooltipPlaceholderDoubleClickEnabled;
        private int _zIndex;
        private string _toolTip;
        private string _disabledToolTip;

        /// <summary>
        /// Contains the <see cref="IScanModel"/> where the viewset is hosted, e.g.
        /// the exam results scan this placeholder is based in.
        /// </summary>
        public IScanModel ViewsetScan
        {
            get { return _viewsetScan; }
            protected set { CompareSetRaiseProperty(ref _viewsetScan, value, () => ViewsetScan); }
        }

        /// <summary>
        /// Gets the <see cref="OrderPosition"/> which describes
        /// the position of this placeholder, within the viewset template.
        /// </summary>
        public int OrderPosition => Model?.OrderPosition ?? 0;

        /// <summary>
        /// Gets the width of this placeholder.
        /// </summary>
        public double Width => Model?.Width ?? double.NegativeInfinity;

        /// <summary>
        /// Gets the height of this placeholder.
        /// </summary>
        public double Height => Model?.Height ?? double.NegativeInfinity;

        /// <summary>
        /// Gets or sets the <see cref="Cursors"/> sign as <see cref="string"/>.
        /// </summary>
        public string CursorSign
        {
            get { return _cursorSign; }
            set { CompareSetRaiseProperty(ref _cursorSign, value, () => CursorSign); }
        }

        /// <summary>
        /// Gets or sets if the <see cref="ResumeViewsetCommand"/> can be executed.
        /// </summary>
        public bool IsTooltipPlaceholderDoubleClickEnabled
        {
            get { return _isTooltipPlaceholderDoubleClickEnabled; }
            set { CompareSetRaiseProperty(ref _isTooltipPlaceholderDoubleClickEnabled, value, () => IsTooltipPlaceholderDoubleClickEnabled); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets the command that leads to a resumation of the viewset
        /// represented by this <see cref="PlaceholderViewModel"/>
        /// </summary>
        public IFenterixUICommand ResumeViewsetCommand { get; }

        /// <summary>
        /// Gets the command that sets the current <see cref="Cursors"/> sign.
        /// </summary>
        public IFenterixUICommand SetCursorAndToolbarCommand { get; }

        #endregion

        #region Constructors

        public PlaceholderViewModel(IMediaManager mediaManager, INotifyPropertyChangedTalkThroughListener npcListener, IOrderProcessor orderProcessor,
            IViewsetQueryService viewsetQueryService, IViewsetRepository viewsetRepository)
        {
            MediaManager = mediaManager;
            NotifyPropertyChangedListener = npcListener;
            OrderProcessor = orderProcessor;
            ViewsetQueryService = viewsetQueryService;
            ViewsetRepository = viewsetRepository;

            // The cursor starts as an arrow with double-click disabled, the same state as the
            // not-resumable branch of SetCursorAndToolbar, until that command runs.
            _toolTip = Resources.FrameCloseCommandTooltip;
            _cursorSign = Cursors.Arrow.ToString();
            _isTooltipPlaceholderDoubleClickEnabled = false;


            // CanResumeViewset serves as the command's can-execute predicate, so the command is
            // disabled while it returns false.
            ResumeViewsetCommand = new FenterixUICommand(
                ResumeViewset,
                CanResumeViewset);

            // This command has no can-execute predicate and can always run.
            SetCursorAndToolbarCommand = new FenterixUICommand(SetCursorAndToolbar);
        }

        #endregion

        #region Commands Methods

        private bool CanResumeViewset()
        {
            if (ViewsetScan == null)
                return false;

            // was this viewset deactivated
            IOrderModel order = ViewsetScan?.TryGetOrderFromTree();
            // A missing order gives false, and so does any state other than Cancelled or
            // Deactivated, so a viewset with an active order is never offered for resume.
            if (order == null || (order.State != OrderState.Cancelled && order.State != OrderState.Deactivated))
                return false;

            // is this viewset still the latest version?
            var viewsetDto = ViewsetRepository.LoadMetadata(ViewsetScan);
            // The template is looked up by the logical name stored in the scan's viewset metadata;
            // without a matching template the viewset cannot be resumed.
            ViewsetTemplateDto viewsetTemplateDto = ViewsetQueryService.TryGetViewsetTemplateWithLogicalName(viewsetDto.AssociatedMediaDescriptorName);

            if (viewsetTemplateDto == null)
                return false;

            // With creation stamp 100 and last usage 90, the result is true; with last usage 120,
            // it is false, because the template was used after this scan was created. Equal stamps
            // count as resumable.
            return ViewsetScan.CreationTimeStamp >= viewsetTemplateDto.LastUsageTimeStamp;
        }

        private void ResumeViewset()
        {
            // The check is repeated so that calling the command without consulting can-execute
            // still cannot resume a viewset that fails it; it throws instead.
            if (!CanResumeViewset())
                throw new FenterixInvalidOperationException("CanResumeViewset returned false. Despite this fact ResumeViewset has been called!");

            // OrderPosition falls back to 0 when there is no model.
            OrderProcessor.ResumeViewsetSafe(ViewsetScan, OrderPosition, false);
        }

        /// <summary>
        /// Set the cursor sign and if the TooltipPlaceholder is double clickable,
        /// dependent of the CanResumeViewsetCommand can be executed.
        /// </summary>
        private void SetCursorAndToolbar()
        {
            // Each run repeats the whole check, including loading the viewset metadata from the
            // repository.
            if (CanResumeViewset())
            {
                CursorSign = Cursors.Hand.ToString();
                IsTooltipPlaceholderDoubleClickEnabled = true;
            }
            else
            {
                CursorSign = Cursors.Arrow.ToString();
                IsTooltipPlaceholderDoubleClickEnabled = false;
            }
        }

        #endregion

        #region Overrides of ViewModelBase<PlaceholderModel>

        protected override void ModelChanged(PlaceholderModel oldModel, PlaceholderModel newModel)
        {
            base.ModelChanged(oldModel, newModel);
            // Listeners from the previous model are detached first, so changes on the old model no
            // longer raise notifications on this view model.
            NotifyPropertyChangedListener.DetachAll();
            // Each pair links a model property to the view model property that reads it through
            // Model, so a change on the model is reported under this view model's property.
            NotifyPropertyChangedListener.AttachPassThrough(newModel, model => model.OrderPosition, this, me => me.OrderPosition);
            NotifyPropertyChangedListener.AttachPassThrough(newModel, model => model.Width, this, me => me.Width);
            NotifyPropertyChangedListener.AttachPassThrough(newModel, model => model.Height, this, me => me.Height);
            NotifyPropertyChangedListener.AttachPassThrough(newModel, model => model.X, this, me => me.X);
            NotifyPropertyChangedListener.AttachPassThrough(newModel, model => model.Y, this, me => me.Y);

            // If the host medium does not exist, ViewsetScan is cleared.
            if (!MediaManager.DoesMediumExist(Model.ViewsetHostModelGuid))
            {
                // A null scan makes CanResumeViewset return false. Returning here skips the media
                // lookup for a guid that does not exist.
                ViewsetScan = null;
                return;
            }

            // The as-cast yields null if the medium is not a scan, with the same effect as a
            // missing medium.
            ViewsetScan = MediaManager.GetMediaModel<IMediaBaseModel>(Model.ViewsetHostModelGuid) as IScanModel;
        }

        #endregion

        #region Implementation of ILightDeskElementViewModel

        /// <summary>
        /// Position falls back to positive infinity when there is no model, while Width and Height
        /// above fall back to negative infinity.
        /// </summary>
        public double X => Model?.X ?? double.PositiveInfinity;

        public double Y => Model?.Y ?? double.PositiveInfinity;

        public int ZIndex
        {
            get { return _zIndex; }
            set { CompareSetRaiseProperty(ref _zIndex, value, () => ZIndex); }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set { CompareSetRaiseProperty(ref _toolTip, value, () => ToolTip); }
        }

        public string DisabledToolTip
        {
            get { return _disabledToolTip; }
            set { CompareSetRaiseProperty(ref _disabledToolTip, value, () => DisabledToolTip); }
        }

        #endregion
    }
}
