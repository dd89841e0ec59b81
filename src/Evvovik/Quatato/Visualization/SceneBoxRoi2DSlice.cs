/*
 * A slice scene whose region of interest is read and written as a BoxRoi; moving the ROI converts
 * the given ROI-space position to world coordinates and then changes the scene position to it.
 */
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain.Core;

namespace Evvovik.Quatato.Visualization
{
	public class SceneBoxRoi2DSlice : Scene2DSlice
	{
		/// <summary>
		/// Cast for the roi
		/// </summary>
		public new BoxRoi RegionOfInterest
		{
			get { return base.RegionOfInterest as BoxRoi; }
			set { base.RegionOfInterest = value as RegionOfInterest; }
		}

		public override void ChangeRoiPosition(Point3D roiPosition)
		{
			ChangePosition(RegionOfInterest.RoiToWorld(roiPosition));
		}
	}
}
