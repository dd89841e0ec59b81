/*
 * Presents a 3D imaging workspace model and keeps it in step with a layout view model built from
 * the model's layout. On each model change, the listener subscriptions move from the old model to
 * the new one. A change of the model's layout rebuilds the layout view model. Current-frame
 * changes travel both ways: from the layout to the model through the private CurrentMediaFrame
 * setter, and from the model back to the layout's matching frame view model. Maximizing is
 * requested on the model, and the layout only follows when the model reports a new MaximizedFrame.
 */
namespace Evvovik.Presentation.Imaging3D
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Presentation.Common.Contracts.Commands;
    using VelnoLin.Presentation.Common.Contracts.ContextMenu;
    using VelnoLin.Presentation.Controls;
    using VelnoLin.Presentation.Model.Contracts;
    using VelnoLin.Presentation.Model.Contracts.MediaFrame;
    using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
    using VelnoLin.Presentation.Model.Interaction;
    using VelnoLin.Presentation.Scenes3D.Contracts;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using VelnoLin.Tools.Types;
    using Evvovik.Business.Imaging3D.Contracts;
    using Evvovik.Imaging3D.Resources.Properties;
    using Evvovik.Presentation.Imaging3D.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
    using Evvovik.Sidexis.Presentation.Common;
    using Evvovik.Sidexis.Presentation.Common.Contracts;
    using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    public class Imaging3DWorkspaceViewModel
        : SidexisMediaWorkspaceViewModelBase<IImaging3DWorkspace>
        , IImaging3DWorkspaceViewModel
    {
        /// <summary>
        /// Guards CreateLayoutViewModels so two rebuilds cannot interleave their detach,
        /// uninitialize and create steps.
        /// </summary>
        private readonly object _lockObject;

        /// <summary>
        /// Holds every subscription this view model makes on the model and on the layout view
        /// model; they are removed per object on rebuild or model change, and all at once on
        /// dispose.
        /// </summary>
        private readonly INotifyPropertyChangedTalkThroughListener _propertyListener;

        private readonly IImaging3DLayoutViewModelFactory _imaging3DLayoutViewModelFactory;

        private IImaging3DLayoutViewModel _layout;

        private IMoveMediaWorkflow _mediaMover;

        public Imaging3DWorkspaceViewModel(
            SidexisMediaWorkspaceViewModelBaseDIArgs baseDiArgs,
            IImaging3DLayoutViewModelFactory imaging3DLayoutViewModelFactory,
            IMoveMediaWorkflow mediaMover,
            INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener)
            : base(baseDiArgs)
        {
            _imaging3DLayoutViewModelFactory = imaging3DLayoutViewModelFactory;
            _mediaMover = mediaMover;
            // Gives the layout factory the base class's frame factory, which is the same one the
            // creation callbacks below are registered on.
            _imaging3DLayoutViewModelFactory.ViewModelFactory = MediaFrameViewModelFactory;
            _propertyListener = notifyPropertyChangedTalkThroughListener;
            _lockObject = new object();
            // Always enabled; RequestMaximizeFrame itself does nothing while there is no current
            // frame.
            CurrentFrameMaximizeCommand = new FenterixUICommand(() => RequestMaximizeFrame(), () => true);
            NextFrameCommand = new FenterixUICommand(OnNextFrame);
            PrintFrameCommand = new FenterixUICommand(OnPrintFrame);
            ResetMaximizedFrameCommand = new FenterixUICommand(() => RequestDemaximizeFrame());
            CurrentFrameToggleMaximizeCommand =
                new FenterixUICommand(
                    ExecuteToggleCurrentFrameMaximizeCommand,
                    () => true);

            RemoveSelectedMeasurementCommand = new FenterixUICommand<FenterixContextUICommandArg<SidexisMediaWorkspaceViewModelBase<IImaging3DWorkspace>>>(
                    ExecuteRemoveMeasurement,
                    CanExecuteRemoveMeasurement);

            // Volume panorama frames get an extra toggle entry that shows or hides the inspection
            // window; it is checked (and offers hiding) while the inspector is visible.
            MediaFrameViewModelFactory.RegisterOnCreated<IInspectableMediaFrameVolPanoramaViewModel>(
                frame =>
                {
                    frame.ContextMenuConfig.Children.Add(
                        new VelnoLin.Presentation.Common.Contracts.ContextMenu.ContextMenuToggleItem(
                            Resources.ShowInspectionWindow,
                            Resources.ShowInspectionWindow,
                            Resources.HideInspectionWindow,
                            frame.ToggleInspectionWindowCommand,
                            Resources.InspectionWindowToolTip,
                            iconResourceKey: "Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconInspectionView.png",
                            isChecked: () => frame.IsInspectorVisible));
                });

            // Every frame view model the factory creates gets the move-media context menu entries,
            // built with the injected workflow.
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModel>(
                frame =>
                {
                    CreateMoveMediaContextMenu(_mediaMover, frame);
                });
        }

        private void ExecuteToggleCurrentFrameMaximizeCommand()
        {
            // This compares the maximized model frame against the current frame's model, so
            // nothing is done while there is no current frame.
            if (CurrentMediaFrame == null)
            {
                return;
            }

            // If the current frame is already maximized this demaximizes, otherwise it maximizes;
            // either way the layout only reacts once the model raises MaximizedFrame and
            // UpdateMaximizedFrame runs.
            if (Model.MaximizedFrame == CurrentMediaFrame.Model)
            {
                RequestDemaximizeFrame();
            }
            else
            {
                RequestMaximizeFrame();
            }
        }

        private void OnNextFrame()
        {
            Layout.CurrentMediaFrame = GetNextFrame();
        }

        /// <summary>
        /// Returns the frame after the current one, wrapping to the first. The loop counts frames
        /// up to and including the current one, so the count is the index of its successor. With
        /// three frames and the second current, index ends at 2, giving the third frame. With the
        /// third current, index reaches 3, which equals Count, so it wraps to 0. A current frame
        /// not found in the list also ends at Count and yields the first frame.
        /// </summary>
        private IMediaFrameViewModel GetNextFrame()
        {
            if (CurrentMediaFrame != null)
            {
                int index = 0;
                var mfs = Layout.MediaFrames.ToList();
                foreach (var img3dFrame in mfs)
                {
                    index++;
                    if (img3dFrame == CurrentMediaFrame)
                    {
                        break;
                    }
                }

                if (index == mfs.Count)
                {
                    index = 0;
                }

                return Layout.MediaFrames.ElementAt(index);
            }

            // With no current frame the layout must hold at least one frame, since First throws on
            // an empty sequence.
            return Layout.MediaFrames.First();
        }

        private void OnPrintFrame()
        {
            // While a frame is maximized only that frame is printed; otherwise the whole workspace
            // model is printed.
            if (Model.MaximizedFrame != null)
            {
                PrintWorkflow.Start(Model.MaximizedFrame);
            }
            else
            {
                PrintWorkflow.Start(Model);
            }
        }

        /// <summary>
        /// The getter reads from the layout. The setter ignores its value and copies the layout's
        /// current frame model into the workspace model.
        /// </summary>
        public IMediaFrameViewModel CurrentMediaFrame
        {
            get { return Layout?.CurrentMediaFrame; }
            private set
            {
                // Stops when the layout has no current frame, or when the model already points at
                // the same frame. This second check ends the round trip when the model listener
                // sets the layout's frame, which in turn fires the layout listener that calls this
                // setter again.
                if (Layout.CurrentMediaFrame == null || Model.CurrentMediaFrame == Layout.CurrentMediaFrame.Model)
                {
                    return;
                }

                // Clears the selection on every annotation of every frame before switching, so no
                // selected annotation stays active on a frame that is no longer current.
                Model.MediaFrames.Select(x => x.Annotations).ForEach(al => al.ForEach(a => a.IsSelected = false));
                Model.CurrentMediaFrame = Layout.CurrentMediaFrame.Model;

                RaisePropertyChanged(() => CurrentMediaFrame);
            }
        }

        public IFenterixUICommand CurrentFrameMaximizeCommand { get; private set; }

        public IFenterixUICommand CurrentFrameToggleMaximizeCommand { get; private set; }

        public IFenterixUICommand ResetMaximizedFrameCommand { get; private set; }

        public IFenterixUICommand PrintFrameCommand { get; private set; }

        public IFenterixUICommand NextFrameCommand { get; private set; }

        public ICommand RemoveSelectedMeasurementCommand { get; }

        public IImaging3DLayoutViewModel Layout
        {
            get { return _layout; }
            private set { CompareSetRaiseProperty(ref _layout, value, () => Layout); }
        }

        /// <summary>
        /// Change notifications for this arrive through the pass-through attached in AttachToModel.
        /// </summary>
        public bool IsAnnotationHidden => Model.IsAnnotationHidden;

        public void RequestDemaximizeFrame()
        {
            Model.DemaximizeFrame();
        }

        public void RequestMaximizeFrame()
        {
            if (CurrentMediaFrame == null)
            {
                return;
            }

            // Only updates the model; the layout view is maximized afterwards by
            // UpdateMaximizedFrame.
            Model.MaximizeFrame(CurrentMediaFrame.Model);
        }

        protected override void ModelChanged(IImaging3DWorkspace oldModel, IImaging3DWorkspace newModel)
        {
            // The base is updated first, then subscriptions move from the old model to the new
            // one.
            base.ModelChanged(oldModel, newModel);
            DetachFromModel(oldModel);
            AttachToModel(newModel);

            // Rebuilds when the model instance changed, or when the same model has a layout but no
            // layout view model exists yet. A null new model is skipped by
            // InvokeOnInstanceIfNotNull.
            if (oldModel != newModel || (newModel?.Layout != null && Layout == null))
            {
                newModel.InvokeOnInstanceIfNotNull(i => CreateLayoutViewModels(i.Layout));
            }
        }

        private void ExecuteMaximizeSpecificFrame()
        {
            Layout.RequestMaximizeView();
        }

        private void ExecuteResetMaximizedFrame()
        {
            Layout.RequestResetMaximizeView();
        }

        private void AttachToModel(IImaging3DWorkspace model)
        {
            model.InvokeOnInstanceIfNotNull(
                m =>
                    {
                        // Any replacement of the model's layout rebuilds the layout view model
                        // from it.
                        _propertyListener.Attach(
                            m,
                            x => x.Layout,
                            () =>
                                {
                                    CreateLayoutViewModels(m.Layout);
                                });

                        _propertyListener.Attach(
                            m,
                            x => x.CurrentMediaFrame,
                            () =>
                                {
                                    if (Layout == null)
                                    {
                                        return;
                                    }

                                    // Selects the frame view model whose model is the workspace's
                                    // current frame; if none match, the layout's current frame
                                    // becomes null.
                                    Layout.CurrentMediaFrame =
                                        Layout.MediaFrames.FirstOrDefault(i => i.Model == m.CurrentMediaFrame);
                                });

                        // These re-raise the model's IsAnnotationHidden and MediaFrames changes as
                        // changes of this view model.
                        _propertyListener.AttachPassThrough(m, x => x.IsAnnotationHidden, this);
                        _propertyListener.AttachPassThrough(m, x => x.MediaFrames, this);

                        _propertyListener.Attach(m, i => i.MaximizedFrame, UpdateMaximizedFrame);
                    });
        }

        private void DetachFromModel(IImaging3DWorkspace imaging3DWorkspace)
        {
            imaging3DWorkspace.InvokeOnInstanceIfNotNull(
                m =>
                    {
                        _propertyListener.Detach(m);
                    });
        }

        /// <summary>
        /// A non-null MaximizedFrame asks the layout to maximize; null asks it to reset the
        /// maximized view.
        /// </summary>
        private void UpdateMaximizedFrame()
        {
            if (Model.MaximizedFrame != null)
            {
                ExecuteMaximizeSpecificFrame();
            }
            else
            {
                ExecuteResetMaximizedFrame();
            }
        }

        private void CreateLayoutViewModels(IImaging3DLayout imaging3DLayout)
        {
            // The old layout view model is detached from the listener and uninitialized before
            // being replaced, so its current-frame callback can no longer reach this view model.
            lock (_lockObject)
            {
                // Detach the property listener from the old layout viewmodel
                Layout?.InvokeOnInstanceIfNotNull(i => _propertyListener.Detach(i));

                // Uninitialize the old layout viewmodel
                Layout?.InvokeOnInstanceIfNotNull(i => i.Uninitialize());

                Layout = _imaging3DLayoutViewModelFactory.Create(imaging3DLayout);
                // Must follow the assignment of Layout, because the setter reads
                // Layout.CurrentMediaFrame rather than its value; this pushes the new layout's
                // current frame into the model.
                CurrentMediaFrame = Layout.CurrentMediaFrame;

                // The subscription goes on the layout view model itself, so the Detach on the next
                // rebuild removes it.
                _propertyListener.Attach(
                    Layout,
                    x => x.CurrentMediaFrame,
                    () =>
                        {
                            CurrentMediaFrame = Layout.CurrentMediaFrame;
                        });

                foreach (var frame in Layout.MediaFrames)
                {
                    // Frames without a usable title get the text resource for their model's frame
                    // type.
                    if (string.IsNullOrWhiteSpace(frame.Title))
                    {
                        frame.Title = frame.Model.GetMFType().ToTextResource();
                    }

                    // Each frame in the new layout gets a zoom interactor with a fixed priority;
                    // the factory receives the frame to bind to.
                    frame.AddInteractor(
                        (frame1) => new InteractorZoom(new PriorityInfo(0.1337d), frame1, null));
                }
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            // Drops every subscription on models and layouts before the base class disposes.
            _propertyListener.DetachAll();

            base.Dispose(isDisposing);
        }
    }
}
