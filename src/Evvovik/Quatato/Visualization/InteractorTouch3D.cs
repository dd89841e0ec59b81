/*
 * Maps touch manipulations on a 3D scene. With two or more captured fingers it zooms and pans.
 * With one finger it rotates the scene by an amount proportional to the finger's travel relative
 * to the canvas size. Horizontal and vertical translation plus scale are requested from the
 * processor.
 */
namespace Evvovik.Quatato.Visualization
{
    using System.Windows.Input;
    using System.Windows.Media.Media3D;
    using log4net;
    using System.Windows.Input.Manipulations;

    public class InteractorTouch3D : InteractorTouchManipulation<Scene3D>
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(InteractorTouch3D));

        public InteractorTouch3D(PriorityInfo priority, Scene3D scene)
			: base (Manipulations2D.TranslateX | Manipulations2D.TranslateY | Manipulations2D.Scale, priority, scene)
        {}

        private static ILog Log
        {
            get { return _log; }
        }

        protected override void ProcessorDelta(object sender, Manipulation2DDeltaEventArgs e)
        {
            // Empty deltas return before any logging.
            if ((e.Delta.TranslationX == 0) &&
                (e.Delta.TranslationY == 0) &&
                (e.Delta.ScaleX == 1) &&
                (e.Delta.ScaleY == 1))
                return;

            var scale = (e.Delta.ScaleX + e.Delta.ScaleY)/2;

            Log.DebugFormat("Manipulation: {3} Fingers. Delta Zoom={0} Translation=({1},{2});", scale, e.Delta.TranslationX, e.Delta.TranslationY, NumCapturedTouchPoints);
            Log.DebugFormat("Manipulation Cumulative: Zoom={0} Translation=({1},{2})", (e.Cumulative.ScaleX + e.Cumulative.ScaleY)/2, e.Cumulative.TranslationX, e.Cumulative.TranslationY);

            // One multi-finger delta can apply both zoom and pan.
            if (NumCapturedTouchPoints > 1)
            {
                // Zoom
                if (scale != 1)
                {
                    m_Scene.BoundedZoom(scale);
                }

                // Pan
                if ((e.Delta.TranslationX != 0) || (e.Delta.TranslationY != 0))
                {
                    MyScene.BoundedPan(new System.Windows.Vector(e.Delta.TranslationX, e.Delta.TranslationY));
                }
            }
            else
            {
                // Rotate
                if ((e.Delta.TranslationX != 0) || (e.Delta.TranslationY != 0))
                {
                    // Travel over the full canvas height rotates 180 about X, and over the full
                    // width 360 about Z. Example: 100 px down on a 400 px-high canvas gives X =
                    // 90*100/400*2 = 45. Y rotation is left at 0.
                    var rot = new Vector3D
                              	{
                              			X = 90.0*e.Delta.TranslationY/MyScene.RenderDevice.CurrentCanvasDimension.Height*2,
                              			Z = 180.0*e.Delta.TranslationX/MyScene.RenderDevice.CurrentCanvasDimension.Width*2, 
                                        Y = 0
                              	   };

                    MyScene.RotateBy(rot);
                }
            }
        }
    }
}
