/*
 * Extension helpers for the WPF Matrix3D value. One formats all sixteen elements as text. The
 * other compares two matrices element by element within a tolerance.
 */
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Extension class used to compare matrices approximately. 
    /// </summary>
    public static class Matrix3DExtensions
    {
        /// <summary>
        /// Prints four space-separated rows. The last row holds OffsetX, OffsetY, OffsetZ and M44,
        /// which are the fourth-row translation and corner elements of the matrix.
        /// </summary>
        public static string ToPrettyString(this Matrix3D matrix)
        {
            return string.Format("{0} {1} {2} {3}\n" +
                                 "{4} {5} {6} {7}\n" +
                                 "{8} {9} {10} {11}\n" +
                                 "{12} {13} {14} {15}",
              matrix.M11, matrix.M12, matrix.M13, matrix.M14, matrix.M21, matrix.M22, matrix.M23, matrix.M24, matrix.M31, matrix.M32, matrix.M33, matrix.M34, matrix.OffsetX, matrix.OffsetY, matrix.OffsetZ, matrix.M44);
        }

        /// <summary>
        /// All sixteen elements, including the offsets and M44, must match within eps under the
        /// double AlmostEqual extension. The &amp;&amp; chain stops at the first mismatching
        /// element. Two matrices that differ only in OffsetZ, by more than eps, therefore return
        /// false after fifteen comparisons.
        /// </summary>
        public static bool AlmostEquals(this Matrix3D me, Matrix3D o, double eps)
        {
            return me.M11.AlmostEqual(o.M11, eps) &&
              me.M12.AlmostEqual(o.M12, eps) &&
              me.M13.AlmostEqual(o.M13, eps) &&
              me.M14.AlmostEqual(o.M14, eps) &&
              me.M21.AlmostEqual(o.M21, eps) &&
              me.M22.AlmostEqual(o.M22, eps) &&
              me.M23.AlmostEqual(o.M23, eps) &&
              me.M24.AlmostEqual(o.M24, eps) &&
              me.M31.AlmostEqual(o.M31, eps) &&
              me.M32.AlmostEqual(o.M32, eps) &&
              me.M33.AlmostEqual(o.M33, eps) &&
              me.M34.AlmostEqual(o.M34, eps) &&
              me.OffsetX.AlmostEqual(o.OffsetX, eps) &&
              me.OffsetY.AlmostEqual(o.OffsetY, eps) &&
              me.OffsetZ.AlmostEqual(o.OffsetZ, eps) &&
              me.M44.AlmostEqual(o.M44, eps);
        }
    }
}
