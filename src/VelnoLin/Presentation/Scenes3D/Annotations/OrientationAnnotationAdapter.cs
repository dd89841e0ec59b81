/*
 * Turns an orientation annotation model into one on-screen text per data item, pinned at the
 * item's anchor in the z = 0 plane. Each text is built with fixed styling, a corner alignment
 * mapped from the item's alignment and the model's current rotation; it is then activated and kept
 * in a list. Visibility changes go to every text in that list. A listener on the model's Rotation
 * property reapplies the angle to all texts. Selection changes have no effect.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.TextRendering;
using VelnoLin.Tools.Types;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    public class OrientationAnnotationAdapter
        : AnnotationAdapter<IOrientationAnnotationModel>
    {        
        #region private fields

        /// <summary>
        /// Holds every text created in the constructor, in data item order. It is the only handle
        /// the adapter keeps for later visibility and rotation changes.
        /// </summary>
        private readonly IList<SceneModelAnchoredText> _sceneModels;

        #endregion

        #region constructor

        public OrientationAnnotationAdapter(Scene scene, IOrientationAnnotationModel model, AnnotationAdapterDIArgs diArgs)
            : base(model, diArgs)
        {
            // We must set the size to the amount of items
            _sceneModels = new List<SceneModelAnchoredText>(model.DataItems.Count());

            // Render texts
            foreach (var annotationItem in model.DataItems)
            {
                // Only the anchor's X and Y are used; Z is always 0, so all texts share one plane.
                var sceneModel = new SceneModelAnchoredText(
                    new SceneModelConfig<Scene>(scene),
                    new ControlPoint(new Point3D(annotationItem.Anchor.X, annotationItem.Anchor.Y, 0)))
                {
                    // Colour, typeface and size are the same for every item; only the text and
                    // alignment come from the data item.
                    Text =
                    {
                        Text = annotationItem.Text,
                        Color = new ArgbColor(Colors.White),
                        Typeface = new Typeface("Arial"),
                        Size = 20
                    },
                    Alignment = ToCornerPosition(annotationItem.TextAlignment),
                    IsVisible = true,
                    EnableInteracting = false,
                    RotationAngle = model.Rotation
                };

                // Notify
                sceneModel.Activate();

                // Keep for later updates
                _sceneModels.Add(sceneModel);
            }

            // Registered only after the list is filled, so Update reaches every text. The rotation
            // assigned above covers the starting value.
            Listener.Attach(model, m => m.Rotation, Update);
        }

        #endregion

        #region public methods

        public override void SetVisibility(bool visibility)
        {
            // One flag for all texts; single items cannot be shown or hidden on their own.
            _sceneModels.ForEach(sm => sm.IsVisible = visibility);
        }

        /// <summary>
        /// Left empty, so selecting the annotation does not change how its texts look.
        /// </summary>
        public override void SetSelected(bool isSelected)
        {            
        }

        #endregion

        #region private methods

        /// <summary>
        /// Only four corners exist, so centre and middle alignments fold onto a neighbouring
        /// corner. TopCenter, CenterCenter and BottomCenter take the right side, and
        /// CenterLeft/CenterRight take the top. Unknown values fall back to TopRight.
        /// </summary>
        private static CornerPosition ToCornerPosition(Alignment2D textAlignment)
        {
            switch (textAlignment)
            {
                case Alignment2D.TopLeft:
                    return CornerPosition.TopLeft;
                case Alignment2D.TopRight:
                    return CornerPosition.TopRight;
                case Alignment2D.TopCenter:
                    return CornerPosition.TopRight;
                case Alignment2D.CenterLeft:
                    return CornerPosition.TopLeft;
                case Alignment2D.CenterRight:
                    return CornerPosition.TopRight;
                case Alignment2D.CenterCenter:
                    return CornerPosition.TopRight;
                case Alignment2D.BottomLeft:
                    return CornerPosition.BottomLeft;
                case Alignment2D.BottomRight:
                    return CornerPosition.BottomRight;
                case Alignment2D.BottomCenter:
                    return CornerPosition.BottomRight;
                default:
                    return CornerPosition.TopRight;
            }
        }

        /// <summary>
        /// Rotation changed, rotate the sceneModels
        /// </summary>
        private void Update()
        {
            // Reads the current model rotation at call time, so all texts end up with the same
            // angle.
            _sceneModels.ForEach(i => i.RotationAngle = Annotation.Rotation);
        }

        #endregion
    }
}
