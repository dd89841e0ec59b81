/*
 * Shared actions for point-creating interactors, which subclasses attach to their state
 * transitions. Each action maps a canvas position to patient coordinates with CanvasToPatient,
 * passing 0.5 as the second argument. It then forwards the position to the IControlPointCreator,
 * refreshes the scenes and keeps the mouse captured. Finish is the only action here that releases
 * capture.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Interactor click anywhere and Create Point by click and drag
    /// </summary>
    public abstract class InteractorControlPointCreatorBase : Interactor<Scene>
    {
        protected readonly IControlPointCreator _pointCreator;

        protected InteractorControlPointCreatorBase(PriorityInfo priority, Scene scene, IControlPointCreator pointCreator) : base(priority, scene)
        {
            _pointCreator = pointCreator;
        }

        /// <summary>
        /// Tests the raw cursor position, while SetPointPosition applies a clamped one, so the
        /// check and the placed position can differ near the edges.
        /// </summary>
        protected virtual bool CanSetPointPosition(Point p)
        {
            var position = MyScene.CanvasToPatient(p, 0.5);
            return _pointCreator.CanSetLastPointPosition(position);
        }

        protected virtual void SetPointPosition(MouseEvent me)
        {
            Rect roiBoundingBoxProjected;
            Rect visibleArea;
            MyScene.CalculateProjectedRoiBoundingBox(out roiBoundingBoxProjected, out visibleArea);
            // Clamps to the visible area. With Left = 10 and Right = 200, X = 250 becomes 200 and
            // X = 5 becomes 10, so the trailing point stays on the edge of the area.
            var fixedX = Math.Min(Math.Max(visibleArea.Left, me.X), visibleArea.Right);
            var fixedY = Math.Min(Math.Max(visibleArea.Top, me.Y), visibleArea.Bottom);
            var position = MyScene.CanvasToPatient(new Point(fixedX, fixedY), 0.5);
            _pointCreator.SetLastPointPosition(position);
            UpdateScenesInTwoPhases();
            CaptureMouse();
        }

        protected virtual void AddNewPoint (MouseEvent me)
        {
            var p3D = MyScene.CanvasToPatient(new Point(me.X, me.Y), 0.5);
            _pointCreator.Add(p3D);
            UpdateScenesInTwoPhases();
            CaptureMouse();
        }

        /// <summary>
        /// The event argument is unused, which is why Abort can pass null. Capture is released
        /// before the creator is finished.
        /// </summary>
        protected virtual void Finish(MouseEvent me)
        {
            ReleaseMouseCapture();
            _pointCreator.Finish();
            UpdateScenesInTwoPhases();
        }
    }
}
