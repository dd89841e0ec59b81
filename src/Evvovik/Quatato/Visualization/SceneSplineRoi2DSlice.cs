/*
 * A slice scene whose region of interest is read and written as a SplineDefinedRoi. Its projected
 * ROI bounding box is the bounds of the points where the projection plane cuts the scene extent,
 * computed both in framebuffer and in canvas coordinates.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
	public class SceneSplineRoi2DSlice : Scene2DSlice
	{
		/// <summary>
		/// Cast for the roi
		/// </summary>
		public new SplineDefinedRoi RegionOfInterest
		{
			get { return base.RegionOfInterest as SplineDefinedRoi; }
			set { base.RegionOfInterest = value as RegionOfInterest; }
		}

		public override void CalculateProjectedRoiBoundingBox(RenderDeviceDimensions dims, out Rect framebufferRect, out Rect canvasRect)
		{
			// The same cut points feed both mappings; Select is lazy, so each GetBoundingRect call
			// runs its own conversion.
			var intersectionPoints3 = SceneExtent.GetIntersectionPointsWithPlane(ProjectionPlane);
			var intersectionPointsFramebuffer = intersectionPoints3.Select(p => PatientToFramebuffer(p));
			var intersectionPointsCanvas = intersectionPoints3.Select(p => PatientToCanvas(p, dims));

			framebufferRect = intersectionPointsFramebuffer.GetBoundingRect();
			canvasRect = intersectionPointsCanvas.GetBoundingRect();
		}
	}
}
