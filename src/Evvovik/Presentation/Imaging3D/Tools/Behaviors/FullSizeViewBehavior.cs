/*
 * Lets one view of a 3D imaging layout fill the screen and then be restored. A double click on the
 * bound border, or a click on the full-size or restore button, finds the enclosing
 * Imaging3DWorkspaceView and asks its model to maximize its current frame or demaximize. The
 * visible switch happens only when the layout view model in the DataContext raises
 * MaximizeViewRequested or MaximizeViewResetRequested. Of the attached behaviors, only the one
 * whose TargetControl's DataContext is the layout's current frame reacts. An optional shared
 * FullSizeViewControllerBehavior registers each behavior, is notified on maximize, and keeps the
 * inspector visibility to restore later. Layout event subscriptions follow DataContext changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Controls;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;

namespace Evvovik.Presentation.Imaging3D.Tools.Behaviors
{
    public class FullSizeViewBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Its change callback moves the double-click handler from the old border to the new one,
        /// so only the current border triggers maximize and restore.
        /// </summary>
        public static readonly DependencyProperty FullSizeBorderProperty =
            DependencyPropertyUtil.Register<Border, FullSizeViewBehavior>(
                behavior => behavior.FullSizeBorder, FullSizeBorderChanged);

        public static readonly DependencyProperty RestoreViewButtonProperty =
            DependencyPropertyUtil.Register<ButtonBase, FullSizeViewBehavior>(behavior => behavior.RestoreViewButton,
                RestoreViewButtonChangedCallback);

        public static readonly DependencyProperty FullSizeViewButtonProperty =
            DependencyPropertyUtil.Register<ButtonBase, FullSizeViewBehavior>(behavior => behavior.FullSizeViewButton,
                FullSizeViewButtonChangedCallback);

        /// <summary>
        /// The main grid, full-size presenter, items grid and target have no callbacks. They are
        /// read only when a view is maximized or reset, so they must be bound by then.
        /// </summary>
        public static readonly DependencyProperty MainGridProperty =
            DependencyPropertyUtil.Register<ResizableGrid, FullSizeViewBehavior>(behavior => behavior.MainGrid);

        public static readonly DependencyProperty FullSizeContentPresenterProperty =
            DependencyPropertyUtil.Register<ContentControl, FullSizeViewBehavior>(
                behavior => behavior.FullSizeContentControl);

        public static readonly DependencyProperty FullSizeItemsGridProperty =
            DependencyPropertyUtil.Register<Panel, FullSizeViewBehavior>(behavior => behavior.FullSizeItemsGrid);

        public static readonly DependencyProperty TargetControlProperty =
            DependencyPropertyUtil.Register<FrameworkElement, FullSizeViewBehavior>(behavior => behavior.TargetControl);

        /// <summary>
        /// Registered directly, so that HandleControllerChanged can move this behavior's
        /// registration from the old controller to the new one.
        /// </summary>
        public static readonly DependencyProperty GroupControllerProperty = DependencyProperty.Register(
            "GroupController", typeof(FullSizeViewControllerBehavior), typeof(FullSizeViewBehavior),
            new PropertyMetadata(null, HandleControllerChanged));

        public FullSizeViewControllerBehavior GroupController
        {
            get { return (FullSizeViewControllerBehavior)GetValue(GroupControllerProperty); }
            set { SetValue(GroupControllerProperty, value); }
        }

        public ButtonBase RestoreViewButton
        {
            get { return (ButtonBase)GetValue(RestoreViewButtonProperty); }
            set { SetValue(RestoreViewButtonProperty, value); }
        }

        public Border FullSizeBorder
        {
            get { return (Border)GetValue(FullSizeBorderProperty); }
            set { SetValue(FullSizeBorderProperty, value); }
        }

        public FrameworkElement TargetControl
        {
            get { return (FrameworkElement)GetValue(TargetControlProperty); }
            set { SetValue(TargetControlProperty, value); }
        }

        public Panel FullSizeItemsGrid
        {
            get { return (Panel)GetValue(FullSizeItemsGridProperty); }
            set { SetValue(FullSizeItemsGridProperty, value); }
        }

        public ResizableGrid MainGrid
        {
            get { return (ResizableGrid)GetValue(MainGridProperty); }
            set { SetValue(MainGridProperty, value); }
        }

        public ContentControl FullSizeContentControl
        {
            get { return (ContentControl)GetValue(FullSizeContentPresenterProperty); }
            set { SetValue(FullSizeContentPresenterProperty, value); }
        }

        public ButtonBase FullSizeViewButton
        {
            get { return (ButtonBase)GetValue(FullSizeViewButtonProperty); }
            set { SetValue(FullSizeViewButtonProperty, value); }
        }

        /// <summary>
        /// Only hides the restore button. It moves no content back and does not touch MainGrid.
        /// </summary>
        public void OnGroupStateChanged()
        {
            RestoreViewButton.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// DataContextChanged does not fire for a context that is already set, so the current
        /// layout is subscribed here. Removing the handler before adding it keeps a repeated attach
        /// from subscribing twice.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.DataContext.InvokeIfTypeIs<IImaging3DLayoutViewModel>(layout =>
                {
                    layout.MaximizeViewRequested += OnMaximizeViewRequested;
                    layout.MaximizeViewResetRequested += OnMaximizeViewResetRequested;
                });

            AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;
            AssociatedObject.DataContextChanged += AssociatedObjectOnDataContextChanged;

            if (GroupController != null)
            {
                GroupController.Register(this);
            }
        }

        /// <summary>
        /// Undoes OnAttached: leaves the controller, stops following DataContext changes, then
        /// unsubscribes from the layout that is still in the DataContext.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (GroupController != null)
            {
                GroupController.Unregister(this);
            }

            AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;

            AssociatedObject.DataContext.InvokeIfTypeIs<IImaging3DLayoutViewModel>(layout =>
                {
                    layout.MaximizeViewRequested -= OnMaximizeViewRequested;
                    layout.MaximizeViewResetRequested -= OnMaximizeViewResetRequested;
                });
        }

        /// <summary>
        /// Ignores any object that is not a FullSizeViewBehavior. The "as" casts turn a null or
        /// foreign controller value into null, which OnControllerChanged skips.
        /// </summary>
        private static void HandleControllerChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var resizeBehavior = dependencyObject as FullSizeViewBehavior;
            if (resizeBehavior != null)
            {
                resizeBehavior.OnControllerChanged(args.OldValue as FullSizeViewControllerBehavior, args.NewValue as FullSizeViewControllerBehavior);
            }
        }

        private static void FullSizeBorderChanged(FullSizeViewBehavior fullSizeViewBehavior, Border borderOld, Border borderNew)
        {
            borderOld.InvokeOnInstanceIfNotNull(b => b.MouseLeftButtonDown -= fullSizeViewBehavior.OnBorderMouseClick);
            borderNew.InvokeOnInstanceIfNotNull(b => b.MouseLeftButtonDown += fullSizeViewBehavior.OnBorderMouseClick);
        }

        private static void RestoreViewButtonChangedCallback(FullSizeViewBehavior fullSizeViewBehavior,
            ButtonBase button, ButtonBase newButton)
        {
            button.InvokeOnInstanceIfNotNull(b =>
                {
                    b.Click -= fullSizeViewBehavior.OnRestoreViewButtonClick;
                });
            newButton.InvokeOnInstanceIfNotNull(b =>
                {
                    b.Click += fullSizeViewBehavior.OnRestoreViewButtonClick;
                });
        }

        private static void FullSizeViewButtonChangedCallback(FullSizeViewBehavior fullSizeViewBehavior,
            ButtonBase button, ButtonBase newButton)
        {
            button.InvokeOnInstanceIfNotNull(b =>
                {
                    b.Click -= fullSizeViewBehavior.OnFullSizeButtonClick;
                });
            newButton.InvokeOnInstanceIfNotNull(b =>
                {
                    b.Click += fullSizeViewBehavior.OnFullSizeButtonClick;
                });
        }

        /// <summary>
        /// Moves both layout handlers from the old context to the new one, so only the layout
        /// currently in the DataContext can maximize or reset this view.
        /// </summary>
        private void AssociatedObjectOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            dependencyPropertyChangedEventArgs.OldValue.InvokeIfTypeIs<IImaging3DLayoutViewModel>(
                layout =>
                    {
                        layout.MaximizeViewRequested -= OnMaximizeViewRequested;
                        layout.MaximizeViewResetRequested -= OnMaximizeViewResetRequested;
                    });

            dependencyPropertyChangedEventArgs.NewValue.InvokeIfTypeIs<IImaging3DLayoutViewModel>(
                layout =>
                    {
                        layout.MaximizeViewRequested += OnMaximizeViewRequested;
                        layout.MaximizeViewResetRequested += OnMaximizeViewResetRequested;
                    });
        }

        /// <summary>
        /// Every attached behavior receives the reset event. Only the one whose target shows the
        /// layout's current frame, as the same instance, restores its view.
        /// </summary>
        private void OnMaximizeViewResetRequested(object sender, EventArgs eventArgs)
        {
            AssociatedObject.DataContext.InvokeIfTypeIs<IImaging3DLayoutViewModel>(vm =>
                {
                    if (vm.CurrentMediaFrame == TargetControl.DataContext)
                    {
                        ResetFullSizeView();
                    }
                });
        }

        /// <summary>
        /// Only a click count of exactly two acts, so single and triple clicks are ignored. A
        /// visible restore button is read as "already maximized", so the same double click toggles
        /// between maximize and restore.
        /// </summary>
        private void OnBorderMouseClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 2) return;

            if (!RestoreViewButton.IsVisible)
            {
                RaiseMaximizeRequest();
            }
            else
            {
                RaiseDemaximizeRequest();
            }
        }

        /// <summary>
        /// Runs in every behavior bound to the layout. The frame check below limits the full-size
        /// switch to the view showing the current frame.
        /// </summary>
        private void OnMaximizeViewRequested(object sender, EventArgs eventArgs)
        {
            AssociatedObject.DataContext.InvokeIfTypeIs<IImaging3DLayoutViewModel>(
                vm =>
                    {
                        if (vm.CurrentMediaFrame == TargetControl.DataContext)
                        {
                            // In this layout the inspector is hidden while a view is maximized.
                            // Its earlier visibility is saved only on the first maximize, so a
                            // repeated request cannot overwrite the saved state with false. This
                            // step is skipped when no group controller is bound.
                            var vmGalaxis = vm as IGalaxisLayoutViewModel;
                            if (vmGalaxis != null && GroupController != null)
                            {
                                if (!GroupController.InspectorVisibleState.HasValue)
                                {
                                    GroupController.InspectorVisibleState = vmGalaxis.InspectablePanoramaVolume.IsInspectorVisible;
                                    vmGalaxis.InspectablePanoramaVolume.IsInspectorVisible = false;
                                }
                            }

                            // Notify is sent after any inspector state has been saved and before
                            // the content moves.
                            if (GroupController != null)
                            {
                                GroupController.Notify(this);
                            }

                            MakeFullSizeView();
                        }
                    });
        }

        /// <summary>
        /// Always asks for maximize, unlike the border double click, which toggles.
        /// </summary>
        private void OnFullSizeButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            RaiseMaximizeRequest();
        }

        /// <summary>
        /// MaximizedViewHelper moves the target into the full-size area before MainGrid is hidden.
        /// Showing the restore button also marks this view as maximized for OnBorderMouseClick.
        /// </summary>
        private void MakeFullSizeView()
        {
            MaximizedViewHelper.MaximizeView(TargetControl, FullSizeContentControl, FullSizeItemsGrid, MainGrid);

            MainGrid.Visibility = Visibility.Hidden;
            RestoreViewButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Leaves the old controller before joining the new one, so the behavior is not registered
        /// with both.
        /// </summary>
        private void OnControllerChanged(FullSizeViewControllerBehavior oldController, FullSizeViewControllerBehavior newController)
        {
            if (oldController != null)
            {
                oldController.Unregister(this);
            }

            if (newController != null)
            {
                newController.Register(this);
            }
        }

        private void OnRestoreViewButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseDemaximizeRequest();
        }

        /// <summary>
        /// Walks up the visual tree to the workspace view and maximizes the owner's current frame,
        /// not this behavior's own target. Which view grows therefore depends on the owner's
        /// selection.
        /// </summary>
        private void RaiseMaximizeRequest()
        {
            var owner = VisualTreeTools.FindParent<Imaging3DWorkspaceView>(AssociatedObject).ViewModel.Model;

            owner.MaximizeFrame(owner.CurrentMediaFrame);
        }

        /// <summary>
        /// Needs no frame argument, because the owner demaximizes whatever frame is maximized.
        /// </summary>
        private void RaiseDemaximizeRequest()
        {
            var owner = VisualTreeTools.FindParent<Imaging3DWorkspaceView>(AssociatedObject).ViewModel.Model;

            owner.DemaximizeFrame();
        }

        /// <summary>
        /// Puts back the saved inspector visibility, then clears it so the next maximize saves
        /// afresh. For example, a visible inspector is saved as true and hidden on maximize, then
        /// set back to true here, and the saved value returns to null. The full-size presenter and
        /// items grid are emptied before RestoreView, and MainGrid is shown again.
        /// </summary>
        private void ResetFullSizeView()
        {
            var layout = AssociatedObject.DataContext as IGalaxisLayoutViewModel;

            if (GroupController != null && GroupController.InspectorVisibleState != null && layout != null)
            {
                layout.InspectablePanoramaVolume.IsInspectorVisible = GroupController.InspectorVisibleState.Value;
            }

            if (GroupController != null) GroupController.InspectorVisibleState = null;

            FullSizeContentControl.Content = null;
            FullSizeItemsGrid.Children.Clear();
            MaximizedViewHelper.RestoreView(FullSizeContentControl);
            MainGrid.Visibility = Visibility.Visible;
            RestoreViewButton.Visibility = Visibility.Hidden;
        }
    }
}
