/*
 * Builds a WPF PathGeometry whose single figure starts at the first point and follows a smooth
 * curve through the rest, stored as one polyline. CreateSpline picks, for each stretch between
 * consecutive points, the two outer neighbours and two tensions, and Segment samples the curve for
 * that stretch. Each stretch leaves out its start point, which the figure start or the previous
 * stretch already supplies.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace VelnoLin.Presentation.Common.Spline
{
    /// <summary>
    ///     CanonicalSplineHelper class
    /// </summary>
    abstract class CanonicalSplineHelper {
        internal static PathGeometry CreateSpline(PointCollection pts, double tension, DoubleCollection tensions, bool isClosed, bool isFilled, double tolerance) {
            // A null or empty list yields null, and a single point yields a figure with an empty
            // polyline.
            if (pts == null) { return null; }
            if (pts.Count < 1) { return null; }

            PolyLineSegment seg = new PolyLineSegment();
            PathFigure figure = new PathFigure { IsClosed = isClosed };
            figure.IsFilled = isFilled;
            figure.StartPoint = pts[0];
            figure.Segments.Add(seg);

            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);

            if (pts.Count >= 2){
                if (pts.Count == 2){
                    // A closed pair becomes two curves, out and back, each using the far point as
                    // both outer neighbours.
                    if (isClosed){
                        Segment(seg.Points, pts[1], pts[0], pts[1], pts[0], tension, tension, tolerance);
                        Segment(seg.Points, pts[0], pts[1], pts[0], pts[1], tension, tension, tolerance);
                    }
                    else {
                        // Repeating each end point as its own neighbour makes an open pair one
                        // curve from the first point to the second.
                        Segment(seg.Points, pts[0], pts[0], pts[1], pts[1], tension, tension, tolerance);
                    }
                }
                else {
                    // Three or more points are joined by one curve per pair of neighbours.
                    int n = pts.Count;
                    // Closed shapes need one extra stretch from the last point back to the first.
                    int last = isClosed ? n : n - 1;
                    for (int i = 0; i < last; i++) {
                        // Open ends reuse the end point as the missing neighbour, while closed
                        // shapes wrap round with modulo.
                        Point p0 = i == 0 ? (isClosed ? pts[n - 1] : pts[0]) : pts[i - 1];
                        Point p1 = pts[i];
                        Point p2 = pts[(i + 1) % n];
                        Point p3 = i + 2 < n ? pts[i + 2] : (isClosed ? pts[(i + 2) % n] : pts[n - 1]);
                        // Tensions are reused cyclically, so two tensions over five points give
                        // tension indices 0, 1, 0, 1, 0.
                        double t1 = tensions != null && tensions.Count > 0 ? tensions[i % tensions.Count] : tension;
                        double t2 = tensions != null && tensions.Count > 0 ? tensions[(i + 1) % tensions.Count] : tension;
                        Segment(seg.Points, p0, p1, p2, p3, t1, t2, tolerance);
                    }
                }
            }

            return geometry;
        }

        /// <summary>
        /// Appends a cubic Hermite curve from pt1 to pt2 with tangents t1 times (pt2 minus pt0) and
        /// t2 times (pt3 minus pt1). The values a, b, c and d are its polynomial coefficients, so t
        /// = 0 gives pt1 and t = 1 gives pt2.
        /// </summary>
        static void Segment(PointCollection points, Point pt0, Point pt1, Point pt2, Point pt3, double t1, double t2, double tolerance) {
            double c0x = t1 * (pt2.X - pt0.X);
            double c0y = t1 * (pt2.Y - pt0.Y);
            double c1x = t2 * (pt3.X - pt1.X);
            double c1y = t2 * (pt3.Y - pt1.Y);

            double ax = c0x + c1x + 2 * pt1.X - 2 * pt2.X;
            double ay = c0y + c1y + 2 * pt1.Y - 2 * pt2.Y;
            double bx = -2 * c0x - c1x - 3 * pt1.X + 3 * pt2.X;
            double by = -2 * c0y - c1y - 3 * pt1.Y + 3 * pt2.Y;
            double cx = c0x;
            double cy = c0y;
            double dx = pt1.X;
            double dy = pt1.Y;
            // Sample count scales with Manhattan distance. From (0,0) to (3,1) at tolerance 1,
            // this gives 4 steps and points at t = 1/3, 2/3 and 1. Fewer than 2 steps adds
            // nothing.
            int steps = (int)((Math.Abs(pt1.X - pt2.X) + Math.Abs(pt1.Y - pt2.Y)) / tolerance);

            for (int i = 1; i < steps; i++) {
                double t = i / (double)(steps - 1);

                points.Add(new Point(ax * t * t * t + bx * t * t + cx * t + dx, ay * t * t * t + by * t * t + cy * t + dy));
            }
        }
    }
}
