/*
 * Turns an orientation annotation model with exactly one data item, not burned in, into bindable
 * properties for drawing it in a 3D scene. The constructor checks that shape and then runs
 * Initialize. Initialize reads the single item once, picking a corner alignment from its anchor
 * and copying its text. It then copies the model's rotation and scale and attaches listeners that
 * copy them again whenever the model reports a change.
 */
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.TextRendering;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    public class OrientationAnnotationViewModel : NotifyPropertyChangedBase
    {
        private readonly IOrientationAnnotationModel _model;
        /// <summary>
        /// Holds the two model subscriptions made in Initialize, one for Rotation and one for
        /// VisualElementScale.
        /// </summary>
        private readonly NotifyPropertyChangedListener _listener;

        private string _annotationText;
        private Alignment2D _annotationPosition;
        private double _rotation;
        private double _scaleTextSize;

        public OrientationAnnotationViewModel(IOrientationAnnotationModel model)
        {
            // Initialize calls Single() on DataItems, which throws for zero or several items.
            Assertion.IsTrue(model.DataItems.Count() == 1 && !model.IsBurnedIn);

            _model = model;
            _listener = new NotifyPropertyChangedListener();

            // This must run after both fields are assigned, because Initialize reads _model and
            // attaches _listener to it.
            Initialize();
        }

        public Alignment2D AnnotationPosition
        {
            get { return _annotationPosition; }
            private set { CompareSetRaiseProperty(ref _annotationPosition, value, () => AnnotationPosition); }
        }

        public string AnnotationText
        {
            get { return _annotationText; }
            private set { CompareSetRaiseProperty(ref _annotationText, value, () => AnnotationText); }
        }

        public double Rotation
        {
            get { return _rotation; }
            private set { CompareSetRaiseProperty(ref _rotation, value, () => Rotation); }
        }

        public double ScaleTextSize
        {
            get { return _scaleTextSize; }
            // This setter is public, unlike the others, but any later VisualElementScale change on
            // the model overwrites a value set from outside.
            set
            {
                CompareSetRaiseProperty(ref _scaleTextSize, value, () => ScaleTextSize);
            }
        }

        private void Initialize()
        {
            var item = _model.DataItems.Single();

            var pos = item.Anchor;
            // Quadrant by the anchor's sign, with zero counted as positive: (0, 0) goes TopRight,
            // (-1, 0) TopLeft, (0, -1) BottomRight. Negative Y maps to a bottom corner.
            if (pos.X < 0 && pos.Y < 0)
            {
                AnnotationPosition = Alignment2D.BottomLeft;
            }
            else if (pos.X >= 0 && pos.Y < 0)
            {
                AnnotationPosition = Alignment2D.BottomRight;
            }
            else if (pos.X < 0 && pos.Y >= 0)
            {
                AnnotationPosition = Alignment2D.TopLeft;
            }
            else
            {
                AnnotationPosition = Alignment2D.TopRight;
            }

            // The position and text are taken once, and later changes to the item are not
            // followed.
            AnnotationText = item.Text;

            Rotation = _model.Rotation;
            ScaleTextSize = _model.VisualElementScale;

            // The current values are copied above, so the properties hold the model's values
            // before the first change notification arrives.
            _listener.Attach(_model, m => m.Rotation, () =>
            {
                Rotation = _model.Rotation;
            });

            _listener.Attach(_model, x => x.VisualElementScale, () =>
            {
                ScaleTextSize = _model.VisualElementScale;
            });
        }
    }
}
