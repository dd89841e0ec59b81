/*
 * Extension methods that prepare a media frame for printing: ShowCompleteRoi fits the frame to its
 * region of interest and clears mirroring on mirrorable frames, and RemoveOverlays strips colored
 * line, focus point and 3D orientation indicator annotations.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.Business.Reporting
{
	internal static class MediaFrameReportingHelper
	{
		public static void ShowCompleteRoi(this IMediaFrameModel that, IUIDispatcherContext uiContext)
		{
			that.Adapt(FrameAdaptMode.FitRoi);
			(that as IMirrorable)?.SetMirroring(AxisAligned2DMirroring.None);
		}

		public static void RemoveOverlays(this IMediaFrameModel that)
		{
			that.Annotations
				.Where(a => a is IColoredLineAnnotationModel || a is IFocusPointAnnotationModel || a is IOrientationIndicator3DAnnotationModel)
				.ForEach(lma => that.RemoveAnnotation(lma));
		}
	}
}
