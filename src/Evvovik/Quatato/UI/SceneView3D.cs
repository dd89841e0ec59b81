/*
 * Adds a rotation vector to the scene view, coerces each component into the range of a full turn,
 * and pushes every accepted value into a Scene3D before re-rendering it; the manipulation behavior
 * drives it through Rotate.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Visualization;

namespace Evvovik.Quatato.UI
{

    public class SceneView3D : SceneView
    {
        #region Instance Properties
        public Vector3D Rotation
        {
            get { return (Vector3D)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }
        #endregion


        #region Behaviour Attachments
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(
            "Rotation", typeof(Vector3D), typeof(SceneView3D),
            new FrameworkPropertyMetadata(new Vector3D(0, 0, 0), OnRotationChanged, OnCoerceRotation));
        #endregion

        public SceneView3D()
        {
        }
        /// <summary>
        /// Scales the drag deltas by 0.2 into the X and Z components, e.g. Rotate(5, 10) adds (1,
        /// 0, 2); the Y component is never changed here.
        /// </summary>
        internal void Rotate(double dx, double dz)
        {
            const double factor = 0.2d;
            Rotation += factor * new Vector3D(dx, 0, dz);
        }

        /// <summary>
        /// Folds each component with a magnitude of 360 or more back below 360 while keeping its
        /// sign: 370 becomes 10, -370 becomes -10 and 360 becomes 0.
        /// </summary>
        private static object OnCoerceRotation(DependencyObject sender, object data)
        {
            var rotation = (Vector3D)data;

            if (Math.Abs(rotation.X) >= 360) rotation.X %= 360;
            if (Math.Abs(rotation.Y) >= 360) rotation.Y %= 360;
            if (Math.Abs(rotation.Z) >= 360) rotation.Z %= 360;
            return rotation;
        }

        private static void OnRotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sceneView = d as SceneView3D;
            if (sceneView == null || sceneView.Scene == null) return;

            var scene = sceneView.Scene as Scene3D;
            // A SceneView3D requires its scene to be a Scene3D; any other scene type throws here.
            if (scene == null) throw new Exception("Internal Error: Scene - SceneView mismatch.");

            scene.Rotation = (Vector3D)(e.NewValue);
            scene.RenderScene();
        }
    }
}
