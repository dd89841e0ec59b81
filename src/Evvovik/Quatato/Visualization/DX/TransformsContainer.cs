/*
 * Integer translation, rotation and scale per axis plus per-axis minimum and maximum bounds, laid
 * out sequentially in a fixed 220-byte struct; the constructor builds a copy of another instance.
 */
using System.Runtime.InteropServices;

namespace Evvovik.Quatato.Visualization.DX
{
    /// <summary>
    /// Track transformation properties
    /// </summary>
#pragma warning disable 1591

    [StructLayout(LayoutKind.Sequential, Size = 220)]
    public struct TransformsContainer
    {
        public int t_X;
        public int t_Y;
        public int t_Z;
        public int r_X;
        public int r_Y;
        public int r_Z;
        public int s_X;
        public int s_Y;
        public int s_Z;

        /// <summary>
        /// Per-axis bounds; no code here keeps each minimum at or below its maximum.
        /// </summary>
        public int x_Min;
        public int y_Min;
        public int z_Min;
        public int x_Max;
        public int y_Max;
        public int z_Max;
        /// <summary>
        /// Copies all fifteen fields from main, giving an independent value equal to it.
        /// </summary>
        public TransformsContainer(TransformsContainer main)
        {
            t_X = main.t_X;
            t_Y = main.t_Y;
            t_Z = main.t_Z;

            r_X = main.r_X;
            r_Y = main.r_Y;
            r_Z = main.r_Z;

            s_X = main.s_X;
            s_Y = main.s_Y;
            s_Z = main.s_Z;

            x_Min = main.x_Min;
            y_Min = main.y_Min;
            z_Min = main.z_Min;

            x_Max = main.x_Max;
            y_Max = main.y_Max;
            z_Max = main.z_Max;
        }
    }
#pragma warning restore 1591
}
