/*
 * Drag interactor with open and closed hand cursors that slides the scene's clipping plane along
 * its normal as the mouse moves vertically. It rejects any step that would put the plane's point
 * outside the scene extent.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Cursors;

namespace Evvovik.Quatato.Visualization
{
    public class InteractorClippingPlane : InteractorMovable
    {
        private readonly Scene3D _scene;

        public InteractorClippingPlane(PriorityInfo priority, Scene3D scene, IMovable movable) 
            : base(priority, scene, MouseButtonType.Left, CustomCursors.HandOpen, CustomCursors.HandOpen, CustomCursors.HandClose, CustomCursors.HandClose)
        {
            Movable = movable;
            _scene = scene;
        }

        protected override void Move(MouseEvent me)
        {
            var newPos = new Point(me.X, me.Y);
            // Ten pixels of vertical movement shift the plane by 1.0 along DirN.
            var delta = 0.1 * (newPos.Y - _lastPos.Y);
            var newP = _scene.ClippingPlane.P + _scene.ClippingPlane.DirN * delta;
            // A rejected step returns before _lastPos is updated, so the next delta is measured
            // from the last accepted position.
            if (!MyScene.SceneExtent.Box.Contains(newP)) return;
            // The plane is read, its point is changed, and it is then written back through the
            // ClippingPlane property.
            var plane = _scene.ClippingPlane;
            plane.P = newP;
            _scene.ClippingPlane = plane;
            _lastPos = newPos;
            base.Move(me);
        }
    }
}
