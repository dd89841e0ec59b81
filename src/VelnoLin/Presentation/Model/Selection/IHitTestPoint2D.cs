/*
 * Declares a hit test that takes a WPF point and a tolerance and returns a bool.
 */
using System.Windows;

namespace VelnoLin.Presentation.Model.Selection
{
    public interface IHitTestPoint2D
    {
        bool HitTest(Point point, double tolerance);
    }
}
