/*
 * Converts a scene pen into the pen used for drawing by scaling its thickness with the view's
 * element scaling. Color and dash style are kept, and the thickness never drops below one.
 */
namespace Evvovik.Quatato.Visualization
{
    using Evvovik.Quatato.Utilities;

    public static class PenExtensions
    {
        private const double MINIMUM_PEN_RENDERING_THICKNESS = 1.0;

        public static Pen ToRenderingPen(this Pen pen, double visualElementScaling)
        {
             return new Pen(pen.Color, pen.DashStyle, pen.GetPenThickness(visualElementScaling));
        }

        private static double GetPenThickness(this Pen scenePen, double visualElementScaling)
        {
            var scaledThickness = scenePen.Thickness * visualElementScaling;
            // Results below 1.0 become 1.0, and larger results are cut down to whole units:
            // thickness 1.5 at scaling 1.8 gives 2.7, which becomes 2, while scaling 0.5 gives
            // 0.75, which becomes 1.0.
            return scaledThickness < MINIMUM_PEN_RENDERING_THICKNESS ? MINIMUM_PEN_RENDERING_THICKNESS : (int)(scaledThickness);
        }
    }
}
