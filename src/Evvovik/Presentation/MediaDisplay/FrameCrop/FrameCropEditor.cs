/*
 * Lets the user crop a media frame, or move and resize a placeholder, by dragging four edge thumbs
 * of a crop box laid over an adorned element. Starting a drag on a thumb records an OperationInfo.
 * For a frame, it renders a preview of the frame's content into PART_CompleteImage and sizes
 * PART_CropBoxBorder around it. For a placeholder, it shows a dashed rectangle with room to grow
 * toward 800 units. Each drag delta changes only the border padding on the dragged side. When the
 * drag completes, the padding change since the start is applied to the frame or placeholder model,
 * and the drag visuals are reset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Evvovik.Presentation.MediaDisplay.Base;
using Evvovik.Presentation.MediaDisplay.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using VelnoLin.Tools.Extensions.Rendering;

namespace Evvovik.Presentation.MediaDisplay.FrameCrop
{
   /// <summary>
   /// OnApplyTemplate looks these parts up by name, and the drag handlers use the image, panel,
   /// border and thumbs directly.
   /// </summary>
   [TemplatePart(Name = "PART_CompleteImage", Type = typeof(Image))]
   [TemplatePart(Name = "PART_CompleteImagePanel", Type = typeof(Panel))]
   [TemplatePart(Name = "PART_CropBoxBorder", Type = typeof(Border))]
   [TemplatePart(Name = "PART_RightThumb", Type = typeof(Thumb))]
   [TemplatePart(Name = "PART_LeftThumb", Type = typeof(Thumb))]
   [TemplatePart(Name = "PART_BottomThumb", Type = typeof(Thumb))]
   [TemplatePart(Name = "PART_TopThumb", Type = typeof(Thumb))]
   public class FrameCropEditor : ElementEditor
   {
      /// <summary>
      /// Holds state captured at drag start and read on each delta and at drag end. A null Target
      /// marks a placeholder operation, which carries PlaceholderViewModel instead.
      /// </summary>
      private class OperationInfo
      {
         public OperationInfo(
            IMediaFrameViewModel target,
            MediaFrameViewBase viewport,
            Thickness initialPadding,
            Size initialCanvasSize,
            PlaceholderViewModel placeholderViewModel)
         {
            this.Target = target;
            this.Viewport = viewport;
            this.InitialPadding = initialPadding;
            // MaxPadding is the crop border's total width and height. Left plus right padding may
            // reach at most MaxPadding.Width minus MinimumSize.Width, and the same holds
            // vertically.
            this.MaxPadding = initialCanvasSize;
            this.PlaceholderViewModel = placeholderViewModel;
         }

         public MediaFrameViewBase Viewport { get; private set; }

         public IMediaFrameViewModel Target { get; private set; }

         public Thickness InitialPadding { get; private set; }

         public Size MaxPadding { get; private set; }
         public PlaceholderViewModel PlaceholderViewModel { get; private set; }
      }

      internal static readonly DependencyPropertyKey IsActivePropertyKey = DependencyProperty.RegisterReadOnly(
        "IsActive", typeof(bool), typeof(FrameCropEditor), new PropertyMetadata());

      public static readonly DependencyProperty IsActiveProperty = IsActivePropertyKey.DependencyProperty;

      /// <summary>
      /// The smallest inner crop box a drag may leave, 10 by 10 by default.
      /// </summary>
      public static readonly DependencyProperty MinimumSizeProperty = DependencyProperty.Register(
        "MinimumSize", typeof(Size), typeof(FrameCropEditor), new PropertyMetadata(new Size(10, 10)));

      /// <summary>
      /// The requested size of the preview bitmap passed to RenderToBitmapSource, 1024 by 1024 by
      /// default.
      /// </summary>
      public static readonly DependencyProperty PreviewSizeProperty = DependencyProperty.Register(
        "PreviewSize", typeof(Size), typeof(FrameCropEditor), new PropertyMetadata(new Size(1024, 1024)));

      /// <summary>
      /// A placeholder drag gets room to grow until the placeholder is 800 wide or high (see deltaW
      /// and deltaH in OnDragStarted).
      /// </summary>
      private const double MAX_PLACEHOLDER_WIDTH = 800.0;
      private const double MAX_PLACEHOLDER_HEIGHT = 800.0;

      private Thumb _cropRightThumb;
      private Thumb _cropLeftThumb;
      private Thumb _cropBottomThumb;
      private Thumb _cropTopThumb;
      private Image _completeImage;
      private Panel _completeImagePanel;
      private Border _cropBoxBorder;
      /// <summary>
      /// Set by a drag start on one of the crop thumbs and cleared at drag end. Deltas do nothing
      /// while it is null.
      /// </summary>
      private OperationInfo _currentOperation;

      static FrameCropEditor()
      {
         FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
            typeof(FrameCropEditor), new FrameworkPropertyMetadata(typeof(FrameCropEditor)));

         // These class handlers run for every editor when a Thumb drag event bubbles up to it. The
         // sender is the editor, and OriginalSource is the thumb that moved.
         EventManager.RegisterClassHandler(typeof(FrameCropEditor), Thumb.DragStartedEvent,
            new DragStartedEventHandler(HandleDragStarted));
         EventManager.RegisterClassHandler(typeof(FrameCropEditor), Thumb.DragCompletedEvent,
            new DragCompletedEventHandler(HandleDragCompleted));
         EventManager.RegisterClassHandler(typeof(FrameCropEditor), Thumb.DragDeltaEvent,
            new DragDeltaEventHandler(HandleDragDelta));
      }

      public bool IsActive
      {
         get
         {
            return (bool)GetValue(IsActiveProperty);
         }
         private set
         {
            //This is a hack. To properly implement this one should use ObservingCollections and and e.g. a resourceInjection Behavior.
            //Which is rather complicated to do here and just wasn't necessary because the LIS/MediaDisplay is only linked in 1 specfic xaml file,
            var lightDeskParent = VisualTreeTools.TryFindParent<LightDeskWorkspaceView>(this);
            // Dims the enclosing LightDeskWorkspaceView while a crop is active, and undims it when
            // the drag ends.
            lightDeskParent.DimLayerVisibility = value ? Visibility.Visible : Visibility.Hidden;
            SetValue(IsActivePropertyKey, value);
         }
      }

      public Size MinimumSize
      {
         get { return (Size)GetValue(MinimumSizeProperty); }
         set { SetValue(MinimumSizeProperty, value); }
      }

      public Size PreviewSize
      {
         get { return (Size)GetValue(PreviewSizeProperty); }
         set { SetValue(PreviewSizeProperty, value); }
      }

      public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();

         // Parts missing from the template leave their fields null.
         this._completeImage = GetTemplateChild("PART_CompleteImage") as Image;
         this._completeImagePanel = GetTemplateChild("PART_CompleteImagePanel") as Panel;
         this._cropBoxBorder = GetTemplateChild("PART_CropBoxBorder") as Border;

         this._cropRightThumb = GetTemplateChild("PART_RightThumb") as Thumb;
         this._cropLeftThumb = GetTemplateChild("PART_LeftThumb") as Thumb;
         this._cropBottomThumb = GetTemplateChild("PART_BottomThumb") as Thumb;
         this._cropTopThumb = GetTemplateChild("PART_TopThumb") as Thumb;
      }

      /// <summary>
      /// This handler and the two below cast the sender back to the editor and forward to its
      /// instance method, ignoring any other sender.
      /// </summary>
      private static void HandleDragDelta(object sender, DragDeltaEventArgs args)
      {
         var editor = sender as FrameCropEditor;

         if (editor == null)
         {
            return;
         }
         editor.OnDragChanged(sender, args);
      }

      private static void HandleDragCompleted(object sender, DragCompletedEventArgs args)
      {
         var editor = sender as FrameCropEditor;

         if (editor == null)
         {
            return;
         }
         editor.OnDragEnded(args);
      }

      private static void HandleDragStarted(object sender, DragStartedEventArgs args)
      {
         var editor = sender as FrameCropEditor;

         if (editor == null)
         {
            return;
         }
         editor.OnDragStarted(args);
      }

      private void OnDragStarted(DragStartedEventArgs args)
      {
         var origin = args.OriginalSource as Thumb;

         // Only the four crop thumbs start an operation. Other thumbs bubbling through the editor
         // are left unhandled.
         if (origin != _cropRightThumb
             && origin != _cropLeftThumb
             && origin != _cropBottomThumb
             && origin != _cropTopThumb)
         {
            return;
         }

         var adorned = AdornedElement as FrameworkElement;
         if (adorned == null)
            return;

         args.Handled = true;

         var originFrameworkElement = origin as FrameworkElement;
         if (originFrameworkElement != null)
         {
            // A thumb bound to a PlaceholderViewModel selects placeholder mode. Anything else
            // falls through to frame cropping below.
            var placeholderViewModel = originFrameworkElement.DataContext as PlaceholderViewModel;
            if (placeholderViewModel != null)
            {
               // Example: a placeholder 500 wide at X 100 gives deltaW 300 and offsetX -100. These
               // are the room to grow right and left, with the left room limited by the distance
               // of X from zero.
               var deltaW = Math.Max(FrameCropEditor.MAX_PLACEHOLDER_WIDTH - placeholderViewModel.Width, 0);
               var deltaH = Math.Max(FrameCropEditor.MAX_PLACEHOLDER_HEIGHT - placeholderViewModel.Height, 0);

               var offsetX = -Math.Min(deltaW, placeholderViewModel.X);
               var offsetY = -Math.Min(deltaH, placeholderViewModel.Y);

               // Continuing the example, the border margin becomes -100 left and -300 right, so
               // the border reaches outward. Padding of 100 and 300 fills that extension and keeps
               // the inner box on the placeholder, and the MaxPadding width is 500 + 100 + 300 =
               // 900.
               _cropBoxBorder.Margin =
                  new Thickness(
                     Math.Min(0, offsetX),
                     Math.Min(0, offsetY), Math.Min(0, -deltaW), Math.Min(0, -deltaH));

               _cropBoxBorder.Padding =
                  new Thickness(
                     Math.Max(0, -offsetX),
                     Math.Max(0, -offsetY), Math.Max(0, deltaW), Math.Max(0, deltaH));

               // MaxPadding is the full border extent, so the upper clamp in OnDragChanged keeps the
               // placeholder at least MinimumSize.
               _currentOperation = new OperationInfo(
                  null,
                  null, _cropBoxBorder.Padding,
                  new Size(
                     placeholderViewModel.Width + _cropBoxBorder.Padding.Left + _cropBoxBorder.Padding.Right,
                     placeholderViewModel.Height + _cropBoxBorder.Padding.Top + _cropBoxBorder.Padding.Bottom),
                  placeholderViewModel);

               // During a placeholder drag the panel shows a dashed black rectangle. OnDragEnded
               // puts _completeImage back.
               _completeImagePanel.Children.Clear();
               var rect = new Rectangle()
                  {
                     Fill = Brushes.Black,
                     Stroke = Brushes.White,
                     StrokeDashArray = new DoubleCollection() { 4, 2 }
                  };
               _completeImagePanel.Children.Add(rect);

               // The rectangle stretches only toward the dragged side. For example, the left thumb
               // with offsetX -100 extends it 100 to the left.
               if (origin == _cropLeftThumb)
               {
                  _completeImagePanel.Margin = new Thickness(offsetX, 0, 0, 0);
               }
               if (origin == _cropTopThumb)
               {
                  _completeImagePanel.Margin = new Thickness(0, offsetY, 0, 0);
               }
               if (origin == _cropRightThumb)
               {
                  _completeImagePanel.Margin = new Thickness(0, 0, -deltaW, 0);
               }
               if (origin == _cropBottomThumb)
               {
                  _completeImagePanel.Margin = new Thickness(0, 0, 0, -deltaH);
               }

               this.IsActive = true;
               return;
            }
         }

         if (originFrameworkElement == null)
            return;

         // In this branch the thumb's DataContext must be an ILightDeskMediaFrameViewModel, and
         // the cast throws otherwise.
         var viewModel = ((ILightDeskMediaFrameViewModel)originFrameworkElement.DataContext).InnerViewModel;

         // No operation starts unless a MediaFrameViewBase bound to the inner view model is found
         // under the adorned element.
         var viewport = VisualTreeTools.FindChildByDataContext<MediaFrameViewBase>(AdornedElement, viewModel);
         if (viewport == null)
            return;

         // An explicit Width wins. An unset Width (NaN) falls back to the measured desired size,
         // and Height below works the same way.
         var w = ((FrameworkElement)AdornedElement).Width;
         if (w.Equals(Double.NaN))
         {
            w = AdornedElement.DesiredSize.Width;
         }

         var h = ((FrameworkElement)AdornedElement).Height;
         if (h.Equals(Double.NaN))
         {
            h = AdornedElement.DesiredSize.Height;
         }

         Thickness p;
         Size mp;
         try
         {
            var model = viewModel.Model;
            var panning = model.Panning;
            var size = model.ContentSize;
            var originalResolution = model.Resolution;

            var frameState = VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.AdaptationHelper.ComputeAdaptation(
               VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.FrameAdaptMode.FitRoi,
               model.GetFrameState(),
               model.TryGetVisualizationInfo());

            // The scale is the ratio of original to render resolution, but never below 0.66.
            var scale = VisualScaling.Create(
               (renderSize, renderResolution) => Math.Max(originalResolution / renderResolution, 0.66));

            double resolution;
            System.Windows.Media.Imaging.BitmapSource bitmap;
            viewport.RenderToBitmapSource(frameState, PreviewSize, scale, originalResolution, out resolution, out bitmap);

            // factor converts bitmap size to layout size. With originalResolution 2 and resolution
            // 4, factor is 0.5, and a 600-wide bitmap becomes renderWidth 1200.
            var factor = originalResolution / resolution;

            var renderWidth = bitmap.Width / factor;
            var renderHeight = bitmap.Height / factor;

            // o is the image's top-left corner when the rendered image is centred in ContentSize.
            // v is the panning divided by the resolution, or zero when the resolution is not
            // positive.
            var iw = new Point(renderWidth / 2, renderHeight / 2);
            var o = new Point(size.Width / 2, size.Height / 2) -iw;
            var v = originalResolution > 0
               ? panning / originalResolution
               : new Vector();

            // l and u place the image's top-left corner relative to the adorned element. r and b
            // are how far the image reaches past the right and bottom edges; for example,
            // renderWidth 1200, w 800 and l -100 give r 300.
            var visPos = viewport.TransformToVisual(AdornedElement).Transform(new Point());
            var l = visPos.X + o.X - v.X;
            var u = visPos.Y + o.Y + v.Y;
            var r = renderWidth - w + l;
            var b = renderHeight - h + u;
            _completeImage.Source = bitmap;
            _completeImage.Stretch = System.Windows.Media.Stretch.Uniform;
            _completeImage.Width = renderWidth;
            _completeImage.Height = renderHeight;

            // The panel spans exactly the image bounds. The border takes the outward (negative)
            // part as margin and the inward part as padding, so with l -100 and r 300 the margins
            // are -100 and -300 and the paddings 100 and 300.
            _completeImagePanel.Margin = new Thickness(l, u, -r, -b);
            _cropBoxBorder.Margin = new Thickness(
               Math.Min(0, l),
               Math.Min(0, u), Math.Min(0, -r), Math.Min(0, -b));

            p = new Thickness(
               Math.Max(0, -l),
               Math.Max(0, -u), Math.Max(0, r), Math.Max(0, b));
            _cropBoxBorder.Padding = p;

            // MaxPadding is the whole border extent, 800 + 100 + 300 = 1200 in the example.
            mp = new Size(
               Math.Max(0, w - _cropBoxBorder.Margin.Left - _cropBoxBorder.Margin.Right), 
               Math.Max(0, h - _cropBoxBorder.Margin.Top - _cropBoxBorder.Margin.Bottom));
         }
         catch (Exception)
         {
            // Something went wrong
            p = new Thickness(50, 50, 50, 50);
            // Any failure while rendering or measuring falls back to 50 padding on each side and a
            // 1000 by 1000 extent, so the drag can still proceed.
            _cropBoxBorder.Padding = p;
            mp = new Size(1000, 1000);
         }
         _currentOperation = new OperationInfo(viewModel, viewport, p, mp, null);
         this.IsActive = true;
      }

      /// <summary>
      /// Each thumb moves only the padding on its own side. A delta from any other source is left
      /// unhandled.
      /// </summary>
      private void OnDragChanged(object sender, DragDeltaEventArgs e)
      {
         var origin = e.OriginalSource as Thumb;
         if (this._currentOperation == null)
            return;

         // Dragging the right thumb rightward shrinks the right padding and widens the box. Clamp
         // example: MaxPadding.Width 1200, left padding 100 and MinimumSize 10 keep the right
         // padding between 0 and 1090.
         if (origin == _cropRightThumb)
         {
            e.Handled = true;
            this._cropBoxBorder.Padding = new Thickness(
               this._cropBoxBorder.Padding.Left, this._cropBoxBorder.Padding.Top,
               Math.Min(Math.Max(0, this._currentOperation.MaxPadding.Width - this._cropBoxBorder.Padding.Left - this.MinimumSize.Width),
               Math.Max(0, this._cropBoxBorder.Padding.Right - e.HorizontalChange)),
               this._cropBoxBorder.Padding.Bottom);
            return;
         }

         // A positive horizontal change grows the left padding and moves the left edge inward. The
         // clamp works the same way, using the right padding.
         if (origin == _cropLeftThumb)
         {
            e.Handled = true;
            this._cropBoxBorder.Padding = new Thickness(
               Math.Min(Math.Max(0, this._currentOperation.MaxPadding.Width - this._cropBoxBorder.Padding.Right - this.MinimumSize.Width),
               Math.Max(0, this._cropBoxBorder.Padding.Left + e.HorizontalChange)),
               this._cropBoxBorder.Padding.Top,
               this._cropBoxBorder.Padding.Right,
               this._cropBoxBorder.Padding.Bottom);
            return;
         }

         // The bottom and top thumbs mirror the right and left ones vertically, clamped against
         // MaxPadding.Height and MinimumSize.Height.
         if (origin == _cropBottomThumb)
         {
            e.Handled = true;
            this._cropBoxBorder.Padding = new Thickness(
               this._cropBoxBorder.Padding.Left,
               this._cropBoxBorder.Padding.Top,
               this._cropBoxBorder.Padding.Right,
               Math.Min(Math.Max(0, this._currentOperation.MaxPadding.Height - this._cropBoxBorder.Padding.Top - this.MinimumSize.Height),
               Math.Max(0, this._cropBoxBorder.Padding.Bottom - e.VerticalChange)));
            return;
         }

         if (origin == _cropTopThumb)
         {
            e.Handled = true;
            this._cropBoxBorder.Padding = new Thickness(
               this._cropBoxBorder.Padding.Left,
               Math.Min(Math.Max(0,this._currentOperation.MaxPadding.Height - this._cropBoxBorder.Padding.Bottom - this.MinimumSize.Height),
               Math.Max(0, this._cropBoxBorder.Padding.Top + e.VerticalChange)),
               this._cropBoxBorder.Padding.Right, this._cropBoxBorder.Padding.Bottom);
         }
      }

      private void OnDragEnded(DragCompletedEventArgs e)
      {
         var origin = e.OriginalSource as Thumb;

         if (origin != _cropRightThumb
             && origin != _cropLeftThumb
             && origin != _cropBottomThumb
             && origin != _cropTopThumb)
         {
            return;
         }

         e.Handled = true;

         if (this._currentOperation == null)
            return;

         // Each component is how far that edge moved, with right or down counted as positive. Left
         // padding growing by 50 gives Left 50, and right padding shrinking by 50 gives Right 50.
         var p = new Thickness(
            this._cropBoxBorder.Padding.Left - this._currentOperation.InitialPadding.Left,
            this._cropBoxBorder.Padding.Top - this._currentOperation.InitialPadding.Top,
            -(_cropBoxBorder.Padding.Right - this._currentOperation.InitialPadding.Right),
            -(_cropBoxBorder.Padding.Bottom - this._currentOperation.InitialPadding.Bottom));

         if (this._currentOperation.Target == null)
         {
            // Width changes by the right-edge move minus the left-edge move, and X changes by the
            // left-edge move. A left thumb dragged 50 to the right gives Width -50 and X +50.
            _currentOperation.PlaceholderViewModel.Model.Width += p.Right - p.Left;
            _currentOperation.PlaceholderViewModel.Model.Height += p.Bottom - p.Top;
            _currentOperation.PlaceholderViewModel.Model.X += p.Left;
            _currentOperation.PlaceholderViewModel.Model.Y += p.Top;
         }
         else
         {
            var model = this._currentOperation.Target.Model;
            // The frame model receives the four edge moves, and then ElementEdited bubbles to
            // ancestors.
            model.Crop(p.Left, p.Top, p.Right, p.Bottom);
            
            RaiseEvent(new ElementEditedEventArgs(ElementEditedEvent));
         }


         // Resets the padding and margin to zero so the next drag starts fresh. Clearing IsActive
         // lifts the dim layer.
         this._cropBoxBorder.Padding = new Thickness(0);
         this._cropBoxBorder.Margin = new Thickness(0);
         this._completeImage.Source = null;
         this._currentOperation = null;
         this._completeImage.Source = null;
         this.IsActive = false;

         // Restores the image that the placeholder branch of OnDragStarted replaced with a
         // rectangle.
         if (origin.DataContext is PlaceholderViewModel)
         {
            _completeImagePanel.Children.Clear();
            _completeImagePanel.Children.Add(_completeImage);
         }
         this._completeImagePanel.Margin = new Thickness(0);
      }
   }
}
