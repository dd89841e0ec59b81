/*
 * Gives a 3D UI element a translation that callers can move through TranslateTransform. The
 * translation is wrapped in a Transform3DGroup, which is set as the element's Transform.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView
{
	public class TranslatableUIElement3D : UIElement3D
	{
		public TranslatableUIElement3D()
		{
			var transform3DGroup = new Transform3DGroup();
			TranslateTransform = new TranslateTransform3D();
			transform3DGroup.Children.Add(TranslateTransform);
			Transform = transform3DGroup;
		}

		public TranslateTransform3D TranslateTransform { get; private set; }
	}
}
