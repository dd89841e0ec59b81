/*
 * Contract for 2D-hit-testable objects that move in 3D; CanMoveTo checks a target before MoveTo
 * applies it.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Interface für verschiebbare Objekte.
    /// </summary>
    public interface IMovable : IHitTestPoint2D
    {
        Point3D ReferencePoint { get; }
        bool CanMoveTo(Point3D targetPoint);
        void MoveTo(Point3D targetPoint);
    }
}
