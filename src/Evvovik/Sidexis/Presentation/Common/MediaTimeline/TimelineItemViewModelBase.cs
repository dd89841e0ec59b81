/*
 * Shared base for items on the media timeline: it keeps selection, preview, lock, opacity and
 * descriptive state, and turns user actions into events that a hosting view handles. Several
 * changes raise dedicated events instead of property notifications: IsSelected raises
 * ItemSelectedEvent, Opacity raises UpdateBrushOpacity, and SetBrushes or ResetBrushes raise
 * BrushesUpdated. The six brush properties derive from one stored brush through
 * TimelineBrushGenerator and fall back to a static set that the static constructor queues on the
 * UI dispatcher. Subclasses supply the data-bound members such as Key, icons and sort date.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Media;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.Tools;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public abstract class TimelineItemViewModelBase : NotifyPropertyChangedBase, ITimelineItemViewModelBase
    {
        /// <summary>
        /// Every event starts with an empty handler, so the code below raises them without a null
        /// check.
        /// </summary>
        public event EventHandler<FenterixItemSelectionChangedArgs<ITimelineItemViewModelBase>> ItemSelectedEvent = (sender, args) => { };

        public event EventHandler<FenterixValueEventArgs<TimelineItemViewModelBase>> TotalSelectionResetRequieredEvent =
            (sender, args) => { };

        public event EventHandler<FenterixValueEventArgs<TimelineItemViewModelBase>> ItemRightClickedEvent =
            (sender, args) => { };

        public event EventHandler BrushesUpdated = (sender, args) => { };

        public event Action MouseEnterBehaviourEvent = () => { };
        public event Action MouseLeaveBehaviourEvent = () => { };

        public event Action UpdateBrushOpacity = () => { };

        public event Action FlowStackIfNeededEvent = () => { };

         /// <summary>
         /// Set to true on construction; nothing in this class reads or clears it.
         /// </summary>
         public bool BrushUpdateRequired { get; set; }
        /// <summary>
        /// Shared fallback brushes for all items; assigned only when PerformBrushGeneration runs on
        /// the dispatcher, so it is unset until then.
        /// </summary>
        private static TimelineBrushGenerator.BrushDictionary _initialBrushes;
        private Brush _brush;

        private bool _isPreviewed;

        private bool _isSelected;

        private bool _isLocked;

        private Guid _attachedDataGuid;

        private bool _isDeleted;
        
        private bool _isOutsourced;

        private DateTime _creationDateTime;
        
        private string _name;

        private string _verboseName;

        private double _opacity;
        protected readonly IFenterixFeatureInfo _featureInfo;

        protected readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private MediaClassification _mediaClassification;
        private bool _isHidden;

        /// <summary>
        /// Internal, so only types in this assembly can create items; opacity starts fully opaque
        /// at 1.0 and the item starts neither previewed nor selected.
        /// </summary>
        internal TimelineItemViewModelBase(IFenterixFeatureInfo featureInfo, IMediaDescriptorNameResolver mediaDescriptorNameResolver)
        {
            BrushUpdateRequired = true;
            _isPreviewed = false;
            _isSelected = false;
            _opacity = 1.0;
            _featureInfo = featureInfo;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
        }

        static TimelineItemViewModelBase()
        {
            GenerateInitialBrushes();
        }

        public abstract string PreviewImagePath { get; }
        
        public abstract bool HasDiagnosis { get; }

        public abstract int Key { get; }

        public string Name
        {
            get { return _name; }
            set { CompareSetRaiseProperty(ref _name, value, () => Name); }
        }

        public double Opacity
        {
            get { return _opacity; }
            // Exact equality means only a real change goes on; it raises UpdateBrushOpacity rather
            // than a property-changed notification.
            set
            {
                if (_opacity.Equals(value))
                    return;
                
                _opacity = value;
                UpdateBrushOpacity();
            }
        }

        /// <summary>
        /// True once SetBrushes stored a non-null brush; ResetBrushes turns it back to false.
        /// </summary>
        public bool BrushIsLoaded
        {
            get { return _brush != null; }
        }

        public Brush BrushWithoutBorder
        {
            // Each brush property asks TimelineBrushGenerator for the stored brush with one border
            // type and a mirror flag; when that yields null it takes the matching entry from the
            // shared initial set.
            get { return TimelineBrushGenerator.Generate(_brush, false, TimelineBrushGenerator.BrushBorderType.None) ?? _initialBrushes.Get(TimelineBrushGenerator.BrushBorderType.None); }
        }

        public Brush BrushWithSelectedBorder
        {
            get { return TimelineBrushGenerator.Generate(_brush, false, TimelineBrushGenerator.BrushBorderType.Selected) ?? _initialBrushes.Get(TimelineBrushGenerator.BrushBorderType.Selected); }
        }

        public Brush BrushWithPreviewedBorder
        {
            get { return TimelineBrushGenerator.Generate(_brush, false, TimelineBrushGenerator.BrushBorderType.Previewed) ?? _initialBrushes.Get(TimelineBrushGenerator.BrushBorderType.Previewed); }
        }

        /// <summary>
        /// Mirror variants pass true both to Generate and to the fallback lookup, giving reflected
        /// versions of the same three border types.
        /// </summary>
        public Brush MirrorBrushWithoutBorder
        {
            get { return TimelineBrushGenerator.Generate(_brush, true, TimelineBrushGenerator.BrushBorderType.None) ?? _initialBrushes.Get(TimelineBrushGenerator.BrushBorderType.None, true); }
        }

        public Brush MirrorBrushWithSelectedBorder
        {
            get { return TimelineBrushGenerator.Generate(_brush, true, TimelineBrushGenerator.BrushBorderType.Selected) ?? _initialBrushes.Get(TimelineBrushGenerator.BrushBorderType.Selected, true); }
        }

        public Brush MirrorBrushWithPreviewedBorder
        {
            get { return TimelineBrushGenerator.Generate(_brush, true, TimelineBrushGenerator.BrushBorderType.Previewed) ?? _initialBrushes.Get(TimelineBrushGenerator.BrushBorderType.Previewed, true); }
        }

        public bool IsPreviewed
        {
            get { return _isPreviewed; }
            set { CompareSetRaiseProperty(ref _isPreviewed, value, () => IsPreviewed); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // Selection changes are announced only through ItemSelectedEvent with the new state,
            // not as a property change; setting the same value again raises nothing.
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    ItemSelectedEvent(this, new FenterixItemSelectionChangedArgs<ITimelineItemViewModelBase>(this, _isSelected));
                }
            }
        }

        public Guid AttachedDataGuid
        {
            get { return _attachedDataGuid; }
            protected set { CompareSetRaiseProperty(ref _attachedDataGuid, value, () => AttachedDataGuid); }
        }

        public bool IsDeleted
        {
            get { return _isDeleted; }
            protected set { CompareSetRaiseProperty(ref _isDeleted, value, () => IsDeleted); }
        }

        public bool IsHidden
        {
            get { return _isHidden; }
            protected set { CompareSetRaiseProperty(ref _isHidden, value, () => IsHidden); }
        }

        public string VerboseName
        {
            get { return _verboseName; }
            protected set { CompareSetRaiseProperty(ref _verboseName, value, () => VerboseName); }
        }


        public bool IsOutsourced
        {
            get { return _isOutsourced; }
            protected set { CompareSetRaiseProperty(ref _isOutsourced, value, () => IsOutsourced); }
        }

        public DateTime CreationDateTime
        {
            get { return _creationDateTime; }
            protected set { CompareSetRaiseProperty(ref _creationDateTime, value, () => CreationDateTime); }
        }

        public MediaClassification MediaClassification
        {
            get { return _mediaClassification; }
            protected set { CompareSetRaiseProperty(ref _mediaClassification, value, () => MediaClassification); }
        }

        public abstract bool IsEnabled { get; set; }
        
        /// <summary>
        /// Plain stored flag with no change notification.
        /// </summary>
        public bool IsLocked
        {
            get { return _isLocked; }
            set { _isLocked = value; }
        }    

        public abstract ImageSource Icon { get; set; }

        public abstract ImageSource BigIcon { get; set; }

        public abstract IEnumerable<AnatomicRegionName> AnatomicRegions { get; }

        public abstract DateTime DateTimeToSortBy { get; }

        /// <summary>
        /// These three methods only raise their events; subscribers carry out the actual flowing
        /// and hover behaviour.
        /// </summary>
        public void FlowStackIfNeeded()
        {
            FlowStackIfNeededEvent();
        }

        public void DoMouseEnterBehaviour()
        {
            MouseEnterBehaviourEvent();
        }

        public void DoMouseLeaveBehaviour()
        {
            MouseLeaveBehaviourEvent();
        }

        /// <summary>
        /// BrushesUpdated tells listeners that all six brush properties may now return different
        /// brushes.
        /// </summary>
        public void SetBrushes(Brush brush)
        {
            _brush = brush;
            BrushesUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clearing the brush sets BrushIsLoaded to false and notifies listeners the same way.
        /// </summary>
        public void ResetBrushes()
        {
            _brush = null;
            BrushesUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// The reset request goes out before the item selects itself, so a handler that clears
        /// every selection cannot undo this one. If the item was already selected and the handlers
        /// leave it so, IsSelected does not change and no ItemSelectedEvent is raised.
        /// </summary>
        public void SelectExclusive()
        {
            TotalSelectionResetRequieredEvent(this, new FenterixValueEventArgs<TimelineItemViewModelBase>(this));
            IsSelected = true;
        }

        /// <summary>
        /// A right click first makes this item the only selected one, then raises
        /// ItemRightClickedEvent with the item as value.
        /// </summary>
        public void HandleRightClick()
        {
            if (ItemRightClickedEvent != null)
            {
                SelectExclusive();
                ItemRightClickedEvent(this, new FenterixValueEventArgs<TimelineItemViewModelBase>(this));
            }
        }

        /// <summary>
        /// Queues PerformBrushGeneration through UIDispatcherContext.BeginInvoke rather than
        /// running it inside the static constructor.
        /// </summary>
        private static void GenerateInitialBrushes()
        {
            new UIDispatcherContext().BeginInvoke(PerformBrushGeneration);
        }

        /// <summary>
        /// Builds a base brush from Generate with null first and second arguments and no mirroring,
        /// then expands it into the border-type set the brush properties fall back to.
        /// </summary>
        private static void PerformBrushGeneration()
        {
            _initialBrushes = TimelineBrushGenerator.GenerateBrushSet(TimelineBrushGenerator.Generate(null, null, false));
        }
    }
}
