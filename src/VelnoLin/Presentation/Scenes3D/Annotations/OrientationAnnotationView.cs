/*
 * Shows one drop-shadow text label in one of nine template slots around a 3D scene, choosing the
 * slot from the requested position and the current image rotation so the label follows the rotated
 * image. Four dependency properties (rotation, text, scale, position) each have a change callback,
 * and every callback funnels into UpdateInformationLayout, which clears all slots and refills at
 * most one. The slots are looked up in OnApplyTemplate, and until that has run the layout update
 * returns without doing anything. OnApplyTemplate then runs one update so that values set earlier
 * are shown. Corner positions stay on corner slots and edge-middle positions stay on edge-middle
 * slots, while CenterCenter ignores rotation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    /// <summary>
    /// class <see cref="OrientationAnnotationView"/> is the markup-annotation.
    /// In this class the orientation of an annotation is managed.
    /// </summary>
    [TemplatePart(Name = "PART_CenterCenterPart", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_CenterRightPart", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_BottomRightPart", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_CenterLeftPart", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_TopRightPart", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_TopCenterPart", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_BottomCenterPart", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_BottomLeftPart", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_TopLeftPart", Type = typeof(ContentControl))]
    public class OrientationAnnotationView : Control
    {
        /// <summary>
        /// Defines the annotation rotation.
        /// </summary>
        public static readonly DependencyProperty ImageRotationProperty =
            DependencyProperty.Register(nameof(ImageRotation), typeof(double), typeof(OrientationAnnotationView),
                new PropertyMetadata(0d, (o, args) =>
                    ImageRotationChangedCallback(o, (double)args.OldValue, (double)args.NewValue)));

        /// <summary>
        /// Defines the text on the annotation.
        /// </summary>
        public static readonly DependencyProperty AnnotationTextProperty =
            DependencyProperty.Register(nameof(AnnotationText), typeof(string), typeof(OrientationAnnotationView),
                new PropertyMetadata(null, (o, args) =>
                    AnnotationTextChangedCallback(o, (string)args.OldValue, (string)args.NewValue)));

        /// <summary>
        /// Defines font scaling.
        /// </summary>
        public static readonly DependencyProperty TextScaleProperty =
            DependencyProperty.Register(nameof(TextScale), typeof(double), typeof(OrientationAnnotationView),
                new PropertyMetadata(1d, (o, args) =>
                    TextScaleChangedCallback(o, (double)args.OldValue, (double)args.NewValue)));

        /// <summary>
        /// Defines the 2D position of the text within the 3d scene-bounds.
        /// </summary>
        public static readonly DependencyProperty AnnotationPositionProperty =
            DependencyProperty.Register(nameof(AnnotationPosition), typeof(Alignment2D),
                typeof(OrientationAnnotationView),
                new PropertyMetadata((o, args) =>
                    AnnotationPositionChangedCallback(o, (Alignment2D)args.OldValue, (Alignment2D)args.NewValue)));

        /// <summary>
        /// The nine slot presenters are filled by OnApplyTemplate from the named template parts.
        /// UpdateInformationLayout writes content into at most one of them per update and expects
        /// all nine to be set.
        /// </summary>
        private ContentPresenter _topLeftContentPresenter;
        private ContentPresenter _topCenterContentPresenter;
        private ContentPresenter _topRightContentPresenter;
        private ContentPresenter _bottomLeftContentPresenter;
        private ContentPresenter _bottomCenterContentPresenter;
        private ContentPresenter _bottomRightContentPresenter;
        private ContentPresenter _centerLeftContentPresenter;
        private ContentPresenter _centerCenterContentPresenter;
        private ContentPresenter _centerRightContentPresenter;
        /// <summary>
        /// Set only at the end of OnApplyTemplate. Property callbacks that fire before the template
        /// exists check it and skip the layout, because the presenter fields are still null then.
        /// </summary>
        private bool _isInitialized;

        static OrientationAnnotationView()
        {
            // Points DefaultStyleKey at this type so the control takes its template, and with it
            // the nine parts, from the style keyed by OrientationAnnotationView.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OrientationAnnotationView),
                new FrameworkPropertyMetadata(typeof(OrientationAnnotationView)));
        }

        /// <summary>
        /// Gets or sets text scaling for the text-markup. <see cref="TextScaleProperty"/>
        /// </summary>
        public double TextScale
        {
            get { return (double)GetValue(TextScaleProperty); }
            set { SetValue(TextScaleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the relative positioning for the text within the 3d scene boundaries. <see cref="AnnotationPositionProperty"/>
        /// </summary>
        public Alignment2D AnnotationPosition
        {
            get { return (Alignment2D)GetValue(AnnotationPositionProperty); }
            set { this.SetValue(AnnotationPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text to display. <see cref="AnnotationTextProperty"/>
        /// </summary>
        public string AnnotationText
        {
            get { return (string)GetValue(AnnotationTextProperty); }
            set { this.SetValue(AnnotationTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the angle of rotation of the annotation. <see cref="ImageRotationProperty"/>
        /// </summary>
        public double ImageRotation
        {
            get { return (double)GetValue(ImageRotationProperty); }
            set { SetValue(ImageRotationProperty, value); }
        }

        /// <summary>
        /// Initializes the template parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each lookup casts with as, so a part that is missing or is not a ContentPresenter
            // leaves its field null.
            this._topLeftContentPresenter = this.GetTemplateChild("PART_TopLeftPart") as ContentPresenter;
            this._topCenterContentPresenter = this.GetTemplateChild("PART_TopCenterPart") as ContentPresenter;
            this._topRightContentPresenter = this.GetTemplateChild("PART_TopRightPart") as ContentPresenter;
            this._bottomLeftContentPresenter = this.GetTemplateChild("PART_BottomLeftPart") as ContentPresenter;
            this._bottomCenterContentPresenter = this.GetTemplateChild("PART_BottomCenterPart") as ContentPresenter;
            this._bottomRightContentPresenter = this.GetTemplateChild("PART_BottomRightPart") as ContentPresenter;
            this._centerLeftContentPresenter = this.GetTemplateChild("PART_CenterLeftPart") as ContentPresenter;
            this._centerCenterContentPresenter = this.GetTemplateChild("PART_CenterCenterPart") as ContentPresenter;
            this._centerRightContentPresenter = this.GetTemplateChild("PART_CenterRightPart") as ContentPresenter;
            this._isInitialized = true;
            // Runs a first layout with the current property values, because changes made before
            // the template was applied were dropped by the _isInitialized check.
            UpdateInformationLayout(this.ImageRotation);
        }

        /// <summary>
        /// Rotation changes pass the new angle straight through. The other three callbacks below
        /// reread ImageRotation instead and ignore their own old and new values, since those are
        /// not angles.
        /// </summary>
        private static void ImageRotationChangedCallback(object orientationAnnotationView, double oldValue,
            double newValue)
        {
            ((OrientationAnnotationView)orientationAnnotationView).UpdateInformationLayout(newValue);
        }

        private static void AnnotationPositionChangedCallback(object orientationAnnotationView,
            Alignment2D oldValue, Alignment2D newValue)
        {
            ((OrientationAnnotationView)orientationAnnotationView).UpdateInformationLayout(
                ((OrientationAnnotationView)orientationAnnotationView).ImageRotation);
        }

        /// <summary>
        /// Takes object parameters, although the lambda in AnnotationTextProperty has already cast
        /// both values to string.
        /// </summary>
        private static void AnnotationTextChangedCallback(object orientationAnnotationView, object oldValue,
            object newValue)
        {
            ((OrientationAnnotationView)orientationAnnotationView).UpdateInformationLayout(
                ((OrientationAnnotationView)orientationAnnotationView).ImageRotation);
        }

        /// <summary>
        /// A scale change rebuilds the label, because font size and shadow offset are computed only
        /// when GetTextPresentation creates it.
        /// </summary>
        private static void TextScaleChangedCallback(object orientationAnnotationView, double oldValue,
            double newValue)
        {
            ((OrientationAnnotationView)orientationAnnotationView).UpdateInformationLayout(
                ((OrientationAnnotationView)orientationAnnotationView).ImageRotation);
        }

        /// <summary>
        /// newRotationValue is a local copy, so adding the position offsets below never changes
        /// ImageRotation itself.
        /// </summary>
        private void UpdateInformationLayout(double newRotationValue)
        {
            if (!this._isInitialized)
            {
                return;
            }

            // Every slot is cleared first so the label from the previous update does not remain
            // next to the new one.
            this._topLeftContentPresenter.Content = null;
            this._topCenterContentPresenter.Content = null;
            this._topRightContentPresenter.Content = null;
            this._bottomLeftContentPresenter.Content = null;
            this._bottomCenterContentPresenter.Content = null;
            this._bottomRightContentPresenter.Content = null;
            this._centerLeftContentPresenter.Content = null;
            this._centerCenterContentPresenter.Content = null;
            this._centerRightContentPresenter.Content = null;

            // The center slot is the same under every rotation, so CenterCenter returns before any
            // angle math.
            if (this.AnnotationPosition == Alignment2D.CenterCenter)
            {
                this._centerCenterContentPresenter.Content = this.GetTextPresentation(this.AnnotationText);
                return;
            }

            // The offsets bring each position to a common reference. At rotation 0, BottomLeft and
            // BottomCenter keep 0, TopLeft and CenterLeft get 90, TopRight and TopCenter get 180,
            // and BottomRight and CenterRight get 270, so each position lands on its own slot. For
            // example, TopRight at rotation 0 gives 180 and falls into the top-right branch.
            if (this.AnnotationPosition == Alignment2D.TopLeft ||
                this.AnnotationPosition == Alignment2D.CenterLeft)
            {
                newRotationValue += 90;
            }

            if (this.AnnotationPosition == Alignment2D.TopRight ||
                this.AnnotationPosition == Alignment2D.TopCenter)
            {
                newRotationValue += 180;
            }

            if (this.AnnotationPosition == Alignment2D.BottomRight ||
                this.AnnotationPosition == Alignment2D.CenterRight)
            {
                newRotationValue += 270;
            }

            // Edge-middle positions choose among the four edge-middle slots and corner positions
            // among the four corners, so a label never moves between the two kinds.
            var isCenterAlignment = this.IsCenterAlignment(this.AnnotationPosition);

            // The four branches split the adjusted angle into quarter turns from 0 up to 540 and
            // from -270 up to 0. Any value of 540 or more goes to the third branch, any value
            // below -270 goes to the first, and NaN matches none, leaving all slots empty. For
            // example, CenterLeft at rotation 90 gives 180, the third branch, so the text moves to
            // the top-center slot.
            if ((newRotationValue >= 0 && newRotationValue < 90) ||
                (newRotationValue >= 360 && newRotationValue < 450) ||
                newRotationValue < -270)
            {
                if (isCenterAlignment)
                {
                    this._bottomCenterContentPresenter.Content = this.GetTextPresentation(this.AnnotationText);
                }
                else
                {
                    this._bottomLeftContentPresenter.Content = this.GetTextPresentation(this.AnnotationText);
                }
            }
            else if ((newRotationValue >= 90 && newRotationValue < 180) ||
                     (newRotationValue >= 450 && newRotationValue < 540) ||
                     (newRotationValue >= -270 && newRotationValue < -180))
            {
                // Adjusted angles in [90,180), [450,540) or [-270,-180) land here. For example,
                // BottomCenter at rotation -200 stays at -200 and shows in the center-left slot.
                if (isCenterAlignment)
                {
                    this._centerLeftContentPresenter.Content = this.GetTextPresentation(this.AnnotationText);
                }
                else
                {
                    this._topLeftContentPresenter.Content = this.GetTextPresentation(this.AnnotationText);
                }
            }
            else if ((newRotationValue >= 180 && newRotationValue < 270) ||
                     newRotationValue >= 540 ||
                     (newRotationValue >= -180 && newRotationValue < -90))
            {
                if (isCenterAlignment)
                {
                    this._topCenterContentPresenter.Content = this.GetTextPresentation(this.AnnotationText);
                }
                else
                {
                    this._topRightContentPresenter.Content = this.GetTextPresentation(this.AnnotationText);
                }
            }
            else if ((newRotationValue >= 270 && newRotationValue < 360) ||
                     (newRotationValue >= -90 && newRotationValue < 0))
            {
                // For example, TopLeft at rotation 200 gives 290, so a corner label ends up in the
                // bottom-right slot.
                if (isCenterAlignment)
                {
                    this._centerRightContentPresenter.Content = this.GetTextPresentation(this.AnnotationText);
                }
                else
                {
                    this._bottomRightContentPresenter.Content = this.GetTextPresentation(this.AnnotationText);
                }
            }
        }

        /// <summary>
        /// Builds a fresh label on every call. Font size is 32 times TextScale, and the shadow
        /// offset is 2 times TextScale truncated to an int. A scale of 1.7 gives size 54.4 and
        /// offset 3, and a scale of 0.4 gives offset 0.
        /// </summary>
        private object GetTextPresentation(string text)
        {
            var textPresentation = new DropShadowTextBlock { Text = text };
            textPresentation.FontSize = 32 * TextScale;
            textPresentation.ShadowOffset = (int)(2 * TextScale);
            return textPresentation;
        }

        /// <summary>
        /// True only for the four edge-middle positions. CenterCenter is not in the list, but
        /// UpdateInformationLayout has already returned for it before calling this. The list is
        /// rebuilt on every call.
        /// </summary>
        private bool IsCenterAlignment(Alignment2D alignment2D)
        {
            var centerAlignments = new List<Alignment2D>
            {
                Alignment2D.BottomCenter,
                Alignment2D.CenterLeft,
                Alignment2D.CenterRight,
                Alignment2D.TopCenter
            };

            return centerAlignments.Contains(alignment2D);
        }
    }
}
