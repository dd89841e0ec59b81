/*
 * A comparison workspace view model that mirrors the compare model's media frames into a read-only
 * collection of frame view models and keeps a current frame that it syncs with the model in both
 * directions. A collection synchronizer builds each view model with a fallback title and a zoom
 * interactor that uses the union of all frames' regions. When the model is swapped, a property
 * listener is moved from the old model to the new one. From then on, changes to the model's frame
 * list trigger a resync, a current-frame update and a MediaFramesChanged event posted through the
 * dispatcher. Commands cycle the current frame, remove a selected length measurement, print, and
 * change the view type. Add turns known media exceptions into log entries and user messages.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using static VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Presentation.Model.Interaction;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaCompare.Contracts;
using Evvovik.MediaCompare.Resources.Properties;
using Evvovik.Presentation.MediaCompare.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MediaCompareResources = Evvovik.MediaCompare.Resources.Properties.Resources;


namespace Evvovik.Presentation.MediaCompare
{
    public class MediaCompareViewModel : DynamicMediaWorkspaceViewModelBase<IMediaCompareModel>, IMediaCompareViewModel
    {
        #region common types

        private readonly INotifyPropertyChangedTalkThroughListener _propertyListener;
        private readonly ReadOnlyObservableCollection<IMediaFrameViewModel> _mediaFrameViewModelsReadOnly;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IUIDispatcherContext _dispatcher;
        /// <summary>
        /// Maps each IMediaFrameModel to one IMediaFrameViewModel through
        /// ElementViewModelConstructFunc and reports failed builds to
        /// OnViewModelConstructException; MediaFrames wraps its ObservableCollection.
        /// </summary>
        private readonly ObservableCollectionSynchronizer<IMediaFrameModel, IMediaFrameViewModel> _collectionSynchronizer;
        private readonly FenterixUICommand<MFType> _changeMediaViewCommand;
        /// <summary>
        /// Only stored and returned by IsInFrameAdjustmentMode; nothing else in this class reads
        /// it.
        /// </summary>
        private bool _isInFrameAdjustmentMode;
        /// <summary>
        /// Backing field for CurrentMediaFrame; UpdateCurrentMediaFrame compares against it
        /// directly, without going through the setter.
        /// </summary>
        private IMediaFrameViewModel _currentFrameViewModel;
        /// <summary>
        /// Passed to CreateMoveMediaContextMenu for every frame view model created by the factory.
        /// </summary>
        private IMoveMediaWorkflow _mediaMover;


        public IFenterixUICommand NextFrameCommand { get; private set; }
        public IFenterixUICommand PrintFrameCommand { get; private set; }

        #endregion //common types


        #region ctor

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="baseDiArgs">injected dependencies</param>
        /// <param name="propertyListener">injected dependencies</param>
        /// <param name="dispatcher">injected dependencies</param>
        /// <param name="mediaMover">injected dependencies</param>
        /// <param name="eventAggregator"> </param>
        public MediaCompareViewModel(DynamicMediaWorkspaceViewModelBaseDIArgs baseDiArgs,
                                     INotifyPropertyChangedTalkThroughListener propertyListener,
                                     IUIDispatcherContext dispatcher, IMoveMediaWorkflow mediaMover, IFenterixEventAggregator eventAggregator)
            : base(baseDiArgs)
        {
            _eventAggregator = eventAggregator;
            _propertyListener = propertyListener;
            _dispatcher = dispatcher;
            _mediaMover = mediaMover;

            // The dispatcher is handed to the synchronizer, which also owns the observable
            // collection that the read-only wrapper below exposes.
            _collectionSynchronizer = new ObservableCollectionSynchronizer<IMediaFrameModel, IMediaFrameViewModel>(ElementViewModelConstructFunc, OnViewModelConstructException, dispatcher);

            //wrap in a readonly for deliverence to view(binding)
            _mediaFrameViewModelsReadOnly = new ReadOnlyObservableCollection<IMediaFrameViewModel>(_collectionSynchronizer.ObservableCollection);

            // The frame argument is passed as null because both overrides ignore it and act on the
            // model's first frame.
            _changeMediaViewCommand = new FenterixUICommand<MFType>((arg) => ExecuteChangeView(null, arg),
                                                               (arg) => CanExecuteChangeView(null, arg));

            // Runs on the UI thread so that setting CurrentMediaFrame, which touches bound
            // annotation state, happens where the view expects it.
            _eventAggregator.GetEvent<CurrentMediaFrameChangedEvent>().Subscribe(arg => UpdateCurrentMediaFrame(), FenterixThreadOption.UIThread);

            // The CanExecute predicate reports false while there is no current frame.
            RemoveSelectedMeasurementCommand = new FenterixUICommand<FenterixContextUICommandArg<IMediaCompareViewModel>>(ExecuteRemoveMeasurement, p => CurrentMediaFrame != null && CurrentMediaFrame.Model.Annotations.OfType<ILengthMeasurementModelBase>().Any(x => x.IsSelected));

            // Prints the whole compare model, not just the current frame.
            PrintFrameCommand = new FenterixUICommand(() => { PrintWorkflow.Start(Model); });
            NextFrameCommand = new FenterixUICommand(OnNextFrame);

            // Adds a synchronize-views toggle to each created frame's context menu; it is enabled
            // only while Model is non-null, and its checked state is read from
            // IsFocusSynchronized.
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModel>(frame => //post hook modification
            {
                frame.ContextMenuConfig.Children.Add(new ContextMenuToggleItem(MediaCompareResources.Label_SynchronizeViews, MediaCompareResources.Label_SynchronizeViews,
                                                   MediaCompareResources.Label_ReleaseSynchronizeViews,
                                                   () => Model.InvokeOnInstanceIfNotNull(m => m.ToggleSynchronizeFocus()), () => Model != null,
                                                   MediaCompareResources.Tooltip_SynchronizeViews,
                                                   "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconLink.png",
                                                   null,
                                                   () => IsFocusSynchronized, null, "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconUnLink.png"));
            });

            // A second hook on the same factory adds the move-media entries to each frame's
            // context menu.
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModel>(frame => //post hook modification
            {
                CreateMoveMediaContextMenu(_mediaMover, frame);
            });
        }

        #endregion //ctor


        #region workflows

        private void OnNextFrame()
        {
            // Goes through the property setter, so annotation selection is cleared and the model's
            // current frame is updated as well.
            CurrentMediaFrame = GetNextFrame();
        }

        /// <summary>
        /// Requires at least one frame, because ElementAt and First throw on an empty collection.
        /// Example with three frames and the second one current: index reaches 2 when the match
        /// breaks the loop, so the third frame is returned. If the third frame is current, index
        /// becomes 3, which equals Count and wraps to 0, giving the first frame. A current frame
        /// that is not in the list also ends at Count and wraps to the first.
        /// </summary>
        private IMediaFrameViewModel GetNextFrame()
        {
            if (CurrentMediaFrame != null)
            {
                int index = 0;
                foreach (IMediaFrameViewModel f in MediaFrames)
                {
                    index++;
                    if (f == CurrentMediaFrame) {break;}
                }
                if (index == MediaFrames.Count) 
                    index = 0;
                return MediaFrames.ElementAt(index);
            }
            return MediaFrames.First();
        }

        #endregion //workflows


        #region properties and events

        /// <summary>
        /// Starts with an empty delegate, so raising the event never finds a null handler list.
        /// </summary>
        public event EventHandler MediaFramesChanged = delegate { };

        public override System.Windows.Input.ICommand ChangeMediaViewCommand                                           
        {                                                                                                               
            get { return _changeMediaViewCommand; }                                                                     
        }                                                                                                               

        public IMediaFrameViewModel CurrentMediaFrame
        {
            get { return _currentFrameViewModel; }
            set
            {

                // On change, the callback deselects every annotation in every frame and then
                // pushes the new frame's model to the compare model. GetValueOrDefault yields null
                // when value is null.
                this.CompareSetRaiseProperty(ref _currentFrameViewModel, value,
                    () =>
                    {
                        foreach (var annotationModels in MediaFrames.Select(x => x.Annotations))
                            annotationModels.ForEach(a => a.IsSelected = false);

                        Model.CurrentMediaFrame = value.GetValueOrDefault(i => i.Model);
                    },
                    () => CurrentMediaFrame);
            }
        }

        public ReadOnlyObservableCollection<IMediaFrameViewModel> MediaFrames
        {
            get { return _mediaFrameViewModelsReadOnly; }
        }

        /// <summary>
        /// Write-only; the value is forwarded straight to the model.
        /// </summary>
        public int ElementsVisible
        {
            set { Model.ElementsVisible = value; }
        }

        public bool IsInFrameAdjustmentMode
        {
            get { return _isInFrameAdjustmentMode; }
            set { _isInFrameAdjustmentMode = value; }
        }

        public bool IsFocusSynchronized
        {
            // Read live from the model; AttachToModel passes the model's change notification for
            // this property through to this view model.
            get { return Model.IsFocusSynchronized; }
        }


        #region commands

        public ICommand RemoveSelectedMeasurementCommand { get; private set; }

        #endregion //commands


        #endregion //properties and events


        #region methods

        #region IDataTarget

        public bool CanAdd(IEnumerable<IMediaSummaryContainer> items)
        {
            // Pure delegation; acceptance rules live in the model.
            return Model.CanAdd(items);
        }


        /// <summary>
        /// Out-of-memory and lock failures are caught first because they are more specific. Low
        /// memory shows a dedicated message, a lock failure is only logged, and any other
        /// FenterixBaseException is reported with its message. Other exception types propagate.
        /// </summary>
        public void Add(IEnumerable<IMediaSummaryContainer> items)
        {
            try
            {
                // Exceptions are handled in catch order, so the two specific FenterixBaseException
                // types never reach the general handler.
                Model.Add(items);
            }
            catch (FenterixInsufficientMemoryException ex)
            {
                Logger.Warn("Not enough memory available to display the selected media item(s).", ex);
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new NotEnoughMemoryToOpenMediaMessage());
            }
            catch (FenterixLockMediaException ex)
            {
                Logger.Warn("Could not lock media.", ex);
            }
            catch (FenterixBaseException ex)
            {
                Logger.ErrorFormat("Couldn't construct media frames for media base models: {0}.", ex);
                // The user message embeds the exception's own message in the BasicResources
                // template.
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(String.Format(BasicResources.CouldNotAddMediaToWorkspace, ex.Message)));
            }
        }

        #endregion //IDataTarget

        #endregion //methods


        #region overrides

        protected override void ExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType)
        {
            // The frame parameter is ignored; FirstOrDefault passes null to the model when it has
            // no frames.
            this.Model.ChangeMediaFrame(this.Model.MediaFrames.FirstOrDefault(), toType);
        }

        protected override bool CanExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType)
        {
            // Uses the same first-frame choice as ExecuteChangeView, so the enabled state matches
            // what execution would act on.
            return this.Model.CanChangeMediaFrame(this.Model.MediaFrames.FirstOrDefault(), toType);
        }

        protected override void ModelChanged(IMediaCompareModel oldModel, IMediaCompareModel newModel)
        {
            base.ModelChanged(oldModel, newModel);

            // Detaching before attaching keeps the listener from reacting to the old model. With a
            // null new model, the method returns early and the existing view model collection is
            // left unchanged.
            DetachFromModel(oldModel);
            AttachToModel(newModel);
            if (newModel == null)
                return;

            // Same sequence as the MediaFrames listener in AttachToModel: resync, pick the current
            // frame, then announce the change.
            _collectionSynchronizer.Synchronize(newModel.MediaFrames);
            UpdateCurrentMediaFrame();

            OnMediaFrameViewModelModelsChanged();
        }


        #endregion //overrides


        #region added functionality

        /// <summary>
        /// constructs the ui layer element (content) from the given model
        /// </summary>
        /// <param name="model">orginal data model</param>
        /// <returns>media frame base element to display</returns>
        private IMediaFrameViewModel ElementViewModelConstructFunc(IMediaFrameModel model)
        {
            // If the factory gives no title, the title falls back to the root's creation time in
            // the current UI culture, prefixed with the frame type text for volumes. Each view
            // model also gets a zoom interactor whose region is GetUnionRoi, so zooming uses the
            // combined region of all frames.
            IMediaFrameViewModel i = MediaFrameViewModelFactory.CreateViewModel(model);
            if (String.IsNullOrWhiteSpace(i.Title))
            {
                if (i.Model.MediaRoot is VolumeModel)
                {
                    // Evaluation:
                    //          We must display the Volume Creation Time Stamp as title here, not the Media item's Time Stamp
                    //          (in case of a volume i.Model.MediaRoot.MediaDescriptor.CreationTime equals NULL anyway!)
                    i.Title = String.Concat(i.Model.GetMFType().ToTextResource(), " ", i.Model.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentUICulture));
                }
                else
                {
                    i.Title = i.Model.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentUICulture);
                }
            }

            //add new interactors with ROI information from the MediaCompareViewModel
            i.AddInteractor(frame => new InteractorZoom(new PriorityInfo(0.1337), frame, f => GetUnionRoi()));

            // Failures during construction are routed by the synchronizer to
            // OnViewModelConstructException rather than handled here.
            return i;
        }

        /// <summary>
        /// Requires at least one frame. Rect is a struct, so Union grows the local copy in place.
        /// Example: (0,0,10,10) united with (5,5,10,10) gives (0,0,15,15). The first frame is
        /// included twice, which does not change the result.
        /// </summary>
        private Rect GetUnionRoi()
        {
            var union = MediaFrames.First().Model.TryGetVisualizationInfo().Roi;
            foreach (var mediaFrameViewModel in MediaFrames)
            {
                union.Union(mediaFrameViewModel.Model.TryGetVisualizationInfo().Roi);
            }
            return union;
        }

        private void ExecuteRemoveMeasurement(FenterixContextUICommandArg<IMediaCompareViewModel> obj)
        {
            // The command's CanExecute predicate requires a current frame with at least one
            // selected length measurement; only the first selected one is removed.
            ILengthMeasurementModelBase selectedMeasurement =
                CurrentMediaFrame.Model.Annotations.OfType<ILengthMeasurementModelBase>().
                                  First(x => x.IsSelected);
            if (selectedMeasurement != null)
                CurrentMediaFrame.Model.RemoveAnnotation(selectedMeasurement);
        }

        private void OnMediaFrameViewModelModelsChanged()
        {
            // BeginInvoke queues the event on the UI thread, so handlers run after the current
            // synchronization call has returned.
            _dispatcher.BeginInvoke(() => MediaFramesChanged.RaiseEvent(this, EventArgs.Empty));
        }

        private void UpdateCurrentMediaFrame()
        {
            // cmem is null when the model has no current frame or when no view model wraps it.
            IMediaFrameViewModel cmem = MediaFrames.FirstOrDefault(viewmodel => viewmodel.Model == Model.CurrentMediaFrame);

            // if the current video view holds the same media frame we do not want to update it
            // but in case the current media frame is no longer in the selected media frames we want to update it to the first one we find due to css bug #2669
            if (_currentFrameViewModel == cmem || Model.CurrentMediaFrame != null && cmem == null)
                return;

            // Reached when a different view model matches, or when both the model's current frame
            // and cmem are null while a view model is still selected, which clears the selection.
            CurrentMediaFrame = cmem;
        }

        #region events

        private void AttachToModel(IMediaCompareModel model)
        {
            model.InvokeOnInstanceIfNotNull(m =>
            {
                // When the model's frame list changes, the view model collection is resynchronized
                // before the current frame is resolved against it.
                _propertyListener.Attach(m, i => i.MediaFrames,
                                         () =>
                                         {
                                             _collectionSynchronizer.Synchronize(m.MediaFrames);

                                             UpdateCurrentMediaFrame();

                                             OnMediaFrameViewModelModelsChanged();
                                         });

                // Keeps the view side in step when the model changes its current frame on its own.
                _propertyListener.Attach(m, i => i.CurrentMediaFrame, UpdateCurrentMediaFrame);
                _propertyListener.AttachPassThrough(m, i => i.IsFocusSynchronized, this);
            });
        }

        private void DetachFromModel(INotifyPropertyChanged model)
        {
            // Removes every attachment made for this model in AttachToModel.
            model.InvokeOnInstanceIfNotNull(m => _propertyListener.Detach(m));
        }

        private void OnViewModelConstructException(IMediaFrameModel mediaFrameModel, Exception e)
        {
            Logger.Error("Exception building view model for " + mediaFrameModel.Guid, e);
            // The message uses invariant culture and includes the root's name, its descriptor
            // category and the exception text.
            _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(String.Format(CultureInfo.InvariantCulture, MediaCompareResources.ErrDisplayingMedia, mediaFrameModel.MediaRoot.Name, mediaFrameModel.MediaRoot.MediaDescriptor.Category, e.Message)));

            // Removes the failed frame from the model, so the model no longer holds a frame that
            // has no view model.
            Model.Remove(new[] { mediaFrameModel });
        }

        #endregion //events

        #endregion //added functionality
    }
}
