/*
 * A slice scene with a box region of interest that also carries a slab thickness, set at
 * construction and changeable later.
 */
using System.Windows.Ink;

namespace Evvovik.Quatato.Visualization
{
	public class Scene2DProjectionParallel : SceneBoxRoi2DSlice
	{
		public Scene2DProjectionParallel(double thickness)
		{
			Thickness = thickness;
		}

		public double Thickness { get; set; }
	}
}
