/*
 * Lets an ItemsControl act as a drag source for session items. A left-button press followed by a
 * large enough mouse move starts a WPF drag, and dropping on a region control restores the
 * session. Setting the attached IsDragSource property to true hooks preview mouse handlers on one
 * shared helper instance. The press records the start position, the item container, a cursor drawn
 * from the DragTemplate and the data to drag. The move runs DoDragDrop while a Drop handler sits
 * on the region control resolved through the attached Container. On drop, the attached
 * RestoreSessionCommand is tried first and a RestoreSessionClientWorkflow second.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.MediaSession;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.Presentation.MediaManagement.Helper
{
    public class DragDropHelper
    {
        /// <summary>
        /// Measured relative to topWindow on the press and compared against each later move
        /// position.
        /// </summary>
        private Point initialMousePosition;
        private Vector initialMouseOffset;
        /// <summary>
        /// Non-null means a press has armed a drag; it is cleared on button up and after a drag
        /// ends.
        /// </summary>
        private object draggedData = null;
        private Window topWindow;
        private Cursor _cursorWithDragImage;
        /// <summary>
        /// Records which cursor is currently shown, so the cursor is only replaced when the drop
        /// effect switches between none and allowed.
        /// </summary>
        private bool _givesCustomFeedback;
        private ItemsControl sourceItemsControl;
        private FrameworkElement sourceItemContainer;
        /// <summary>
        /// The element whose Drop event is hooked for the current drag; it is reset to null once
        /// the drag finishes.
        /// </summary>
        private FrameworkElement regionControl;

        /// <summary>
        /// Must be set on the ItemsControl itself, since lookups read it from sourceItemsControl to
        /// resolve the region manager and the restore workflow.
        /// </summary>
        public static readonly DependencyProperty ContainerProperty =
            DependencyProperty.RegisterAttached(
                "Container",
                typeof(IFenterixContainer),
                typeof(DragDropHelper),
                new PropertyMetadata(null));

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached(
            "IsDragSource",
            typeof(bool),
            typeof(DragDropHelper),
            new UIPropertyMetadata(false, IsDragSourceChanged));

        /// <summary>
        /// Template used to render the dragged item into the image that becomes the drag cursor.
        /// </summary>
        public static readonly DependencyProperty DragTemplateProperty =
            DependencyProperty.RegisterAttached(
                "DragTemplate",
                typeof(DataTemplate),
                typeof(DragDropHelper),
                new PropertyMetadata(null));

        /// <summary>
        /// Read from the source ItemsControl on drop and tried before falling back to the workflow.
        /// </summary>
        public static readonly DependencyProperty RestoreSessionCommandProperty =
            DependencyProperty.RegisterAttached(
                "RestoreSessionCommand",
                typeof(IFenterixUICommand),
                typeof(DragDropHelper),
                new PropertyMetadata(null));

        private static DragDropHelper instance;

        /// <summary>
        /// Created on first access; every source control's handlers are attached to this one
        /// object, so drag state is shared across them.
        /// </summary>
        private static DragDropHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DragDropHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// Registered custom format name used as the key when building the DataObject and when
        /// checking the drop data.
        /// </summary>
        private DataFormat format = DataFormats.GetDataFormat("SessionGalleryDragDrop");

        private DragDropHelper() { }

        public static bool GetIsDragSource(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDragSourceProperty);
        }

        public static IFenterixUICommand GetRestoreSessionCommand(DependencyObject obj)
        {
            return (IFenterixUICommand)obj.GetValue(RestoreSessionCommandProperty);
        }

        public static void SetRestoreSessionCommand(DependencyObject obj, IFenterixUICommand value)
        {
            obj.SetValue(RestoreSessionCommandProperty, value);
        }

        public static void SetIsDragSource(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDragSourceProperty, value);
        }

        public static IFenterixContainer GetContainer(DependencyObject obj)
        {
            return (IFenterixContainer)obj.GetValue(ContainerProperty);
        }

        public static DataTemplate GetDragTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(DragTemplateProperty);
        }

        public static void SetDragTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(DragTemplateProperty, value);
        }

        public static void SetContainer(DependencyObject obj, IFenterixContainer value)
        {
            obj.SetValue(ContainerProperty, value);
        }

        /// <summary>
        /// Only ItemsControl targets are wired. Because the same instance supplies the handlers,
        /// the -= calls remove exactly the delegates that were added.
        /// </summary>
        private static void IsDragSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl itemsControl = obj as ItemsControl;
            if (itemsControl != null)
            {
                if (Equals(e.NewValue, true))
                {
                    itemsControl.PreviewMouseLeftButtonDown += Instance.DragSource_PreviewMouseLeftButtonDown;
                    itemsControl.PreviewMouseLeftButtonUp += Instance.DragSource_PreviewMouseLeftButtonUp;
                    itemsControl.PreviewMouseMove += Instance.DragSource_PreviewMouseMove;
                }
                else
                {
                    itemsControl.PreviewMouseLeftButtonDown -= Instance.DragSource_PreviewMouseLeftButtonDown;
                    itemsControl.PreviewMouseLeftButtonUp -= Instance.DragSource_PreviewMouseLeftButtonUp;
                    itemsControl.PreviewMouseMove -= Instance.DragSource_PreviewMouseMove;
                }
            }
        }

        private void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            sourceItemsControl = sender as ItemsControl;
            if (sourceItemsControl == null)
            {
                return;
            }

            Visual visual = e.OriginalSource as Visual;
            if (visual == null)
            {
                return;
            }

            topWindow = Window.GetWindow(sourceItemsControl);
            if (topWindow == null)
            {
                return;
            }

            initialMousePosition = e.GetPosition(topWindow);

            // Maps the clicked visual to its item container; the result is null when the press
            // lands outside any item, such as on empty space.
            sourceItemContainer = sourceItemsControl.ContainerFromElement(visual) as FrameworkElement;
            if (sourceItemContainer == null)
            {
                return;
            }

            // An off-screen ContentControl shows the item's data through the DragTemplate. It is
            // measured and arranged at the container's size so it is laid out before being
            // rendered to a bitmap.
            var cc = new ContentControl();
            cc.SnapsToDevicePixels = sourceItemsControl.SnapsToDevicePixels;
            cc.ContentTemplate = GetDragTemplate(sourceItemsControl);
            cc.Content = sourceItemContainer.DataContext;

            cc.Measure(new Size(sourceItemContainer.ActualWidth, sourceItemContainer.ActualHeight));
            cc.Arrange(new Rect(0, 0, sourceItemContainer.ActualWidth, sourceItemContainer.ActualHeight));
            cc.UpdateLayout();

            // The casts truncate the sizes, so a 120.6 by 80.4 container gives a 120 by 80 pixel
            // image.
            _cursorWithDragImage = CustomCursorPreparer.GetCustomCursor(GenerateImageSource(cc, (int)sourceItemContainer.ActualHeight, (int)sourceItemContainer.ActualWidth), new Size(sourceItemContainer.ActualWidth, sourceItemContainer.ActualHeight));

            // Session summary view models contribute their MediaSessionSummary, which is the type
            // HandleDrop casts to. Other items are dragged as their raw data context, and the drop
            // ignores them unless that context is itself a MediaSessionSummary.
            var dragItemVM = sourceItemContainer.DataContext as SessionSummaryDisplayViewModel;
            if (dragItemVM != null)
            {
                draggedData = dragItemVM.MediaSessionSummary;
            }
            else
            {
                draggedData = sourceItemContainer.DataContext;
            }
        }

        /// <summary>
        /// Runs repeatedly during the drag. Marking the event handled stops WPF from applying its
        /// default drag cursors over the custom ones.
        /// </summary>
        private void GiveFeedbackWhenDragging(object sender, GiveFeedbackEventArgs e)
        {
            bool useDragCursor = e.Effects != DragDropEffects.None;

            if (_givesCustomFeedback != useDragCursor)
            {
                _givesCustomFeedback = useDragCursor;
                if (_givesCustomFeedback)
                {
                    Mouse.SetCursor(Cursors.Arrow);
                    Mouse.SetCursor(_cursorWithDragImage);
                }
                else
                {
                    Mouse.SetCursor(Cursors.No);
                    Mouse.SetCursor(VelnoLin.Presentation.Common.Cursors.CustomCursors.NotAllowedInteraction);
                }
            }
            e.Handled = true;
        }

        private ImageSource GenerateImageSource(Visual visual, int height, int width)
        {
            // Rendering at 96 DPI maps one pixel to one device-independent unit, so the image
            // matches the container's on-screen size.
            var bitmap = new RenderTargetBitmap(width,
                                         height,
                                         96,
                                         96,
                                         PixelFormats.Pbgra32);

            bitmap.Render(visual);
            // Freezing makes the bitmap immutable before it is handed to the cursor builder.
            if (bitmap.CanFreeze)
            {
                bitmap.Freeze();
            }
            return bitmap;
        }

        private void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves do nothing unless a press has armed a drag.
            if (draggedData != null)
            {
                if (Utilities.IsMovementBigEnough(initialMousePosition, e.GetPosition(topWindow)))
                {
                    // Removing before adding keeps the feedback handler attached exactly once,
                    // even if an earlier drag left it in place.
                    sourceItemsControl.GiveFeedback -= GiveFeedbackWhenDragging;
                    sourceItemsControl.GiveFeedback += GiveFeedbackWhenDragging;

                    initialMouseOffset = initialMousePosition - sourceItemContainer.TranslatePoint(new Point(0, 0), topWindow);
                    DataObject dataObject = new DataObject(format.Name, draggedData);

                    // The window is opened to drops only for the duration of the drag, and its
                    // previous setting is put back afterwards.
                    bool originalAllowDrop = topWindow.AllowDrop;
                    topWindow.AllowDrop = true;
                    SubscribeDropEvents();
                    // DoDragDrop does not return until the drop or cancel, so every line after it
                    // is cleanup for the finished drag.
                    DragDrop.DoDragDrop((DependencyObject)sender, dataObject, DragDropEffects.Move);
                    UnSubscribeDropEvents();
                    topWindow.AllowDrop = originalAllowDrop;
                    // Clearing the data stops further moves from starting a second drag until the
                    // next press.
                    draggedData = null;
                    _givesCustomFeedback = false;
                    sourceItemsControl.GiveFeedback -= GiveFeedbackWhenDragging;
                }
            }
        }

        private void UnSubscribeDropEvents()
        {
            // Detaching afterwards means the region control handles drops only during a drag
            // started here.
            if (regionControl != null)
            {
                regionControl.Drop -= HandleDrop;
                regionControl = null;
            }
        }

        /// <summary>
        /// Runs only if the drop carries this helper's format and the payload is a
        /// MediaSessionSummary. The command is used when present and executable; otherwise the
        /// container's workflow restores the session. The event is marked handled only when one of
        /// these restores runs.
        /// </summary>
        private void HandleDrop(object sender, DragEventArgs e)
        {
            var data = e.Data;
            if (data.GetDataPresent(format.Name))
            {
                var summary = data.GetData(format.Name) as MediaSessionSummary;
                if (summary != null)
                {
                    // The source control is needed because both the command and the container are
                    // read from its attached properties.
                    if (sourceItemsControl == null)
                    {
                        return;
                    }
                    var restoreSessionCommand = GetRestoreSessionCommand(sourceItemsControl);
                    if (restoreSessionCommand != null && restoreSessionCommand.CanExecute(summary))
                    {
                        restoreSessionCommand.Execute(summary);
                        e.Handled = true;
                    }
                    else
                    {
                        var container = GetContainer(sourceItemsControl);
                        if (container == null)
                        {
                            return;
                        }
                        var workflow = container.Resolve<RestoreSessionClientWorkflow>();
                        if (workflow == null)
                        {
                            return;
                        }
                        workflow.RestoreLastSession(summary);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the region control for the RelatedMediaSession context. If the source,
        /// container, region manager or control is missing, it returns without subscribing, and a
        /// drop during that drag is not handled here.
        /// </summary>
        private void SubscribeDropEvents()
        {
            if (sourceItemsControl == null)
            {
                return;
            }
            var container = GetContainer(sourceItemsControl);
            if (container == null)
            {
                return;
            }
            var regionManager = container.Resolve<IRegionMappingManager>();

            if (regionManager == null)
            {
                return;
            }
            var newRegionControl = regionManager.GetRegionControlForContext(ContextCategory.RelatedMediaSession);

            if (newRegionControl == null)
            {
                return;
            }

            // Unhooks any control left from an earlier subscription, so only one region control
            // holds the Drop handler.
            if (regionControl != null)
            {
                regionControl.Drop -= HandleDrop;
            }
            regionControl = newRegionControl;
            
            
            regionControl.Drop += HandleDrop;

        }

        /// <summary>
        /// Releasing the button before the movement threshold is reached disarms the pending drag.
        /// </summary>
        private void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            draggedData = null;
        }
    }
}
