/*
 * Displays the media frames of a compare view model, wrapping each frame view model in a
 * CompareItemContainer inside FramesContainer. RefreshViewModels keeps those containers in step
 * with the view model's MediaFrames: it runs on each MediaFramesChanged event and when a view
 * model with a model is assigned. Behaviors on each container push its measured size and position
 * back to the frame view model one way. Drag and drop goes through MediaDropHelper, and each
 * accepted drop is passed to the view model's Add. When the view model's Model property changes,
 * the view attaches itself to the model as an AssociatedView mixin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Behaviours;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Rendering;
using VelnoLin.Presentation.Controls;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D;
using Evvovik.Presentation.MediaCompare.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;

namespace Evvovik.Presentation.MediaCompare
{
    public partial class MediaCompareView : IMediaCompareView, IRegistrationAware, IViewSupportsDiagnosis
    {
        private readonly MediaDropHelper _mediaDropHelper;
        /// <summary>
        /// Null when no Application exists, or when the resource is missing or is not a
        /// DataTemplateSelector; containers then fall back to the default template lookup.
        /// </summary>
        private readonly DataTemplateSelector _templateSelector;
        /// <summary>
        /// Also used as DataContext, so XAML bindings and the code-behind see the same instance.
        /// </summary>
        private IMediaCompareViewModel _viewModel;
        /// <summary>
        /// One listener carries both the Model subscription on the view model and the per-frame
        /// AccomodatedRotation subscriptions, which are detached through each frame's model.
        /// </summary>
        private readonly NotifyPropertyChangedListener _viewModelChangedListener;

        public MediaCompareView(MediaDropHelper mediaDropHelper)
        {
            _mediaDropHelper = mediaDropHelper;
            InitializeComponent();
            _viewModelChangedListener = new NotifyPropertyChangedListener();

            if (Application.Current != null)
            {
                _templateSelector = Application.Current.TryFindResource(ThemeKeys.MediaFrameTemplateSelectorKey) as DataTemplateSelector;
            }

            // The binding has no source, so it resolves against DataContext. The view model's
            // IsFocusSynchronized then drives the inherited attached property for the whole
            // subtree.
            var focusBinding = new Binding("IsFocusSynchronized");
            SetBinding(IsFocusSynchronizedProperty, focusBinding);
        }

        public IMediaCompareViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                // Reassigning the same instance returns early, so existing containers and
                // subscriptions are kept.
                if (_viewModel == value)
                {
                    return;
                }

                // The old view model is unsubscribed first, so its events can no longer rebuild
                // containers for the new one.
                if (_viewModel != null)
                {
                    _viewModel.MediaFramesChanged -= OnViewModelsChanged;
                    _viewModelChangedListener.Detach(_viewModel);
                }

                _viewModel = value;

                DataContext = value;

                // Removes from the end so RemoveAt does not shift the indices still to be visited.
                // Clearing the behavior collection detaches each behavior from its container.
                for (var i = FramesContainer.Children.Count - 1; i >= 0; i--)
                {
                    Interaction.GetBehaviors(FramesContainer.Children.ElementAt(i)).Clear();
                    FramesContainer.Children.RemoveAt(i);
                }

                // A null view model leaves the view empty with no subscriptions.
                if (_viewModel == null)
                {
                    return;
                }

                _viewModelChangedListener.Attach(_viewModel, vm => vm.Model, OnModelChanged);

                _viewModel.MediaFramesChanged += OnViewModelsChanged;

                // Without a model no frames are built here; they appear on the next
                // MediaFramesChanged.
                if (_viewModel.Model != null)
                {
                    RefreshViewModels();
                }
            }
        }

        public void OnRegistered() {
            // Queued on the calling thread's dispatcher at Loaded priority, so focus is requested
            // after pending loading work instead of during registration.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => { Focus(); }), DispatcherPriority.Loaded, null); 
        }
        public void OnUnregistered(bool saveConfiguration) { }
        public void SetKeyboardFocus() {
            Focus();
        }

        /// <summary>
        /// Inherits lets every descendant read the value set on this view. The default is false.
        /// </summary>
        public static readonly DependencyProperty IsFocusSynchronizedProperty = DependencyProperty.RegisterAttached(
            "IsFocusSynchronized",
            typeof (bool),
            typeof (MediaCompareView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetIsFocusSynchronized(UIElement element, bool value)
        {
            element.SetValue(IsFocusSynchronizedProperty, value);
        }

        public static bool GetIsFocusSynchronized(UIElement element)
        {
            return (bool) element.GetValue(IsFocusSynchronizedProperty);
        }

        /// <summary>
        /// Add and CanAdd forward to ViewModel, so both need a view model to be assigned first.
        /// </summary>
        public void Add(IEnumerable<IMediaSummaryContainer> items)
        {
            ViewModel.Add(items);
        }

        public bool CanAdd(IEnumerable<IMediaSummaryContainer> items)
        {
            return ViewModel.CanAdd(items);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            // When the drop cannot be executed, the event stays unhandled and keeps bubbling.
            if (_mediaDropHelper.CanExecute(e, CanExecuteDropHandler))
            {
                _mediaDropHelper.Execute(e, dropDataList => ViewModel.Add(dropDataList));
                e.Handled = true;
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            // Compatible data is marked handled so ancestors do not override the effect. Setting
            // None shows the no-drop cursor when the view model refuses the items. Incompatible
            // data is left to other handlers.
            if (_mediaDropHelper.ContainedDataIsCompatible(e))
            {
                e.Handled = true;
                if (!_mediaDropHelper.CanExecute(e, CanExecuteDropHandler))
                {
                    e.Effects = DragDropEffects.None;
                }
            }
        }

        private bool CanExecuteDropHandler(IEnumerable<IMediaSummaryContainer> summaries)
        {
            // Refuses every drop until a view model is assigned.
            return ViewModel != null && ViewModel.CanAdd(summaries);
        }

        /// <summary>
        /// Diffs containers against MediaFrames by content. For example, with containers for A and
        /// B and frames now [B, C], A's container is removed, B's is kept, and one is created for
        /// C. New containers are appended, so a reorder of existing frames does not reorder the
        /// children.
        /// </summary>
        private void RefreshViewModels()
        {
            var currentViewModels = _viewModel.MediaFrames.ToList();
            var currentContentPresenters = FramesContainer.Children.OfType<CompareItemContainer>().ToList();

            // all contentpresenters that contains media frames which are contained in the new media frame collection
            var presentersContainingKeptMediaFrames =
                currentContentPresenters.Where(it => currentViewModels.Contains(it.Content)).ToList();

            // all contentpresenters containing media frames which are NOT contained in the new media frame collection and have to be removed
            var contentPresentersToRemove =
                currentContentPresenters.Except(presentersContainingKeptMediaFrames).ToList();

            // remove all unused content presenters
            for (var i = FramesContainer.Children.Count - 1; i >= 0; i--)
            {
                var uiElement = FramesContainer.Children.ElementAt(i);
                // Only containers whose frames left the collection are torn down. Kept containers
                // keep their behaviors and bindings.
                if (contentPresentersToRemove.Contains(uiElement))
                {
                    Interaction.GetBehaviors(uiElement).Clear();

                    // Unhooked so a removed container can no longer change the current frame.
                    uiElement.PreviewMouseDown -= ContentPresenterMouseDown;
                    FramesContainer.Children.RemoveAt(i);

                    var frameViewModel = ((CompareItemContainer) uiElement).Content as IMediaFrameViewModel;
                    if (frameViewModel != null)
                    {
                        // Drops the AccomodatedRotation subscription that was attached through
                        // this same model when the container was created.
                        _viewModelChangedListener.Detach(frameViewModel.Model);
                    }
                }
            }

            foreach (var mediaFrame in currentViewModels)
            {
                // Containers already showing this frame are reused instead of rebuilt.
                if (!presentersContainingKeptMediaFrames.Any(it => it.Content == mediaFrame))
                {
                    // The close command's closure captures this copy, so each container removes
                    // its own frame.
                    var localMediaFrame = mediaFrame;

                    var contentPresenter = new CompareItemContainer
                    {
                        ContentTemplateSelector = _templateSelector,
                        Content = mediaFrame,
                        CloseCommand = new FenterixUICommand(e => _viewModel.Model.Remove(new List<IMediaFrameModel> { localMediaFrame.Model }), e => true)
                    };

                    // Pressing anywhere in a container makes its frame current; see
                    // ContentPresenterMouseDown.
                    contentPresenter.PreviewMouseDown += ContentPresenterMouseDown;

                    var sizeObserverBehavior = new SizeObserverBehavior();

                    // OneWayToSource makes the behavior's observed width and height flow into the
                    // frame view model's Width and Height, and nothing flows back into the layout.
                    BindingOperations.SetBinding(sizeObserverBehavior, SizeObserverBehavior.ObservedWidthProperty,
                        new Binding(nameof(mediaFrame.Width))
                        {
                            Source = mediaFrame,
                            Mode = BindingMode.OneWayToSource
                        });
                    BindingOperations.SetBinding(sizeObserverBehavior, SizeObserverBehavior.ObservedHeightProperty,
                        new Binding(nameof(mediaFrame.Height))
                        {
                            Source = mediaFrame,
                            Mode = BindingMode.OneWayToSource
                        });

                    Interaction.GetBehaviors(contentPresenter).Add(sizeObserverBehavior);

                    var behaviors = Interaction.GetBehaviors(contentPresenter);

                    // Positions are measured relative to FramesContainer and written one way into
                    // the frame's X and Y.
                    var positionObserverBehavior = new PositionObserverBehavior {RelativeElement = FramesContainer};
                    var xBinding = new Binding(nameof(mediaFrame.X))
                    {
                        Source = mediaFrame,
                        Mode = BindingMode.OneWayToSource
                    };

                    var yBinding = new Binding(nameof(mediaFrame.Y))
                    {
                        Source = mediaFrame,
                        Mode = BindingMode.OneWayToSource
                    };

                    // bind to frame view model
                    BindingOperations.SetBinding(positionObserverBehavior,
                        PositionObserverBehavior.ObservedXProperty, xBinding);
                    BindingOperations.SetBinding(positionObserverBehavior,
                        PositionObserverBehavior.ObservedYProperty, yBinding);


                    behaviors.Add(positionObserverBehavior);
                    behaviors.Add(new SizeObserverBehavior());

                    // Only raster image models get the rotation handling.
                    var rasterImageModel = mediaFrame.Model as IMediaFrameRasterImageModel;

                    if (rasterImageModel != null)
                    {
                        // adapt RasterImage size when its accommodated rotation changes
                        _viewModelChangedListener.Attach(rasterImageModel, r => r.AccomodatedRotation, () =>
                        {
                            rasterImageModel.Width = contentPresenter.ActualWidth;
                            rasterImageModel.Height = contentPresenter.ActualHeight;
                            rasterImageModel.Adapt(FrameAdaptMode.FitRoi);
                        });
                    }

                    FramesContainer.Children.Add(contentPresenter);
                }
            }

            // Runs at Render priority, after pending layout. ViewModel is read again when the
            // action runs, because it may have changed or become null. The count covers every
            // child of FramesContainer.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => { var viewModel = ViewModel; if (viewModel != null) { viewModel.ElementsVisible = FramesContainer.Children.Count; } }));
        }

        private void ContentPresenterMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The container's content is the frame view model, so its model becomes the current
            // frame. The event is not marked handled, so children still receive the press.
            sender.InvokeIfTypeIs<CompareItemContainer>(container =>
            {
                container.Content.InvokeIfTypeIs<IMediaFrameViewModel>(vm => { _viewModel.Model.CurrentMediaFrame = vm.Model; });
            });
        }

        private void OnViewModelsChanged(object sender, EventArgs eventArgs)
        {
            RefreshViewModels();
        }

        /// <summary>
        /// Any mouse press inside the view takes keyboard focus on the tunneling pass, before child
        /// elements handle it.
        /// </summary>
        private void MediaCompareView_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Focus();
        }

        private void OnModelChanged()
        {
            // Skipped while either the view model or its model is null, since there is nothing to
            // attach the view to.
            if (ViewModel == null || ViewModel.Model == null)
            {
                return;
            }

            // Stores this view on the model's mixin, so code holding only the model can reach the
            // view showing it.
            ViewModel.Model.Mixin().Set(new AssociatedView(this));
        }
    }
}
