/*
 * Hosts a rendered scene and forwards its Panning, Zoom and ZoomRange dependency properties to the
 * engine's current Scene, re-rendering after pan and zoom changes. When the engine reports a new
 * scene, the view makes it the DataContext, and the resulting DataContext change pushes the
 * current ZoomRange into that scene. BoundedPan and BoundedZoom let the manipulation behavior move
 * the scene through the scene's own bounded operations instead of through the properties. The
 * property callbacks do nothing while no scene exists.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using log4net;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;

namespace Evvovik.Quatato.UI
{
    [ContentProperty("Content")]
    public class SceneView : RenderDeviceWpfDX
    {
        #region Static Properties

        public static readonly DependencyProperty PanningProperty = DependencyProperty.Register(
            "Panning", typeof(Vector), typeof(SceneView),
            new FrameworkPropertyMetadata(new Vector(0, 0), OnPanningChanged));

        /// <summary>
        /// Defaults to the range 0 to 10 and binds two-way by default; a changed range is copied
        /// into the scene, and Zoom values the range does not contain are not applied.
        /// </summary>
        public static readonly DependencyProperty ZoomRangeProperty =
            DependencyProperty.Register(
                "ZoomRange",
                typeof(Range<double>),
                typeof(SceneView),
                new FrameworkPropertyMetadata
                (
                    Range.Of(0.0d, 10.0d),
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnZoomRangeChanged
                )
            );

        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(double), typeof(SceneView),
                                        new FrameworkPropertyMetadata(1d, OnZoomChanged));

        public static readonly DependencyProperty FocusRoiProperty = DependencyProperty.Register(
            "FocusRoi", typeof(Rect3D),
            typeof(SceneView),
            new PropertyMetadata());
        #endregion

        #region Instance Variables
        private static readonly ILog Logger = LogManager.GetLogger(typeof(SceneView));

        #endregion

        /// <summary>
        /// In the designer no engine events are subscribed, so the view does not react to scene
        /// changes there.
        /// </summary>
        public SceneView()
        {
            if (IsInDesignMode) return;
            // When the new DataContext is a Scene it receives this view's ZoomRange; any other
            // value is ignored.
            DataContextChanged += (sender, e) =>
                                   {
                                       OnSceneChanged(e);
                                   };

            // Removed again in OnShutdown; the handler sets DataContext, which in turn runs the
            // DataContextChanged handler above.
            Engine.SceneChangedEvent += OnSceneChangedEvent;
        }

        public event DependencyPropertyChangedEventHandler ZoomChanged;
        public Vector Panning
        {
            get { return (Vector)GetValue(PanningProperty); }
            set { SetValue(PanningProperty, value); }
        }
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }
        public Range<double> ZoomRange
        {
            get { return (Range<double>)GetValue(ZoomRangeProperty); }
            set { SetValue(ZoomRangeProperty, value); }
        }
        public Rect3D FocusRoi
        {
            get { return (Rect3D)GetValue(FocusRoiProperty); }
            private set { SetValue(FocusRoiProperty, value); }
        }


        /// <summary>
        /// Read from the current scene rather than stored on the view.
        /// </summary>
        public double CanvasResolution { get { return Scene.CanvasResolution; } }
        public Scene Scene { get { return Engine == null ? null : Engine.Scene; } }
        public bool IsInDesignMode
        {
            get
            {
                return DesignerProperties.GetIsInDesignMode // Is in design mode?
                (this);
            }
        }

        public override string ToString()
        {
            return string.Format("SceneView: (Panning:{0}, Zoom:{1}, CanvasResolution:{2}, FrameBufferDim:{3}, Scene:{4})",
                Panning, Zoom, CanvasResolution, FramebufferDimension, Scene);
        }

        internal void OnSceneChanged(DependencyPropertyChangedEventArgs e)
        {
            Scene scene = e.NewValue as Scene;
            if (scene != null)
                scene.ZoomRange = ZoomRange;
        }

        /// <summary>
        /// Hands the drag straight to the scene; any limiting happens in Scene.BoundedPan, and the
        /// Panning property is not updated here.
        /// </summary>
        internal void BoundedPan(double dx, double dz)
        {
            Scene.BoundedPan(new Vector(dx, dz));
        }

        internal void BoundedZoom(double factor)
        {
            Scene.BoundedZoom(factor);
        }

        protected override void OnShutdown()
        {
            if (Engine == null) return;
            Engine.SceneChangedEvent -= OnSceneChangedEvent;
        }

        private static void OnZoomRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Scene s = ((SceneView) d).Scene;
            if (s != null)
            {
                s.ZoomRange = (Range<double>) e.NewValue;
            }
        }

        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SceneView ctrl = (SceneView)d;
            Scene scene = ((SceneView)d).Scene;

            double oldValue = (double)e.OldValue;
            double newValue = (double)e.NewValue;

            // A change is dropped when no scene exists, when it is almost equal to the old value,
            // or when the range does not contain it; e.g. with the default range 0 to 10, a Zoom
            // of 12 leaves the scene's zoom as it was, though the property keeps 12.
            if (scene == null) return;
            if (oldValue.AlmostEqual(newValue)
                || ctrl.ZoomRange.ContainsValue(newValue) == false)
            {
                return;
            }

            scene.ZoomFactor = newValue;
            scene.RenderScene();

            // ZoomChanged is raised only after the scene has received the new factor and been
            // re-rendered.
            DependencyPropertyChangedEventHandler handler = ctrl.ZoomChanged;
            if (handler != null)
            {
                handler(ctrl, new DependencyPropertyChangedEventArgs(ZoomProperty, e.OldValue, e.NewValue));
            }
        }

        private static void OnPanningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Scene scene = ((SceneView)d).Scene;
            if (scene == null) return;

            // Skips the assignment and the re-render when the scene already has this panning.
            if (scene.Panning.Equals((Vector)e.NewValue) == false)
            {
                scene.Panning = (Vector)e.NewValue;
                scene.RenderScene();
            }
        }

        /// <summary>
        /// Setting DataContext runs OnSceneChanged through the DataContextChanged subscription made
        /// in the constructor.
        /// </summary>
        private void OnSceneChangedEvent(object sender, EventArgs e)
        {
            DataContext = Engine.Scene;
        }
    }
}
