/*
 * Maps touch manipulations on a 2D slice scene. Two or more fingers zoom the scene, and a single
 * finger's vertical travel shifts the ROI along its Z axis. Visible scenes are re-rendered after
 * each change. Only vertical translation and scale are requested from the manipulation processor.
 */
namespace Evvovik.Quatato.Visualization
{
    using System.Windows.Input;
    using log4net;
    using System.Windows.Input.Manipulations;

    public class InteractorTouch2D : InteractorTouchManipulation<Scene2DSlice>
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(InteractorTouch2D));

        public InteractorTouch2D(PriorityInfo priority, Scene2DSlice scene)
            : base(Manipulations2D.TranslateY | Manipulations2D.Scale, priority, scene)
        {
        }

        private static ILog Log
        {
            get { return _log; }
        }

        protected override void ProcessorDelta(object sender, Manipulation2DDeltaEventArgs e)
        {
            // Deltas with no vertical shift and no scaling are dropped before any logging or
            // rendering.
            if ((e.Delta.TranslationY == 0) &&
                (e.Delta.ScaleX == 1) &&
                (e.Delta.ScaleY == 1))
                return;

            // Mean of both axes: ScaleX 1.1 and ScaleY 1.3 give 1.2.
            var scale = (e.Delta.ScaleX + e.Delta.ScaleY)/2;

            Log.DebugFormat("Manipulation: {3} Fingers. Delta Zoom={0} Translation=({1},{2});", scale, e.Delta.TranslationX, e.Delta.TranslationY, NumCapturedTouchPoints);
            Log.DebugFormat("Manipulation Cumulative: Zoom={0} Translation=({1},{2})", (e.Cumulative.ScaleX + e.Cumulative.ScaleY)/2, e.Cumulative.TranslationX, e.Cumulative.TranslationY);

            if (NumCapturedTouchPoints > 1)
            {
                // Zoom
                if (scale != 1)
                {
                    m_Scene.BoundedZoom(scale);
                }
            }
            else
            {
                // Pan
                if (e.Delta.TranslationY != 0)
                {
                    // The screen Y delta goes into the Z component of the 3D delta; X and Y stay
                    // 0.
                    MyScene.RoiPositionDeltaFunction(new System.Windows.Media.Media3D.Vector3D(0, 0, e.Delta.TranslationY), InteractionStateEnum.Moving);
                }
            }

            // Update
            Scene.RenderVisibleScenes();
        }
    }
}
