using System;
using Evvovik.Quatato.Utilities;
using Image = VelnoLin.Tools.CppCliLib.Image2DUShortCli;

namespace Evvovik.Quatato.Visualization
{
	// The native half of SceneModelVolume2DParallelProjection: the projection of the volume through the box is
	// computed by the native imaging library, which is not part of this build (see stubs/VelnoLin.Tools.CppCliLib).
	// Here it is plain: the image has the size of the render rectangle in samples, its pixels stay zero
	// (black), and the adaptive gamma is the default.

	public partial class SceneModelVolume2DParallelProjection
	{
		private static Tuple<Image, OrientedRectangle, double> ComputeProjection(SceneModels.ParallelProjectionData data)
		{
			int width = Math.Max(1, (int)Math.Ceiling(data.RenderRectangle.U.Length / data.Projection.SamplingU));
			int height = Math.Max(1, (int)Math.Ceiling(data.RenderRectangle.V.Length / data.Projection.SamplingV));
			return Tuple.Create(new Image(width, height), data.RenderRectangle, DefaultAdaptiveGamma);
		}
	}
}
