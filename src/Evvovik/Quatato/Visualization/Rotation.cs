/*
 * Holds two read-only double values, U and V, set once when the object is constructed.
 */
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
	public class Rotation
	{

		public Rotation(double u, double v)
		{
			U = u;
			V = v;
		}

		public double U { get; private set; }
		public double V { get; private set; }
	}
}
