/*
 * Turns touch manipulation deltas into view changes on a 3D volume frame. When two or more touches
 * are captured, a pinch scales the zoom and a drag pans; a single-touch drag rotates instead. The
 * base class feeds ProcessorDelta from its manipulation processor, which is limited here to X/Y
 * translation and scale.
 */
namespace VelnoLin.Presentation.Model.Interaction
{
    #region using
    using VelnoLin.Tools.Extensions.Logging;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Presentation.Common.InputEvents;
    using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Input.Manipulations;
    #endregion

    public class InteractorTouch3D : InteractorTouchManipulation<Business.MediaManagement.Contracts.MediaFrame.IMediaFrameVol3DModel>
    {
        #region logger

        private static readonly ILogger _staticLogger = LoggerService.GetInstance().GetLogger(typeof(InteractorTouch3D));
        #endregion

        #region constructor

        /// <summary>
        /// Rotation is not among the supported manipulations, so a two-finger twist yields no
        /// rotation delta. Only translation and scale ever reach ProcessorDelta.
        /// </summary>
        public InteractorTouch3D(PriorityInfo priority, Business.MediaManagement.Contracts.MediaFrame.IMediaFrameVol3DModel frame) : base(Manipulations2D.TranslateX | Manipulations2D.TranslateY | Manipulations2D.Scale, priority, frame)
        {
        }
        #endregion

        #region private method

        protected override void ProcessorDelta(object sender, Manipulation2DDeltaEventArgs e)
        {
            float zoom;
            // An identity delta (no movement, unit scale) is dropped before logging, so neither
            // zoom, pan nor rotation is touched.
            if (e.Delta.TranslationX == 0.0f && e.Delta.TranslationY == 0.0f && e.Delta.ScaleX == 1.0f && e.Delta.ScaleY == 1.0f)
            {
                return;
            }

            // Averaging the two axes gives one uniform factor. For example, ScaleX 1.1 and ScaleY
            // 0.9 average to 1.0, and the zoom step below is then skipped.
            zoom = (e.Delta.ScaleX + e.Delta.ScaleY) / 2;
            _staticLogger.DebugFormat("Manipulation: {3} Fingers. Delta Zoom={0} Translation=({1},{2});", zoom, e.Delta.TranslationX, e.Delta.TranslationY, NumCapturedTouchPoints);
            _staticLogger.DebugFormat("Manipulation Cumulative: Zoom={0} Translation=({1},{2})", (e.Cumulative.ScaleX + e.Cumulative.ScaleY) / 2, e.Cumulative.TranslationX, e.Cumulative.TranslationY);

            // The finger count is read when the delta arrives, from the touches currently captured
            // on the source element.
            if (this.NumCapturedTouchPoints > 1)
            {
                if (zoom != 1.0f)
                {
                    // Zoom is multiplicative: a current zoom of 2 with a delta of 1.05 requests
                    // 2.1, and SetBoundedZoom receives that product.
                    this.MyContext.SetBoundedZoom(this.MyContext.Zoom * zoom);
                }
                if (e.Delta.TranslationX != 0.0f || e.Delta.TranslationY != 0.0f)
                {
                    this.MyContext.BoundedPan(e.Delta.TranslationX, e.Delta.TranslationY);
                }
            }
            else
            {
                if (e.Delta.TranslationX != 0.0f || e.Delta.TranslationY != 0.0f)
                {
                    // A drag across the full content height adds 180 degrees about the first axis
                    // and across the full width 360 degrees about the third, e.g. 50 px on a 400
                    // px wide view adds 45 degrees.
                    var current = this.MyContext.Rotation;
                    // Only U and Z change and V is kept, so a single-finger drag never alters the
                    // second rotation component.
                    this.MyContext.Rotation = new Tools.Extensions.Rotation(current.U + 90.0 * e.Delta.TranslationY / this.MyContext.ContentSize.Height * 2, current.V, current.Z + 180.0 * e.Delta.TranslationX / this.MyContext.ContentSize.Width * 2);
                }
            }
        }
        #endregion
    }
}
