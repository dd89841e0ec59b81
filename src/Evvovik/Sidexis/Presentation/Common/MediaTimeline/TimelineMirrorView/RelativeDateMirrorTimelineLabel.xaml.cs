using System.Windows.Media;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineMirrorView
{
	/// <summary>
	/// Interaction logic for RelativeDateMirrorTimelineLabel.xaml
	/// </summary>
	public partial class RelativeDateMirrorTimelineLabel 
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RelativeDateMirrorTimelineLabel"/> class.
		/// </summary>
		public RelativeDateMirrorTimelineLabel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets the color of the brush.
		/// </summary>
		/// <param name="color">The color.</param>
		protected override void SetBrushColor(Color color)
		{
		}
	}
}
