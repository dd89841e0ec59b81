using System;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Utilities
{
    public static class QuatatoMath
    {
        /// <summary>
        /// 25.4 is the definition of mm per inch
        /// </summary>
        public const double MmPerInch = 25.4;

        /// <summary>
        /// Gauss function
        /// </summary>
        /// <param name="x"></param>
        /// <param name="stdDev"></param>
        /// <returns></returns>
        public static double Gauss(double x, double stdDev)
        {
            // Unnormalised Gaussian: peak is 1 at x=0, and x=stdDev gives exp(-0.5), about 0.607.
            // A zero stdDev gives NaN at x=0.
            double var = x / stdDev;
            return Math.Exp(-0.5 * var * var);
        }

        /// <summary>
        /// Linear interpolated value between x0 and x1 with w [0,1]
        /// </summary>
        public static double Linear(double x0, double x1, double w)
        {
            // w=0 gives x0, w=1 gives x1; w outside [0,1] extrapolates rather than clamping.
            return (1.0 - w) * x0 + w * x1;
        }

        /// <summary>
        /// Linear interpolated value between x0 and x1 with w [0,1]
        /// </summary>
        public static float Linear(float x0, float x1, float w)
        {
            return (1f - w) * x0 + w * x1;
        }

        /// <summary>
        /// Zeroes the smallest-magnitude component and swaps the other two with one sign flip, so
        /// the result is perpendicular to the input. It is not normalised, and a zero input gives a
        /// zero vector.
        /// </summary>
        public static Vector3D GetArbitaryNormal(this Vector3D vector)
        {
            Vector3D arbitaryVector;
            // http://www.flipcode.com/archives/Calculating_A_Normal.shtml
            var dir = new Vector3D(Math.Abs(vector.X), Math.Abs(vector.Y), Math.Abs(vector.Z));
            if (dir.X < dir.Y)
                if (dir.X < dir.Z)
                    arbitaryVector = new Vector3D(0, -vector.Z, vector.Y);
                else
                    arbitaryVector = new Vector3D(-vector.Y, vector.X, 0);
            else
            {
                if (dir.Y < dir.Z)
                    arbitaryVector = new Vector3D(-vector.Z, 0, vector.X);
                else
                    arbitaryVector = new Vector3D(-vector.Y, vector.X, 0);
            }
            return arbitaryVector;
        }

        /// <summary>
        /// Construct a orthonormal vector pair such that they represent a plane together with a normal vector
        /// </summary>
        /// <param name="dirNormal">the normal vector of the plane</param>
        /// <param name="dirU">u vector of the plane</param>
        /// <param name="dirV">v vector of the plane</param>
        /// <returns>true if successful false otherwise</returns>
        public static bool CalculatePlane(Vector3D dirNormal, out Vector3D dirU, out Vector3D dirV)
        {
            // If the normal is parallel to the Y axis, U's cross product is zero and normalising
            // yields NaN, which V then inherits. The validity check below catches this
            // and returns false.
            Vector3D u = CalculateDirU(dirNormal);
            Vector3D v = Vector3D.CrossProduct(dirNormal, u);
            v.Normalize();
            if (IsVectorValid(Vector3D.CrossProduct(v, u)))
            {
                dirV = v;
                dirU = u;
                return true;
            }

            dirU = new Vector3D();
            dirV = new Vector3D();
            return false;
        }

        public static bool IsVectorValid(Vector3D vector)
        {
            return !(double.IsNaN(vector.X) || double.IsNaN(vector.Y) || double.IsNaN(vector.Z) ||
                     double.IsInfinity(vector.X) || double.IsInfinity(vector.Y) || double.IsInfinity(vector.Z) || vector.Length <= double.Epsilon);
        }

        /// <summary>
        /// Example: 96 px at 96 dpi is 25.4 mm. A dpi of 0 gives infinity.
        /// </summary>
        public static double ConvertPixelToMm(double pixelCount, double dpi)
        {
            return MmPerInch / dpi * pixelCount;
        }

        public static double DegreeToRadian(double angle)
        {
            return angle * Math.PI / 180.0;
        }

        public static double RadianToDegree(double angle)
        {
            return angle * 180.0 / Math.PI;
        }

        static Vector3D CalculateDirU(Vector3D normal)
        {
            // U is Y cross normal, so U always lies in the XZ plane.
            var vector = Vector3D.CrossProduct(new Vector3D(0, 1, 0), normal);
            vector.Normalize();
            return vector;
        }

        static Vector3D CalculateDirV(Vector3D normal)
        {
            // V is normal cross X, so V always has a zero X component.
            var vector = Vector3D.CrossProduct(normal, new Vector3D(1, 0, 0));
            vector.Normalize();
            return vector;
        }
    }
}
